/*
 * A modal tabbed dialog: each AddTab puts a panel on a tab of its own, and OK or Cancel closes
 * the dialog with that result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace OptionsUi
{
    /// <summary>
    /// The caller adds a tab for each options panel with AddTab and then reads the result once the
    /// dialog closes.
    /// </summary>
    public class OptionsDialog : Form
    {
        private TabControl tabControl;
        private Button buttonOK;
        private Button buttonCancel;

        public OptionsDialog()
        {
            this.tabControl = new TabControl();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();

            this.tabControl.Location = new Point(8, 8);
            this.tabControl.Size = new Size(544, 280);
            // The tab control is anchored on all four sides, so it would resize with the form,
            // while both buttons stay pinned to the bottom-right corner.
            this.tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            this.buttonOK.Text = "OK";
            this.buttonOK.DialogResult = DialogResult.OK;
            // The tab control ends at y 288 (8 + 280), so the buttons at y 296 sit 8 pixels below
            // it. Cancel is 81 pixels to the right of OK.
            this.buttonOK.Location = new Point(396, 296);
            this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(477, 296);
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            this.ClientSize = new Size(560, 328);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            // Enter chooses OK and Esc chooses Cancel, and each closes the dialog with that
            // button's DialogResult.
            this.AcceptButton = this.buttonOK;
            this.CancelButton = this.buttonCancel;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Options";
        }

        /// <summary>
        /// Puts the panel on a new tab with the given title.
        /// </summary>
        public void AddTab(string title, Panel panel)
        {
            // Tabs appear in the order of the calls. Adding the panel to the page takes it out of
            // any parent it had before, and Fill docking replaces its own size and position.
            TabPage page = new TabPage(title);
            panel.Dock = DockStyle.Fill;
            page.Controls.Add(panel);
            this.tabControl.TabPages.Add(page);
        }
    }
}
