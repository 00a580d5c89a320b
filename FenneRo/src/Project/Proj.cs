/*
 * Holds one deflicker project and stores it as an XML file through XmlSerializer. A new Proj gets
 * a numbered untitled name in defaultFolder and a fresh Setup whose source and destination folders
 * are the user's documents folder. Open replaces that default with the copy read from disk, and
 * Save writes a project out. Only public read/write members reach the file, so Open and Save both
 * rebuild the file, folder and path names from the path they were given. Diagnostic text goes
 * through one static callback shared by every instance.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using TorveNex;

namespace Project
{
    [Serializable]
    public class Proj
    {
        /// <summary>
        /// Passed to every XmlSerializer here as the default namespace, so a file written by Save
        /// must be read back with this same value or Deserialize will not accept its root element.
        /// </summary>
        public static string nameSpace = "http://www.software-maker.example"; // this is needed to make Xml serialization work
        public static string defaultFolder = "";
        /// <summary>
        /// Shared by all instances and raised by every constructor call, including the one inside
        /// Open and the one XmlSerializer makes while deserializing, so untitled numbers can skip
        /// values.
        /// </summary>
        private static int newCount = 1;
        public static string extension = ".xml";
        public static string filterFormat = "Project Files (*{0})|*{0}|All files (*.*)|*.*";

        [NonSerialized]
        public bool changed;
        private bool hadImageLog; // added 2.4.2.0 Used to test for continued availability of Image Log

        private static ProjectUi.DebugWriteCallback debugWriteCallback = null;

        #region private fields
        /// <summary>
        /// fileName, folderName and pathName are private and exposed only through get-only
        /// properties, so XmlSerializer never stores them; Open and Save set them from the path
        /// instead.
        /// </summary>
        private string fileName;
        private string folderName;
        private string pathName;
        private string description;
        private string ffmpegCommandLine; // 2.4.0
        private Setup setup;
        #endregion

        #region public fields
        /// <summary>
        /// Each entry is written as a FenneRo.Keyframe element; XmlSerializer throws if the list
        /// holds an object of another type.
        /// </summary>
        [XmlArrayItem(typeof(FenneRo.Keyframe))]
        public System.Collections.ArrayList keyframeList;
        public string keyFrameFolder;
        #endregion

        #region Public Properties
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        public string FfmpegCommandLine
        {
            get
            {
                return ffmpegCommandLine;
            }
            set
            {
                ffmpegCommandLine = value;
            }
        }

        public string FileName
        {
            get
            {
                return fileName;
            }
        }

        /// <summary>
        /// Fills both {0} slots with extension, giving "Project Files (*.xml)|*.xml|All files
        /// (*.*)|*.*".
        /// </summary>
        public static string Filter
        {
            get
            {
                return String.Format(filterFormat, extension);
            }
        }

        public string FolderName
        {
            get
            {
                return folderName;
            }
        }

        public bool HadImageLog
        {
            get
            {
                return hadImageLog;
            }
            set
            {
                hadImageLog = value;
            }
        }

        public string PathName
        {
            get
            {
                return pathName;
            }
        }

        public Setup Setup
        {
            get
            {
                return setup;
            }
            set
            {
                setup = value;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Replaces only the file name: c gets the extension appended and pathName is rebuilt from
        /// the current folderName, so "Night" becomes "Night.xml" in the same folder.
        /// </summary>
        public void SetFileName(string c)
        {
            fileName = c + extension;
            pathName = folderName + System.IO.Path.DirectorySeparatorChar + String.Copy(fileName);
        }
        #endregion

        #region Constructor
        public Proj()
        {
            // The first instance is named "Untitled1.xml", the next "Untitled2.xml", and so on.
            fileName = "Untitled" + newCount.ToString() + extension;
            folderName = defaultFolder;
            pathName = folderName + System.IO.Path.DirectorySeparatorChar + String.Copy(fileName);
            newCount++;

            description = "empty";
            changed = false;

            setup = new Setup(); // add setup to the project

            setup.SourceFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            setup.DestFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            keyframeList = new System.Collections.ArrayList(); // 2.4.0
            keyFrameFolder = "";
            ffmpegCommandLine = "";
            hadImageLog = false; // 2.4.2.0
        }
        #endregion

        #region ToString
        public override string ToString()
        {
            StringBuilder s = new StringBuilder();

            s.AppendLine(String.Format("FileName = {0}", FileName));
            s.AppendLine(String.Format("FolderName = {0}", FolderName));
            s.AppendLine(String.Format("PathName = {0}", PathName));
            s.AppendLine(String.Format("Changed = {0}", changed));
            s.AppendLine(setup.ToString());

            return s.ToString();
        }
        #endregion

        #region debugWrite
        /// <summary>
        /// Sets the static callback, so one call affects every Proj, not just this instance.
        /// </summary>
        public void SetDebugWrite(ProjectUi.DebugWriteCallback callback)
        {
            debugWriteCallback = callback;
        }

        /// <summary>
        /// Does nothing until SetDebugWrite has supplied a callback; each message gets a newline
        /// appended.
        /// </summary>
        private static void debugWrite(string s)
        {
            if (debugWriteCallback != null)
            {
                debugWriteCallback(s + Environment.NewLine);
            }
        }
        #endregion

        #region xml open & Save
        // Opens a previously created and saved FenneRo project file.
// Static routine used to create and open an instance of a project
        public static Proj Open(string pathName)
        {
            debugWrite(String.Format("Opening {0}", pathName));
            
            // This default instance is discarded once Deserialize returns the project read from
            // the file.
            Proj p = new Proj();

            try
            {
                using (FileStream fs = File.OpenRead(pathName)) // open the assigned project file
                {
                    XmlSerializer xs = new XmlSerializer(typeof(Proj), nameSpace);
                    p = (Proj)xs.Deserialize(fs);
                }

                // Restores the names XmlSerializer skips, taking them from the path actually
                // opened; fileName keeps whatever extension that file has.
                p.pathName = pathName;
                FileInfo fi = new FileInfo(pathName);
                p.fileName = fi.Name;
                p.folderName = fi.Directory.ToString();
            }
            catch
            {
                throw;
            }

            return p;
        }
        // Saves a project as an XML data file.
        public static bool Save(Proj p, string pathName)
        {
            // A null or empty path means save over the project's current pathName.
            if (String.IsNullOrEmpty(pathName))
                pathName = String.Copy(p.pathName);

            debugWrite(String.Format("Saving {0}", pathName));

            bool b = false;

            try
            {
                // pathName is updated before the file is created, so it already holds the new path
                // even if writing then throws.
                p.pathName = pathName;
                using (FileStream fs = File.Create(p.pathName)) // Create a new project file
                {
                    XmlSerializer xs = new XmlSerializer(typeof(Proj), nameSpace);
                    xs.Serialize(fs, p);
                }
                // Set only after Serialize and Close both finish; any exception propagates to the
                // caller rather than producing false.
                b = true;

                FileInfo fi = new FileInfo(pathName);
                p.fileName = fi.Name;
                p.folderName = fi.Directory.ToString();
            }
            catch
            {
                throw;
            }

            return b;
        }
        #endregion
    }
}
