/*
 * Checks whether the active version can be submitted and, if it can, saves the submission package.
 * Validation builds a fresh AppStorePublishing for the current active version, fills the error
 * list from its ValidationErrors, and enables saving only when there are none. Validation runs at
 * construction and again after the summary dialog closes, so any edits made there are rechecked.
 * The save button asks for a zip path and calls SaveSubmission, which uses the publishing object
 * from the latest validation.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Pelmemex.C1.ProtocolGen.Forms
{
    /// <summary>
    /// Customer submission to Script Hub: lists why the active version cannot be submitted yet,
    /// opens the publication summary, and saves the submission zip (protocolsummary.json, the
    /// attachments and the protocol project) through AppStorePublishing.
    /// </summary>
    public class SubmitToScriptHubForm : XtraForm
    {
        private ControllerProject protocolControl;
        /// <summary>
        /// Passed only to the summary dialog; nothing else in this form reads it.
        /// </summary>
        private bool isPublisher;
        /// <summary>
        /// Replaced on each Validation call. ValidationErrors and SaveSubmission read whichever
        /// instance was built last.
        /// </summary>
        private AppStorePublishing publishing;
        private LabelControl labelControlInstructions;
        private ListBox listBoxErrors;
        private SimpleButton simpleButtonSummary;
        private SimpleButton simpleButtonSave;
        private SimpleButton simpleButtonClose;

        public SubmitToScriptHubForm(ControllerProject ctrl, bool isPublisher)
        {
            this.protocolControl = ctrl;
            this.isPublisher = isPublisher;
            InitializeComponent();
            Validation();
        }

        /// <summary>
        /// Set in the constructor by Validation, so this property is always backed by a publishing
        /// object once the form exists.
        /// </summary>
        public string[] ValidationErrors
        {
            get { return this.publishing.ValidationErrors; }
        }

        private void Validation()
        {
            this.publishing = new AppStorePublishing(this.protocolControl, this.protocolControl.ActiveVersion);
            this.listBoxErrors.Items.Clear();
            foreach (string error in this.publishing.ValidationErrors)
            {
                this.listBoxErrors.Items.Add(error);
            }
            // An empty error array is the only state that enables Save and hides the error list.
            bool ok = this.publishing.ValidationErrors.Length == 0;
            this.labelControlInstructions.Text = ok ? MessageStrings.ScriptHubSumbissionInstructionsHTML : MessageStrings.ScriptHubSumbissionInstructionsHTMLErrors;
            this.listBoxErrors.Visible = !ok;
            this.simpleButtonSave.Enabled = ok;
        }

        /// <summary>
        /// Writes the submission zip of the active version.
        /// </summary>
        public void SaveSubmission(string fileName)
        {
            // Any file already at that path is deleted before PrepareSubmission writes the zip.
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            this.publishing.PrepareSubmission(fileName);
        }

        private void simpleButtonSummary_Click(object sender, EventArgs e)
        {
            // The summary dialog works on the same controller. Its result is ignored, and
            // Validation reruns whether or not the user changed anything.
            PublicationSummaryForm dlg = new PublicationSummaryForm(this.protocolControl, false, this.isPublisher);
            dlg.ShowDialog(this);
            Validation();
        }

        private void simpleButtonSave_Click(object sender, EventArgs e)
        {
            C1ProtocolVersion version = this.protocolControl.ActiveVersion;
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = "Zip File|*.zip";
                dlg.FileName = version.FileSafeVersionName + " Script Hub Submission.zip";
                if (!string.IsNullOrWhiteSpace(this.protocolControl.ProjectFilename))
                {
                    dlg.InitialDirectory = Path.GetDirectoryName(this.protocolControl.ProjectFilename);
                }
                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                // On success the form closes with OK. On failure the wait cursor is reset, the
                // message is shown, and the form stays open so the user can try again.
                try
                {
                    this.UseWaitCursor = true;
                    SaveSubmission(dlg.FileName);
                    this.UseWaitCursor = false;
                    this.DialogResult = DialogResult.OK;
                }
                catch (Exception ex)
                {
                    this.UseWaitCursor = false;
                    XtraMessageBox.Show("The submission could not be saved.\n" + ex.Message, "Submit to Script Hub", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        private void InitializeComponent()
        {
            this.labelControlInstructions = new LabelControl();
            this.listBoxErrors = new ListBox();
            this.simpleButtonSummary = new SimpleButton();
            this.simpleButtonSave = new SimpleButton();
            this.simpleButtonClose = new SimpleButton();

            this.labelControlInstructions.AllowHtmlString = true;
            this.labelControlInstructions.Location = new Point(12, 12);
            this.labelControlInstructions.Size = new Size(520, 48);
            this.listBoxErrors.Location = new Point(12, 66);
            this.listBoxErrors.Size = new Size(520, 150);
            this.listBoxErrors.HorizontalScrollbar = true;

            this.simpleButtonSummary.Text = "Review Summary...";
            this.simpleButtonSummary.Width = 120;
            this.simpleButtonSummary.Location = new Point(12, 226);
            this.simpleButtonSummary.Click += new EventHandler(this.simpleButtonSummary_Click);
            this.simpleButtonSave.Text = "Save Submission...";
            this.simpleButtonSave.Width = 120;
            this.simpleButtonSave.Location = new Point(331, 226);
            this.simpleButtonSave.Click += new EventHandler(this.simpleButtonSave_Click);
            this.simpleButtonClose.Text = "Close";
            this.simpleButtonClose.DialogResult = DialogResult.Cancel;
            this.simpleButtonClose.Location = new Point(457, 226);

            this.Controls.Add(this.labelControlInstructions);
            this.Controls.Add(this.listBoxErrors);
            this.Controls.Add(this.simpleButtonSummary);
            this.Controls.Add(this.simpleButtonSave);
            this.Controls.Add(this.simpleButtonClose);
            this.CancelButton = this.simpleButtonClose;
            this.ClientSize = new Size(544, 262);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Submit to Script Hub";
        }
    }
}
