/*
 * Asks what a preview video is made from: the thumbnails, the input previews or the corrected
 * previews, each with its width, and whether to show the encoder's progress and play the video.
 */
using System.Drawing;
using System.Windows.Forms;

namespace App.Dialogs {
    /// <summary>
    /// Each property reads or writes its control directly, so values set before the dialog is shown
    /// are what the user sees, and the same properties report the user's choices after it closes.
    /// </summary>
    public class VideoDialog : Form {
        private RadioButton radioThumbnails;
        private RadioButton radioInput;
        private RadioButton radioOutputPreview;
        private Label labelThumbnailWidth;
        private Label labelPixelWidth;
        private CheckBox checkBoxShowProgress;
        private CheckBox checkBoxAutoPlay;
        /// <summary>
        /// The widths are kept here as numbers, because the labels only show them as text.
        /// </summary>
        private int thumbnailWidth;
        private int pixelWidth;

        // the program's options, kept as given
        public Options.Opts Opts;

        /// <summary>
        /// The radio buttons go at y 12, 40 and 68 in the left column. The two width labels go
        /// beside the first two, at x 170 and 4 pixels lower (y 16 and 44), so they line up with
        /// the radio text. The corrected-preview choice has no width label. The check boxes follow
        /// below, at y 104 and 130.
        /// </summary>
        public VideoDialog() {
            radioThumbnails = NewRadio("Thumbnails", 12);
            radioInput = NewRadio("Input previews", 40);
            radioOutputPreview = NewRadio("Corrected previews", 68);
            labelThumbnailWidth = NewLabel(12);
            labelPixelWidth = NewLabel(40);
            checkBoxShowProgress = NewCheckBox("Show progress", 104);
            checkBoxAutoPlay = NewCheckBox("Play the video when done", 130);

            Button buttonOK = new Button();
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Location = new Point(132, 165);
            Button buttonCancel = new Button();
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(213, 165);
            Controls.Add(buttonOK);
            Controls.Add(buttonCancel);
            // Enter picks OK and Esc picks Cancel. Each button closes the modal dialog with its
            // own DialogResult.
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;

            ClientSize = new Size(300, 200);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Preview Video";
        }

        /// <summary>
        /// Each helper adds its control to the form before returning it, so the constructor needs
        /// no Controls.Add for these controls.
        /// </summary>
        private RadioButton NewRadio(string text, int y) {
            RadioButton radio = new RadioButton();
            radio.Text = text;
            radio.Location = new Point(12, y);
            radio.Size = new Size(150, 24);
            Controls.Add(radio);
            return radio;
        }

        private Label NewLabel(int y) {
            Label label = new Label();
            label.Location = new Point(170, y + 4);
            label.Size = new Size(120, 20);
            Controls.Add(label);
            return label;
        }

        private CheckBox NewCheckBox(string text, int y) {
            CheckBox checkBox = new CheckBox();
            checkBox.Text = text;
            checkBox.Location = new Point(12, y);
            checkBox.Size = new Size(250, 24);
            Controls.Add(checkBox);
            return checkBox;
        }

        /// <summary>
        /// All three radio buttons share the form as parent, so checking one clears the other two.
        /// Setting one to false checks none of the others, and all three stay unchecked until one
        /// is set true.
        /// </summary>
        public bool UseThumbnails {
            get { return radioThumbnails.Checked; }
            set { radioThumbnails.Checked = value; }
        }

        public bool UseInput {
            get { return radioInput.Checked; }
            set { radioInput.Checked = value; }
        }

        public bool UseOutputPreview {
            get { return radioOutputPreview.Checked; }
            set { radioOutputPreview.Checked = value; }
        }

        // width of the thumbnails, shown beside that choice
        public int ThumbnailWidth {
            get { return thumbnailWidth; }
            // A value of 160 shows "160 pixels wide". The label stays empty until this property is
            // set.
            set { thumbnailWidth = value; labelThumbnailWidth.Text = value + " pixels wide"; }
        }

        // width of the previews, shown beside the input choice
        public int PixelWidth {
            get { return pixelWidth; }
            // Same as ThumbnailWidth, but for the label next to the input-preview choice.
            set { pixelWidth = value; labelPixelWidth.Text = value + " pixels wide"; }
        }

        public bool ShowProgress {
            get { return checkBoxShowProgress.Checked; }
            set { checkBoxShowProgress.Checked = value; }
        }

        public bool AutoPlay {
            get { return checkBoxAutoPlay.Checked; }
            set { checkBoxAutoPlay.Checked = value; }
        }
    }
}
