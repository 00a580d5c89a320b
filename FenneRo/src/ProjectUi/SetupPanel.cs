/*
 * A user control for editing the output settings of a Setup object. Assigning Setup pushes its
 * values into the check boxes, the JPEG quality spinner and the file-type list. Reading Setup
 * copies the check boxes and spinner back into that same object and returns it, while the file
 * type is written into it as soon as the selection changes. The control also carries an in-place
 * list-item editor: Enter, double-click or F2 on a list box lays a hidden text box over the
 * selected item, and Enter or leaving the box writes the cleaned text back into that item. The
 * list box and item index being edited are kept in fields shared by these handlers.
 */
#region Using directives

using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Project;
using Options;
using TorveNex;
using Microsoft.VisualBasic;



#endregion // Using directives


namespace ProjectUi
{
    public class SetupPanel : UserControl
	{

		#region Private Fields

		/// <summary>
		/// The Setup being edited. It is the same instance handed in through the Setup setter and
		/// handed back by the getter. It must be assigned before the getter or the file-type
		/// handler run, because both dereference it.
		/// </summary>
		Setup setup;

		/// <summary>
		/// A single in-place editor reused for every rename. It is hidden between edits and becomes
		/// a child of whichever list box is being edited.
		/// </summary>
		TabTextBox editBox;

	    /// <summary>
	    /// Inset in pixels between a list item's rectangle and the editor placed over it.
	    /// </summary>
	    static int border = 5;
        /// <summary>
        /// List box and item index of the edit in progress. HandleRenaming sets them, and the
        /// commit handlers read them.
        /// </summary>
        ListBox listbox;
        int selectedindex;
		IContainer components;
        Panel panel;
        FolderBrowserDialog folderBrowserDialog;
        CheckBox checkBoxOverwriteExistingOutputFiles;
        GroupBox groupBox2;
        NumericUpDown numericUpDownJpegQuality;
        Label label2;
        CheckBox checkBoxOverlayDateTime;
        CheckBox checkBoxOverlaySettings;
        CheckBox checkBoxRename;
        CheckBox checkBoxOverlayHistogram;
        ComboBox comboBoxOutputType;
        Label label3;

		#endregion // Private Fields


		#region Properties

        public Setup Setup
        {
            // Copies the current state of the check boxes and the quality spinner into the held
            // Setup and returns that same object, not a copy. The output extension is not read
            // here, because the combo box handler already stores it on every selection change.
            get
            {
                
                setup.OverwriteExistingOutputFiles = checkBoxOverwriteExistingOutputFiles.Checked;
                setup.JpegQuality = (long)numericUpDownJpegQuality.Value;
                setup.OverlayDateTime = checkBoxOverlayDateTime.Checked;
                setup.OverlaySettings = checkBoxOverlaySettings.Checked;
                setup.Rename = checkBoxRename.Checked;
                setup.OverlayHistogram = checkBoxOverlayHistogram.Checked;

                return setup;
            }

            set
            {
                // The reference is stored before any control is touched, because selecting a combo
                // box item below raises SelectedIndexChanged, and that handler writes into this
                // object.
                setup = value;
                checkBoxOverwriteExistingOutputFiles.Checked = setup.OverwriteExistingOutputFiles;
                checkBoxOverlayDateTime.Checked = setup.OverlayDateTime;
                checkBoxOverlaySettings.Checked = setup.OverlaySettings;
                checkBoxRename.Checked = setup.Rename;
                checkBoxOverlayHistogram.Checked = setup.OverlayHistogram;

                // Clamps the stored quality into the spinner's range, since assigning an
                // out-of-range Value to a NumericUpDown throws. With the minimum of 10 set in
                // setupUI and the default maximum of 100, a stored 5 shows as 10 and a stored 120
                // shows as 100.
                numericUpDownJpegQuality.Value = Math.Min(Math.Max(setup.JpegQuality, numericUpDownJpegQuality.Minimum), numericUpDownJpegQuality.Maximum);

                // The list of offered types is rebuilt on every assignment, so it always holds
                // exactly these four extensions in this order.
                comboBoxOutputType.Items.Clear();
                comboBoxOutputType.Items.Add(".jpg");
                comboBoxOutputType.Items.Add(".bmp");
                comboBoxOutputType.Items.Add(".tiff");
                comboBoxOutputType.Items.Add(".png");
                // FindStringExact ignores case, so a stored ".JPG" matches ".jpg". When the
                // extension is not in the list, n is -1 and no item gets selected.
                int n = comboBoxOutputType.FindStringExact(setup.OutputExtension);

                if (n >= 0)
                {
                    // Selecting the item raises SelectedIndexChanged, which writes the list's
                    // spelling of the extension back into the Setup.
                    comboBoxOutputType.SelectedIndex = n;
                }
            }
        }

        /// <summary>
        /// Exposes the docked inner panel that holds the group box and all its controls.
        /// </summary>
        public Panel Panel
        {
            get { return panel; }
        }

		#endregion // Properties

		#region Constructor

		public SetupPanel()
		{
			// Builds the layout controls first. The editor below is created separately and is not
			// placed in any container until a rename starts.
			setupUI();

            editBox = new TabTextBox();		
		    editBox.Location = new Point(0, 0);
		    editBox.Size = new Size(0, 0);
		    editBox.Hide();
		    editBox.Text = "";
 		    editBox.BackColor  = Color.Beige;
			editBox.Font= new Font("Varanda",12,FontStyle.Regular, GraphicsUnit.Pixel );
		    editBox.ForeColor = Color.Blue;
			editBox.BorderStyle = BorderStyle.FixedSingle;
            // Commit handlers for the editor. They use the listbox and selectedindex fields, so
            // they only make sense once HandleRenaming has set them.
            editBox.KeyPress += new KeyPressEventHandler(Editbox_KeyPress);
            editBox.LostFocus += new EventHandler(Editbox_LostFocus);
		}


		#endregion // Constructor


		#region Events


        void panel1_Click(object sender, EventArgs e)
        {
        }

        void lv_Click(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Enter, double-click and F2 all start the same rename of the selected item in the list
        /// box that raised the event. The sender must be a ListBox.
        /// </summary>
        void lv_KeyPress(object sender, KeyPressEventArgs e)
        {
			if(e.KeyChar == '\r')
				HandleRenaming(sender);
        }

        void LV_DoubleClick(object sender, EventArgs e)
        {
            HandleRenaming(sender);
        }

        void LV_KeyUp(object sender, KeyEventArgs e)
        {
			if(e.KeyData == Keys.F2)
				HandleRenaming(sender);
        }

		void HandleRenaming(object sender)
		{
            // A selected item is required: with none, SelectedIndex is -1 and nothing is
            // renamed.
            listbox = (ListBox)sender;
            selectedindex = listbox.SelectedIndex;
            if (selectedindex < 0)
                return;
			Rectangle rect = listbox.GetItemRectangle(selectedindex);
            string s = (string)listbox.Items[selectedindex];

			// Places the editor inside the item rectangle, inset by border on the left and top and
			// trimmed on the right. An item at (0, 32) sized 200 by 16 gives an editor at (5, 37)
			// sized 190 by 11.
			editBox.Location = new Point(rect.X + border, rect.Y + border);
			editBox.Size = new Size(rect.Width - 2 * border, rect.Height - border);
			editBox.Show();

			// Adding the editor to the list box's own controls makes the item rectangle's client
			// coordinates valid for it and draws it on top of the item.
			listbox.Controls.AddRange(new System.Windows.Forms.Control[] { editBox});
			
			// The text is set before focusing and selecting all, so typing replaces the whole old
			// name.
			editBox.Text = s;
			editBox.Focus();
			editBox.SelectAll();
            // The constructor already added the commit handlers; taking them off first keeps each
            // one added once however many renames start.
            editBox.KeyPress -= new KeyPressEventHandler(Editbox_KeyPress);
            editBox.LostFocus -= new EventHandler(Editbox_LostFocus);
            editBox.KeyPress += new KeyPressEventHandler(Editbox_KeyPress);
            editBox.LostFocus += new EventHandler(Editbox_LostFocus);
		}

        /// <summary>
        /// Leaving the editor commits the edit: the cleaned text replaces the item at the stored
        /// index, and the editor is hidden again.
        /// </summary>
        void Editbox_LostFocus(object sender, EventArgs e)
        {
            listbox.Items[selectedindex] = ValidateFileName(editBox.Text, selectedindex);
            editBox.Hide();
        }

        /// <summary>
        /// Enter commits in the same way as losing focus. Marking the key handled stops the
        /// carriage return from being processed further as a typed character.
        /// </summary>
        void Editbox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                listbox.Items[selectedindex] = ValidateFileName(editBox.Text, selectedindex);
                editBox.Hide();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Builds the name from editBox.Text and the selectedindex field. Every character listed by
        /// Path.GetInvalidFileNameChars is removed, so "a/b:c" becomes "abc". If nothing is left, a
        /// default name is made from the one-based index padded to two digits, so index 2 gives
        /// "Interleave03".
        /// </summary>
        string ValidateFileName(string s, int index)
        {
            string fn = editBox.Text;
			char[] c = Path.GetInvalidFileNameChars();
			foreach(char z in c)
			{
				fn = fn.Replace(z.ToString(), "");
			}
			if(fn.Length <= 0)
			{
				fn = String.Format("Interleave{0:d2}", selectedindex + 1);
			}
            return fn;
        }



        /// <summary>
        /// Stores the chosen extension in the Setup as soon as the selection changes, which is why
        /// the Setup getter does not read the combo box. The setup field must already be assigned.
        /// </summary>
        void comboBoxOutputType_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox cb = (ComboBox)sender;
            setup.OutputExtension = String.Copy((string)cb.SelectedItem);
        }

        void numericUpDownShadowRadius_ValueChanged(object sender, EventArgs e)
        {
        }

        void label3_Click(object sender, EventArgs e)
        {

        }

        void label2_Click(object sender, EventArgs e)
        {

        }
        #endregion

        #region Misc
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The container components are released only on an explicit Dispose; the finalizer
            // path skips managed objects.
            if( disposing )
            {
                if(components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
		#endregion // Misc

		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void setupUI()
        {
            this.panel = new System.Windows.Forms.Panel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBoxOutputType = new System.Windows.Forms.ComboBox();
            this.checkBoxOverlayHistogram = new System.Windows.Forms.CheckBox();
            this.checkBoxRename = new System.Windows.Forms.CheckBox();
            this.checkBoxOverlaySettings = new System.Windows.Forms.CheckBox();
            this.checkBoxOverlayDateTime = new System.Windows.Forms.CheckBox();
            this.numericUpDownJpegQuality = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.checkBoxOverwriteExistingOutputFiles = new System.Windows.Forms.CheckBox();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            // Layout is suspended while the controls are configured and resumed at the end, so the
            // panel is laid out once rather than after every property change.
            this.panel.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownJpegQuality)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel.Controls.Add(this.groupBox2);
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(0, 0);
            this.panel.Name = "panel1";
            this.panel.Size = new System.Drawing.Size(470, 353);
            this.panel.TabIndex = 0;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.comboBoxOutputType);
            this.groupBox2.Controls.Add(this.checkBoxOverlayHistogram);
            this.groupBox2.Controls.Add(this.checkBoxRename);
            this.groupBox2.Controls.Add(this.checkBoxOverlaySettings);
            this.groupBox2.Controls.Add(this.checkBoxOverlayDateTime);
            this.groupBox2.Controls.Add(this.numericUpDownJpegQuality);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.checkBoxOverwriteExistingOutputFiles);
            this.groupBox2.Location = new System.Drawing.Point(3, 3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(459, 108);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Ouput";
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(4, 22);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(46, 13);
            this.label3.TabIndex = 38;
            this.label3.Text = "File type";
            this.label3.Click += new System.EventHandler(this.label3_Click);
            // 
            // comboBoxOutputType
            // 
            this.comboBoxOutputType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxOutputType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.comboBoxOutputType.FormattingEnabled = true;
            this.comboBoxOutputType.Location = new System.Drawing.Point(56, 19);
            this.comboBoxOutputType.Name = "comboBoxOutputType";
            this.comboBoxOutputType.Size = new System.Drawing.Size(64, 21);
            this.comboBoxOutputType.TabIndex = 37;
            this.comboBoxOutputType.SelectedIndexChanged += new System.EventHandler(this.comboBoxOutputType_SelectedIndexChanged);
            // 
            // checkBoxOverlayHistogram
            // 
            this.checkBoxOverlayHistogram.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxOverlayHistogram.AutoSize = true;
            this.checkBoxOverlayHistogram.Location = new System.Drawing.Point(7, 69);
            this.checkBoxOverlayHistogram.Name = "checkBoxOverlayHistogram";
            this.checkBoxOverlayHistogram.Size = new System.Drawing.Size(110, 17);
            this.checkBoxOverlayHistogram.TabIndex = 36;
            this.checkBoxOverlayHistogram.Text = "Overlay histogram";
            this.checkBoxOverlayHistogram.UseVisualStyleBackColor = true;
            // 
            // checkBoxRename
            // 
            this.checkBoxRename.AutoSize = true;
            this.checkBoxRename.Location = new System.Drawing.Point(185, 46);
            this.checkBoxRename.Name = "checkBoxRename";
            this.checkBoxRename.Size = new System.Drawing.Size(129, 17);
            this.checkBoxRename.TabIndex = 4;
            this.checkBoxRename.Text = "Renumber output files";
            this.checkBoxRename.UseVisualStyleBackColor = true;
            // 
            // checkBoxOverlaySettings
            // 
            this.checkBoxOverlaySettings.AutoSize = true;
            this.checkBoxOverlaySettings.Location = new System.Drawing.Point(128, 69);
            this.checkBoxOverlaySettings.Name = "checkBoxOverlaySettings";
            this.checkBoxOverlaySettings.Size = new System.Drawing.Size(139, 17);
            this.checkBoxOverlaySettings.TabIndex = 9;
            this.checkBoxOverlaySettings.Text = "Overlay camera settings";
            this.checkBoxOverlaySettings.UseVisualStyleBackColor = true;
            // 
            // checkBoxOverlayDateTime
            // 
            this.checkBoxOverlayDateTime.AutoSize = true;
            this.checkBoxOverlayDateTime.Location = new System.Drawing.Point(273, 69);
            this.checkBoxOverlayDateTime.Name = "checkBoxOverlayDateTime";
            this.checkBoxOverlayDateTime.Size = new System.Drawing.Size(117, 17);
            this.checkBoxOverlayDateTime.TabIndex = 8;
            // The doubled ampersand displays as a single ampersand; a single one would mark the
            // next letter as a keyboard mnemonic.
            this.checkBoxOverlayDateTime.Text = "Overlay date && time";
            this.checkBoxOverlayDateTime.UseVisualStyleBackColor = true;
            // 
            // numericUpDownJpegQuality
            // 
            this.numericUpDownJpegQuality.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numericUpDownJpegQuality.Location = new System.Drawing.Point(214, 20);
            // The decimal bits array holds the low, middle and high 32 bits and a flags word, so
            // {10, 0, 0, 0} is the value 10. In the same way the step is 5 and the starting value
            // is 90, which the Setup setter later overwrites.
            this.numericUpDownJpegQuality.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numericUpDownJpegQuality.Name = "numericUpDownJpegQuality";
            this.numericUpDownJpegQuality.Size = new System.Drawing.Size(43, 20);
            this.numericUpDownJpegQuality.TabIndex = 7;
            this.numericUpDownJpegQuality.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numericUpDownJpegQuality.Value = new decimal(new int[] {
            90,
            0,
            0,
            0});
            this.numericUpDownJpegQuality.ValueChanged += new System.EventHandler(this.numericUpDownShadowRadius_ValueChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(145, 22);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(63, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Jpeg quality";
            this.label2.Click += new System.EventHandler(this.label2_Click);
            // 
            // checkBoxOverwriteExistingOutputFiles
            // 
            this.checkBoxOverwriteExistingOutputFiles.AutoSize = true;
            this.checkBoxOverwriteExistingOutputFiles.Location = new System.Drawing.Point(7, 46);
            this.checkBoxOverwriteExistingOutputFiles.Name = "checkBoxOverwriteExistingOutputFiles";
            this.checkBoxOverwriteExistingOutputFiles.Size = new System.Drawing.Size(163, 17);
            this.checkBoxOverwriteExistingOutputFiles.TabIndex = 5;
            this.checkBoxOverwriteExistingOutputFiles.Text = "Overwrite existing output files";
            this.checkBoxOverwriteExistingOutputFiles.UseVisualStyleBackColor = true;
            // 
            // SetupPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel);
            this.Name = "SetupPanel";
            this.Size = new System.Drawing.Size(470, 353);
            // ResumeLayout(false) restores layout without forcing it. PerformLayout on the group
            // box then lays out its auto-sized children once.
            this.panel.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownJpegQuality)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion // Windows Form Designer generated code


		#region Nested class TabTextBox
		/// <summary>
		/// Text box used as the in-place editor. It turns Enter into Tab, so focus moves on and the
		/// owner's LostFocus handler commits the edit.
		/// </summary>
		public class TabTextBox : TextBox
		{

			protected override bool  ProcessCmdKey(ref Message msg, Keys key) 
			{
				// 256 is the Windows key-down message. Returning true tells Windows Forms the key
				// was handled, so the Enter itself is not passed on.
				if (msg.Msg == 256 && key == Keys.Return)
				{
					SendKeys.Send("\t");
					return true;
				}

				return base.ProcessCmdKey(ref msg, key);
			}

		}
		#endregion
	}
}
