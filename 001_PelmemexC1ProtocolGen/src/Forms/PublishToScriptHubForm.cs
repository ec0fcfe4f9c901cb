/*
 * Prefills a revision and shows a read-only summary of the active version's submission data, then
 * lets the user confirm before the version is snapshotted. The constructor takes the revision from
 * the version's Revision, or from its version number when that is blank. Edit Summary opens
 * PublicationSummaryForm and refreshes the summary box when it closes. Next runs Accept, which
 * closes the dialog with OK only when a revision is entered. After OK, the caller reads
 * ProtocolVersionCopy, IncludeProjectFile and RevisionString.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Pelmemex.C1.ProtocolGen.Forms
{
    /// <summary>
    /// First step of a Script Hub package (publishers): shows the summary of the active version
    /// and takes the revision and whether the project file goes in. On OK, ProtocolVersionCopy is
    /// a copy of the active version for the review form to package.
    /// </summary>
    public class PublishToScriptHubForm : XtraForm
    {
        /// <summary>
        /// The controller whose ActiveVersion is read at construction, by every summary refresh and
        /// by Accept.
        /// </summary>
        private ControllerProject protocolControl;
        /// <summary>
        /// Not used here except to be passed on unchanged to PublicationSummaryForm.
        /// </summary>
        private bool isPublisher;
        /// <summary>
        /// Stays null until Accept succeeds, so a caller reading ProtocolVersionCopy after Cancel
        /// gets null.
        /// </summary>
        private C1ProtocolVersion protocolVersionCopy = null;
        private LabelControl labelControlInstructions;
        private TextBox memoEditSummary;
        private TextBox textEditRevision;
        private CheckBox checkEditIncludeProject;
        private SimpleButton simpleButtonSummary;
        private SimpleButton simpleButtonOK;
        private SimpleButton simpleButtonCancel;

        public PublishToScriptHubForm(ControllerProject ctrl, bool isPublisher)
        {
            this.protocolControl = ctrl;
            this.isPublisher = isPublisher;
            InitializeComponent();
            this.labelControlInstructions.Text = MessageStrings.ScriptHubPublishInstructionsHTML;
            C1ProtocolVersion version = ctrl.ActiveVersion;
            // Example: a Revision of "  " counts as blank, so a version numbered 3 prefills "3".
            this.textEditRevision.Text = !string.IsNullOrWhiteSpace(version.Revision) ? version.Revision : version.VersionNumber.ToString();
            UpdateSummary();
        }

        public C1ProtocolVersion ProtocolVersionCopy
        {
            get { return this.protocolVersionCopy; }
        }

        public bool IncludeProjectFile
        {
            get { return this.checkEditIncludeProject.Checked; }
            set { this.checkEditIncludeProject.Checked = value; }
        }

        public string RevisionString
        {
            // Trimmed, so "  2.1 " comes back as "2.1", and an all-space entry comes back empty,
            // which Accept rejects.
            get { return this.textEditRevision.Text.Trim(); }
            set { this.textEditRevision.Text = value; }
        }

        private void UpdateSummary()
        {
            C1ProtocolVersion version = this.protocolControl.ActiveVersion;
            C1ProtocolVersionSubmissionData data = version.AppStoreSubmissionData;
            // Without submission data the box is cleared, so text from an earlier refresh is not
            // left showing.
            if (data == null)
            {
                this.memoEditSummary.Text = string.Empty;
                return;
            }
            // One line per field; the IFC supports are comma-joined, and the attachments appear
            // only as their count.
            this.memoEditSummary.Text = string.Join(Environment.NewLine, new string[] {
                "Name: " + data.Name,
                "Authors: " + data.Authors,
                "Institution: " + data.Institution,
                "Lab: " + data.Lab,
                "Overview: " + data.Overview,
                "IFC supports: " + string.Join(", ", data.IFCSupports),
                "Attachments: " + data.FileAttachments.Count });
        }

        /// <summary>
        /// Takes the copy of the active version that the package is built from.
        /// </summary>
        public bool Accept()
        {
            // Returning false keeps the dialog open, because the Next button has no DialogResult
            // of its own and only its click handler sets one.
            if (string.IsNullOrWhiteSpace(this.RevisionString))
            {
                XtraMessageBox.Show("Enter the revision of the published protocol.", "Script Hub Package", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            // The chip definition is assigned from the active version after the copy constructor
            // runs, so the copy carries the chip definition that the active version holds at this
            // moment.
            this.protocolVersionCopy = new C1ProtocolVersion(this.protocolControl.ActiveVersion);
            this.protocolVersionCopy.ChipDefinition = this.protocolControl.ActiveVersion.ChipDefinition;
            return true;
        }

        private void simpleButtonOK_Click(object sender, EventArgs e)
        {
            if (Accept())
            {
                this.DialogResult = DialogResult.OK;
            }
        }

        private void simpleButtonSummary_Click(object sender, EventArgs e)
        {
            // Shown modally with this form as owner; the UpdateSummary call afterwards picks up
            // any change made there to the submission data.
            PublicationSummaryForm dlg = new PublicationSummaryForm(this.protocolControl, false, this.isPublisher);
            dlg.ShowDialog(this);
            UpdateSummary();
        }

        /// <summary>
        /// Next is the AcceptButton, so Enter runs the same Accept check, while Cancel closes
        /// through its DialogResult without that check; the include-project box starts checked.
        /// </summary>
        private void InitializeComponent()
        {
            Label labelRevision = new Label();
            this.labelControlInstructions = new LabelControl();
            this.memoEditSummary = new TextBox();
            this.textEditRevision = new TextBox();
            this.checkEditIncludeProject = new CheckBox();
            this.simpleButtonSummary = new SimpleButton();
            this.simpleButtonOK = new SimpleButton();
            this.simpleButtonCancel = new SimpleButton();

            this.labelControlInstructions.AllowHtmlString = true;
            this.labelControlInstructions.Location = new Point(12, 12);
            this.labelControlInstructions.Size = new Size(460, 40);
            this.memoEditSummary.Location = new Point(12, 58);
            this.memoEditSummary.Size = new Size(460, 130);
            this.memoEditSummary.Multiline = true;
            this.memoEditSummary.ReadOnly = true;

            labelRevision.Text = "Revision";
            labelRevision.Location = new Point(12, 200);
            labelRevision.AutoSize = true;
            this.textEditRevision.Location = new Point(80, 197);
            this.textEditRevision.Width = 100;
            this.checkEditIncludeProject.Text = "Include the project file";
            this.checkEditIncludeProject.Location = new Point(200, 198);
            this.checkEditIncludeProject.AutoSize = true;
            this.checkEditIncludeProject.Checked = true;

            this.simpleButtonSummary.Text = "Edit Summary...";
            this.simpleButtonSummary.Width = 100;
            this.simpleButtonSummary.Location = new Point(12, 232);
            this.simpleButtonSummary.Click += new EventHandler(this.simpleButtonSummary_Click);
            this.simpleButtonOK.Text = "Next";
            this.simpleButtonOK.Location = new Point(316, 232);
            this.simpleButtonOK.Click += new EventHandler(this.simpleButtonOK_Click);
            this.simpleButtonCancel.Text = "Cancel";
            this.simpleButtonCancel.DialogResult = DialogResult.Cancel;
            this.simpleButtonCancel.Location = new Point(397, 232);

            this.Controls.Add(this.labelControlInstructions);
            this.Controls.Add(this.memoEditSummary);
            this.Controls.Add(labelRevision);
            this.Controls.Add(this.textEditRevision);
            this.Controls.Add(this.checkEditIncludeProject);
            this.Controls.Add(this.simpleButtonSummary);
            this.Controls.Add(this.simpleButtonOK);
            this.Controls.Add(this.simpleButtonCancel);
            this.AcceptButton = this.simpleButtonOK;
            this.CancelButton = this.simpleButtonCancel;
            this.ClientSize = new Size(484, 268);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Prepare Script Hub Package";
        }
    }
}
