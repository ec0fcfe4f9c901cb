/*
 * Lets the user view the caller's licence, enter or import a new key, and request a licence. The
 * display is refreshed from the licence at construction and again after a key is applied. OK
 * validates any entered key on a separate object before writing it into the caller's licence. The
 * Request button gathers the instruments' system key files and mails them with the request.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Pelmemex.C1.Programmability;

namespace Pelmemex.C1.ProtocolGen.Forms
{
    /// <summary>
    /// License Manager: shows the licensed systems and expiry of the licence, takes a new licence
    /// key (typed or imported from a file) and mails a licence request with the instruments'
    /// system key files. A key is checked on a separate licence object first; the caller's licence
    /// changes only when the key reads and names at least one system, and only on OK.
    /// </summary>
    public class LicenseForm : XtraForm
    {
        /// <summary>
        /// This is the caller's licence object itself. ApplyKey changes it, and the list and expiry
        /// label show its state.
        /// </summary>
        private C1Licensing system;
        private ListBox listBoxSystems;
        private Label labelExpiry;
        private TextBox textBoxKey;
        private SimpleButton simpleButtonImport;
        private SimpleButton simpleButtonRequest;
        private SimpleButton simpleButtonOK;
        private SimpleButton simpleButtonCancel;

        public LicenseForm(C1Licensing system)
        {
            this.system = system;
            InitializeComponent();
            UpdateLicenseDisplay();
        }

        public string KeyText
        {
            get { return this.textBoxKey.Text; }
            set { this.textBoxKey.Text = value; }
        }

        private void UpdateLicenseDisplay()
        {
            this.listBoxSystems.Items.Clear();
            foreach (C1Licensing.C1SystemConfiguration sys in this.system.Systems)
            {
                this.listBoxSystems.Items.Add(sys.ToString());
            }
            // With no licensed systems, no expiry date is shown.
            if (this.system.Systems.Length == 0)
            {
                this.labelExpiry.Text = "No system is licensed.";
            }
            else
            {
                // The expiry is stored in UTC and shown as a short local date. " (expired)" is
                // appended when the licence has already lapsed.
                this.labelExpiry.Text = string.Format("License expires {0:d}{1}", this.system.LicenseExpirationUTC.ToLocalTime(),
                    this.system.IsLicenseExpired() ? " (expired)" : string.Empty);
            }
        }

        /// <summary>
        /// Reads the key into the caller's licence when it is a valid licence naming at least one
        /// system; otherwise leaves the licence as it was and returns false.
        /// </summary>
        public bool ApplyKey(string keyText)
        {
            try
            {
                // The key is parsed on a separate object, so a malformed key or one naming no
                // system never reaches the caller's licence. Any exception counts as an invalid
                // key.
                C1Licensing check = ControllerLicensing.GetSystemSecurity(keyText);
                if (check.Systems.Length == 0)
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }

            // This runs only after the check has passed; afterwards the list and expiry label are
            // refreshed.
            this.system.ReadLicenseKeyString(keyText, true);
            UpdateLicenseDisplay();
            return true;
        }

        private void simpleButtonOK_Click(object sender, EventArgs e)
        {
            // An empty or whitespace-only key box closes with OK and leaves the licence unchanged.
            if (!string.IsNullOrWhiteSpace(this.textBoxKey.Text))
            {
                if (!ApplyKey(this.textBoxKey.Text))
                {
                    XtraMessageBox.Show(MessageStrings.FailedToReadLicense, "License", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    // A rejected key keeps the form open so the text can be corrected.
                    return;
                }
            }
            this.DialogResult = DialogResult.OK;
        }

        private void simpleButtonImport_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = "License Key|*.txt;*.key|All Files|*.*";
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    try
                    {
                        // The file's text replaces the key box. It is checked and applied only
                        // when OK is pressed.
                        this.textBoxKey.Text = File.ReadAllText(dlg.FileName);
                    }
                    catch (Exception ex)
                    {
                        XtraMessageBox.Show(ex.Message, "License", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
            }
        }

        private void simpleButtonRequest_Click(object sender, EventArgs e)
        {
            List<string> keys = new List<string>();
            try
            {
                // A failure to locate the key files is treated the same as finding none.
                keys = ControllerLicensing.LocateSystemKeys();
            }
            catch
            {
            }

            // With no key files, the user gets attach instructions instead of a request.
            if (keys.Count == 0)
            {
                XtraMessageBox.Show(MessageStrings.NoSystemKeysFound + "\n\n" + MessageStrings.LicenseRequestAttachInstructions, "License Request", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            try
            {
                ControllerLicensing.RequestLicense(string.Empty, "Script Builder License Request", MessageStrings.LicenseRequestAttachInstructions, keys);
            }
            catch
            {
                // Any exception from sending the request is reported as a failed request.
                XtraMessageBox.Show(MessageStrings.LicenseRequestFailure, "License Request", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void InitializeComponent()
        {
            Label labelSystems = new Label();
            Label labelKey = new Label();
            this.listBoxSystems = new ListBox();
            this.labelExpiry = new Label();
            this.textBoxKey = new TextBox();
            this.simpleButtonImport = new SimpleButton();
            this.simpleButtonRequest = new SimpleButton();
            this.simpleButtonOK = new SimpleButton();
            this.simpleButtonCancel = new SimpleButton();

            labelSystems.Text = "Licensed systems";
            labelSystems.Location = new Point(12, 10);
            labelSystems.AutoSize = true;
            this.listBoxSystems.Location = new Point(12, 28);
            this.listBoxSystems.Size = new Size(460, 80);
            this.labelExpiry.Location = new Point(12, 112);
            this.labelExpiry.Size = new Size(460, 18);

            labelKey.Text = "New license key";
            labelKey.Location = new Point(12, 138);
            labelKey.AutoSize = true;
            this.textBoxKey.Location = new Point(12, 156);
            this.textBoxKey.Size = new Size(460, 110);
            this.textBoxKey.Multiline = true;
            this.textBoxKey.ScrollBars = ScrollBars.Vertical;

            this.simpleButtonImport.Text = "Import Key...";
            this.simpleButtonImport.Location = new Point(12, 276);
            this.simpleButtonImport.Width = 90;
            this.simpleButtonImport.Click += new EventHandler(this.simpleButtonImport_Click);
            this.simpleButtonRequest.Text = "Request License...";
            this.simpleButtonRequest.Location = new Point(108, 276);
            this.simpleButtonRequest.Width = 110;
            this.simpleButtonRequest.Click += new EventHandler(this.simpleButtonRequest_Click);
            this.simpleButtonOK.Text = "OK";
            this.simpleButtonOK.Location = new Point(316, 276);
            this.simpleButtonOK.Click += new EventHandler(this.simpleButtonOK_Click);
            this.simpleButtonCancel.Text = "Cancel";
            this.simpleButtonCancel.DialogResult = DialogResult.Cancel;
            this.simpleButtonCancel.Location = new Point(397, 276);

            this.Controls.Add(labelSystems);
            this.Controls.Add(this.listBoxSystems);
            this.Controls.Add(this.labelExpiry);
            this.Controls.Add(labelKey);
            this.Controls.Add(this.textBoxKey);
            this.Controls.Add(this.simpleButtonImport);
            this.Controls.Add(this.simpleButtonRequest);
            this.Controls.Add(this.simpleButtonOK);
            this.Controls.Add(this.simpleButtonCancel);
            this.CancelButton = this.simpleButtonCancel;
            this.ClientSize = new Size(484, 312);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "License Manager";
        }
    }
}
