/*
 * Holds the application's persisted settings. MainOptions keeps default folders, a
 * most-recent-first list of project files capped at a maximum, output defaults, known file
 * extensions and several flags. DebugOptions keeps named boolean flags in a list that is searched
 * by name without regard to case. Both classes are marked serializable and use XML attributes to
 * name or skip members. Both implement Clone as a memberwise copy: MainOptions gives its clone its
 * own recent-project list, while every other reference field, including DebugOptions' flag list,
 * stays shared with the original.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Options
{
    #region Main Options
    [Serializable()]
    public class MainOptions : ICloneable
    {
		/// <summary>
		/// Cap used for a new object's recent-project list until NumberRecentProjectsMax is set.
		/// </summary>
		const int numberRecentProjectsDefault = 4;

        private int numberRecentProjectsMax;
        private string defaultProjectFolder;
        private string defaultInputFolder;
        private string defaultOutputFolder;
        private string temporaryImageFolder;
        private string browseFolder;
        private bool loadMostRecentProject;
        private bool trialWasActivated;
        private bool productWasActivated;
        private long jpegQuality;
        private string outputExtension;
        public bool SuperUser;

        #region Properties

 

        /// <summary>
        /// Most recent project first. While changed only through the members below, it holds at
        /// most numberRecentProjectsMax entries. The attribute names each entry's XML element.
        /// </summary>
        [XmlElement("String")]
        public ArrayList recentProjects;

        /// <summary>
        /// Extensions collected by AddFileType, all lower case and without duplicates. It is
        /// read-only from outside and left out of XML.
        /// </summary>
        [XmlIgnore]
		private ArrayList fileTypes;

		public bool AllowDelete
		{
			get { return allowDelete;  }
			set {  allowDelete = value; }
		}

		public bool AllowOverwrite
		{
			get { return allowOverwrite;  }
			set {  allowOverwrite= value; }
		}


        public string BrowseFolder
        {
            get { return browseFolder; }
            set
            {
                browseFolder = value;
            }
        }

        public string DefaultInputFolder
        {
            get { return defaultInputFolder; }
            set
            {
                defaultInputFolder = value;
            }
        }
        public string DefaultOutputFolder
        {
            get { return defaultOutputFolder; }
            set
            {
                defaultOutputFolder = value;
            }
        }

  
        public string DefaultProjectFolder
        {
            get { return defaultProjectFolder; }
            set
            {
                defaultProjectFolder = value;
            }
        }

		private bool allowDelete;
		private bool allowOverwrite;
        private bool ignoreAppleDoubleFiles;

        public bool IgnoreAppleDoubleFiles
        {
            get { return ignoreAppleDoubleFiles; }
            set { ignoreAppleDoubleFiles = value; }
        }
 
        public long JpegQuality
        {
            get { return jpegQuality; }
            set
            {
                jpegQuality = value;

            }
        }

	    public string OutputExtension
        {	get { return outputExtension;}
			set { outputExtension = value;}
		}
		[XmlIgnore]
		public ArrayList FileTypes
		{
			get { return fileTypes; }
		}

		/// <summary>
		/// Adds the extension in lower case unless an entry equal to it, ignoring case, already
		/// exists, so ".JPG" and ".jpg" give one entry. A null extension throws on ToLower.
		/// </summary>
		public void AddFileType(string fnExt)
        {
			bool found = false;
			// Make all extensions lower case
			string sExt = fnExt.ToLower();
			foreach (string s in fileTypes)
			{
				if(0 == String.Compare(s, sExt, true))
				{
					found = true;
				}
			}

			if(false == found)
			{
				fileTypes.Add(sExt);
			}
		}
       
        public bool LoadMostRecentProject
        {
            get { return loadMostRecentProject; }
            set { loadMostRecentProject = value; }
        }


        /// <summary>
        /// Count of entries currently stored, not the cap.
        /// </summary>
        public int NumberRecentProjects()
        {
            return recentProjects.Count;
        }

        public int NumberRecentProjectsMax
        {
            get { return numberRecentProjectsMax; }
            set
            {
                // Lowering the cap trims from the end, where the oldest entries are. With four
                // entries and a new cap of 2, the last two are removed; raising the cap removes
                // nothing.
                numberRecentProjectsMax = value;
                while (numberRecentProjectsMax < recentProjects.Count)
                {
                    recentProjects.RemoveAt(recentProjects.Count - 1);
                }
            }
        }
        public string TemporaryImageFolder
        {
            get { return temporaryImageFolder; }
            set
            {
                temporaryImageFolder = value;
            }
        } 

        public bool ProductWasActivated
        {
            get { return productWasActivated; }
            set { productWasActivated = value; }
        }

        public bool TrialWasActivated
        {
            get { return trialWasActivated; }
            set { trialWasActivated = value; }
        }
        #endregion // Properties


        #region Constructor
        public MainOptions()
        {
            // Set defaults
            numberRecentProjectsMax = numberRecentProjectsDefault;
            // Defaults live under the user's Documents folder, in a subfolder named after the
            // running assembly, with Projects and Input beneath it.
            defaultProjectFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Path.DirectorySeparatorChar + System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + Path.DirectorySeparatorChar + "Projects";
 
            defaultOutputFolder = "";
            defaultInputFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal)+Path.DirectorySeparatorChar+ System.Reflection.Assembly.GetExecutingAssembly().GetName().Name+Path.DirectorySeparatorChar+"Input";
           recentProjects = new ArrayList(numberRecentProjectsMax);
           temporaryImageFolder = "";

            loadMostRecentProject = false;

			fileTypes = new ArrayList();

			trialWasActivated = false;
			productWasActivated = false;
			allowDelete = false;
			allowOverwrite = false;
            SuperUser = false;
            jpegQuality = 95;
            outputExtension = ".jpg";
            ignoreAppleDoubleFiles = true;
            // The browse folder starts at the input folder; String.Copy gives it a separate string
            // instance.
            browseFolder = String.Copy(defaultInputFolder);
        }
 
        #endregion // Constructor

 
        #region Methods

        /// <summary>
        /// The clone gets a new recent-project list holding the same strings, so adding or removing
        /// projects on one does not affect the other. fileTypes is not copied and stays shared.
        /// </summary>
        public object Clone()
        {
            MainOptions o = (MainOptions)this.MemberwiseClone();

            o.recentProjects = new ArrayList();
            foreach (string s in this.recentProjects)
            {
                o.recentProjects.Add(s);
            }

            return o;
        }

        public void ClearRecentProjects()
        {
            while (recentProjects.Count > 0)
            {
                recentProjects.RemoveAt(recentProjects.Count - 1);
            }
        }

        /// <summary>
        /// Moves or adds the name to the front. Every entry equal to it, ignoring case, is removed
        /// first; the index advances only when nothing was removed, so neighbours are not skipped.
        /// With cap 4 and list a, b, c, d, adding C gives C, a, b, d; adding e then gives e, C, a,
        /// b and drops d.
        /// </summary>
        public void AddRecentProject(string fileName)
        {
            for (int i = 0; i < recentProjects.Count; )
            {
                if (0 == String.Compare(fileName, (string)recentProjects[i], true))
                {
                    recentProjects.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
            recentProjects.Insert(0, fileName);

            // Removing one entry is enough, because at most one was added to a list that was
            // within the cap.
            if (recentProjects.Count > numberRecentProjectsMax)
            {
                recentProjects.RemoveAt(numberRecentProjectsMax);
            }
        }


        /// <summary>
        /// Returns an empty string for an index outside the list rather than throwing.
        /// </summary>
        public string GetRecentProjectName(int index)
        {
            if (index >= 0 && index < recentProjects.Count)
            {
                return (string)recentProjects[index];
            }
            else
            { return ""; }
        }
        #endregion // Methods
    }
    #endregion
    #region Debug Options
    [Serializable()]
    public class DebugOptions : ICloneable
    {
        #region nested DebugFlag
        /// <summary>
        /// A named boolean. The parameterless constructor gives the name "unnamed" and the value
        /// false.
        /// </summary>
        [Serializable()]
        public class Flag
        {
            public Flag()
            {
                name = "unnamed";
                value = false;
            }

            public Flag(string name, bool value)
            {
                this.name = name;
                this.value = value;
            }

            private string name;
            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            private bool value;
            public bool Value
            {
                get { return this.value; }
                set { this.value = value; }
            }
        }
        #endregion nested DebugFlag

        /// <summary>
        /// Kept as its own field, separate from flagList, so SetFlag, GetFlag and AddFlag do not
        /// see it.
        /// </summary>
        public Flag showDebugPanel;

        [XmlElement("Flag")]
        private ArrayList flagList = new ArrayList();
        /// <summary>
        /// No method here fills or reads this dictionary; the flag methods work only on flagList.
        /// </summary>
        [XmlIgnore()]
        public Dictionary<string, bool> debugFlags = new Dictionary<string, bool>();

        public ArrayList FlagList
        {
            get { return flagList; }
            set { flagList = value; }
        }

        public DebugOptions()
        {
            // must add anything you want serialized to the flags list
            showDebugPanel = new Flag("showDebugPanel", true);
        }

        #region ICloneable Members

        /// <summary>
        /// The clone and the original share the same flag list, dictionary and showDebugPanel
        /// object, so a flag set through either is visible in both. Assigning FlagList to itself
        /// changes nothing beyond the memberwise copy.
        /// </summary>
        public object Clone()
        {
            DebugOptions o = (DebugOptions)this.MemberwiseClone();
            o.FlagList = this.FlagList;
            return o;
        }

        #endregion

        /// <summary>
        /// Searches for the first flag whose name matches, ignoring case, and updates its value. If
        /// none matches, a new flag is appended, so names stay unique as long as flags are added
        /// only through these methods.
        /// </summary>
        public void SetFlag(string name, bool value)
        {
            System.Collections.IEnumerator e = flagList.GetEnumerator();
            bool found = false;
            Flag f = null;
            while (!found && e.MoveNext())
            {
                f = (Flag)e.Current;
                if (0 == String.Compare(f.Name, name, true))
                {
                    found = true;
                }
            }
            if (found)
            {
                f.Value = value;
            }
            else
            {
                flagList.Add(new Flag(name, value));
            }
        }

        /// <summary>
        /// Returns false for an unknown name, so a missing flag reads the same as one set to false.
        /// </summary>
        public bool GetFlag(string name)
        {
            System.Collections.IEnumerator e = flagList.GetEnumerator();
            bool found = false;
            Flag f = null;
            while (!found && e.MoveNext())
            {
                f = (Flag)e.Current;
                if (0 == String.Compare(f.Name, name, true))
                {
                    found = true;
                }
            }
            return found && f.Value;
        }

        /// <summary>
        /// Registers a name with the value false if it is not listed yet; an existing flag keeps
        /// its value.
        /// </summary>
        public void AddFlag(string name)
        {
            System.Collections.IEnumerator e = flagList.GetEnumerator();
            bool found = false;
            while (!found && e.MoveNext())
            {
                Flag f = (Flag)e.Current;
                if (0 == String.Compare(f.Name, name, true))
                {
                    found = true;
                }
            }
            if (!found)
            {
                flagList.Add(new Flag(name, false));
            }
        }
    }
    #endregion
}
