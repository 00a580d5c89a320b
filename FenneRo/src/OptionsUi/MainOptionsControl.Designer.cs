namespace OptionsUi
{
    partial class MainOptionsControl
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
            this.label2 = new System.Windows.Forms.Label();
            this.buttonBrowseSource = new System.Windows.Forms.Button();
            this.textBoxDefaultInputFolder = new System.Windows.Forms.TextBox();
            this.checkBoxAllowFileOverwrite = new System.Windows.Forms.CheckBox();
            this.checkBoxAllowDelete = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonBrowseOutput = new System.Windows.Forms.Button();
            this.textBoxDefaultOutputFolder = new System.Windows.Forms.TextBox();
            this.checkBoxLoadMostRecentProject = new System.Windows.Forms.CheckBox();
            this.labelDefaultProjectDirectory = new System.Windows.Forms.Label();
            this.labelNumberOfRecentProjects = new System.Windows.Forms.Label();
            this.buttonBrowse = new System.Windows.Forms.Button();
            this.numericUpDownNumberRecentProjectsMax = new System.Windows.Forms.NumericUpDown();
            this.textBoxDefaultProjectDirectory = new System.Windows.Forms.TextBox();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBoxOutputType = new System.Windows.Forms.ComboBox();
            this.numericUpDownJpegQuality = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownNumberRecentProjectsMax)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownJpegQuality)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.comboBoxOutputType);
            this.panel1.Controls.Add(this.numericUpDownJpegQuality);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.buttonBrowseSource);
            this.panel1.Controls.Add(this.textBoxDefaultInputFolder);
            this.panel1.Controls.Add(this.checkBoxAllowFileOverwrite);
            this.panel1.Controls.Add(this.checkBoxAllowDelete);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.buttonBrowseOutput);
            this.panel1.Controls.Add(this.textBoxDefaultOutputFolder);
            this.panel1.Controls.Add(this.checkBoxLoadMostRecentProject);
            this.panel1.Controls.Add(this.labelDefaultProjectDirectory);
            this.panel1.Controls.Add(this.labelNumberOfRecentProjects);
            this.panel1.Controls.Add(this.buttonBrowse);
            this.panel1.Controls.Add(this.numericUpDownNumberRecentProjectsMax);
            this.panel1.Controls.Add(this.textBoxDefaultProjectDirectory);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(390, 245);
            this.panel1.TabIndex = 7;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 76);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(96, 13);
            this.label2.TabIndex = 13;
            this.label2.Text = "Default input folder";
            // 
            // buttonBrowseSource
            // 
            this.buttonBrowseSource.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBrowseSource.Location = new System.Drawing.Point(316, 89);
            this.buttonBrowseSource.Name = "buttonBrowseSource";
            this.buttonBrowseSource.Size = new System.Drawing.Size(71, 23);
            this.buttonBrowseSource.TabIndex = 15;
            this.buttonBrowseSource.Text = "Browse...";
            this.buttonBrowseSource.UseVisualStyleBackColor = true;
            this.buttonBrowseSource.Click += new System.EventHandler(this.buttonBrowseSource_Click);
            // 
            // textBoxDefaultInputFolder
            // 
            this.textBoxDefaultInputFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxDefaultInputFolder.Location = new System.Drawing.Point(6, 92);
            this.textBoxDefaultInputFolder.Name = "textBoxDefaultInputFolder";
            this.textBoxDefaultInputFolder.Size = new System.Drawing.Size(304, 20);
            this.textBoxDefaultInputFolder.TabIndex = 14;
            // 
            // checkBoxAllowFileOverwrite
            // 
            this.checkBoxAllowFileOverwrite.AutoSize = true;
            this.checkBoxAllowFileOverwrite.Location = new System.Drawing.Point(6, 167);
            this.checkBoxAllowFileOverwrite.Name = "checkBoxAllowFileOverwrite";
            this.checkBoxAllowFileOverwrite.Size = new System.Drawing.Size(113, 17);
            this.checkBoxAllowFileOverwrite.TabIndex = 12;
            this.checkBoxAllowFileOverwrite.Text = "Allow file overwrite";
            this.checkBoxAllowFileOverwrite.UseVisualStyleBackColor = true;
            // 
            // checkBoxAllowDelete
            // 
            this.checkBoxAllowDelete.AutoSize = true;
            this.checkBoxAllowDelete.Location = new System.Drawing.Point(125, 167);
            this.checkBoxAllowDelete.Name = "checkBoxAllowDelete";
            this.checkBoxAllowDelete.Size = new System.Drawing.Size(99, 17);
            this.checkBoxAllowDelete.TabIndex = 11;
            this.checkBoxAllowDelete.Text = "Allow file delete";
            this.checkBoxAllowDelete.UseVisualStyleBackColor = true;
            this.checkBoxAllowDelete.Visible = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 125);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(103, 13);
            this.label1.TabIndex = 8;
            this.label1.Text = "Default output folder";
            // 
            // buttonBrowseOutput
            // 
            this.buttonBrowseOutput.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBrowseOutput.Location = new System.Drawing.Point(316, 138);
            this.buttonBrowseOutput.Name = "buttonBrowseOutput";
            this.buttonBrowseOutput.Size = new System.Drawing.Size(71, 23);
            this.buttonBrowseOutput.TabIndex = 10;
            this.buttonBrowseOutput.Text = "Browse...";
            this.buttonBrowseOutput.UseVisualStyleBackColor = true;
            this.buttonBrowseOutput.Click += new System.EventHandler(this.buttonBrowseOutput_Click);
            // 
            // textBoxDefaultOutputFolder
            // 
            this.textBoxDefaultOutputFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxDefaultOutputFolder.Location = new System.Drawing.Point(6, 141);
            this.textBoxDefaultOutputFolder.Name = "textBoxDefaultOutputFolder";
            this.textBoxDefaultOutputFolder.Size = new System.Drawing.Size(304, 20);
            this.textBoxDefaultOutputFolder.TabIndex = 9;
            // 
            // checkBoxLoadMostRecentProject
            // 
            this.checkBoxLoadMostRecentProject.AutoSize = true;
            this.checkBoxLoadMostRecentProject.Location = new System.Drawing.Point(6, 46);
            this.checkBoxLoadMostRecentProject.Name = "checkBoxLoadMostRecentProject";
            this.checkBoxLoadMostRecentProject.Size = new System.Drawing.Size(193, 17);
            this.checkBoxLoadMostRecentProject.TabIndex = 7;
            this.checkBoxLoadMostRecentProject.Text = "Load most recent project on startup";
            this.checkBoxLoadMostRecentProject.UseVisualStyleBackColor = true;
            // 
            // labelDefaultProjectDirectory
            // 
            this.labelDefaultProjectDirectory.AutoSize = true;
            this.labelDefaultProjectDirectory.Location = new System.Drawing.Point(3, 4);
            this.labelDefaultProjectDirectory.Name = "labelDefaultProjectDirectory";
            this.labelDefaultProjectDirectory.Size = new System.Drawing.Size(105, 13);
            this.labelDefaultProjectDirectory.TabIndex = 4;
            this.labelDefaultProjectDirectory.Text = "Default project folder";
            // 
            // labelNumberOfRecentProjects
            // 
            this.labelNumberOfRecentProjects.AutoSize = true;
            this.labelNumberOfRecentProjects.Location = new System.Drawing.Point(259, 47);
            this.labelNumberOfRecentProjects.Name = "labelNumberOfRecentProjects";
            this.labelNumberOfRecentProjects.Size = new System.Drawing.Size(124, 13);
            this.labelNumberOfRecentProjects.TabIndex = 3;
            this.labelNumberOfRecentProjects.Text = "Maximum recent projects";
            // 
            // buttonBrowse
            // 
            this.buttonBrowse.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBrowse.Location = new System.Drawing.Point(316, 17);
            this.buttonBrowse.Name = "buttonBrowse";
            this.buttonBrowse.Size = new System.Drawing.Size(71, 23);
            this.buttonBrowse.TabIndex = 6;
            this.buttonBrowse.Text = "Browse...";
            this.buttonBrowse.UseVisualStyleBackColor = true;
            this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
            // 
            // numericUpDownNumberRecentProjectsMax
            // 
            this.numericUpDownNumberRecentProjectsMax.Location = new System.Drawing.Point(207, 45);
            this.numericUpDownNumberRecentProjectsMax.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.numericUpDownNumberRecentProjectsMax.Name = "numericUpDownNumberRecentProjectsMax";
            this.numericUpDownNumberRecentProjectsMax.Size = new System.Drawing.Size(46, 20);
            this.numericUpDownNumberRecentProjectsMax.TabIndex = 2;
            this.numericUpDownNumberRecentProjectsMax.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // textBoxDefaultProjectDirectory
            // 
            this.textBoxDefaultProjectDirectory.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxDefaultProjectDirectory.Location = new System.Drawing.Point(6, 20);
            this.textBoxDefaultProjectDirectory.Name = "textBoxDefaultProjectDirectory";
            this.textBoxDefaultProjectDirectory.Size = new System.Drawing.Size(304, 20);
            this.textBoxDefaultProjectDirectory.TabIndex = 5;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(214, 196);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(63, 13);
            this.label4.TabIndex = 39;
            this.label4.Text = "Jpeg quality";
            // 
            // comboBoxOutputType
            // 
            this.comboBoxOutputType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBoxOutputType.FormattingEnabled = true;
            this.comboBoxOutputType.Location = new System.Drawing.Point(125, 193);
            this.comboBoxOutputType.Name = "comboBoxOutputType";
            this.comboBoxOutputType.Size = new System.Drawing.Size(64, 21);
            this.comboBoxOutputType.TabIndex = 41;
            this.comboBoxOutputType.SelectedIndexChanged += new System.EventHandler(this.comboBoxOutputType_SelectedIndexChanged);
            // 
            // numericUpDownJpegQuality
            // 
            this.numericUpDownJpegQuality.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numericUpDownJpegQuality.Location = new System.Drawing.Point(283, 194);
            this.numericUpDownJpegQuality.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericUpDownJpegQuality.Name = "numericUpDownJpegQuality";
            this.numericUpDownJpegQuality.Size = new System.Drawing.Size(43, 20);
            this.numericUpDownJpegQuality.TabIndex = 40;
            this.numericUpDownJpegQuality.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDownJpegQuality.Value = new decimal(new int[] {
            90,
            0,
            0,
            0});
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 196);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(113, 13);
            this.label3.TabIndex = 42;
            this.label3.Text = "Default output file type";
            // 
            // MainOptionsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "MainOptionsControl";
            this.Size = new System.Drawing.Size(390, 245);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownNumberRecentProjectsMax)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownJpegQuality)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label labelNumberOfRecentProjects;
        private System.Windows.Forms.Label labelDefaultProjectDirectory;
        private System.Windows.Forms.NumericUpDown numericUpDownNumberRecentProjectsMax;
        private System.Windows.Forms.Button buttonBrowse;
        private System.Windows.Forms.TextBox textBoxDefaultProjectDirectory;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.CheckBox checkBoxLoadMostRecentProject;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonBrowseOutput;
        private System.Windows.Forms.TextBox textBoxDefaultOutputFolder;
        private System.Windows.Forms.CheckBox checkBoxAllowDelete;
        private System.Windows.Forms.CheckBox checkBoxAllowFileOverwrite;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button buttonBrowseSource;
        private System.Windows.Forms.TextBox textBoxDefaultInputFolder;
    }
}
