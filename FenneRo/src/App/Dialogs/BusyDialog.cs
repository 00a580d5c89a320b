/*
 * The modal box shown while a worker runs. The worker's completion handler closes it; Cancel or
 * the close box ends it early, and the caller then cancels the worker.
 */
using System.Drawing;
using System.Windows.Forms;

namespace App.Dialogs {
    public class BusyDialog : Form {
        private Label labelMessage;
        private Button buttonCancel;

        public BusyDialog(Form owner) {
            labelMessage = new Label();
            labelMessage.Location = new Point(12, 15);
            labelMessage.Size = new Size(276, 20);

            buttonCancel = new Button();
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Location = new Point(213, 45);

            ClientSize = new Size(300, 80);
            Controls.Add(labelMessage);
            Controls.Add(buttonCancel);
            CancelButton = buttonCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            Owner = owner;
            StartPosition = FormStartPosition.CenterParent;
        }

        // the line shown in the box
        public string Message {
            get { return labelMessage.Text; }
            set { labelMessage.Text = value; }
        }
    }
}
