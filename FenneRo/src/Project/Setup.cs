/*
 * The settings of one project: input and output folders and file types, output options, the
 * correction switches and the histogram display choices. It is stored inside the project file, so
 * every member is a public read/write property.
 */
using System;
using System.Drawing;

namespace Project
{
    [Serializable]
    public class Setup : ICloneable
    {
        public string SourceFolder { get; set; }
        public string DestFolder { get; set; }
        public string FileExtension { get; set; }
        public string OutputExtension { get; set; }
        public string FilePrefix { get; set; }
        public long JpegQuality { get; set; }
        public int NumberDigits { get; set; }
        public double ClipFeatherFactor { get; set; }
        /// <summary>Running peak of the histogram counts, used to scale the histogram.</summary>
        public ulong PeakColorCount { get; set; }
        /// <summary>Analysis subrectangle in fractions of the image.</summary>
        public RectangleF SubRectF { get; set; }

        public bool OverwriteExistingOutputFiles { get; set; }
        public bool Rename { get; set; }
        public bool OverlayDateTime { get; set; }
        public bool OverlaySettings { get; set; }
        public bool OverlayHistogram { get; set; }
        public bool CreateOutputRootNodeSubfolder { get; set; }
        public bool UseSubRect { get; set; }
        public bool FavorBrighter { get; set; }
        public bool UseNonlinear { get; set; }
        public bool UseShift { get; set; }
        public bool UseClipFeather { get; set; }
        public bool UseLut { get; set; }
        public bool ShowRedHistogram { get; set; }
        public bool ShowGreenHistogram { get; set; }
        public bool ShowBlueHistogram { get; set; }
        public bool ShowInputHistogram { get; set; }
        public bool ShowOutputHistogram { get; set; }
        public bool AutoScaleHistogram { get; set; }
        public bool ZoomLuminance { get; set; }

        /// <summary>True when the date or the settings are drawn over the output.</summary>
        public bool OverlayInfo
        {
            get { return OverlayDateTime || OverlaySettings; }
        }

        public Setup()
        {
            SourceFolder = "";
            DestFolder = "";
            FileExtension = ".jpg";
            OutputExtension = ".jpg";
            FilePrefix = "IMG_";
            NumberDigits = 4;
            ClipFeatherFactor = 95;
            ShowInputHistogram = true;
            ShowOutputHistogram = true;
            // Linear and shift correction change pixels only through the lookup table.
            UseLut = true;
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
