/*
 * Two Windows Forms dialogs drive and display a license held in an ExcelLicense.Ticket.
 * RegisterDialog builds its controls in InitializeMe. Each button handler then calls one ticket
 * operation (Validate, WriteFeature, RemoteFeatures, RemoteRelease, RemoteRestore, RemoteReset or
 * Initialize) and afterwards calls Display, which rereads the ticket to set the window title, the
 * status labels, the details box and which buttons are enabled. Setting the Ticket property is
 * what first fills the window, so callers must set it before the user can click anything, because
 * most handlers use m_ticket without a null check. ShowDaysRemaining shows a trial day count and
 * an optional message, and closes itself through a one-second timer after six ticks unless Ok is
 * pressed first.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Text;

namespace TorveNex
{
    /// <summary>
    /// Summary description for Register.
    /// </summary>
    public class RegisterDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Container for non-control components: toolTip1 is created with it, so Dispose releases
        /// it there, while the child controls are released by base.Dispose through the form's
        /// Controls collection.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonDone;
        private System.Windows.Forms.TextBox textBoxDetails;
        private System.Windows.Forms.Button buttonActivate;
		private System.Windows.Forms.Button buttonDebug;
		private System.Windows.Forms.Label labelProStatus;
		private System.Windows.Forms.Label labelStandardStatus;
		private System.Windows.Forms.Label labelPassword;
		private System.Windows.Forms.TextBox textBoxPassword;
		private System.Windows.Forms.Button buttonEnable;
		private System.Windows.Forms.Button buttonDisable;
		private System.Windows.Forms.Button buttonGetPassword;
		private System.Windows.Forms.GroupBox groupBoxFeatures;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button buttonRestore;
		private System.Windows.Forms.Button buttonRelease;
        private ToolTip toolTip1;
		private Button buttonHelp;
		private GroupBox groupBox3;
		private Button buttonRetrieve;
		private GroupBox groupBox1;
		private Button buttonHelpFeatures;
		private Button buttonReset;
		private Button buttonInitialize;
 
		/// <summary>
		/// The license this window manages. It stays null until the Ticket property is set; only
		/// Display and the Activate handler check for null, so every other button needs a ticket
		/// assigned first.
		/// </summary>
		private ExcelLicense.Ticket m_ticket = null;
		/// <summary>
		/// When it holds a non-empty string, Get Password copies it into the password box instead
		/// of opening the web page.
		/// </summary>
		private string m_featurePassword = null;
		/// <summary>
		/// Only stored and returned by TicketTitle; the window title is built from m_ticket.Title
		/// in Display, not from this field.
		/// </summary>
		private string m_ticketTitle = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // When disposing is false, the call comes from finalization, so managed components are
            // not touched; only the base class cleanup runs.
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

		/// <summary>
		/// Creates every control first, suspends layout on the three group boxes and the form, sets
		/// properties and nests children, then resumes layout. Suspending prevents a relayout after
		/// each individual property change.
		/// </summary>
		private void InitializeMe()
		{
			components = new System.ComponentModel.Container();
			this.buttonDone = new System.Windows.Forms.Button();
			this.labelProStatus = new System.Windows.Forms.Label();
			this.textBoxDetails = new System.Windows.Forms.TextBox();
			this.buttonActivate = new System.Windows.Forms.Button();
			this.buttonDebug = new System.Windows.Forms.Button();
			this.labelStandardStatus = new System.Windows.Forms.Label();
			this.labelPassword = new System.Windows.Forms.Label();
			this.textBoxPassword = new System.Windows.Forms.TextBox();
			this.buttonEnable = new System.Windows.Forms.Button();
			this.buttonDisable = new System.Windows.Forms.Button();
			this.buttonGetPassword = new System.Windows.Forms.Button();
			this.groupBoxFeatures = new System.Windows.Forms.GroupBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.buttonRetrieve = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.buttonHelpFeatures = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.buttonInitialize = new System.Windows.Forms.Button();
			this.buttonReset = new System.Windows.Forms.Button();
			this.buttonHelp = new System.Windows.Forms.Button();
			this.buttonRestore = new System.Windows.Forms.Button();
			this.buttonRelease = new System.Windows.Forms.Button();
			// Tool tips are registered on this shared ToolTip, which lives in components and is
			// disposed with it.
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			// Must come after all the controls are created and before any property is set, so that
			// the layout of each group is computed once at ResumeLayout.
			this.groupBoxFeatures.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonDone
			// 
			this.buttonDone.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			// Anchored to the bottom-right, so Done stays in the corner if the form is resized.
			this.buttonDone.Location = new System.Drawing.Point(365, 292);
			this.buttonDone.Name = "buttonDone";
			this.buttonDone.Size = new System.Drawing.Size(75, 23);
			this.buttonDone.TabIndex = 0;
			this.buttonDone.Text = "Done";
			this.buttonDone.UseVisualStyleBackColor = true;
			this.buttonDone.Click += new System.EventHandler(this.buttonDone_Click);
			// 
			// labelProStatus
			// 
			this.labelProStatus.AutoSize = true;
			this.labelProStatus.Location = new System.Drawing.Point(6, 16);
			this.labelProStatus.Name = "labelProStatus";
			this.labelProStatus.Size = new System.Drawing.Size(40, 13);
			this.labelProStatus.TabIndex = 3;
			this.labelProStatus.Text = "Status:";
			// 
			// textBoxDetails
			// 
			this.textBoxDetails.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			// Anchored to the left and right, so the details box widens with the form; it starts
			// hidden, and Display shows it once a ticket is present.
			this.textBoxDetails.Location = new System.Drawing.Point(6, 63);
			this.textBoxDetails.Multiline = true;
			this.textBoxDetails.Name = "textBoxDetails";
			this.textBoxDetails.ReadOnly = true;
			this.textBoxDetails.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxDetails.Size = new System.Drawing.Size(419, 81);
			this.textBoxDetails.TabIndex = 1;
			this.textBoxDetails.Visible = false;
			this.textBoxDetails.WordWrap = false;
			// 
			// buttonActivate
			// 
			this.buttonActivate.Location = new System.Drawing.Point(6, 32);
			this.buttonActivate.Name = "buttonActivate";
			this.buttonActivate.Size = new System.Drawing.Size(73, 23);
			this.buttonActivate.TabIndex = 0;
			this.buttonActivate.Text = "Activate";
            this.toolTip1.SetToolTip(this.buttonActivate, "Activate or validate this license");
			this.buttonActivate.UseVisualStyleBackColor = true;
			this.buttonActivate.Click += new System.EventHandler(this.buttonActivate_Click);
			// 
			// buttonDebug
			// 
			this.buttonDebug.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonDebug.Enabled = false;
			this.buttonDebug.Location = new System.Drawing.Point(9, 292);
			this.buttonDebug.Name = "buttonDebug";
			this.buttonDebug.Size = new System.Drawing.Size(47, 23);
			this.buttonDebug.TabIndex = 2;
			this.buttonDebug.Text = "Debug";
			this.buttonDebug.UseVisualStyleBackColor = true;
			this.buttonDebug.Visible = false;
			this.buttonDebug.Click += new System.EventHandler(this.buttonDebug_Click);
			// 
			// labelStandardStatus
			// 
			this.labelStandardStatus.AutoSize = true;
			this.labelStandardStatus.Location = new System.Drawing.Point(6, 16);
			this.labelStandardStatus.Name = "labelStandardStatus";
			this.labelStandardStatus.Size = new System.Drawing.Size(40, 13);
			this.labelStandardStatus.TabIndex = 6;
			this.labelStandardStatus.Text = "Status:";
			// 
			// labelPassword
			// 
			this.labelPassword.AutoSize = true;
			this.labelPassword.Location = new System.Drawing.Point(6, 16);
			this.labelPassword.Name = "labelPassword";
			this.labelPassword.Size = new System.Drawing.Size(56, 13);
			this.labelPassword.TabIndex = 7;
			this.labelPassword.Text = "Password:";
			// 
			// textBoxPassword
			// 
			this.textBoxPassword.Location = new System.Drawing.Point(68, 13);
			this.textBoxPassword.Name = "textBoxPassword";
			this.textBoxPassword.Size = new System.Drawing.Size(56, 20);
			this.textBoxPassword.TabIndex = 8;
			this.textBoxPassword.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.toolTip1.SetToolTip(this.textBoxPassword, "Password needed enable this feature");
			// 
			// buttonEnable
			// 
			this.buttonEnable.Location = new System.Drawing.Point(147, 11);
			this.buttonEnable.Name = "buttonEnable";
			this.buttonEnable.Size = new System.Drawing.Size(68, 23);
			this.buttonEnable.TabIndex = 10;
			this.buttonEnable.Text = "Enable";
            this.toolTip1.SetToolTip(this.buttonEnable, "Submit the password");
			this.buttonEnable.UseVisualStyleBackColor = true;
			this.buttonEnable.Click += new System.EventHandler(this.buttonEnable_Click);
			// 
			// buttonDisable
			// 
			this.buttonDisable.Location = new System.Drawing.Point(140, 39);
			this.buttonDisable.Name = "buttonDisable";
			this.buttonDisable.Size = new System.Drawing.Size(75, 23);
			this.buttonDisable.TabIndex = 12;
			this.buttonDisable.Text = "Disable";
			this.buttonDisable.UseVisualStyleBackColor = true;
			this.buttonDisable.Visible = false;
			this.buttonDisable.Click += new System.EventHandler(this.buttonDisable_Click);
			// 
			// buttonGetPassword
			// 
			this.buttonGetPassword.Location = new System.Drawing.Point(22, 39);
			this.buttonGetPassword.Name = "buttonGetPassword";
			this.buttonGetPassword.Size = new System.Drawing.Size(102, 23);
			this.buttonGetPassword.TabIndex = 13;
			this.buttonGetPassword.Text = "Get Password";
            this.toolTip1.SetToolTip(this.buttonGetPassword, "Retrieve the password for this license");
			this.buttonGetPassword.UseVisualStyleBackColor = true;
			this.buttonGetPassword.Click += new System.EventHandler(this.buttonGetPassword_Click);
			// 
			// groupBoxFeatures
			// 
			this.groupBoxFeatures.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			// The Professional group holds two subgroups: Automatic, with Retrieve, and Manual,
			// with password entry and Get Password; Display hides or greys out the whole group
			// depending on the ticket.
			this.groupBoxFeatures.Controls.Add(this.groupBox3);
			this.groupBoxFeatures.Controls.Add(this.groupBox1);
			this.groupBoxFeatures.Controls.Add(this.buttonHelpFeatures);
			this.groupBoxFeatures.Controls.Add(this.labelProStatus);
			this.groupBoxFeatures.Location = new System.Drawing.Point(3, 160);
			this.groupBoxFeatures.Name = "groupBoxFeatures";
			this.groupBoxFeatures.Size = new System.Drawing.Size(437, 114);
			this.groupBoxFeatures.TabIndex = 14;
			this.groupBoxFeatures.TabStop = false;
			this.groupBoxFeatures.Text = "Professional version";
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.buttonRetrieve);
			this.groupBox3.Location = new System.Drawing.Point(10, 36);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(162, 72);
			this.groupBox3.TabIndex = 17;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Automatic";
			// 
			// buttonRetrieve
			// 
			this.buttonRetrieve.Location = new System.Drawing.Point(18, 30);
			this.buttonRetrieve.Name = "buttonRetrieve";
			this.buttonRetrieve.Size = new System.Drawing.Size(96, 23);
			this.buttonRetrieve.TabIndex = 0;
			this.buttonRetrieve.Text = "Retrieve";
			this.buttonRetrieve.UseVisualStyleBackColor = true;
			this.buttonRetrieve.Click += new System.EventHandler(this.buttonRetrieve_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.buttonEnable);
			this.groupBox1.Controls.Add(this.labelPassword);
			this.groupBox1.Controls.Add(this.textBoxPassword);
			this.groupBox1.Controls.Add(this.buttonGetPassword);
			this.groupBox1.Controls.Add(this.buttonDisable);
			this.groupBox1.Location = new System.Drawing.Point(178, 36);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(247, 72);
			this.groupBox1.TabIndex = 16;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Manual";
			// 
			// buttonHelpFeatures
			// 
			this.buttonHelpFeatures.Location = new System.Drawing.Point(356, 11);
			this.buttonHelpFeatures.Name = "buttonHelpFeatures";
			this.buttonHelpFeatures.Size = new System.Drawing.Size(75, 23);
			this.buttonHelpFeatures.TabIndex = 15;
			this.buttonHelpFeatures.Text = "Help";
			this.buttonHelpFeatures.UseVisualStyleBackColor = true;
			this.buttonHelpFeatures.Click += new System.EventHandler(this.buttonHelpFeatures_Click);
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			// The Standard group holds the licence actions in a row at y 32 (Activate, Release,
			// Restore, Initialize, Reset, Help), the status label and the details box.
			this.groupBox2.Controls.Add(this.buttonInitialize);
			this.groupBox2.Controls.Add(this.buttonReset);
			this.groupBox2.Controls.Add(this.buttonHelp);
			this.groupBox2.Controls.Add(this.buttonRestore);
			this.groupBox2.Controls.Add(this.buttonRelease);
			this.groupBox2.Controls.Add(this.labelStandardStatus);
			this.groupBox2.Controls.Add(this.buttonActivate);
			this.groupBox2.Controls.Add(this.textBoxDetails);
			this.groupBox2.Location = new System.Drawing.Point(3, 4);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(437, 150);
			this.groupBox2.TabIndex = 15;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Standard version";
			// 
			// buttonInitialize
			// 
			this.buttonInitialize.Location = new System.Drawing.Point(215, 32);
			this.buttonInitialize.Name = "buttonInitialize";
			this.buttonInitialize.Size = new System.Drawing.Size(75, 23);
			this.buttonInitialize.TabIndex = 11;
			this.buttonInitialize.Text = "Initialize";
			this.buttonInitialize.UseVisualStyleBackColor = true;
			this.buttonInitialize.Click += new System.EventHandler(this.buttonInitialize_Click);
			// 
			// buttonReset
			// 
			this.buttonReset.Location = new System.Drawing.Point(296, 32);
			this.buttonReset.Name = "buttonReset";
			this.buttonReset.Size = new System.Drawing.Size(55, 23);
			this.buttonReset.TabIndex = 10;
			this.buttonReset.Text = "Reset";
			this.buttonReset.UseVisualStyleBackColor = true;
			this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
			// 
			// buttonHelp
			// 
			this.buttonHelp.Location = new System.Drawing.Point(357, 32);
			this.buttonHelp.Name = "buttonHelp";
			this.buttonHelp.Size = new System.Drawing.Size(75, 23);
			this.buttonHelp.TabIndex = 9;
			this.buttonHelp.Text = "Help";
			this.buttonHelp.UseVisualStyleBackColor = true;
			this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
			// 
			// buttonRestore
			// 
			this.buttonRestore.Location = new System.Drawing.Point(152, 32);
			this.buttonRestore.Name = "buttonRestore";
			this.buttonRestore.Size = new System.Drawing.Size(57, 23);
			this.buttonRestore.TabIndex = 8;
			this.buttonRestore.Text = "Restore";
            this.toolTip1.SetToolTip(this.buttonRestore, "Restore a previously released license to this computer");
			this.buttonRestore.UseVisualStyleBackColor = true;
			this.buttonRestore.Click += new System.EventHandler(this.buttonRestore_Click);
			// 
			// buttonRelease
			// 
			this.buttonRelease.Location = new System.Drawing.Point(85, 32);
			this.buttonRelease.Name = "buttonRelease";
			this.buttonRelease.Size = new System.Drawing.Size(61, 23);
			this.buttonRelease.TabIndex = 7;
			this.buttonRelease.Text = "Release";
            this.toolTip1.SetToolTip(this.buttonRelease, "Release this license from this computer");
			this.buttonRelease.UseVisualStyleBackColor = true;
			this.buttonRelease.Click += new System.EventHandler(this.buttonRelease_Click);
			// 
			// RegisterDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(447, 327);
			// With no control box the window has no close button, so Done is the normal way to
			// close it.
			this.ControlBox = false;
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBoxFeatures);
			this.Controls.Add(this.buttonDebug);
			this.Controls.Add(this.buttonDone);
			this.Name = "RegisterDialog";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "License Management";
			// ResumeLayout(false) defers layout, and PerformLayout then runs it once for the
			// groups whose labels size themselves.
			this.groupBoxFeatures.ResumeLayout(false);
			this.groupBoxFeatures.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);

		}


		/// <summary>
		/// Gets or sets a ticket title.
		/// </summary>
		public string TicketTitle
		{
			get { return m_ticketTitle; }
			set { m_ticketTitle = value; }
		}


		/// <summary>
		/// Gets or sets a private feature password.
		/// </summary>
		public string FeaturePassword
		{
			get { return m_featurePassword; }
			set { m_featurePassword = value; }
		}


		/// <summary>
		/// Gets or sets a ticket.
		/// </summary>
		public ExcelLicense.Ticket Ticket 
		{
			// Returns the ticket as last assigned; operations performed through the dialog change
			// that same object.
			get { return m_ticket; }
			set 
			{
				// The setter stores the ticket and refreshes at once, so assigning it is enough to
				// populate the window. Assigning null leaves the previous display unchanged,
				// because Display does nothing when m_ticket is null.
				m_ticket = value;
				Display();
			}
		}


		/// <summary>
		/// Creates a new instance.
		/// </summary>
		public RegisterDialog()
		{
			// Only builds controls; the labels keep their placeholder "Status:" text and the
			// details box stays hidden until a ticket is assigned.
			InitializeMe();
		}


		// Updates display
		private void Display()
		{
			// Set title
			if (m_ticket != null)
			{
				// The title shows the ticket's own title, for example "License management: "
				// followed by m_ticket.Title.
				this.Text = string.Format("License management: {0}",m_ticket.Title);
			}

			// The button rules depend on Valid and IsTrial. For a valid non-trial ticket, Release,
			// Reset and Initialize are enabled and Restore is not. For a valid trial ticket, only
			// Activate stays usable. For an invalid non-trial ticket, Restore and Reset are
			// enabled. For an invalid trial ticket, only Reset and Activate are enabled.
			if (m_ticket != null)
			{

				// Is this license valid?
				if (m_ticket.Valid)
				{
					this.buttonActivate.Text = "Activate";
					this.buttonRelease.Enabled = !m_ticket.IsTrial;
					this.buttonRestore.Enabled = false;
					this.buttonReset.Enabled = !m_ticket.IsTrial;
					this.buttonInitialize.Enabled = !m_ticket.IsTrial;
				}
				else
				{
					this.buttonActivate.Text = "Activate";
					this.buttonRelease.Enabled = false;
					this.buttonRestore.Enabled = !m_ticket.IsTrial;
					this.buttonReset.Enabled = true;
					this.buttonInitialize.Enabled = false;
				}

				// Show current status
				this.labelStandardStatus.Text = string.Format("Status: {0}",m_ticket.Message);

				// Show details of ticket file
				this.textBoxDetails.Text = string.Format("{0}\\{1}.Ticket", ExcelLicense.SharedTicketFolder(), m_ticket.Name)
					+ System.Environment.NewLine;

				// Show details
				if (m_ticket.Valid)
				{
					// The details text is replaced, not appended to, by the ticket file path line,
					// which is built from SharedTicketFolder and the ticket name. Only a valid
					// ticket then adds its request number, activation code and serial number, one
					// per line.
					this.textBoxDetails.Text += string.Format("Request number: {0}", m_ticket.GetRequestNumber()) 
						+ System.Environment.NewLine;
					this.textBoxDetails.Text += string.Format("Activation code: {0}", m_ticket.GetActivationCode()) 
						+ System.Environment.NewLine;
					this.textBoxDetails.Text += string.Format("Serial number: {0}", m_ticket.GetSerialNumber()) 
						+ System.Environment.NewLine;
				}

				// Once shown, the details box is never hidden again by this class.
				this.textBoxDetails.Visible = true;

				// Is this license enabled
				this.groupBoxFeatures.Visible = m_ticket.HasFeature();
				// Automatic retrieval is offered only for non-trial tickets, whatever the feature
				// state.
				this.buttonRetrieve.Enabled = !m_ticket.IsTrial;

				// Visibility depends on HasFeature but usability on Valid, so a ticket with a
				// feature that is not valid shows the Professional group greyed out.
				this.groupBoxFeatures.Enabled = m_ticket.Valid;

				// Three outcomes: feature present and enabled, feature present but disabled (which
				// prompts for the password), or no feature, which blanks the label; in that last
				// case the group is already hidden.
				if (m_ticket.HasFeature() && m_ticket.FeatureEnabled)
				{
					this.labelProStatus.Text = string.Format("Status: {0} features enabled", m_ticket.FeatureName);
				}
				else if (m_ticket.HasFeature() && !m_ticket.FeatureEnabled)
				{
					this.labelProStatus.Text = string.Format("Status: {0} features disabled, use password to enable",
						m_ticket.FeatureName);
				}
				else
				{
					this.labelProStatus.Text =  "";
				}
			}
		}


		/// <summary>
		/// Closes the form; the ticket object is left as the handlers last changed it.
		/// </summary>
		private void buttonDone_Click(object sender, System.EventArgs e)
		{
			Close();
		}


		private void buttonActivate_Click(object sender, System.EventArgs e)
		{
			// Guarded against a null ticket, unlike the other handlers, so Activate does nothing
			// before a ticket is assigned.
			if (m_ticket != null)
			{
				// Details are cleared before Validate runs; Display then refills them from the
				// ticket's new state.
				this.textBoxDetails.Text = "";
				m_ticket.Validate();
				Display();
			}
		}


		/// <summary>
		/// Shows the ticket's StatusDetails text in a plain message box; it assumes m_ticket is
		/// set.
		/// </summary>
		private void buttonDebug_Click(object sender, System.EventArgs e)
		{
			string message = m_ticket.StatusDetails();
			MessageBox.Show(message);
		}


		// On enable
		private void buttonEnable_Click(object sender, System.EventArgs e)
		{
			// Writes the typed password with the enable flag set, then revalidates so that Display
			// shows whether the feature is now enabled. The box contents are not checked here, so
			// an empty box is passed as it is.
			m_ticket.WriteFeature(1, this.textBoxPassword.Text, true);
			m_ticket.Validate();
			Display();
		}


		// On disable
		private void buttonDisable_Click(object sender, System.EventArgs e)
		{
			// The same call as Enable but with the flag cleared, again followed by Validate and
			// Display so the status label follows the ticket.
			m_ticket.WriteFeature(1, this.textBoxPassword.Text, false);
			m_ticket.Validate();
			Display();
		}


		// On get password
		private void buttonGetPassword_Click(object sender, System.EventArgs e)
		{
			// A stored password is used when present; a null or empty value falls through to
			// opening the features page.
			if (m_featurePassword != null && m_featurePassword.Length > 0)
			{
				this.textBoxPassword.Text = m_featurePassword;
			}
			else
			{
                    // Builds a features page address from the ticket's Vendor and Product values,
                    // and Process.Start opens it in the default browser.
                    string uri = string.Format("https://www.safeactivation.com/features.php?db={0}&vendor={1}&product={2}", 
                        2, ExcelLicense.Vendor, ExcelLicense.Product);
                try
                {
                    Process.Start(uri);
                }
                catch (Exception err)
                {
                    // If the browser cannot be started, the error text and the address are shown
                    // so the user can open the page by hand.
                    MessageBox.Show(this, err.Message + "\r\nPlease visit" + uri + " with your browser.", 
                        "Browser error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
			}
		}


		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			// The help text is fixed and makes no use of the ticket, so this handler works even
			// before a ticket is assigned.
			StringBuilder message = new StringBuilder();
			message.AppendLine("Activation helps protect unauthorized use and copying of our software.");
            message.AppendLine("It is a mandatory process that associates the products you buy with ");
            message.AppendLine("the computers on which you use those products. Activation authorizes ");
            message.AppendLine("you to use your product on two computers");
            message.AppendLine("");
            message.AppendLine("To move a license to a different computer, first you must release it");
            message.AppendLine("from this computer. Then your serial number will be available for");
            message.AppendLine("activation on the other computer. Trial licenses cannot be moved.");
			message.AppendLine("");
            message.AppendLine("If your computer is not connected to the internet, press the Shift ");
            message.AppendLine("and Windows keys while clicking Activate. Then choose the");
            message.AppendLine("Block License tab to block the license on this computer. Send us the");
            message.AppendLine("resulting block code and we will deactivate this computer license.");
			message.AppendLine("");
            message.AppendLine("For other options, press the Shift and Windows key and click Activate.");
			message.AppendLine("");
            message.AppendLine("Please see the product User's Guide for a more detailed explantion of");
            message.AppendLine("license procedure.");
			MessageBox.Show(message.ToString(), "License Activation");
		}


		private void buttonHelpFeatures_Click(object sender, System.EventArgs e)
		{
            // Fixed help text for the Professional group; like the standard help, it does not
            // touch m_ticket.
            StringBuilder message = new StringBuilder();
            message.AppendLine("The Pro Version is enabled by entering a password unique to your");
            message.AppendLine("computer.");
            message.AppendLine("");
            message.AppendLine("Before enabling the Pro features, you must first activate your");
            message.AppendLine("product license with your serial number.");
            message.AppendLine("");
            message.AppendLine("After activation, a password is created and stored on our");
            message.AppendLine("server. The password is normally available within a few hours");
            message.AppendLine("of your purchase, but may take as long as 24 hours.");
            message.AppendLine("");
            message.AppendLine("Click Retrieve to automatically retrieve and enter the password, or");
            message.AppendLine("use the 'Get Password' button to request it manually. You'll need to");
            message.AppendLine("enter your serial number and the request code for this computer.");
            message.AppendLine("");
            message.AppendLine("If retrieve fails or no password is returned, please try again later.");
            message.AppendLine("Thank you for your patience.");
            message.AppendLine("");
			MessageBox.Show(message.ToString(), "Feature password help");
		}


		private void buttonRetrieve_Click(object sender, EventArgs e)
		{
			// Runs without a confirmation prompt, unlike Release, Restore and Reset, and follows
			// the same pattern of operation, then Validate, then Display.
			m_ticket.RemoteFeatures();
			m_ticket.Validate();
			Display();
		}


		// On release
		private void buttonRelease_Click(object sender, System.EventArgs e)
		{
			StringBuilder message = new StringBuilder();
            message.AppendLine("Click the Ok button to release this license and block this software");
            message.AppendLine("from running on this computer. This is normally the first step in");
            message.AppendLine("moving a license from this computer to a different computer.");
            message.AppendLine("This function can only be performed a limited number of times.");
			message.AppendLine("");
            message.AppendLine("An internet connection is required to communicate with our server.");
            // Nothing is sent unless the user confirms with OK; Cancel leaves the ticket and the
            // display untouched.
            DialogResult result = MessageBox.Show(message.ToString(), "Release License", MessageBoxButtons.OKCancel);
			if (result == DialogResult.OK)
			{
				// The status string returned by RemoteRelease is shown as it is, and the ticket is
				// then revalidated so the buttons reflect the released state.
				string status = m_ticket.RemoteRelease();
				MessageBox.Show(status,"License release");
				m_ticket.Validate();
				Display();
			}
		}


		// On restore
		private void buttonRestore_Click(object sender, System.EventArgs e)
		{
			StringBuilder message = new StringBuilder();
            message.AppendLine("Click the Ok button to restore a previously activated license and");
            message.AppendLine("unblock this software from running on this computer.");
            message.AppendLine("This function can only be performed a limited number of times.");
			message.AppendLine("");
            message.AppendLine("An internet connection is required to communicate with our server.");
			// As with Release, only OK triggers the server call; the returned status is shown
			// before revalidating and redrawing.
			DialogResult result = MessageBox.Show(message.ToString(), "Restore License", MessageBoxButtons.OKCancel);
			if (result == DialogResult.OK)
			{
				string status = m_ticket.RemoteRestore();
				MessageBox.Show(status,"License restore");
				m_ticket.Validate();
				Display();
			}
		}


		private void buttonReset_Click(object sender, EventArgs e)
		{
			StringBuilder message = new StringBuilder();
            message.AppendLine("Click the Ok button to reset this license.");
            message.AppendLine("This fuction is not possible without prior authorization from");
            message.AppendLine("Northwind Tools.");
			message.AppendLine("");
            message.AppendLine("An internet connection is required to communicate with our server.");
			// Same confirm, call, show status, revalidate and redraw sequence as Release, using
			// RemoteReset.
			DialogResult result = MessageBox.Show(message.ToString(), "Reset License", MessageBoxButtons.OKCancel);
			if (result == DialogResult.OK)
			{
				string status = m_ticket.RemoteReset();
				MessageBox.Show(status,"License release");
				m_ticket.Validate();
				Display();
			}
		}


		/// <summary>
		/// Unlike the other operations, there is no Validate call after Initialize, so Display
		/// reads the ticket exactly as Initialize left it.
		/// </summary>
		private void buttonInitialize_Click(object sender, EventArgs e)
		{
			StringBuilder message = new StringBuilder();
            message.AppendLine("Replace the license in the ticket folder with a fresh copy");
            message.AppendLine("from the program folder. Do this only if instructed to do so by");
            message.AppendLine("Northwind Tools.");
			message.AppendLine("");
            message.AppendLine("An internet connection is required to communicate with our server.");
			// Cancel leaves everything unchanged; only OK replaces the license.
			DialogResult result = MessageBox.Show(message.ToString(), "Initialize License", MessageBoxButtons.OKCancel);
			if (result == DialogResult.OK)
			{
				m_ticket.Initialize();
				Display();
			}
		}
	}


	/// <summary>
	/// Summary description for ShowDaysRemaining.
	/// </summary>
	public class ShowDaysRemaining : System.Windows.Forms.Form
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// The form has no close box, so only this button or the timer can close it.
		/// </summary>
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Label labelDaysRemaining;
		private System.Windows.Forms.Timer timer1;
		private TextBox textBoxMessage;
		/// <summary>
		/// Seconds left in the auto-close countdown; both constructors set it to 5 and timer1_Tick
		/// decrements it.
		/// </summary>
		private int m_counter;


		/// <summary>
		/// Creates a new instance.
		/// </summary>
		public ShowDaysRemaining(string name, int count)
		{
			// Controls must exist before the title and label are set below.
			InitializeMe();
            this.Text = string.Format("{0} Trial License", name);

			// Chooses singular or plural wording: a count of 1 gives "1 day remaining", while 0 or
			// 7 give "0 days remaining" or "7 days remaining". Negative counts are printed as they
			// are.
			if (count == 1)
			{
				this.labelDaysRemaining.Text = string.Format("{0} day remaining", 1);
			}
			else
			{
				this.labelDaysRemaining.Text = string.Format("{0} days remaining", count);
			}

			// The timer starts in the constructor, so the countdown begins when the form is
			// created, not when it is shown. Ticks are handled on the UI thread only while a
			// message loop is running.
			this.timer1.Interval = 1000;
			m_counter = 5;
			this.timer1.Start();
		}


		/// <summary>
		/// Creates a new instance.
		/// </summary>
		public ShowDaysRemaining(string name, int count, string message)
		{
			// Identical to the two-argument constructor except for the extra message text.
			InitializeMe();
            this.Text = string.Format("{0} Trial License", name);

			if (count == 1)
			{
				this.labelDaysRemaining.Text = string.Format("{0} day remaining", 1);
			}
			else
			{
				this.labelDaysRemaining.Text = string.Format("{0} days remaining", count);
			}

			// A null message leaves the text box with its default contents.
			if (message != null)
			{
				this.textBoxMessage.Text = message;
			}

			this.timer1.Interval = 1000;
			m_counter = 5;
			this.timer1.Start();
		}


		// On ok
		private void buttonOk_Click(object sender, System.EventArgs e)
		{
			// Closes the window at once, ahead of the countdown.
			Close();
		}


		// On timer
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// Starting from 5, the ticks give 4, 3, 2, 1, 0 and then -1, so the form closes on the
			// sixth tick, about six seconds after the constructor started the timer.
			m_counter--;
			if (m_counter < 0)
			{
				Close();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// timer1 was created with components, so disposing it here also stops any further
			// ticks.
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeMe()
		{
			// The container must exist before timer1, which is registered with it on creation.
			this.components = new System.ComponentModel.Container();
			this.buttonOk = new System.Windows.Forms.Button();
			this.labelDaysRemaining = new System.Windows.Forms.Label();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.textBoxMessage = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// buttonOk
			// 
			this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOk.Location = new System.Drawing.Point(155, 121);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(75, 23);
			this.buttonOk.TabIndex = 0;
			this.buttonOk.Text = "Ok";
			this.buttonOk.UseVisualStyleBackColor = true;
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// labelDaysRemaining
			// 
			this.labelDaysRemaining.AutoSize = true;
			// Large bold font, so the day count stands out; AutoSize lets the label grow with
			// longer counts.
			this.labelDaysRemaining.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelDaysRemaining.Location = new System.Drawing.Point(13, 13);
			this.labelDaysRemaining.Name = "labelDaysRemaining";
			this.labelDaysRemaining.Size = new System.Drawing.Size(169, 24);
			this.labelDaysRemaining.TabIndex = 1;
			// Placeholder only; both constructors overwrite it.
			this.labelDaysRemaining.Text = "0 days remaining";
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// textBoxMessage
			// 
			this.textBoxMessage.Location = new System.Drawing.Point(17, 49);
			// Multiline and read-only, so the optional message can wrap but cannot be edited.
			this.textBoxMessage.Multiline = true;
			this.textBoxMessage.Name = "textBox1";
			this.textBoxMessage.ReadOnly = true;
			this.textBoxMessage.Size = new System.Drawing.Size(213, 66);
			this.textBoxMessage.TabIndex = 2;
			// 
			// ShowDaysRemaining
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(242, 156);
			// No control box, so the Ok button or the timer are the only ways to close this form.
			this.ControlBox = false;
			this.Controls.Add(this.textBoxMessage);
			this.Controls.Add(this.labelDaysRemaining);
			this.Controls.Add(this.buttonOk);
			this.Name = "ShowDaysRemaining";
			// Centered on the screen rather than on a parent window.
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Trial License";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion


	}
}
