/*
 * Keeps the application's settings and writes the exposure sidecar files for each image. Opts
 * bundles four option groups and loads or saves them as one XML file in the common application
 * data folder, whose path every constructor computes into static fields. XMPOptions holds the
 * naming rules for sidecar files and, through static methods, creates a sidecar from an ImageInfo
 * or rewrites the exposure lines of an existing one. ImageInfo carries one image's exposure,
 * luminance and timing data and derives stop values from it. ImageLog wraps a list of ImageInfo
 * records and is read back by LoadImageLog.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using TorveNex;

namespace Options
{
    [Serializable]
    public class Opts : ICloneable
    {
        // -------------------------------------------- static members -----------------------
        [XmlIgnore]
        public static string folderPath;
        [XmlIgnore]
        public static string pathName;
        /// <summary>
        /// Default namespace for both reading and writing the options file, so OptsLoad and
        /// OptsSave must keep using the same value.
        /// </summary>
        [XmlIgnore]
        public static string xmlNameSpace = "http://www.timelapse-maker.example";
        // --------------------------------- public members ------------------------------------
        public DebugOptions debugOpts;
        public MainOptions mainOpts;
        public ImageOptions imageOpts;
        public XMPOptions xmpOpts;


        /// <summary>
        /// For an assembly named MyApp this builds
        /// &lt;CommonApplicationData&gt;\MyApp\MyApp_Options.xml. If the folder cannot be created
        /// the error is dropped here, and File.Create in OptsSave throws instead.
        /// </summary>
        public Opts()
        {
            pathName = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Path.DirectorySeparatorChar + Assembly.GetExecutingAssembly().GetName().Name;
            if (!Directory.Exists(pathName))
            {
                try
                {
                    Directory.CreateDirectory(pathName);
                }
                catch
                {
                    // do nothing
                }
            }
            // Copied before pathName is extended with the file name, so folderPath stays the bare
            // folder.
            folderPath = String.Copy(pathName);

            pathName = pathName + Path.DirectorySeparatorChar + Assembly.GetExecutingAssembly().GetName().Name + "_Options.xml";

            debugOpts = new DebugOptions();
            mainOpts = new MainOptions();
            imageOpts = new ImageOptions();
            xmpOpts = new XMPOptions();
        }

        /// <summary>
        /// MemberwiseClone alone would leave both objects holding the same four option-group
        /// objects; each group is replaced by its own Clone() so the copy does not share them.
        /// </summary>
        public object Clone()
        {
            Opts p = (Opts) this.MemberwiseClone(); // shallow copy
            p.debugOpts = (DebugOptions)this.debugOpts.Clone();
            p.mainOpts = (MainOptions)this.mainOpts.Clone();
            p.imageOpts = (ImageOptions)this.imageOpts.Clone();
            p.xmpOpts = (XMPOptions)this.xmpOpts.Clone();

            return p;
        }

        #region public static methods ------------ OptsLoad --------------------
        public static Opts OptsLoad()
        {
            // Constructing an Opts first is what sets the static pathName checked below; when no
            // file exists, these built-in defaults are returned.
            Opts o = new Opts();
            if (!File.Exists(pathName))
            {
                return o;
            }

            FileStream fs = null;

            try
            {

                fs = File.OpenRead(pathName);
                XmlSerializer xs = new XmlSerializer(typeof(Opts), xmlNameSpace);
                // Deserialize runs the parameterless constructor again, which recomputes the same
                // static paths; a read error propagates after finally has closed the stream.
                o = (Opts)xs.Deserialize(fs);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
            // These five extensions are added only after a successful file load; the early return
            // for a missing file skips them.
            o.mainOpts.AddFileType(".jpg");
            o.mainOpts.AddFileType(".bmp");
            o.mainOpts.AddFileType(".gif");
            o.mainOpts.AddFileType(".png");
            o.mainOpts.AddFileType(".tif");


            return o;
        }
        #endregion ---------------------- end of OptsLoad ------------------------

        #region save methods --------------- OptsSave --------------

        /// <summary>
        /// Writes to the static pathName, overwriting any existing file; returns true only when
        /// Serialize and Close both complete, otherwise the exception reaches the caller.
        /// </summary>
        public bool OptsSave()
        {
            bool returnCondition = false;

            try
            {
                FileStream fs = File.Create(pathName);
                XmlSerializer xs = new XmlSerializer(typeof(Opts), xmlNameSpace);
                xs.Serialize(fs, this); 
                fs.Close();
                returnCondition = true;
            }
            catch (Exception)
            {
                throw;
            }
            return returnCondition;
        }
        #endregion ----------------- end of OptsSave ---------------------------

    } // end of Opts

    #region class XMPOptions
    [Serializable]
    public class XMPOptions : ICloneable
    {
        private const string nameSpace = "http://www.timelapse-maker.example"; // this is needed to make Xml serialization work
        #region private members
        private bool continuousNumbering;
        private string dateTimeFileNameFormat;
        private string fileNameDateFormat;
        private string filePrefix;
        private string fileSuffix;
        private string imageLogFilePathName;
        private int imageNumberMaximum;
        /// <summary>
        /// The constructor does not set this, so it starts at 0; BuildFileName then formats with
        /// "d0", which writes the frame number with no leading zeros.
        /// </summary>
        private int numberDigits;
        private int startingNumber;
        private bool useDateTimeFileNames;
        private bool useFileNameDate;
        private bool useTextFileSuffix;
        private bool useImageLogFileNames;
        #endregion
        #region public properties

        public bool ContinuousNumbering
        {
            get
            {
                return continuousNumbering;
            }
            set
            {
                continuousNumbering = value;
            }
        }

        public string DateTimeFileNameFormat
        {
            get
            {
                return dateTimeFileNameFormat;
            }
            set
            {
                dateTimeFileNameFormat = value;
            }
        }

        public string FileNameDateFormat
        {
            get
            {
                return fileNameDateFormat;
            }
            set
            {
                fileNameDateFormat = value;
            }
        }

        public string FilePrefix
        {
            get
            {
                return filePrefix;
            }
            set
            {
                filePrefix = value;
            }
        }

        public string FileSuffix
        {
            get
            {
                return fileSuffix;
            }
            set
            {
                fileSuffix = value;
            }
        }

        public string ImageLogFilePathName
        {
            get
            {
                return imageLogFilePathName;
            }
            set
            {
                imageLogFilePathName = value;
            }
        }

        public int NumberDigits
        {
            get
            {
                return numberDigits;
            }

            set
            {
                numberDigits = value;
                // Derived on every set as 10^digits - 1, so 4 digits give 9999 and 3 give 999;
                // until NumberDigits is set it stays 0.
                imageNumberMaximum = (int)Math.Pow(10, numberDigits) - 1;
            }
        }

        public int StartingNumber
        {
            get
            {
                return startingNumber;
            }
            set
            {
                startingNumber = value;
            }
        }

        public bool UseDateTimeFileNames
        {
            get
            {
                return useDateTimeFileNames;
            }
            set
            {
                useDateTimeFileNames = value;
            }
        }

        public bool UseFileNameDate
        {
            get
            {
                return useFileNameDate;
            }
            set
            {
                useFileNameDate = value;
            }
        }

        public bool UseImageLogFileNames
        {
            get
            {
                return useImageLogFileNames;
            }
            set
            {
                useImageLogFileNames = value;
            }
        }

        public bool UseTextFileSuffix
        {
            get
            {
                return useTextFileSuffix;
            }
            set
            {
                useTextFileSuffix = value;
            }
        }

        #endregion public properties

        public XMPOptions()
        {
            dateTimeFileNameFormat = "yyyy-MM-dd_HH-mm-ss";
            fileNameDateFormat = "yyyy-MM-dd_HH-mm-ss";
            filePrefix = "IMG_";
            fileSuffix = "";
            imageLogFilePathName = "";
            startingNumber = 1;
            useDateTimeFileNames = false;
            useFileNameDate = false;
            useTextFileSuffix = false;
            continuousNumbering = true;
        }

        /// <summary>
        /// Every field is a value type or a string, so the memberwise copy already shares no
        /// mutable state with the original.
        /// </summary>
        public object Clone()
        {
            XMPOptions x = (XMPOptions) this.MemberwiseClone();
            return x;
        }

        /// <summary>
        /// With useDateTimeFileNames, the name is only the current time formatted with
        /// fileNameDateFormat plus ".XMP"; prefix, suffix and frame number are ignored.
        /// </summary>
        public string BuildFileName(int currentFrame)
        {
            if (useDateTimeFileNames)
            {
                DateTime n = System.DateTime.Now;
                return (n.ToString(fileNameDateFormat) + ".XMP"); }

            // With neither suffix nor date, the digit count is spliced into the format: prefix
            // "IMG_", 4 digits and frame 12 give "IMG_0012.XMP". A frame with more digits than
            // that is written in full.
            if (!(useTextFileSuffix || useFileNameDate)) { return String.Format(filePrefix + "{0:d" + numberDigits + "}.XMP", currentFrame); }

            // Mixed form: prefix, then the current time if useFileNameDate, then either fileSuffix
            // exactly as set (no frame number and no ".XMP" added) or the padded frame followed by
            // ".XMP".
            string fn = filePrefix;
            if (useFileNameDate) { fn = fn + System.DateTime.Now.ToString(fileNameDateFormat); }
            if (useTextFileSuffix) { fn = fn + fileSuffix; }
            else 
            {
                fn = fn + String.Format("{0:d" + numberDigits + "}.XMP", currentFrame);
            }
            return fn;

        }

        #region Methods for XMP Files
        /// <summary>
        /// Builds a complete new sidecar. Values are formatted with InvariantCulture so the decimal
        /// separator is '.' on any system locale, e.g. aperture 5.6 is written as 5.6, never 5,6.
        /// Quality and ShootingMode are fixed text here; AEMode is only written when an existing
        /// file is updated. Returns false when the file cannot be written.
        /// </summary>
        private static bool newXmp(string pathName, ImageInfo imageInfo)
        {
            string comment1 = String.Format("      <lrt:Aperture>{0}</lrt:Aperture>", imageInfo.AvValue.ToString(CultureInfo.InvariantCulture));
            string comment2 = String.Format("      <lrt:ShutterSpeed>{0}</lrt:ShutterSpeed>", imageInfo.TvValue.ToString(CultureInfo.InvariantCulture));
            string comment3 = String.Format("      <lrt:Iso>{0}</lrt:Iso>", imageInfo.ISOValue.ToString(CultureInfo.InvariantCulture));

            StringBuilder fileText = new StringBuilder();

            // The packet wrapper and RDF header are fixed text; each lrt value goes on its own
            // line, which is the layout SaveXMPFile matches when it updates the file later.
            fileText.AppendLine("<?xpacket begin=\"\" id=\"W5M0MpCehiHzreSzNTczkc9d\"?>");
            fileText.AppendLine("<x:xmpmeta xmlns:x=\"adobe:ns:meta/\" x:xmptk=\"Adobe XMP Core 5.1.0-jc003\">");
            fileText.AppendLine("  <rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\">");
            fileText.AppendLine("    <rdf:Description rdf:about=\"\"");
            fileText.AppendLine("        xmlns:lrt=\"http://lrtimelapse.com/\">");
            fileText.AppendLine(comment1);
            fileText.AppendLine(comment2);
            fileText.AppendLine(comment3);
            fileText.AppendLine("      <lrt:Quality>RAW</lrt:Quality>");
            fileText.AppendLine("      <lrt:ShootingMode>Manual</lrt:ShootingMode>");
            fileText.AppendLine("    </rdf:Description>");
            fileText.AppendLine("  </rdf:RDF>");
            fileText.AppendLine("</x:xmpmeta>");
            fileText.AppendLine("<?xpacket end=\"w\"?>");

            try
            {
                FileInfo myFile = new FileInfo(pathName);
                // CreateText replaces any file already at pathName.
                using (StreamWriter sw = myFile.CreateText())
                {
                    sw.Write(fileText.ToString());
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        #endregion


        #region Methods for xmp files
        // Overwrite the xmp file; false when it cannot be written
        private static bool newXmp(string fileName, ArrayList fileContents)
        {
            try
            {
                // Deletes any existing file and writes each stored line back with WriteLine, so
                // every line ends with Environment.NewLine whatever line endings the original
                // used.
                FileInfo myFileInfo = new FileInfo(fileName);
                if (myFileInfo.Exists)
                {
                    myFileInfo.Delete();
                }
                myFileInfo = new FileInfo(fileName);
                using (StreamWriter sw = myFileInfo.CreateText())
                {
                    foreach (string line in fileContents)
                    {
                        sw.WriteLine(line);
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A missing file gets a full new sidecar; an existing one is read and only its exposure
        /// lines are replaced. Returns false when reading or writing the file fails, true otherwise.
        /// </summary>
        public static bool SaveXMPFile(ImageInfo imageInfo, string pathName)
        {
            // RawConv doesn't update the the xml file correctly so we need our own version that we can control.
            bool returnCondition = true;
            FileInfo fileInfo = new FileInfo(pathName);
            if (fileInfo.Exists == false)
            {
                return newXmp(pathName, imageInfo);
            }


            // Each value is prepared in two shapes because a sidecar may hold it as a child
            // element (<lrt:Iso>100</lrt:Iso>) or as an attribute (lrt:Iso="100").
            string avComment1 = String.Format("      <lrt:Aperture>{0}</lrt:Aperture>", imageInfo.AvValue.ToString(CultureInfo.InvariantCulture));
            string ssComment1 = String.Format("      <lrt:ShutterSpeed>{0}</lrt:ShutterSpeed>", imageInfo.TvValue.ToString(CultureInfo.InvariantCulture));
            string isoComment1 = String.Format("      <lrt:Iso>{0}</lrt:Iso>", imageInfo.ISOValue.ToString(CultureInfo.InvariantCulture));
            string modeComment1 = String.Format("      <lrt:ShootingMode>{0}</lrt:ShootingMode>", imageInfo.AEMode);

            string avComment2 = String.Format("      lrt:Aperture=\"{0}\"", imageInfo.AvValue.ToString(CultureInfo.InvariantCulture));
            string ssComment2 = String.Format("      lrt:ShutterSpeed=\"{0}\"", imageInfo.TvValue.ToString(CultureInfo.InvariantCulture));
            string isoComment2 = String.Format("      lrt:Iso=\"{0}\"", imageInfo.ISOValue.ToString(CultureInfo.InvariantCulture));
            string modeComment2 = String.Format("      lrt:ShootingMode=\"{0}\"", imageInfo.AEMode);

            System.Collections.ArrayList fileTextList = new System.Collections.ArrayList(); // a string of exactly what the text file will be

            string fileTextString;

            bool dirtyFlag = false;
            try
            {
                using (StreamReader streamReader = new StreamReader(pathName))
                {
                    // Matching is a substring test on whole lines. The element forms are tested
                    // before the attribute forms, and the first test that matches decides which
                    // single value the entire line, indentation included, is replaced with.
                    while ((fileTextString = streamReader.ReadLine()) != null)
                    {
                        if (fileTextString.Contains("<lrt:Aperture>"))
                        {
                            fileTextString = String.Copy(avComment1);
                            dirtyFlag = true;
                        }
                        else if (fileTextString.Contains("<lrt:ShutterSpeed>"))
                        {
                            fileTextString = String.Copy(ssComment1);
                            dirtyFlag = true;
                        }
                        else if (fileTextString.Contains("<lrt:Iso>"))
                        {
                            fileTextString = String.Copy(isoComment1);
                            dirtyFlag = true;
                        }
                        else if (fileTextString.Contains("<lrt:ShootingMode>"))
                        {
                            fileTextString = String.Copy(modeComment1);
                            dirtyFlag = true;
                        }
                        else if (fileTextString.Contains("lrt:Aperture="))
                        {
                            fileTextString = String.Copy(avComment2);
                            dirtyFlag = true;
                        }
                        else if (fileTextString.Contains("lrt:ShutterSpeed="))
                        {
                            fileTextString = String.Copy(ssComment2);
                            dirtyFlag = true;
                        }
                        else if (fileTextString.Contains("lrt:Iso="))
                        {
                            fileTextString = String.Copy(isoComment2);
                            dirtyFlag = true;
                        }
                        else if (fileTextString.Contains("lrt:ShootingMode="))
                        {
                            fileTextString = String.Copy(modeComment2);
                            dirtyFlag = true;
                        }
                        // Every line is kept, changed or not, so the rewrite reproduces the whole
                        // file with only the matched lines swapped.
                        fileTextList.Add(fileTextString); // save it in case we do need it
                    } // end of while
                }

                // Rewrites only when a known tag was found; a file without any lrt exposure lines
                // is left untouched.
                if (dirtyFlag)
                {
                    returnCondition = newXmp(pathName, fileTextList);
                }
            }
            catch (Exception)
            {
                returnCondition = false;
            }

            return returnCondition;
        }
        #endregion

        #region Methods for image log

        /// <summary>
        /// Marks the log file read-only, then deserializes it. On any failure, including a missing
        /// file, the default ImageLog is returned (FolderName "unnamed", empty list) instead of an
        /// exception.
        /// </summary>
        public static ImageLog LoadImageLog(string filePath)
        {
            ImageLog imageLog = new ImageLog();
            FileStream fs = null;
            try
            {
                // let's see if we have read only or can change the attributes
                bool readOnlyFlag = (System.IO.File.GetAttributes(filePath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly ? true : false;
                if (!readOnlyFlag && File.Exists(filePath))
                {
                    // Adds ReadOnly to the attributes the file already has; nothing here clears
                    // the flag again afterwards. A folder, as the path box passes while a path is
                    // typed, is left as it is.
                    System.IO.File.SetAttributes(filePath, System.IO.File.GetAttributes(filePath) | System.IO.FileAttributes.ReadOnly);
                }
                
                fs = File.OpenRead(filePath);
                XmlSerializer xs = new XmlSerializer(typeof(ImageLog), nameSpace);
                // Only the list field is stored in the file; every other ImageLog member is
                // XmlIgnore and keeps the parameterless constructor's defaults, such as lineNumber
                // 1 and the current time.
                imageLog = (ImageLog)xs.Deserialize(fs);
            }
            catch (Exception)
            {
                // do nothing
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                }
            }
            return imageLog;
        }
        #endregion

        #region XMP ImageInfo class

        /// <summary>
        /// One captured image's record as held in the image log. The stop properties compute their
        /// values in their getters from TvValue, AvValue, ISOValue and NdFilter. They also have
        /// setters, so XmlSerializer writes them out and reads them back, but a value read back
        /// lands in a field the getter never reads, so the getter always recomputes.
        /// </summary>
        [Serializable]
        public class ImageInfo
        {
            #region private members ---------------
            /// <summary>
            /// Not serialized directly; the TimeShutterReleased property carries its time of day to
            /// and from XML.
            /// </summary>
            [XmlIgnore]
            public DateTime timeShutterReleaseSent;
            [XmlIgnore]
            public DateTime timeDownloadCompleted;
            private double tEV;
            private double sun;
            private double scene;
            private double sceneStop;
            private double sunExposure;
            private double sceneLuminance;
            private double measuredTv;
            private double ssLag;
            private double actualTv;
            private double keyframeLuminance;
            private double keyframeTv;
            private string tvString;
            private string avString;
            private string isoString;
            private string expCompString;
            private string whiteBalanceString;
            private double expCompValue;
            private double colorTemp;
            private int interleaveIndex;
            private int imageNumber;
            private string file_Name;
            private string aeMode;

            private double tvValue;
            private double avValue;
            private double isoValue;
            private double meanLuminance;
            private double tvStop;
            private double avStop;
            private double isoStop;
            private double exposureValue;
            private double ndFilter;
            private double timeShutterReleased_ms;
            private double maxValue;
            private double maxred;
            private double maxgreen;
            private double maxblue;
            private double timeLapse_Interval_ms;
            private double download_Interval_ms;
            private double captureTimeMs;
            private UInt64 freeMemory_au;
            #endregion ------------------end of private members -----------------------------
            #region public properties --------------------
            public int ImageNumber
            {
                get { return imageNumber; }
                set { imageNumber = value; }
            }

            public string fileName
            {
                get { return file_Name; }
                set { file_Name = value; }
            }

            public string AEMode
            {
                get { return aeMode; }
                set { aeMode = value; }
            }

            public double TvValue
            {
                get { return tvValue; }
                set { tvValue = value; }
            }

            public double AvValue
            {
                get { return avValue; }
                set { avValue = value; }
            }

            public double ISOValue
            {
                get { return isoValue; }
                set { isoValue = value; }
            }

            public double MeanLuminance
            {
                get { return meanLuminance; }
                set { meanLuminance = value; }
            }

            /// <summary>
            /// Stops relative to 1/100 s, computed as log2(Tv) - log2(0.01): Tv 0.01 gives 0, Tv
            /// 0.04 gives 2, Tv 1 gives about 6.64. A Tv of 0 gives negative infinity.
            /// </summary>
            public double TvStop
            {
                get
                {
                    return Math.Log(TvValue, 2) - Math.Log(0.01, 2);
                }
                set
                {
                    tvStop = value;
                }
            }

            /// <summary>
            /// Log base sqrt(2) of 16 minus that of the f-number, i.e. stops wider than f/16: f/16
            /// gives 0, f/8 gives 8 - 6 = 2, f/4 gives 4.
            /// </summary>
            public double AvStop
            {
                get
                {
                    return (Math.Log(16, Math.Sqrt(2)) - Math.Log(AvValue, Math.Sqrt(2)));
                }
                set
                {
                    avStop = value;
                }
            }

            /// <summary>
            /// Stops above ISO 100: ISO 100 gives 0, ISO 400 gives 2, ISO 50 gives -1.
            /// </summary>
            public double ISOStop
            {
                get
                {
                    return (Math.Log(ISOValue, 2) - Math.Log(100, 2));
                }
                set
                {
                    isoStop = value;
                }
            }

            /// <summary>
            /// XmlIgnore, so it is never in the file. It is the sum of the three stops: 1/25 s at
            /// f/8 and ISO 400 gives 2 + 2 + 2 = 6.
            /// </summary>
            [XmlIgnore]
            public double ExposureStop
            {
                get
                {
                    return (TvStop + AvStop + ISOStop);
                }
                set
                {
                    exposureValue = value;
                }
            }

            /// <summary>
            /// The setter stores the magnitude, so -3 and 3 both record a 3-stop filter.
            /// </summary>
            public double NdFilter
            {
                get
                {
                    return ndFilter;
                }
                set
                {
                    ndFilter = Math.Abs(value);
                }
            }

            /// <summary>
            /// ExposureStop minus the filter's stops: the 6-stop example above with a 3-stop filter
            /// gives 3.
            /// </summary>
            public double TEV
            {
                get
                {
                    return (TvStop + AvStop + ISOStop - Math.Abs(ndFilter));
                }
                set
                {
                    tEV = value;
                }
            }

            public double SunAngle
            {
                get
                {
                    return sun;
                }
                set
                {
                    sun = value;
                }
            }

            #region luminance, tv values for deflicker
            public double TvValueActual
            {
                get
                {
                    return actualTv;
                }
                set
                {
                    actualTv = value;
                }
            }

            public double TvValueMeasured
            {
                get
                {
                    return measuredTv;
                }
                set
                {
                    measuredTv = value;
                }
            }

            public double TvLagMeasured
            {
                get
                {
                    return ssLag;
                }
                set
                {
                    ssLag = value;
                }
            }

            /// <summary>
            /// Mean luminance scaled against 128 and divided by 2^TEV: luminance 128 at TEV 0 gives
            /// 1, and luminance 64 at TEV 1 gives 64 / 128 / 2 = 0.25.
            /// </summary>
            public double Scene
            {
                get
                {

                    return MeanLuminance / 128 / Math.Pow(2, TEV);
                }
                set
                {
                    scene = value;
                }
            }

            /// <summary>
            /// log2 of Scene, so 0.25 gives -2 and 1 gives 0; a mean luminance of 0 gives negative
            /// infinity.
            /// </summary>
            public double SceneStop
            {
                get
                {
                    return Math.Log(Scene, 2);
                }
                set
                {
                    sceneStop = value;
                }
            }

            public double SunExposure
            {
                get
                {
                    return sunExposure;
                }
                set
                {
                    sunExposure = value;
                }
            }

            public double SceneLuminance
            {
                get
                {
                    return sceneLuminance;
                }
                set
                {
                    sceneLuminance = value;
                }
            }

            public double RampLuminance
            {
                get
                {
                    return keyframeLuminance;
                }
                set
                {
                    keyframeLuminance = value;
                }
            }

            public double RampTv
            {
                get
                {
                    return keyframeTv;
                }
                set
                {
                    keyframeTv = value;
                }
            }
            #endregion

            #region strings in XML file
            // Strings now have the same names as the XML tag without the prefix
            public string Tv
            {
                get
                {
                    return tvString;
                }
                set
                {
                    tvString = value;
                }
            }

            public string Av
            {
                get
                {
                    return avString;
                }
                set
                {
                    avString = value;
                }
            }

            public string ISO
            {
                get
                {
                    return isoString;
                }
                set
                {
                    isoString = value;
                }
            }

            public string ExpComp
            {
                get
                {
                    return expCompString;
                }
                set
                {
                    expCompString = value;
                }
            }

            public string WB
            {
                get
                {
                    return whiteBalanceString;
                }
                set
                {
                    whiteBalanceString = value;
                }
            }

            public double ColorTemp
            {
                get { return colorTemp; }
                set { colorTemp = value; }
            }

            public double ExpCompValue
            {
                get { return expCompValue; }
                set { expCompValue = value; }
            }

            #endregion
            // 12/11/2005 Added InterleaveIndex to the image log
            public int InterleaveIndex
            {
                get { return interleaveIndex; }
                set { interleaveIndex = value; }
            }

            // 12/11/2005 Added TimeShutterReleased in order to compute the interleaved
            // timing correctly.
            [XmlElement("TimeShutterReleased")]
            public string TimeShutterReleased
            {
                // Written as HH:mm:ss, so milliseconds and the date are dropped: a release at
                // 01:02:03.450 is stored as 01:02:03.
                get { return timeShutterReleaseSent.ToString("HH:mm:ss"); }
                set
                {
                    // The stored text is parsed as a TimeSpan and its ticks become the DateTime,
                    // giving that time of day on DateTime's minimum date; text that TimeSpan.Parse
                    // rejects throws and fails the whole load.
                    TimeSpan ts = TimeSpan.Parse(value);
                    timeShutterReleaseSent = new DateTime((long)(ts.TotalMilliseconds * TimeSpan.TicksPerMillisecond));
                }
            }
            // 01/08/2006 Added multiple image statisics to the XMP file

            public double MaxValue
            {
                get { return maxValue; }
                set { maxValue = value; }
            }

            public double MaxRed
            {
                get { return maxred; }
                set { maxred = value; }
            }

            public double MaxGreen
            {
                get { return maxgreen; }
                set { maxgreen = value; }
            }

            public double MaxBlue
            {
                get { return maxblue; }
                set { maxblue = value; }
            }

            /// <summary>
            /// The _ms properties are XmlIgnore, and each value reaches the file only through its
            /// _Sec twin, which converts by 1000: 2500 ms is written as 2.5 and read back as 2500.
            /// Capture, time-lapse interval and download interval follow the same pattern.
            /// </summary>
            [XmlIgnore]
            public double Time_Released_ms
            {
                get { return timeShutterReleased_ms; }
                set { timeShutterReleased_ms = value; }
            }

            public double Time_Released_Sec
            {
                get { return timeShutterReleased_ms / 1000; }
                set { timeShutterReleased_ms = value * 1000; }
            }

            [XmlIgnore]
            public double Capture_time_ms
            {
                get { return captureTimeMs; }
                set { captureTimeMs = value; }
            }

            public double Capture_time_Sec
            {
                get { return captureTimeMs / 1000; }
                set { captureTimeMs = value * 1000; }
            }

            [XmlIgnore]
            public double TimeLapse_Interval_ms
            {
                get { return timeLapse_Interval_ms; }
                set { timeLapse_Interval_ms = value; }
            }

            public double TimeLapse_Interval_Sec
            {
                get { return timeLapse_Interval_ms / 1000; }
                set { timeLapse_Interval_ms = value * 1000; }
            }

            [XmlIgnore]
            public double Download_Interval_ms
            {
                get { return download_Interval_ms; }
                set { download_Interval_ms = value; }
            }

            public double Download_Interval_Sec
            {
                get { return download_Interval_ms / 1000; }
                set { download_Interval_ms = value * 1000; }
            }

            /// <summary>
            /// XmlIgnore with no seconds twin, so free memory is never kept in the file.
            /// </summary>
            [XmlIgnore]
            public ulong FreeMemory
            {
                get { return freeMemory_au; }
                set { freeMemory_au = value; }
            }

            /// <summary>
            /// aeMode starts as "Auto"; SaveXMPFile writes this string as the ShootingMode when it
            /// updates an existing sidecar.
            /// </summary>
            public ImageInfo()
            {
                fileName = "";
                InterleaveIndex = 0;
                imageNumber = 0;
                Tv = "";
                SunAngle = 0;
                aeMode = "Auto";
            }

            #endregion public properties

        } // end of imageInfo
        #endregion XMPImageInfo class definition
        #region XMP Image Log class
        //----------------------------- Image Log Class -------------------------------
        // 2006.02.09 Added code to handle a default folder property instead of explicitly
        // working with the image log FolderName

        public class ImageLog
        {
            /// <summary>
            /// Backs the FolderName property and holds the folder passed to the constructor.
            /// </summary>
            private string fileName;
            private string defaultFolder;
            /// <summary>
            /// The only member written to or read from the log file; each entry must be an
            /// ImageInfo, or XmlSerializer throws.
            /// </summary>
            [XmlArrayItem(typeof(ImageInfo))]
            public ArrayList list;     // this is the meat of the image log
            [XmlIgnore]
            public string DefaultFolder
            {
                get { return defaultFolder; }
                set { defaultFolder = value; }
            }
            [XmlIgnore]
            public string FolderName
            {
                get { return fileName; }
                set { fileName = value;   }
            }
            [XmlIgnore]
            public int lineNumber;     // pointer used to make several global in this class
            [XmlIgnore]
            public DateTime startTime;
            [XmlIgnore]
            public DateTime previousRelease;
            [XmlIgnore]
            public DateTime previousDownload;
            [XmlIgnore]
            public bool ReadOnly;

            private void initImageLog(string folder)
            {
                // A null folder becomes an empty name; the three timestamps all start at the
                // moment of construction.
                if (folder == null) { folder = ""; }
                FolderName = String.Copy(folder);
                lineNumber = 1; // this keeps track of the position within the image log
                list = new ArrayList();
                startTime = System.DateTime.Now; // set the default to the current time
                previousRelease = System.DateTime.Now;
                previousDownload = System.DateTime.Now;
                ReadOnly = false;
            }

            /// <summary>
            /// XmlSerializer also uses this constructor when LoadImageLog reads a file, so a loaded
            /// log has FolderName "unnamed" unless the caller sets it.
            /// </summary>
            public ImageLog()
            {
                initImageLog("unnamed");
            }

            public ImageLog(string folder)
            {
                initImageLog(folder);
            }

        } // end of class ImageLog

        #endregion XMP Image Log class
    } // end of class XMPOptions
    #endregion
} // end of namespace Options
