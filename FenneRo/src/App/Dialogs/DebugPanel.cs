/*
 * A small window of read-only text that collects the project's debug messages.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Dialogs {
    /// <summary>
    /// A plain log window that code fills through AppendText and WriteLine, while the user can only
    /// read, select and scroll.
    /// </summary>
    public class DebugPanel : Form {
        private TextBox textBox;

        public DebugPanel() {
            textBox = new TextBox();
            textBox.Multiline = true;
            textBox.ReadOnly = true;
            textBox.ScrollBars = ScrollBars.Both;
            // With wrapping off and both scroll bars on, a long message stays on one line and
            // scrolls sideways.
            textBox.WordWrap = false;
            textBox.Dock = DockStyle.Fill;
            Controls.Add(textBox);
            ClientSize = new Size(500, 300);
            ShowInTaskbar = false;
            Text = "Debug";
        }

        public void AppendText(string text) {
            textBox.AppendText(text);
        }

        /// <summary>
        /// Adds the platform newline after the text, so each call's message ends its own line.
        /// </summary>
        public void WriteLine(string line) {
            textBox.AppendText(line + Environment.NewLine);
        }
    }
}
