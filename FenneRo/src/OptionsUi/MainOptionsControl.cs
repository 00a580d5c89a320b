/*
 * Shows a main-options object in the panel's controls and copies the user's edits back into it.
 * The Options setter stores the object, fills every control and rebuilds the output-type list. The
 * getter writes the control values into that same object and returns it. The Browse buttons and
 * the output-type list also use the stored object: the dialogs start from its saved folders, and
 * picking a file type writes the extension into it at once.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace OptionsUi
{
    public partial class MainOptionsControl : UserControl
    {
        /// <summary>
        /// The object last passed to the Options setter. It is null until then, so the setter must
        /// run before the getter or any Browse button is used.
        /// </summary>
        private Options.MainOptions options;
        private Label label4;
        private ComboBox comboBoxOutputType;
        private NumericUpDown numericUpDownJpegQuality;
        private Label label3;

        /// <summary>
        /// Constructor for the options form.
        /// Initializes the form itself and then its components.
        /// </summary>
        public MainOptionsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Method to retrieve the current set of main options.
        /// No guarantee of validity.
        /// </summary>
        public Options.MainOptions Options
        {
            // Overwrites the stored object's fields from the controls and returns that same
            // instance. OutputExtension is not read here, because the list's change handler
            // already keeps it current.
            get
            {
                this.options.NumberRecentProjectsMax = (int)this.numericUpDownNumberRecentProjectsMax.Value;
                this.options.DefaultProjectFolder = this.textBoxDefaultProjectDirectory.Text;
                this.options.LoadMostRecentProject = this.checkBoxLoadMostRecentProject.Checked;
                this.options.DefaultInputFolder = this.textBoxDefaultInputFolder.Text;
                this.options.DefaultOutputFolder = this.textBoxDefaultOutputFolder.Text;
                this.options.AllowDelete = this.checkBoxAllowDelete.Checked;
                this.options.AllowOverwrite = this.checkBoxAllowFileOverwrite.Checked;
                this.options.JpegQuality = (long)this.numericUpDownJpegQuality.Value;
                return options;
            }
            set
            {
                this.options = value;
                this.numericUpDownNumberRecentProjectsMax.Value = options.NumberRecentProjectsMax;
                this.textBoxDefaultProjectDirectory.Text = options.DefaultProjectFolder;
                this.checkBoxLoadMostRecentProject.Checked = options.LoadMostRecentProject;
                this.textBoxDefaultInputFolder.Text = options.DefaultInputFolder;
                this.textBoxDefaultOutputFolder.Text = options.DefaultOutputFolder;
                this.checkBoxAllowDelete.Checked = options.AllowDelete;
                this.checkBoxAllowFileOverwrite.Checked = options.AllowOverwrite;
                // Clamps the stored quality into the control's range, since assigning an
                // out-of-range Value throws. With a minimum of 10 and the default maximum of 100,
                // 5 becomes 10 and 150 becomes 100.
                this.numericUpDownJpegQuality.Value = Math.Min(Math.Max(options.JpegQuality, this.numericUpDownJpegQuality.Minimum), this.numericUpDownJpegQuality.Maximum);

                // The list is cleared before it is refilled, so repeated calls to the setter do
                // not pile up duplicate entries.
                this.comboBoxOutputType.Items.Clear();
                this.comboBoxOutputType.Items.Add(".jpg");
                this.comboBoxOutputType.Items.Add(".bmp");
                this.comboBoxOutputType.Items.Add(".tiff");
                this.comboBoxOutputType.Items.Add(".png");
                // FindStringExact ignores case and returns -1 when nothing matches. A stored
                // ".JPG" selects ".jpg", and the change handler then stores ".jpg". An unknown
                // extension leaves nothing selected and the stored value unchanged.
                int s = this.comboBoxOutputType.FindStringExact(options.OutputExtension);
                if ( s >= 0 )
                {
                    this.comboBoxOutputType.SelectedIndex = s;
                }
            }
        }

        /// <summary>
        /// Method to retrieve the embedded panel controlling the contents of the form.
        /// </summary>
        public Panel Panel
        {
            // Exposes the panel that holds every control, so a host can place it in its own
            // layout.
            get { return this.panel1; }
        }

        /// <summary>
        /// The dialog starts from the saved folder, not from the text box. A chosen path goes only
        /// into the text box until the getter is read. The other two Browse handlers work the same
        /// way.
        /// </summary>
        void buttonBrowse_Click(object sender, EventArgs e)
        {
            this.folderBrowserDialog.Description = "Select the default project folder";
            this.folderBrowserDialog.SelectedPath = this.options.DefaultProjectFolder;
            if (this.folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                this.textBoxDefaultProjectDirectory.Text = this.folderBrowserDialog.SelectedPath;
            }
        }


        void buttonBrowseOutput_Click(object sender, EventArgs e)
        {
            this.folderBrowserDialog.Description = "Select the default output folder";
            this.folderBrowserDialog.SelectedPath = this.options.DefaultOutputFolder;
            if (this.folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                this.textBoxDefaultOutputFolder.Text = this.folderBrowserDialog.SelectedPath;
            }
        }


        void buttonBrowseSource_Click(object sender, EventArgs e)
        {
            this.folderBrowserDialog.Description = "Select the default input folder";
            this.folderBrowserDialog.SelectedPath = this.options.DefaultInputFolder;
            if (this.folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                this.textBoxDefaultInputFolder.Text = this.folderBrowserDialog.SelectedPath;
            }
        }

        /// <summary>
        /// Runs whenever the selection changes, including when the setter selects the stored
        /// extension, and writes the chosen extension straight into the stored options.
        /// </summary>
        private void comboBoxOutputType_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox list = (ComboBox)sender;
            this.options.OutputExtension = string.Copy((string)list.SelectedItem);
        }
    }
}
