/*
 * Turns a shooting log into one sidecar file per raw image, naming each file from the log's own
 * name, from a prefix plus a numbered or text suffix, or from a date/time format. Setting Options
 * fills the controls, loads the log and shows example names. From then on every control's change
 * handler runs UpdateExample, which cleans the typed text and calls UpdateOptions to copy the
 * controls into the shared options object before building five sample names. The write button
 * reads the same options and the loaded log, names each raw entry the same way, and can carry the
 * numbering forward for a next batch.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Options;

namespace FenneRo
{
    public partial class XMPDialog : Form
    {
        /// <summary>
        /// Settings object handed in through Options and edited in place; the getter returns this
        /// same instance, so the caller sees every change made here.
        /// </summary>
        private XMPOptions options;
        /// <summary>
        /// Stays false until Options is set; UpdateOptions does nothing before that, so no log load
        /// or options copy happens on a half-built dialog.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// While true, every change handler returns at once, so setting controls from code does not
        /// start a nested UpdateExample pass.
        /// </summary>
        private bool ignoreUIChanges;
        /// <summary>
        /// Last loaded log; it is null until UpdateOptions first loads one, and both the example
        /// builder and the write button read its list.
        /// </summary>
        private XMPOptions.ImageLog log;
        /// <summary>
        /// Upper-cased path of the loaded log, compared against the path box to decide whether a
        /// reload is needed.
        /// </summary>
        private string imageLogFileName;
        /// <summary>
        /// Number of log entries ending in .CR2 or .CRW; zero blocks the write button.
        /// </summary>
        private int rawCount;

        public XMPDialog()
        {
            InitializeComponent();
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("");
            sb.AppendLine(" Creates XMP files from GBTimelapse ImageLog files.");
            sb.AppendLine(" Saves the XMP files in the ImageLog folder.");
            this.textBoxExplain.Text = sb.ToString();
        }

        public XMPOptions Options
        {
            get
            {
                // The path box may have been edited since the last UpdateOptions, so it is copied
                // in here to return the current text.
                this.options.ImageLogFilePathName = this.textBoxImageLogFile.Text;
                return this.options;
            }
            set
            {
                this.options = value;
                // Muted while the controls are filled, since each assignment below raises a change
                // event.
                this.ignoreUIChanges = true;
                this.textBoxImageLogFile.Text = options.ImageLogFilePathName;
                this.textBoxFileNamePrefix.Text = options.FilePrefix;
                // Clamped to the designer range 3 to 6, so a stored 8 becomes 6 and a stored 0
                // becomes 3, instead of the control throwing.
                this.numericUpDownNumberDigits.Value = Minmax(this.numericUpDownNumberDigits, options.NumberDigits);
                if (options.UseTextFileSuffix)
                {
                    this.radioButtonTextSuffix.Checked = true;
                }
                this.radioButtonBeginSessionAt.Checked = true;
                if (options.UseDateTimeFileNames)
                {
                    this.radioButtonDateTime.Checked = true;
                }
                else if (options.UseImageLogFileNames)
                {
                    this.radioButtonImageLogFileNames.Checked = true;
                }
                else
                {
                    this.radioButtonFileNamePrefix.Checked = true;
                }
                this.textBoxFileNameSuffix.Text = options.FileSuffix;
                this.checkBoxUseFileNameDate.Checked = options.UseFileNameDate;
                this.numericUpDownStartingNumber.Enabled = true;
                this.numericUpDownStartingNumber.Value = 1;
                this.comboBoxFileNameDate.Items.Add("yyyyMMddHHmmss");
                this.comboBoxFileNameDate.Items.Add("yyMMddHHmmss_");
                this.comboBoxFileNameDate.Items.Add("yyyy-MM-dd_HH-mm-ss");
                this.comboBoxFileNameDate.Items.Add("yy-MM-dd_HH-mm-ss");
                // A stored format that is not one of the four presets is appended, so the lookup
                // on the next line finds it and the index is not negative.
                if (this.comboBoxFileNameDate.FindStringExact(options.FileNameDateFormat) < 0)
                {
                    this.comboBoxFileNameDate.Items.Add(options.FileNameDateFormat);
                }
                this.comboBoxFileNameDate.SelectedIndex = this.comboBoxFileNameDate.FindStringExact(options.FileNameDateFormat);
                this.ignoreUIChanges = false;
                // Must be set before UpdateOptions, which skips all work until initialized is
                // true; this call does the first log load.
                this.initialized = true;
                UpdateOptions();
                this.UpdateExample();
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Clamps value into the control's Minimum..Maximum; for the starting number box, 1234567
        /// becomes 999999.
        /// </summary>
        private decimal Minmax(NumericUpDown numericBox, decimal value)
        {
            return Math.Max(Math.Min(value, numericBox.Maximum), numericBox.Minimum);	
        }

        private void buttonBrowseImageLogFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog finder = new OpenFileDialog();
            finder.DefaultExt = ".xml";
            try
            {
                // GetDirectoryName throws on malformed path text; the empty catch keeps the
                // dialog's default folder.
                finder.InitialDirectory = Path.GetDirectoryName(this.textBoxImageLogFile.Text);
            }
            catch
            { }
            finder.Filter = "ImageLog Files (*.xml)|*.xml|All files (*.*)|*.*";
            if (finder.ShowDialog() == DialogResult.OK)
            {
                // Assigning the path box raises its TextChanged handler, which runs UpdateExample
                // and so reloads the log.
                this.textBoxImageLogFile.Text = string.Copy(finder.FileName);
            }
        }

        private void UpdateOptions()
        {
            // Mutes handlers for the whole update and sets the flag back to false at the end,
            // whatever its value on entry.
            this.ignoreUIChanges = true;
            if (this.initialized)
            {
                // load the file only at first callout or when the name has changed.
                if ((this.imageLogFileName == null) || (string.Compare(this.imageLogFileName, this.textBoxImageLogFile.Text, true) != 0))
                {
                    // remember the absolute file name
                    this.imageLogFileName = string.Copy(this.textBoxImageLogFile.Text).ToUpper();
                    // read in the file
                    this.log = XMPOptions.LoadImageLog(this.textBoxImageLogFile.Text);
                    // Reset before counting so a reload does not add to the count from the earlier
                    // log.
                    this.rawCount = 0;
                    // An empty list is reported as an invalid log; rawCount stays 0, so the write
                    // button refuses to run.
                    if (this.log.list.Count == 0)
                    {
                        this.labelFileContents.Text = "Not a valid ImageLog";
                    }
                    else
                    {
                        foreach (XMPOptions.ImageInfo image in this.log.list)
                        {
                            // Raw files are found by extension only, without regard to case; other
                            // entries are skipped here and when writing.
                            if (image.fileName.ToUpper().EndsWith(".CR2") || image.fileName.ToUpper().EndsWith(".CRW"))
                            {
                                this.rawCount++;
                            }
                        }
                        if (this.rawCount <= 0)
                        {
                            this.labelFileContents.Text = "ImageLog.xml file contains no RAW file information.";
                        }
                        else
                        {
                            // The time range comes from the first and last entries of the whole
                            // list, raw or not.
                            XMPOptions.ImageInfo image = (XMPOptions.ImageInfo)this.log.list[0];
                            StringBuilder sb = new StringBuilder();
                            sb.Append(string.Format("ImageLog: {0} RAW files starting at time {1}", rawCount, image.TimeShutterReleased));
                            image = (XMPOptions.ImageInfo)this.log.list[this.log.list.Count - 1];
                            sb.Append(string.Format(" and ending at time {0}", image.TimeShutterReleased));
                            this.labelFileContents.Text = sb.ToString();
                        }
                    }
                }

                // Every control is copied into options on each call, so options always mirrors the
                // dialog once initialized.
                options.FileNameDateFormat = this.comboBoxFileNameDate.Text;
                options.FilePrefix = this.textBoxFileNamePrefix.Text;
                options.UseFileNameDate = this.checkBoxUseFileNameDate.Checked;
                options.UseTextFileSuffix = this.radioButtonTextSuffix.Checked;
                options.FileSuffix = this.textBoxFileNameSuffix.Text;
                options.ContinuousNumbering = this.radioButtonContinuousNumbering.Checked;
                options.NumberDigits = (int)this.numericUpDownNumberDigits.Value;
                options.StartingNumber = (int)this.numericUpDownStartingNumber.Value;
                // Set here from the date radio button; the branch below then sets both mode flags
                // and the enabled panels for the chosen mode.
                options.UseDateTimeFileNames = this.radioButtonDateTime.Checked;
                if (this.radioButtonFileNamePrefix.Checked)
                {
                    this.panelPrefix.Enabled = true;
                    this.panelSuffix.Enabled = true;
                    options.UseDateTimeFileNames  = false;
                    options.UseImageLogFileNames = false;
                    this.panelDateTimeFormat.Enabled = true;
                    // Prefix mode enables the prefix, suffix and format panels but not the start
                    // date/time panel.
                    this.panelStartDateTime.Enabled = false;
                }
                else if (this.radioButtonDateTime.Checked)
                {
                    this.panelPrefix.Enabled = false;
                    this.panelSuffix.Enabled = false;
                    // Date/time mode turns off prefix and suffix and enables both date panels.
                    options.UseDateTimeFileNames  = true;
                    options.UseImageLogFileNames = false;
                    this.panelDateTimeFormat.Enabled = true;
                    this.panelStartDateTime.Enabled = true;
                }
                else
                {
                    this.panelPrefix.Enabled = false;
                    this.panelSuffix.Enabled = false;
                    options.UseDateTimeFileNames = false;
                    // The remaining mode keeps the log's file names, so every naming panel is
                    // disabled.
                    options.UseImageLogFileNames = true;
                    this.panelDateTimeFormat.Enabled = false;
                    this.panelStartDateTime.Enabled = false;
                }
            }
            this.ignoreUIChanges = false;
        }

        private void UpdateExample()
        {
            string param, fileName;
            param = textBoxFileNamePrefix.Text;
            fileName = textBoxFileNameSuffix.Text;
            string dateFormat = comboBoxFileNameDate.Text;
            // Characters not allowed in file names are removed from prefix, suffix and date
            // format, so "run:1" becomes "run1".
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                param = param.Replace(c.ToString(), "");
                fileName = fileName.Replace(c.ToString(), "");
                dateFormat = dateFormat.Replace(c.ToString(), "");
            }
            // Writing the cleaned text back keeps the boxes matching what options will hold.
            this.textBoxFileNamePrefix.Text = param;
            this.textBoxFileNameSuffix.Text = fileName;
            this.comboBoxFileNameDate.Text = dateFormat;
            // Runs before options is read below, so the examples use the cleaned text and the
            // current mode.
            this.UpdateOptions();
            StringBuilder example = new StringBuilder();
            if (options.UseImageLogFileNames)
            {
                int found = 0;
                // Shows at most five names and stops early when the log runs out; non-raw entries
                // do not count toward the five.
                for (int i = 0; found < 5 && i < log.list.Count; i++)
                {
                    XMPOptions.ImageInfo image = (XMPOptions.ImageInfo)log.list[i];
                    if (image.fileName.ToUpper().EndsWith(".CR2"))
                    {
                        example.AppendLine(image.fileName.ToUpper().Replace(".CR2", ".XMP"));
                        found++;
                    }
                    else if (image.fileName.ToUpper().EndsWith(".CRW"))
                    {
                        example.AppendLine(image.fileName.ToUpper().Replace(".CRW", ".XMP"));
                        found++;
                    }
                }
            }
            else
            {
                // Five sample names; with continuous numbering from 120 they are built from 120 to
                // 124, otherwise from 1 to 5.
                for (int i = 0; i < 5; i++)
                {
                    if (options.ContinuousNumbering)
                    {
                        example.AppendLine(options.BuildFileName(options.StartingNumber + i));
                    }
                    else
                    {
                        example.AppendLine(options.BuildFileName(1 + i));
                    }
                }
            }
            textBoxExample.Text = example.ToString();
        }

        // if the prefix text is changed, update the example
        private void textBoxFileNamePrefix_TextChanged(object sender, EventArgs e)
        {
            if (!ignoreUIChanges)
            {
                UpdateExample();
            }
        }

        // if the date checkbox is changed, update the example
        private void checkBoxUseFileNameDate_CheckedChanged(object sender, EventArgs e)
        {
            if (!ignoreUIChanges)
            {
                UpdateExample();
            }
        }

        /// <summary>
        /// Runs when focus enters the naming group box, refreshing the examples.
        /// </summary>
        private void groupBox3_Enter(object sender, EventArgs e)
        {
            if (!ignoreUIChanges)
            {
                UpdateExample();
            }
        }

        // if the radio boxes are changed update the example
        private void radioButtonContinuousNumbering_CheckedChanged(object sender, EventArgs e)
        {
            if (!ignoreUIChanges)
            {
                UpdateExample();
            }
        }

        private void radioButtonTextSuffix_CheckedChanged(object sender, EventArgs e)
        {
            if (!ignoreUIChanges)
            {
                UpdateExample();
            }
        }

        private void radioButtonBeginSessionAt_CheckedChanged(object sender, EventArgs e)
        {
            if (!ignoreUIChanges)
            {
                UpdateExample();
            }
        }

        /// <summary>
        /// Changing the starting number rebuilds the examples; UpdateOptions copies the new value
        /// into options first.
        /// </summary>
        private void numericUpDownStartingNumber_ValueChanged(object sender, EventArgs e)
        {
            if (!ignoreUIChanges)
            {
                UpdateExample();
            }
        }

        private void numericUpDownNumberDigits_ValueChanged(object sender, EventArgs e)
        {
            if (!ignoreUIChanges)
            {
                UpdateExample();
            }
        }

        private void textBoxFileNameSuffix_TextChanged(object sender, EventArgs e)
        {
            if (!ignoreUIChanges)
            {
                UpdateExample();
            }
        }

        private void comboBoxFileNameDate_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!ignoreUIChanges)
            {
                UpdateExample();
            }
        }

        private void radioButtonFileNamePrefix_CheckedChanged(object sender, EventArgs e)
        {
            if (!ignoreUIChanges)
            {
                UpdateExample();
            }
        }

        private void radioButtonImageLogFileNames_CheckedChanged(object sender, EventArgs e)
        {
            if (!ignoreUIChanges)
            {
                UpdateExample();
            }
        }

        /// <summary>
        /// Runs on every keystroke in the path box; UpdateOptions reloads the log each time the
        /// text differs from the loaded path.
        /// </summary>
        private void textBoxImageLogFile_TextChanged(object sender, EventArgs e)
        {
            if (!ignoreUIChanges)
            {
                UpdateExample();
            }
        }

        private void radioButtonDateTime_CheckedChanged(object sender, EventArgs e)
        {
            if (!ignoreUIChanges)
            {
                UpdateExample();
            }
        }

        private void buttonMakeXMPFiles_Click(object sender, EventArgs e)
        {
            // Cleared at the start so a bar left from an earlier batch does not show.
            this.progressBar1.Value = 0;
            int outCount = 0;
            bool writeSuccess = true;
            string path = "";
            // check the file contents
            if (this.rawCount <= 0)
            {
                MessageBox.Show("That ImageLog.xml file contains no RAW file information.", "Make XMP Files", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            else
            {
                XMPOptions.ImageInfo image = (XMPOptions.ImageInfo)log.list[0];
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(string.Format("The ImageLog describes {0} RAW files starting at time {1}", rawCount, image.TimeShutterReleased));
                image = (XMPOptions.ImageInfo)log.list[log.list.Count - 1];
                sb.AppendLine(string.Format("and ending at time {0}", image.TimeShutterReleased));
                sb.AppendLine("");
                sb.AppendLine(string.Format("Do you want to write those {0} XMP files?", rawCount));
                if (MessageBox.Show(sb.ToString(), "Make XMP Files", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // The loop ends at the first failed write; path then still names that file for
                    // the error message.
                    for (int i = 0; i < log.list.Count && writeSuccess != false; i++)
                    {
                        image = (XMPOptions.ImageInfo)log.list[i];
                        if (image.fileName.ToUpper().EndsWith(".CR2") || image.fileName.ToUpper().EndsWith(".CRW"))
                        {
                            // build the file name
                            path = "";
                            try
                            {
                                // If the path text is malformed, the empty catch leaves path
                                // empty, so the name alone is used.
                                path = Path.GetDirectoryName(this.textBoxImageLogFile.Text) + "\\";
                            }
                            catch
                            { }
                            if (options.UseImageLogFileNames)
                            {
                                // The whole path, folder included, is upper-cased, so the
                                // case-sensitive Replace below matches the extension.
                                path += image.fileName.ToUpper();
                                if (path.EndsWith(".CR2"))
                                {
                                    path = path.Replace(".CR2", ".XMP");
                                }
                                else if (path.EndsWith(".CRW"))
                                {
                                    path = path.Replace(".CRW", ".XMP");
                                }
                            }
                            else if (options.ContinuousNumbering)
                            {
                                // outCount counts only raw files written, so numbering has no
                                // gaps: continuous from 100 over raw, jpg, raw gives 100 and 101.
                                path += options.BuildFileName(options.StartingNumber + outCount);
                            }
                            else
                            {
                                path += options.BuildFileName(outCount + 1);
                            }

                            // do the deed
                            writeSuccess = XMPOptions.SaveXMPFile(image, path);
                            outCount++;
                            // Logs under 300 entries pause 25 ms per file, so 100 raw files take
                            // at least 2.5 s; larger logs run without pausing.
                            if (log.list.Count < 300)
                            {
                                System.Threading.Thread.Sleep(25);
                            }
                            // The percentage is taken over all log entries and capped at 100; with
                            // 200 entries, 50 written gives 25.
                            progressBar1.Value = Math.Min((100 * outCount / log.list.Count), 100);
                        }
                    }

                    // make the progress bar sit still for 0.5 seconds so it won't confuse the viewer
                    System.Threading.Thread.Sleep(500);
                    progressBar1.Value = 0;
                    System.Threading.Thread.Sleep(500);
                    if (writeSuccess)
                    {
                        // The next-batch offer appears only in prefix/suffix mode, where the
                        // numbering can continue.
                        if ((!options.UseDateTimeFileNames) && (!options.UseImageLogFileNames))
                        {
                            StringBuilder sbsucc = new StringBuilder();
                            sbsucc.AppendLine(string.Format("{0} XMP files written", outCount));
                            // The offered number is StartingNumber plus the files written, so
                            // starting at 1 with 250 files offers 251.
                            sbsucc.AppendLine(string.Format("Make next batch from another folder beginning with image number {0}?", options.StartingNumber + outCount));
                            DialogResult yesno = MessageBox.Show(sbsucc.ToString(), "Make XMP Files", MessageBoxButtons.YesNo);
                            if (yesno == DialogResult.Yes)
                            {
                                // Checking this button runs its handler, which copies the
                                // still-unchanged starting number box into options before the
                                // increment below.
                                this.radioButtonContinuousNumbering.Checked = true;
                                this.options.StartingNumber += outCount;
                                // The box clamps to 999999, and its change handler copies that
                                // value back into options, so 999900 plus 250 ends as 999999.
                                this.numericUpDownStartingNumber.Value = Minmax(this.numericUpDownStartingNumber, options.StartingNumber);
                            }
                        }
                    }
                    else
                    {
                        // Shown only when a write failed; path holds the file that failed.
                        MessageBox.Show(string.Format("Error writing {0}", path), "Make XMP Files", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }
    }
}
