/*
 * Shows an image-options object in the panel's controls and copies the user's edits back into it.
 * The Options setter stores the object and fills every control; the getter writes the control
 * values into that same object and returns it.
 */
using System;
using System.Windows.Forms;

namespace OptionsUi
{
    public partial class ImageOptionsControl : UserControl
    {
        /// <summary>
        /// The object last passed to the Options setter; the setter must run before the getter.
        /// </summary>
        private Options.ImageOptions options;

        public ImageOptionsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The image options shown in the controls.
        /// </summary>
        public Options.ImageOptions Options
        {
            get
            {
                this.options.PreviewFrameRate = (int)this.numericUpDownPreviewFrameRate.Value;
                this.options.PreviewWidth = (int)this.numericUpDownPreviewWidth.Value;
                this.options.PreviewMaxImageCount = (int)this.numericUpDownPreviewMaxImageCount.Value;
                this.options.MaxImageCount = (int)this.numericUpDownMaxImageCount.Value;
                this.options.OverlayCameraSettings = this.checkBoxOverlayCameraSettings.Checked;
                this.options.DisplayHistogramCorrectionCurve = this.checkBoxDisplayHistogramCorrectionCurve.Checked;
                return options;
            }
            set
            {
                this.options = value;
                // Out-of-range values are clamped, since assigning them to a NumericUpDown throws.
                this.numericUpDownPreviewFrameRate.Value = Clamp(options.PreviewFrameRate, this.numericUpDownPreviewFrameRate);
                this.numericUpDownPreviewWidth.Value = Clamp(options.PreviewWidth, this.numericUpDownPreviewWidth);
                this.numericUpDownPreviewMaxImageCount.Value = Clamp(options.PreviewMaxImageCount, this.numericUpDownPreviewMaxImageCount);
                this.numericUpDownMaxImageCount.Value = Clamp(options.MaxImageCount, this.numericUpDownMaxImageCount);
                this.checkBoxOverlayCameraSettings.Checked = options.OverlayCameraSettings;
                this.checkBoxDisplayHistogramCorrectionCurve.Checked = options.DisplayHistogramCorrectionCurve;
            }
        }

        /// <summary>
        /// The embedded panel holding every control.
        /// </summary>
        public Panel Panel
        {
            get { return this.panel1; }
        }

        private static decimal Clamp(decimal value, NumericUpDown control)
        {
            return Math.Min(Math.Max(value, control.Minimum), control.Maximum);
        }
    }
}
