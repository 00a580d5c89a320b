namespace OptionsUi
{
    partial class ImageOptionsControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Windows Form Designer generated code
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.numericUpDownPreviewFrameRate = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownPreviewWidth = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownPreviewMaxImageCount = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownMaxImageCount = new System.Windows.Forms.NumericUpDown();
            this.checkBoxOverlayCameraSettings = new System.Windows.Forms.CheckBox();
            this.checkBoxDisplayHistogramCorrectionCurve = new System.Windows.Forms.CheckBox();
            this.labelPreviewFrameRate = new System.Windows.Forms.Label();
            this.labelPreviewWidth = new System.Windows.Forms.Label();
            this.labelPreviewMaxImageCount = new System.Windows.Forms.Label();
            this.labelMaxImageCount = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.labelPreviewFrameRate);
            this.panel1.Controls.Add(this.numericUpDownPreviewFrameRate);
            this.panel1.Controls.Add(this.labelPreviewWidth);
            this.panel1.Controls.Add(this.numericUpDownPreviewWidth);
            this.panel1.Controls.Add(this.labelPreviewMaxImageCount);
            this.panel1.Controls.Add(this.numericUpDownPreviewMaxImageCount);
            this.panel1.Controls.Add(this.labelMaxImageCount);
            this.panel1.Controls.Add(this.numericUpDownMaxImageCount);
            this.panel1.Controls.Add(this.checkBoxOverlayCameraSettings);
            this.panel1.Controls.Add(this.checkBoxDisplayHistogramCorrectionCurve);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Name = "panel1";
            // 
            // labelPreviewFrameRate
            // 
            this.labelPreviewFrameRate.AutoSize = true;
            this.labelPreviewFrameRate.Location = new System.Drawing.Point(6, 12);
            this.labelPreviewFrameRate.Name = "labelPreviewFrameRate";
            this.labelPreviewFrameRate.Text = "Preview frame rate (frames per second)";
            // 
            // numericUpDownPreviewFrameRate
            // 
            this.numericUpDownPreviewFrameRate.Location = new System.Drawing.Point(260, 10);
            this.numericUpDownPreviewFrameRate.Name = "numericUpDownPreviewFrameRate";
            this.numericUpDownPreviewFrameRate.Minimum = 1;
            this.numericUpDownPreviewFrameRate.Maximum = 60;
            this.numericUpDownPreviewFrameRate.Size = new System.Drawing.Size(70, 20);
            // 
            // labelPreviewWidth
            // 
            this.labelPreviewWidth.AutoSize = true;
            this.labelPreviewWidth.Location = new System.Drawing.Point(6, 42);
            this.labelPreviewWidth.Name = "labelPreviewWidth";
            this.labelPreviewWidth.Text = "Preview width (pixels)";
            // 
            // numericUpDownPreviewWidth
            // 
            this.numericUpDownPreviewWidth.Location = new System.Drawing.Point(260, 40);
            this.numericUpDownPreviewWidth.Name = "numericUpDownPreviewWidth";
            this.numericUpDownPreviewWidth.Minimum = 160;
            this.numericUpDownPreviewWidth.Maximum = 1920;
            this.numericUpDownPreviewWidth.Size = new System.Drawing.Size(70, 20);
            // 
            // labelPreviewMaxImageCount
            // 
            this.labelPreviewMaxImageCount.AutoSize = true;
            this.labelPreviewMaxImageCount.Location = new System.Drawing.Point(6, 72);
            this.labelPreviewMaxImageCount.Name = "labelPreviewMaxImageCount";
            this.labelPreviewMaxImageCount.Text = "Previews kept in memory";
            // 
            // numericUpDownPreviewMaxImageCount
            // 
            this.numericUpDownPreviewMaxImageCount.Location = new System.Drawing.Point(260, 70);
            this.numericUpDownPreviewMaxImageCount.Name = "numericUpDownPreviewMaxImageCount";
            this.numericUpDownPreviewMaxImageCount.Minimum = 3;
            this.numericUpDownPreviewMaxImageCount.Maximum = 10000;
            this.numericUpDownPreviewMaxImageCount.Size = new System.Drawing.Size(70, 20);
            // 
            // labelMaxImageCount
            // 
            this.labelMaxImageCount.AutoSize = true;
            this.labelMaxImageCount.Location = new System.Drawing.Point(6, 102);
            this.labelMaxImageCount.Name = "labelMaxImageCount";
            this.labelMaxImageCount.Text = "Most images in one folder";
            // 
            // numericUpDownMaxImageCount
            // 
            this.numericUpDownMaxImageCount.Location = new System.Drawing.Point(260, 100);
            this.numericUpDownMaxImageCount.Name = "numericUpDownMaxImageCount";
            this.numericUpDownMaxImageCount.Minimum = 1;
            this.numericUpDownMaxImageCount.Maximum = 100000;
            this.numericUpDownMaxImageCount.Size = new System.Drawing.Size(70, 20);
            // 
            // checkBoxOverlayCameraSettings
            // 
            this.checkBoxOverlayCameraSettings.AutoSize = true;
            this.checkBoxOverlayCameraSettings.Location = new System.Drawing.Point(9, 132);
            this.checkBoxOverlayCameraSettings.Name = "checkBoxOverlayCameraSettings";
            this.checkBoxOverlayCameraSettings.Text = "Overlay camera settings on new projects";
            // 
            // checkBoxDisplayHistogramCorrectionCurve
            // 
            this.checkBoxDisplayHistogramCorrectionCurve.AutoSize = true;
            this.checkBoxDisplayHistogramCorrectionCurve.Location = new System.Drawing.Point(9, 158);
            this.checkBoxDisplayHistogramCorrectionCurve.Name = "checkBoxDisplayHistogramCorrectionCurve";
            this.checkBoxDisplayHistogramCorrectionCurve.Text = "Display the histogram correction curve";
            // 
            // ImageOptionsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "ImageOptionsControl";
            this.Size = new System.Drawing.Size(390, 245);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.NumericUpDown numericUpDownPreviewFrameRate;
        private System.Windows.Forms.NumericUpDown numericUpDownPreviewWidth;
        private System.Windows.Forms.NumericUpDown numericUpDownPreviewMaxImageCount;
        private System.Windows.Forms.NumericUpDown numericUpDownMaxImageCount;
        private System.Windows.Forms.CheckBox checkBoxOverlayCameraSettings;
        private System.Windows.Forms.CheckBox checkBoxDisplayHistogramCorrectionCurve;
        private System.Windows.Forms.Label labelPreviewFrameRate;
        private System.Windows.Forms.Label labelPreviewWidth;
        private System.Windows.Forms.Label labelPreviewMaxImageCount;
        private System.Windows.Forms.Label labelMaxImageCount;
    }
}
