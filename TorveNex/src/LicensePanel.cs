/*
 * Shows the state of one license ticket in a group box and lets the user act on it through
 * buttons. Assigning the Ticket property redraws the panel from whatever the ticket's last
 * Validate call left behind. Each action button first asks for OK, then calls one ticket method,
 * then validates and redraws, so Valid and Message are current before DisplayLicense reads them.
 * The help buttons only show fixed text and need no ticket.
 */
namespace TorveNex
{
    using System;
    using System.Drawing;
    using System.ComponentModel;
    using System.Text;
	using System.Windows.Forms;

    /// <summary>
    /// Summary description for LicensePanel.
    /// </summary>
    public class LicensePanel : System.Windows.Forms.UserControl
    {
        #region Member variables
        /// <summary>
        /// Ticket being shown and acted on; assign it through the Ticket property rather than this
        /// field so the panel redraws.
        /// </summary>
        private TorveNex.ExcelLicense.Ticket _Ticket;
        private string _featurePassword;
        private string _ticketTitle;
        #endregion

        #region Public access functions
        /// <summary>Gets or sets the title of the ticket</summary>
        public string TicketTitle
        {
            get { return _ticketTitle; }
            set { _ticketTitle = value; }
        }
        
        /// <summary>Gets or sets the feature password</summary>
        public string FeaturePassword
        {
            get { return _featurePassword; }
            set { _featurePassword = value; }
        }

        /// <summary>Gets or sets the Ticket property</summary>
        public TorveNex.ExcelLicense.Ticket Ticket
        {
            get { return _Ticket; }
            set
            {
                _Ticket = value;
                // Setting null keeps the previous display, because DisplayLicense does nothing
                // without a ticket.
                DisplayLicense();
            }
        }
        #endregion

        #region Constructors
        /// <summary>constructor</summary>
        public LicensePanel()
        {
            // Builds the controls; the details box starts hidden and only appears after the first
            // DisplayLicense that has a ticket.
            InitializeComponent();
        }
        #endregion

        #region Protected methods
        /// <summary>Clean up any resources being used.</summary>
        /// <param name="disposing">true if managed resources should be disposed</param>
        protected override void Dispose(bool disposing)
        {
            // The container owns the tooltip, so disposing it releases that component too.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Copies the ticket's current state into the controls without validating it, so callers
        /// run Validate first when they need fresh results. It still calls the licensing runtime
        /// several times per redraw: once for the ticket folder and, for a valid ticket, once each
        /// for the request number, activation code and serial number.
        /// </summary>
        private void DisplayLicense()
        {
            if (_Ticket != null)
            {
                groupBoxMain.Text = string.Format("{0}", _Ticket.Title);

                // Button rules: a valid paid license can be released, reset or reinitialized but
                // not restored, and a valid trial allows none of these. An invalid license can be
                // reset, and restored unless it is a trial. For example, Valid true and IsTrial
                // false enables Release, Reset and Initialize and disables Restore.
                if (_Ticket.Valid)
                {
                    buttonActivate.Text = "Activate";

                    buttonRelease.Enabled = !_Ticket.IsTrial;
                    buttonRestore.Enabled = false;
                    buttonReset.Enabled = !_Ticket.IsTrial;
                    buttonInitialize.Enabled = !_Ticket.IsTrial;
                }
                else
                {
                    buttonActivate.Text = "Activate";

                    buttonRelease.Enabled = false;
                    buttonRestore.Enabled = !_Ticket.IsTrial;
                    buttonReset.Enabled = true;
                    buttonInitialize.Enabled = false;
                }
                // Message is the return message stored by the last Validate, such as "Ticket not
                // activated" when the runtime returned -8.
                labelStandardStatus.Text = string.Format("Status: {0}", _Ticket.Message);
                // Assigning Text replaces anything from an earlier redraw; for a ticket named Demo
                // the first line is the shared ticket folder, a backslash and Demo.Ticket.
                textBoxDetails.Text = string.Format("{0}\\{1}.Ticket", TorveNex.ExcelLicense.SharedTicketFolder(), _Ticket.Name) + System.Environment.NewLine;
                if (_Ticket.Valid)
                {
                    // Each code is a separate runtime call. A failed call yields an empty value,
                    // or error text for the request number, so a line may end right after its
                    // colon.
                    textBoxDetails.Text += string.Format("Request number: {0}", _Ticket.GetRequestNumber()) + System.Environment.NewLine;
                    textBoxDetails.Text += string.Format("Activation code: {0}", _Ticket.GetActivationCode()) + System.Environment.NewLine;
                    textBoxDetails.Text += string.Format("Serial number: {0}", _Ticket.GetSerialNumber()) + System.Environment.NewLine;
                }
                textBoxDetails.Visible = true;
            }
        }
        #endregion

        #region Private event handlers
        private void buttonActivate_Click(object sender, System.EventArgs e)
        {
            // Without a ticket, Activate does nothing.
            if (_Ticket != null)
            {
                textBoxDetails.Text = "";
                // Validate must run before DisplayLicense, which reads the Valid and Message
                // values it sets.
                _Ticket.Validate();
                DisplayLicense();
            }
        }

        private void buttonStatus_Click(object sender, System.EventArgs e)
        {
            // Shows every field of the last stored response, including the raw reply, for
            // diagnosis; nothing is sent to the runtime.
            string details = _Ticket.StatusDetails();
            MessageBox.Show(details);
        }

        private void buttonControlChanged(object sender, System.EventArgs e)
        {
        }

        private void buttonLicenseHelp_Click(object sender, System.EventArgs e)
        {
            // Fixed text only; works with or without a ticket.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Activation helps protect unauthorized use and copying of our software.");
            sb.AppendLine("It is a mandatory process that associates the products you buy with ");
            sb.AppendLine("the computers on which you use those products. Activation authorizes ");
            sb.AppendLine("you to use your product on two computers");
            sb.AppendLine("");
            sb.AppendLine("To move a license to a different computer, first you must release it");
            sb.AppendLine("from this computer. Then your serial number will be available for");
            sb.AppendLine("activation on the other computer. Trial licenses cannot be moved.");
            sb.AppendLine("");
            sb.AppendLine("If your computer is not connected to the internet, press the Shift ");
            sb.AppendLine("and Windows keys while clicking Activate. Then choose the");
            sb.AppendLine("Block License tab to block the license on this computer. Send us the");
            sb.AppendLine("resulting block code and we will deactivate this computer license.");
            sb.AppendLine("");
            sb.AppendLine("For other options, press the Shift and Windows key and click Activate.");
            sb.AppendLine("");
            sb.AppendLine("Please see the product User's Guide for a more detailed explantion of");
            sb.AppendLine("license procedure.");
            MessageBox.Show(sb.ToString(), "License Activation");
        }

        private void buttonFeatureHelp_Click(object sender, System.EventArgs e)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("The Pro Version is enabled by entering a password unique to your");
            sb.AppendLine("computer.");
            sb.AppendLine("");
            sb.AppendLine("Before enabling the Pro features, you must first activate your");
            sb.AppendLine("product license with your serial number.");
            sb.AppendLine("");
            sb.AppendLine("After activation, a password is created and stored on our");
            sb.AppendLine("server. The password is normally available within a few hours");
            sb.AppendLine("of your purchase, but may take as long as 24 hours.");
            sb.AppendLine("");
            sb.AppendLine("Click Retrieve to automatically retrieve and enter the password, or");
            sb.AppendLine("use the 'Get Password' button to request it manually. You'll need to");
            sb.AppendLine("enter your serial number and the request code for this computer.");
            sb.AppendLine("");
            sb.AppendLine("If retrieve fails or no password is returned, please try again later.");
            sb.AppendLine("Thank you for your patience.");
            sb.AppendLine("");
            MessageBox.Show(sb.ToString(), "Feature password help");
        }

        private void buttonRetrieveFeaturePassword_Click(object sender, System.EventArgs e)
        {
            // The server reply is discarded. The following Validate re-reads the ticket, and when
            // the ticket has a feature name its features field updates FeatureEnabled.
            _Ticket.RemoteFeatures();
            _Ticket.Validate();
            DisplayLicense();
        }

        private void buttonRelease_Click(object sender, System.EventArgs e)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Click the Ok button to release this license and block this software");
            sb.AppendLine("from running on this computer. This is normally the first step in");
            sb.AppendLine("moving a license from this computer to a different computer.");
            sb.AppendLine("This function can only be performed a limited number of times.");
            sb.AppendLine("");
            sb.AppendLine("An internet connection is required to communicate with our server.");

            DialogResult result = MessageBox.Show(sb.ToString(), "Release License", MessageBoxButtons.OKCancel);
            // Cancel, or closing the box, leaves the license untouched.
            if (result == DialogResult.OK)
            {
                // RemoteRelease returns an empty string when the runtime reports a negative code,
                // so this box can be blank. Revalidating afterwards shows the outcome in the
                // status line.
                string details = _Ticket.RemoteRelease();
                MessageBox.Show(details, "License release");
                _Ticket.Validate();
                DisplayLicense();
            }
        }

        private void buttonRestore_Click(object sender, System.EventArgs e)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Click the Ok button to restore a previously activated license and");
            sb.AppendLine("unblock this software from running on this computer.");
            sb.AppendLine("This function can only be performed a limited number of times.");
            sb.AppendLine("");
            sb.AppendLine("An internet connection is required to communicate with our server.");

            DialogResult result = MessageBox.Show(sb.ToString(), "Restore License", MessageBoxButtons.OKCancel);
            if (result == DialogResult.OK)
            {
                // Same flow as release: show the server's reply, then revalidate and redraw, so
                // Restore turns off if the license became valid.
                string details = _Ticket.RemoteRestore();
                MessageBox.Show(details, "License restore");
                _Ticket.Validate();
                DisplayLicense();
            }
        }

        private void buttonReset_Click(object sender, System.EventArgs e)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Click the Ok button to reset this license.");
            sb.AppendLine("This fuction is not possible without prior authorization from");
            sb.AppendLine("ObsaVan Software.");
            sb.AppendLine("");
            sb.AppendLine("An internet connection is required to communicate with our server.");

            DialogResult result = MessageBox.Show(sb.ToString(), "Reset License", MessageBoxButtons.OKCancel);
            if (result == DialogResult.OK)
            {
                // Same flow as release and restore, using the reset command.
                string details = _Ticket.RemoteReset();
                MessageBox.Show(details, "License release");
                _Ticket.Validate();
                DisplayLicense();
            }
        }

        private void buttonInitialize_Click(object sender, System.EventArgs e)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Replace the license in the ticket folder with a fresh copy");
            sb.AppendLine("from the program folder. Do this only if instructed to do so by");
            sb.AppendLine("ObsaVan Software.");
            sb.AppendLine("");
            sb.AppendLine("An internet connection is required to communicate with our server.");

            DialogResult result = MessageBox.Show(sb.ToString(), "Initialize License", MessageBoxButtons.OKCancel);
            if (result == DialogResult.OK)
            {
                // Initialize runs Validate itself with a temporary state, so only a redraw
                // follows; its true or false result is not used here.
                _Ticket.Initialize();
                DisplayLicense();
            }
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Container that owns the tooltip; it is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBoxMain;
        private System.Windows.Forms.Button buttonInitialize;
        private System.Windows.Forms.Button buttonReset;
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.Button buttonRestore;
        private System.Windows.Forms.Button buttonRelease;
        private System.Windows.Forms.Label labelStandardStatus;
        private System.Windows.Forms.Button buttonActivate;
        private System.Windows.Forms.TextBox textBoxDetails;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolTip toolTip;

        /// <summary>Required method for Designer support</summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.groupBoxMain = new System.Windows.Forms.GroupBox();
            this.buttonInitialize = new System.Windows.Forms.Button();
            this.buttonReset = new System.Windows.Forms.Button();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.buttonRestore = new System.Windows.Forms.Button();
            this.buttonRelease = new System.Windows.Forms.Button();
            this.labelStandardStatus = new System.Windows.Forms.Label();
            this.buttonActivate = new System.Windows.Forms.Button();
            this.textBoxDetails = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.groupBoxMain.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxMain
            // 
            this.groupBoxMain.Controls.Add(this.buttonInitialize);
            this.groupBoxMain.Controls.Add(this.buttonReset);
            this.groupBoxMain.Controls.Add(this.buttonHelp);
            this.groupBoxMain.Controls.Add(this.buttonRestore);
            this.groupBoxMain.Controls.Add(this.buttonRelease);
            this.groupBoxMain.Controls.Add(this.labelStandardStatus);
            this.groupBoxMain.Controls.Add(this.buttonActivate);
            this.groupBoxMain.Controls.Add(this.textBoxDetails);
            this.groupBoxMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxMain.Location = new System.Drawing.Point(0, 0);
            this.groupBoxMain.Name = "groupBoxMain";
            this.groupBoxMain.Size = new System.Drawing.Size(441, 198);
            this.groupBoxMain.TabIndex = 16;
            this.groupBoxMain.TabStop = false;
            this.groupBoxMain.Text = "Standard version";
            // 
            // buttonInitialize
            // 
            this.buttonInitialize.Location = new System.Drawing.Point(215, 32);
            this.buttonInitialize.Name = "buttonInitialize";
            this.buttonInitialize.Size = new System.Drawing.Size(75, 23);
            this.buttonInitialize.TabIndex = 11;
            this.buttonInitialize.Text = "Initialize";
            this.toolTip.SetToolTip(this.buttonInitialize, "Initialize this license");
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
            this.toolTip.SetToolTip(this.buttonReset, "Reset this license");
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
            this.toolTip.SetToolTip(this.buttonHelp, "Get help about license activation");
            this.buttonHelp.UseVisualStyleBackColor = true;
            this.buttonHelp.Click += new System.EventHandler(this.buttonLicenseHelp_Click);
            // 
            // buttonRestore
            // 
            this.buttonRestore.Location = new System.Drawing.Point(152, 32);
            this.buttonRestore.Name = "buttonRestore";
            this.buttonRestore.Size = new System.Drawing.Size(57, 23);
            this.buttonRestore.TabIndex = 8;
            this.buttonRestore.Text = "Restore";
            this.toolTip.SetToolTip(this.buttonRestore, "Restore a previously released license");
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
            this.toolTip.SetToolTip(this.buttonRelease, "Release this license to move to a different computer");
            this.buttonRelease.UseVisualStyleBackColor = true;
            this.buttonRelease.Click += new System.EventHandler(this.buttonRelease_Click);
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
            // buttonActivate
            // 
            this.buttonActivate.Location = new System.Drawing.Point(6, 32);
            this.buttonActivate.Name = "buttonActivate";
            this.buttonActivate.Size = new System.Drawing.Size(73, 23);
            this.buttonActivate.TabIndex = 0;
            this.buttonActivate.Text = "Activate";
            this.toolTip.SetToolTip(this.buttonActivate, "Activate or check status of this license");
            this.buttonActivate.UseVisualStyleBackColor = true;
            this.buttonActivate.Click += new System.EventHandler(this.buttonActivate_Click);
            // 
            // textBoxDetails
            // 
            this.textBoxDetails.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.textBoxDetails.Location = new System.Drawing.Point(6, 63);
            this.textBoxDetails.Multiline = true;
            this.textBoxDetails.Name = "textBoxDetails";
            this.textBoxDetails.ReadOnly = true;
            this.textBoxDetails.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxDetails.Size = new System.Drawing.Size(429, 116);
            this.textBoxDetails.TabIndex = 1;
            this.textBoxDetails.Visible = false;
            this.textBoxDetails.WordWrap = false;
            // 
            // panel1
            // 
            this.panel1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.panel1.Controls.Add(this.groupBoxMain);
            this.panel1.Location = new System.Drawing.Point(0, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(441, 198);
            this.panel1.TabIndex = 17;
            // 
            // LicensePanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "LicensePanel";
            this.Size = new System.Drawing.Size(449, 209);
            this.groupBoxMain.ResumeLayout(false);
            this.groupBoxMain.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
