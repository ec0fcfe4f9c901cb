/*
 * Builds a dialog that lists the versions of the open project, lets the user pick one and name the
 * copy, and on OK produces a new project holding only that copy. The constructor fills the combo
 * box in the same order as Project.Versions, so the OK handler can map the selected index straight
 * back to an array element. The OK handler copies the chosen version, resets its numbering, state
 * and publication fields, gives each script new GUIDs, and exposes the result through NewProject
 * before closing with DialogResult.OK.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Pelmemex.C1.ProtocolGen.Forms
{
    /// <summary>
    /// File ▸ New from existing: a new project whose one Editable version is a copy, with new
    /// identities, of a version of the open project.
    /// </summary>
    public class NewFromExistingProtocolForm : XtraForm
    {
        /// <summary>
        /// Read both here and on OK; the OK handler indexes protocolControl.Project.Versions with
        /// the combo index, which only lines up while the versions array keeps the order it had
        /// when the combo was filled.
        /// </summary>
        private ControllerProject protocolControl;
        private ComboBoxEdit comboBoxEditVersion;
        private TextEdit textEditName;
        private SimpleButton simpleButtonOK;
        private SimpleButton simpleButtonCancel;

        public NewFromExistingProtocolForm(ControllerProject protocolControl)
        {
            this.protocolControl = protocolControl;

            this.Text = "New Protocol from Existing";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ClientSize = new System.Drawing.Size(420, 120);

            Label labelVersion = new Label { Text = "Copy version", Location = new System.Drawing.Point(12, 15), AutoSize = true };
            this.comboBoxEditVersion = new ComboBoxEdit { Name = "comboBoxEditVersion", Location = new System.Drawing.Point(120, 12), Width = 288 };
            // With the text editor disabled the user can only pick a listed entry, so the
            // selection is either one of the versions or none (-1).
            this.comboBoxEditVersion.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            Label labelName = new Label { Text = "Protocol name", Location = new System.Drawing.Point(12, 45), AutoSize = true };
            this.textEditName = new TextEdit { Name = "textEditName", Location = new System.Drawing.Point(120, 42), Width = 288 };
            this.simpleButtonOK = new SimpleButton { Name = "simpleButtonOK", Text = "OK", Location = new System.Drawing.Point(240, 82), Size = new System.Drawing.Size(80, 26) };
            // Cancel closes through its DialogResult alone; OK has none, so its click handler can
            // keep the dialog open when validation fails.
            this.simpleButtonCancel = new SimpleButton { Name = "simpleButtonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(328, 82), Size = new System.Drawing.Size(80, 26) };
            this.simpleButtonOK.Click += simpleButtonOK_Click;
            this.Controls.AddRange(new Control[] { labelVersion, comboBoxEditVersion, labelName, textEditName, simpleButtonOK, simpleButtonCancel });
            // Enter runs the same validated OK handler as a click.
            this.AcceptButton = this.simpleButtonOK;
            this.CancelButton = this.simpleButtonCancel;

            if (protocolControl.Project != null)
            {
                foreach (C1ProtocolVersion v in protocolControl.Project.Versions)
                {
                    // One entry per version, added in array order, so entry i stands for
                    // Versions[i].
                    this.comboBoxEditVersion.Properties.Items.Add(string.Format("{0} {1}", v.Name, v.VersionOrRevisionString));
                }
                // Array.IndexOf gives -1 when there is no active version or it is not in the
                // array, which leaves nothing selected; OK then refuses until a version is picked.
                this.comboBoxEditVersion.SelectedIndex = Array.IndexOf(protocolControl.Project.Versions, protocolControl.ActiveVersion);
                if (protocolControl.ActiveVersion != null)
                    this.textEditName.Text = "Copy of " + protocolControl.ActiveVersion.Name;
            }
        }

        /// <summary>
        /// The project made on OK; null until then.
        /// </summary>
        public C1ProtocolProject NewProject { get; private set; }

        void simpleButtonOK_Click(object sender, EventArgs e)
        {
            int index = this.comboBoxEditVersion.SelectedIndex;
            // A missing project, no selection or a blank name shows the message and returns
            // without setting DialogResult, so the dialog stays open.
            if (protocolControl.Project == null || index < 0 || string.IsNullOrWhiteSpace(this.textEditName.Text))
            {
                XtraMessageBox.Show("Select a version and enter a protocol name.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            C1ProtocolVersion source = protocolControl.Project.Versions[index];
            // The fields set after the copy make it an unpublished first version: Editable, number
            // 1, parent 0, no revision, no script-generation or publish date, and no submission
            // data.
            C1ProtocolVersion version = new C1ProtocolVersion(source);
            version.Name = this.textEditName.Text.Trim();
            version.VersionState = C1ProtocolVersion.VersionStates.Editable;
            version.VersionNumber = 1;
            version.ParentVersionNumber = 0;
            version.Revision = null;
            version.GenerateScriptsDate = null;
            version.PublishedDate = null;
            version.AppStoreSubmissionData = null;
            // Each script of the copy gets new GUIDs so its identities differ from those of the
            // source version.
            foreach (C1ProtocolScript script in version.Scripts)
            {
                script.NewGUIDs();
            }

            // NewProject is set before DialogResult, which closes the modal dialog, so a caller
            // seeing OK can read it at once.
            C1ProtocolProject project = new C1ProtocolProject();
            project.AddVersion(version);
            this.NewProject = project;

            this.DialogResult = DialogResult.OK;
        }
    }
}
