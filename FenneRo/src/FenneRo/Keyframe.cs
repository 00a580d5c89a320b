/*
 * Holds the luminance values, standard deviations, method, smoothing span and status flags of one
 * smoothing keyframe as plain value-type fields behind trivial properties. Because every field is
 * a value type, the memberwise copy made by Clone shares nothing with the original.
 */
using System;

namespace FenneRo
{
    [Serializable()]
    public class Keyframe : ICloneable
    {
  
        /// <summary>
        /// The underlying type is uint, so the stored values start at zero for SMOOTHING and follow
        /// declaration order.
        /// </summary>
        public enum DeflickerMethod : uint { SMOOTHING, LINEAR, NOCHANGE, SHIFT };
       

        int frameIndex;
        double inputLuminance;
        double outputLuminance;
        DeflickerMethod method;
        double desiredLuminance;
        double keyframeLuminance;
        int numberSmoothingFrames;
        bool active;
        bool changed;
        bool validPreview;
        int  previewWidth;
        public double InputStdDev;
        public double OutputStdDev;
        public double DesiredStdDev;
        public double KeyframeStdDev;

        /// <summary>
        /// Both constructors go through here, so every new keyframe starts with FrameIndex -1 and
        /// all flags cleared; changing a default here changes it for both.
        /// </summary>
        private void Init()
        {
            FrameIndex = -1;
            this.inputLuminance = 128.0;
            this.desiredLuminance = 128.0;
            this.keyframeLuminance = 128.0;
            InputStdDev = DesiredStdDev = KeyframeStdDev = OutputStdDev = 0.0;

            method = DeflickerMethod.SMOOTHING;
            this.numberSmoothingFrames = 30;
            active = false;
            changed = false;
            this.outputLuminance = 5.0;
            validPreview = false;
            previewWidth = 0;
        }

        public Keyframe()
        {
            Init();
        }

        /// <summary>
        /// Seeds both input and keyframe luminance with d, while desired luminance keeps the 128
        /// default. Keyframe(90) gives inp 90, key 90 and des 128.
        /// </summary>
        public Keyframe(double d)
        {
            Init();
            this.inputLuminance = d;
            this.keyframeLuminance = d;
        }

        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        public bool Changed
        {
            get { return changed; }
            set { changed = value; }
        }

        public double DesiredLuminance
        {
            get { return desiredLuminance; }
            set { desiredLuminance = value; }
        }

        public int FrameIndex
        {
            get { return frameIndex; }
            set { frameIndex = value; }
        }

        public double InputLuminance
        {
            get { return inputLuminance; }
            set { inputLuminance = value; }
        }

       
        public double KeyframeLuminance
        {
            get { return keyframeLuminance; }
            set { keyframeLuminance = value; }
        }

        public DeflickerMethod Method
        {
            get { return method; }
            set { method = value; }
        }

        public int NumberSmoothingFrames
        {
            get { return numberSmoothingFrames; }
            set { numberSmoothingFrames = value; }
        }

        public double OutputLuminance
        {
            get { return outputLuminance; }
            set { outputLuminance = value; }
        }

        public int PreviewWidth
        {
            get { return previewWidth; }
            set { previewWidth = value; }
        }

        public bool ValidPreview
        {
            get { return validPreview; }
            set { validPreview = value; }
        }

        public object Clone()
        {
            Keyframe copy = (Keyframe)this.MemberwiseClone();
            return copy;
        }

        /// <summary>
        /// Shows the smoothing span and three luminances with two decimals in the current culture's
        /// number format. A default keyframe prints as "KF num=30, inp=128.00, des=128.00,
        /// key=128.00".
        /// </summary>
        public override string ToString()
        {
            string s = "KF num={0}, inp={1:n2}, des={2:n2}, key={3:n2}";
            return string.Format(s,numberSmoothingFrames, inputLuminance, desiredLuminance, keyframeLuminance);
        }
    }
}
