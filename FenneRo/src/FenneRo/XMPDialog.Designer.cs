namespace FenneRo
{
    partial class XMPDialog
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.textBoxExplain = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxImageLogFile = new System.Windows.Forms.TextBox();
            this.buttonBrowseImageLogFile = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.comboBoxFileNameDate = new System.Windows.Forms.ComboBox();
            this.textBoxFileNameSuffix = new System.Windows.Forms.TextBox();
            this.radioButtonTextSuffix = new System.Windows.Forms.RadioButton();
            this.checkBoxUseFileNameDate = new System.Windows.Forms.CheckBox();
            this.numericUpDownStartingNumber = new System.Windows.Forms.NumericUpDown();
            this.radioButtonContinuousNumbering = new System.Windows.Forms.RadioButton();
            this.radioButtonBeginSessionAt = new System.Windows.Forms.RadioButton();
            this.numericUpDownNumberDigits = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.textBoxFileNamePrefix = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textBoxExample = new System.Windows.Forms.TextBox();
            this.buttonMakeXMPFiles = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.radioButtonFileNamePrefix = new System.Windows.Forms.RadioButton();
            this.radioButtonDateTime = new System.Windows.Forms.RadioButton();
            this.radioButtonImageLogFileNames = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.panelPrefix = new System.Windows.Forms.Panel();
            this.panelSuffix = new System.Windows.Forms.Panel();
            this.labelFileContents = new System.Windows.Forms.Label();
            this.dateTimePickerStartDate = new System.Windows.Forms.DateTimePicker();
            this.label5 = new System.Windows.Forms.Label();
            this.panelDateTimeFormat = new System.Windows.Forms.Panel();
            this.panelStartDateTime = new System.Windows.Forms.Panel();
            this.dateTimePickerStartTime = new System.Windows.Forms.DateTimePicker();
            this.panel1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownStartingNumber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownNumberDigits)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panelPrefix.SuspendLayout();
            this.panelSuffix.SuspendLayout();
            this.panelDateTimeFormat.SuspendLayout();
            this.panelStartDateTime.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.progressBar1);
            this.panel1.Controls.Add(this.buttonOK);
            this.panel1.Controls.Add(this.buttonCancel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 422);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(784, 31);
            this.panel1.TabIndex = 0;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(16, 5);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(588, 23);
            this.progressBar1.TabIndex = 4;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(625, 5);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "Done";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(706, 5);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // textBoxExplain
            // 
            this.textBoxExplain.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxExplain.Dock = System.Windows.Forms.DockStyle.Top;
            this.textBoxExplain.Location = new System.Drawing.Point(0, 0);
            this.textBoxExplain.Multiline = true;
            this.textBoxExplain.Name = "textBoxExplain";
            this.textBoxExplain.ReadOnly = true;
            this.textBoxExplain.Size = new System.Drawing.Size(784, 39);
            this.textBoxExplain.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 51);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(70, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "ImageLog file";
            // 
            // textBoxImageLogFile
            // 
            this.textBoxImageLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxImageLogFile.Location = new System.Drawing.Point(89, 48);
            this.textBoxImageLogFile.Name = "textBoxImageLogFile";
            this.textBoxImageLogFile.Size = new System.Drawing.Size(602, 20);
            this.textBoxImageLogFile.TabIndex = 3;
            this.textBoxImageLogFile.TextChanged += new System.EventHandler(this.textBoxImageLogFile_TextChanged);
            // 
            // buttonBrowseImageLogFile
            // 
            this.buttonBrowseImageLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBrowseImageLogFile.Location = new System.Drawing.Point(697, 45);
            this.buttonBrowseImageLogFile.Name = "buttonBrowseImageLogFile";
            this.buttonBrowseImageLogFile.Size = new System.Drawing.Size(75, 23);
            this.buttonBrowseImageLogFile.TabIndex = 4;
            this.buttonBrowseImageLogFile.Text = "Browse";
            this.buttonBrowseImageLogFile.UseVisualStyleBackColor = true;
            this.buttonBrowseImageLogFile.Click += new System.EventHandler(this.buttonBrowseImageLogFile_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox3.Controls.Add(this.panelStartDateTime);
            this.groupBox3.Controls.Add(this.panelDateTimeFormat);
            this.groupBox3.Controls.Add(this.panelSuffix);
            this.groupBox3.Controls.Add(this.panelPrefix);
            this.groupBox3.Controls.Add(this.panel2);
            this.groupBox3.Location = new System.Drawing.Point(15, 115);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(756, 166);
            this.groupBox3.TabIndex = 5;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Create XMP File Name";
            this.groupBox3.Enter += new System.EventHandler(this.groupBox3_Enter);
            // 
            // comboBoxFileNameDate
            // 
            this.comboBoxFileNameDate.FormattingEnabled = true;
            this.comboBoxFileNameDate.Location = new System.Drawing.Point(99, 0);
            this.comboBoxFileNameDate.Name = "comboBoxFileNameDate";
            this.comboBoxFileNameDate.Size = new System.Drawing.Size(134, 21);
            this.comboBoxFileNameDate.TabIndex = 2;
            this.comboBoxFileNameDate.SelectedIndexChanged += new System.EventHandler(this.comboBoxFileNameDate_SelectedIndexChanged);
            // 
            // textBoxFileNameSuffix
            // 
            this.textBoxFileNameSuffix.Location = new System.Drawing.Point(93, 9);
            this.textBoxFileNameSuffix.MaxLength = 32;
            this.textBoxFileNameSuffix.Name = "textBoxFileNameSuffix";
            this.textBoxFileNameSuffix.Size = new System.Drawing.Size(69, 20);
            this.textBoxFileNameSuffix.TabIndex = 4;
            this.textBoxFileNameSuffix.Text = "AB";
            this.textBoxFileNameSuffix.TextChanged += new System.EventHandler(this.textBoxFileNameSuffix_TextChanged);
            // 
            // radioButtonTextSuffix
            // 
            this.radioButtonTextSuffix.AutoSize = true;
            this.radioButtonTextSuffix.Location = new System.Drawing.Point(14, 11);
            this.radioButtonTextSuffix.Name = "radioButtonTextSuffix";
            this.radioButtonTextSuffix.Size = new System.Drawing.Size(75, 17);
            this.radioButtonTextSuffix.TabIndex = 3;
            this.radioButtonTextSuffix.TabStop = true;
            this.radioButtonTextSuffix.Text = "Text Suffix";
            this.radioButtonTextSuffix.UseVisualStyleBackColor = true;
            this.radioButtonTextSuffix.CheckedChanged += new System.EventHandler(this.radioButtonTextSuffix_CheckedChanged);
            // 
            // checkBoxUseFileNameDate
            // 
            this.checkBoxUseFileNameDate.AutoSize = true;
            this.checkBoxUseFileNameDate.Location = new System.Drawing.Point(161, 14);
            this.checkBoxUseFileNameDate.Name = "checkBoxUseFileNameDate";
            this.checkBoxUseFileNameDate.Size = new System.Drawing.Size(77, 17);
            this.checkBoxUseFileNameDate.TabIndex = 1;
            this.checkBoxUseFileNameDate.Text = "Date/Time";
            this.checkBoxUseFileNameDate.UseVisualStyleBackColor = true;
            this.checkBoxUseFileNameDate.CheckedChanged += new System.EventHandler(this.checkBoxUseFileNameDate_CheckedChanged);
            // 
            // numericUpDownStartingNumber
            // 
            this.numericUpDownStartingNumber.Location = new System.Drawing.Point(121, 69);
            this.numericUpDownStartingNumber.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
            this.numericUpDownStartingNumber.Name = "numericUpDownStartingNumber";
            this.numericUpDownStartingNumber.Size = new System.Drawing.Size(66, 20);
            this.numericUpDownStartingNumber.TabIndex = 7;
            this.numericUpDownStartingNumber.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDownStartingNumber.Value = new decimal(new int[] {
            123456,
            0,
            0,
            0});
            this.numericUpDownStartingNumber.ValueChanged += new System.EventHandler(this.numericUpDownStartingNumber_ValueChanged);
            // 
            // radioButtonContinuousNumbering
            // 
            this.radioButtonContinuousNumbering.AutoSize = true;
            this.radioButtonContinuousNumbering.Location = new System.Drawing.Point(14, 69);
            this.radioButtonContinuousNumbering.Name = "radioButtonContinuousNumbering";
            this.radioButtonContinuousNumbering.Size = new System.Drawing.Size(101, 17);
            this.radioButtonContinuousNumbering.TabIndex = 6;
            this.radioButtonContinuousNumbering.TabStop = true;
            this.radioButtonContinuousNumbering.Text = "Continuous from";
            this.radioButtonContinuousNumbering.UseVisualStyleBackColor = true;
            this.radioButtonContinuousNumbering.CheckedChanged += new System.EventHandler(this.radioButtonContinuousNumbering_CheckedChanged);
            // 
            // radioButtonBeginSessionAt
            // 
            this.radioButtonBeginSessionAt.AutoSize = true;
            this.radioButtonBeginSessionAt.Location = new System.Drawing.Point(14, 41);
            this.radioButtonBeginSessionAt.Name = "radioButtonBeginSessionAt";
            this.radioButtonBeginSessionAt.Size = new System.Drawing.Size(116, 17);
            this.radioButtonBeginSessionAt.TabIndex = 5;
            this.radioButtonBeginSessionAt.TabStop = true;
            this.radioButtonBeginSessionAt.Text = "Begin numbers at 1";
            this.radioButtonBeginSessionAt.UseVisualStyleBackColor = true;
            this.radioButtonBeginSessionAt.CheckedChanged += new System.EventHandler(this.radioButtonBeginSessionAt_CheckedChanged);
            // 
            // numericUpDownNumberDigits
            // 
            this.numericUpDownNumberDigits.Location = new System.Drawing.Point(198, 53);
            this.numericUpDownNumberDigits.Maximum = new decimal(new int[] {
            6,
            0,
            0,
            0});
            this.numericUpDownNumberDigits.Minimum = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.numericUpDownNumberDigits.Name = "numericUpDownNumberDigits";
            this.numericUpDownNumberDigits.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.numericUpDownNumberDigits.Size = new System.Drawing.Size(46, 20);
            this.numericUpDownNumberDigits.TabIndex = 8;
            this.numericUpDownNumberDigits.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDownNumberDigits.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            this.numericUpDownNumberDigits.ValueChanged += new System.EventHandler(this.numericUpDownNumberDigits_ValueChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(248, 55);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(33, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "Digits";
            // 
            // textBoxFileNamePrefix
            // 
            this.textBoxFileNamePrefix.Location = new System.Drawing.Point(53, 14);
            this.textBoxFileNamePrefix.MaxLength = 32;
            this.textBoxFileNamePrefix.Name = "textBoxFileNamePrefix";
            this.textBoxFileNamePrefix.Size = new System.Drawing.Size(102, 20);
            this.textBoxFileNamePrefix.TabIndex = 0;
            this.textBoxFileNamePrefix.TextChanged += new System.EventHandler(this.textBoxFileNamePrefix_TextChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(11, 17);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(36, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Prefix:";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.textBoxExample);
            this.groupBox1.Location = new System.Drawing.Point(16, 287);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(334, 129);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Example XMP File Names";
            // 
            // textBoxExample
            // 
            this.textBoxExample.BackColor = System.Drawing.SystemColors.Window;
            this.textBoxExample.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxExample.Location = new System.Drawing.Point(3, 16);
            this.textBoxExample.Multiline = true;
            this.textBoxExample.Name = "textBoxExample";
            this.textBoxExample.ReadOnly = true;
            this.textBoxExample.Size = new System.Drawing.Size(328, 110);
            this.textBoxExample.TabIndex = 0;
            // 
            // buttonMakeXMPFiles
            // 
            this.buttonMakeXMPFiles.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonMakeXMPFiles.Location = new System.Drawing.Point(368, 373);
            this.buttonMakeXMPFiles.Name = "buttonMakeXMPFiles";
            this.buttonMakeXMPFiles.Size = new System.Drawing.Size(160, 40);
            this.buttonMakeXMPFiles.TabIndex = 7;
            this.buttonMakeXMPFiles.Text = "Make XMP Files";
            this.buttonMakeXMPFiles.UseVisualStyleBackColor = true;
            this.buttonMakeXMPFiles.Click += new System.EventHandler(this.buttonMakeXMPFiles_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.radioButtonImageLogFileNames);
            this.panel2.Controls.Add(this.radioButtonDateTime);
            this.panel2.Controls.Add(this.radioButtonFileNamePrefix);
            this.panel2.Location = new System.Drawing.Point(9, 19);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(162, 141);
            this.panel2.TabIndex = 10;
            // 
            // radioButtonFileNamePrefix
            // 
            this.radioButtonFileNamePrefix.AutoSize = true;
            this.radioButtonFileNamePrefix.Checked = true;
            this.radioButtonFileNamePrefix.Location = new System.Drawing.Point(3, 15);
            this.radioButtonFileNamePrefix.Name = "radioButtonFileNamePrefix";
            this.radioButtonFileNamePrefix.Size = new System.Drawing.Size(129, 17);
            this.radioButtonFileNamePrefix.TabIndex = 0;
            this.radioButtonFileNamePrefix.TabStop = true;
            this.radioButtonFileNamePrefix.Text = "Build from prefix & suffix";
            this.radioButtonFileNamePrefix.UseVisualStyleBackColor = true;
            this.radioButtonFileNamePrefix.CheckedChanged += new System.EventHandler(this.radioButtonFileNamePrefix_CheckedChanged);
            // 
            // radioButtonDateTime
            // 
            this.radioButtonDateTime.AutoSize = true;
            this.radioButtonDateTime.Enabled = false;
            this.radioButtonDateTime.Location = new System.Drawing.Point(3, 109);
            this.radioButtonDateTime.Name = "radioButtonDateTime";
            this.radioButtonDateTime.Size = new System.Drawing.Size(125, 17);
            this.radioButtonDateTime.TabIndex = 1;
            this.radioButtonDateTime.Text = "Build from Date/Time";
            this.radioButtonDateTime.UseVisualStyleBackColor = true;
            this.radioButtonDateTime.CheckedChanged += new System.EventHandler(this.radioButtonDateTime_CheckedChanged);
            // 
            // radioButtonImageLogFileNames
            // 
            this.radioButtonImageLogFileNames.AutoSize = true;
            this.radioButtonImageLogFileNames.Location = new System.Drawing.Point(3, 61);
            this.radioButtonImageLogFileNames.Name = "radioButtonImageLogFileNames";
            this.radioButtonImageLogFileNames.Size = new System.Drawing.Size(144, 17);
            this.radioButtonImageLogFileNames.TabIndex = 2;
            this.radioButtonImageLogFileNames.Text = "Use ImageLog file names";
            this.radioButtonImageLogFileNames.UseVisualStyleBackColor = true;
            this.radioButtonImageLogFileNames.CheckedChanged += new System.EventHandler(this.radioButtonImageLogFileNames_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 3);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(90, 13);
            this.label2.TabIndex = 11;
            this.label2.Text = "Date/Time format";
            // 
            // panelPrefix
            // 
            this.panelPrefix.Controls.Add(this.textBoxFileNamePrefix);
            this.panelPrefix.Controls.Add(this.label3);
            this.panelPrefix.Controls.Add(this.checkBoxUseFileNameDate);
            this.panelPrefix.Location = new System.Drawing.Point(177, 19);
            this.panelPrefix.Name = "panelPrefix";
            this.panelPrefix.Size = new System.Drawing.Size(255, 48);
            this.panelPrefix.TabIndex = 12;
            // 
            // panelSuffix
            // 
            this.panelSuffix.Controls.Add(this.radioButtonBeginSessionAt);
            this.panelSuffix.Controls.Add(this.label4);
            this.panelSuffix.Controls.Add(this.numericUpDownNumberDigits);
            this.panelSuffix.Controls.Add(this.radioButtonContinuousNumbering);
            this.panelSuffix.Controls.Add(this.textBoxFileNameSuffix);
            this.panelSuffix.Controls.Add(this.numericUpDownStartingNumber);
            this.panelSuffix.Controls.Add(this.radioButtonTextSuffix);
            this.panelSuffix.Location = new System.Drawing.Point(438, 19);
            this.panelSuffix.Name = "panelSuffix";
            this.panelSuffix.Size = new System.Drawing.Size(291, 100);
            this.panelSuffix.TabIndex = 10;
            // 
            // labelFileContents
            // 
            this.labelFileContents.AutoSize = true;
            this.labelFileContents.Location = new System.Drawing.Point(16, 84);
            this.labelFileContents.Name = "labelFileContents";
            this.labelFileContents.Size = new System.Drawing.Size(122, 13);
            this.labelFileContents.TabIndex = 8;
            this.labelFileContents.Text = "No ImageLog file loaded";
            // 
            // dateTimePickerStartDate
            // 
            this.dateTimePickerStartDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePickerStartDate.Location = new System.Drawing.Point(115, 7);
            this.dateTimePickerStartDate.Name = "dateTimePickerStartDate";
            this.dateTimePickerStartDate.Size = new System.Drawing.Size(85, 20);
            this.dateTimePickerStartDate.TabIndex = 13;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 10);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(97, 13);
            this.label5.TabIndex = 14;
            this.label5.Text = "Starting Date/Time";
            // 
            // panelDateTimeFormat
            // 
            this.panelDateTimeFormat.Controls.Add(this.label2);
            this.panelDateTimeFormat.Controls.Add(this.comboBoxFileNameDate);
            this.panelDateTimeFormat.Location = new System.Drawing.Point(177, 74);
            this.panelDateTimeFormat.Name = "panelDateTimeFormat";
            this.panelDateTimeFormat.Size = new System.Drawing.Size(256, 27);
            this.panelDateTimeFormat.TabIndex = 9;
            // 
            // panelStartDateTime
            // 
            this.panelStartDateTime.Controls.Add(this.dateTimePickerStartTime);
            this.panelStartDateTime.Controls.Add(this.label5);
            this.panelStartDateTime.Controls.Add(this.dateTimePickerStartDate);
            this.panelStartDateTime.Location = new System.Drawing.Point(177, 125);
            this.panelStartDateTime.Name = "panelStartDateTime";
            this.panelStartDateTime.Size = new System.Drawing.Size(383, 33);
            this.panelStartDateTime.TabIndex = 9;
            this.panelStartDateTime.Visible = false;
            // 
            // dateTimePickerStartTime
            // 
            this.dateTimePickerStartTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dateTimePickerStartTime.Location = new System.Drawing.Point(215, 7);
            this.dateTimePickerStartTime.Name = "dateTimePickerStartTime";
            this.dateTimePickerStartTime.Size = new System.Drawing.Size(85, 20);
            this.dateTimePickerStartTime.TabIndex = 15;
            // 
            // XMPDialog
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(784, 453);
            this.ControlBox = false;
            this.Controls.Add(this.labelFileContents);
            this.Controls.Add(this.buttonMakeXMPFiles);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.buttonBrowseImageLogFile);
            this.Controls.Add(this.textBoxImageLogFile);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxExplain);
            this.Controls.Add(this.panel1);
            this.Name = "XMPDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Make XMP Files";
            this.panel1.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownStartingNumber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownNumberDigits)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panelPrefix.ResumeLayout(false);
            this.panelPrefix.PerformLayout();
            this.panelSuffix.ResumeLayout(false);
            this.panelSuffix.PerformLayout();
            this.panelDateTimeFormat.ResumeLayout(false);
            this.panelDateTimeFormat.PerformLayout();
            this.panelStartDateTime.ResumeLayout(false);
            this.panelStartDateTime.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.TextBox textBoxExplain;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxImageLogFile;
        private System.Windows.Forms.Button buttonBrowseImageLogFile;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.ComboBox comboBoxFileNameDate;
        private System.Windows.Forms.TextBox textBoxFileNameSuffix;
        private System.Windows.Forms.RadioButton radioButtonTextSuffix;
        private System.Windows.Forms.CheckBox checkBoxUseFileNameDate;
        private System.Windows.Forms.NumericUpDown numericUpDownStartingNumber;
        private System.Windows.Forms.RadioButton radioButtonContinuousNumbering;
        private System.Windows.Forms.RadioButton radioButtonBeginSessionAt;
        private System.Windows.Forms.NumericUpDown numericUpDownNumberDigits;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox textBoxFileNamePrefix;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox textBoxExample;
        private System.Windows.Forms.Button buttonMakeXMPFiles;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.RadioButton radioButtonDateTime;
        private System.Windows.Forms.RadioButton radioButtonFileNamePrefix;
        private System.Windows.Forms.RadioButton radioButtonImageLogFileNames;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Panel panelSuffix;
        private System.Windows.Forms.Panel panelPrefix;
        private System.Windows.Forms.Label labelFileContents;
        private System.Windows.Forms.Panel panelStartDateTime;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.DateTimePicker dateTimePickerStartDate;
        private System.Windows.Forms.Panel panelDateTimeFormat;
        private System.Windows.Forms.DateTimePicker dateTimePickerStartTime;
    }
}
