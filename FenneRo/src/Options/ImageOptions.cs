/*
 * Image and preview options kept in the options file: preview frame rate and width, the preview
 * cache's capacity, the most images one scan lists, and two display switches.
 */
using System;

namespace Options
{
    [Serializable()]
    public class ImageOptions : ICloneable
    {
        public int PreviewFrameRate { get; set; }
        public int PreviewWidth { get; set; }
        public int PreviewMaxImageCount { get; set; }
        public int MaxImageCount { get; set; }
        public bool OverlayCameraSettings { get; set; }
        public bool DisplayHistogramCorrectionCurve { get; set; }

        public ImageOptions()
        {
            PreviewFrameRate = 30;
            PreviewWidth = 320;
            PreviewMaxImageCount = 100;
            MaxImageCount = 2000;
        }

        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
