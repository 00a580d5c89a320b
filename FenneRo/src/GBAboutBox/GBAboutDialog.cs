/*
 * The About box: the program's name and version and the caller's extra text, with OK.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace GBAboutBox
{
    public class GBAboutDialog : Form
    {
        /// <summary>
        /// A read-only text box with a vertical scroll bar, so long extra text can be scrolled
        /// without being edited.
        /// </summary>
        private TextBox textBox;

        /// <summary>Set by the caller and kept.</summary>
        public bool ShowRegistration;
        /// <summary>Set by the caller and kept.</summary>
        public bool ShowDetails;

        public GBAboutDialog()
        {
            textBox = new TextBox();
            textBox.Multiline = true;
            textBox.ReadOnly = true;
            textBox.ScrollBars = ScrollBars.Vertical;
            textBox.Location = new Point(12, 12);
            textBox.Size = new Size(476, 240);

            Button buttonOK = new Button();
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.Location = new Point(413, 262);

            ClientSize = new Size(500, 297);
            Controls.Add(textBox);
            Controls.Add(buttonOK);
            AcceptButton = buttonOK;
            // OK is both the accept and the cancel button, so Enter, Esc and the OK button all
            // close the box.
            CancelButton = buttonOK;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;

            // The name and version come from the assembly running this code, not from the caller.
            AssemblyName name = Assembly.GetExecutingAssembly().GetName();
            Text = "About " + name.Name;
            title = string.Format("{0} version {1}", name.Name, name.Version);
            // This must follow the line that sets title, because the ExtraText setter reads title.
            // Setting it empty here makes the box show the title line even if the caller never
            // sets ExtraText.
            ExtraText = "";
        }

        /// <summary>Shown below the program's name and version.</summary>
        public string ExtraText
        {
            get { return extraText; }
            set
            {
                extraText = value;
                // The whole text is rewritten on each set: the title, a blank line, then the
                // value. A null value leaves only the title and the blank line.
                textBox.Text = title + Environment.NewLine + Environment.NewLine + value;
            }
        }
        private string extraText;
        private string title;
    }
}
