/*
 * Shows the project's versions in a list and creates or completes versions from the selected row.
 * UpdateVersionList rebuilds every row from the project, preselects the active version, and is
 * called after each change so the list matches the project. The buttons act on SelectedVersion,
 * which falls back to the active version when no row is selected. The public CreateNewVersion and
 * CompleteVersion do the same work without any prompt.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Pelmemex.C1.ProtocolGen.Forms
{
    /// <summary>
    /// Lists the versions of the project. A new version is made as an editable copy of the selected
    /// one and added last (the caller makes the last version active); a version can be marked
    /// Complete, which locks it against editing.
    /// </summary>
    public class VersionManagementForm2 : XtraForm
    {
        private ControllerProject protocolControl;
        private ListView listViewVersions;
        private SimpleButton simpleButtonNewVersion;
        private SimpleButton simpleButtonComplete;
        private SimpleButton simpleButtonClose;

        public VersionManagementForm2(ControllerProject ctrl)
        {
            this.protocolControl = ctrl;
            InitializeComponent();
            UpdateVersionList();
        }

        /// <summary>
        /// With no row selected, the active version is used, so the buttons still act on something
        /// after the list loses its selection.
        /// </summary>
        private C1ProtocolVersion SelectedVersion
        {
            get
            {
                if (this.listViewVersions.SelectedItems.Count == 0)
                {
                    return this.protocolControl.ActiveVersion;
                }
                return this.listViewVersions.SelectedItems[0].Tag as C1ProtocolVersion;
            }
        }

        private void UpdateVersionList()
        {
            this.listViewVersions.Items.Clear();
            // Without a project the list stays empty.
            if (this.protocolControl.Project == null)
            {
                return;
            }
            foreach (C1ProtocolVersion v in this.protocolControl.Project.Versions)
            {
                // The From column shows "v" plus the parent number, or is blank when the parent
                // number is zero or less. The date uses the current culture's short date and time
                // pattern ("g").
                ListViewItem item = new ListViewItem(new string[] {
                    v.VersionOrRevisionString,
                    v.Name,
                    v.VersionState.ToString(),
                    (v.ParentVersionNumber > 0) ? "v" + v.ParentVersionNumber : string.Empty,
                    v.GenerateScriptsDate.HasValue ? v.GenerateScriptsDate.Value.ToString("g") : string.Empty });
                item.Tag = v;
                // Reference comparison, so only the active version object is preselected.
                // HideSelection is false, so the selection stays visible when the list loses
                // focus.
                item.Selected = (v == this.protocolControl.ActiveVersion);
                this.listViewVersions.Items.Add(item);
            }
        }

        /// <summary>
        /// Adds an editable copy of the version as the newest version of the project.
        /// </summary>
        public C1ProtocolVersion CreateNewVersion(C1ProtocolVersion source)
        {
            // The copy's number, parent, state, revision and dates are all overwritten below.
            C1ProtocolVersion newVersion = new C1ProtocolVersion(source);
            // The new number is one above the highest existing number, not the count, so gaps are
            // kept: versions 1, 2 and 5 give 6.
            newVersion.VersionNumber = this.protocolControl.Project.Versions.Max(x => x.VersionNumber) + 1;
            // The source number is recorded here so the From column can show it.
            newVersion.ParentVersionNumber = source.VersionNumber;
            newVersion.VersionState = C1ProtocolVersion.VersionStates.Editable;
            // The copy starts with no revision, no generation date and no publication date.
            newVersion.Revision = null;
            newVersion.GenerateScriptsDate = null;
            newVersion.PublishedDate = null;
            this.protocolControl.Project.AddVersion(newVersion);
            UpdateVersionList();
            return newVersion;
        }

        /// <summary>
        /// Marks the version Complete, which locks it against editing.
        /// </summary>
        public void CompleteVersion(C1ProtocolVersion version)
        {
            // No state check is made here. The button handler allows only Editable versions, but a
            // direct call sets Complete whatever the current state.
            version.VersionState = C1ProtocolVersion.VersionStates.Complete;
            UpdateVersionList();
        }

        private void simpleButtonNewVersion_Click(object sender, EventArgs e)
        {
            C1ProtocolVersion source = this.SelectedVersion;
            if (source == null)
            {
                return;
            }
            // The new version is created only when the user confirms with OK.
            if (XtraMessageBox.Show(MessageStrings.CreateNewVersionAbandonOthers, "New Version", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                CreateNewVersion(source);
            }
        }

        private void simpleButtonComplete_Click(object sender, EventArgs e)
        {
            C1ProtocolVersion version = this.SelectedVersion;
            // Only an Editable version can be completed. Otherwise the click does nothing and
            // shows no message.
            if ((version == null) || (version.VersionState != C1ProtocolVersion.VersionStates.Editable))
            {
                return;
            }
            CompleteVersion(version);
        }

        private void InitializeComponent()
        {
            this.listViewVersions = new ListView();
            this.simpleButtonNewVersion = new SimpleButton();
            this.simpleButtonComplete = new SimpleButton();
            this.simpleButtonClose = new SimpleButton();
            FlowLayoutPanel buttons = new FlowLayoutPanel();

            this.listViewVersions.Dock = DockStyle.Fill;
            this.listViewVersions.View = View.Details;
            this.listViewVersions.FullRowSelect = true;
            this.listViewVersions.HideSelection = false;
            this.listViewVersions.MultiSelect = false;
            this.listViewVersions.Columns.Add("Version", 70);
            this.listViewVersions.Columns.Add("Name", 200);
            this.listViewVersions.Columns.Add("State", 90);
            this.listViewVersions.Columns.Add("From", 60);
            this.listViewVersions.Columns.Add("Scripts Generated", 130);

            this.simpleButtonNewVersion.Text = "New Version";
            this.simpleButtonNewVersion.Width = 100;
            this.simpleButtonNewVersion.Click += new EventHandler(this.simpleButtonNewVersion_Click);
            this.simpleButtonComplete.Text = "Mark Complete";
            this.simpleButtonComplete.Width = 100;
            this.simpleButtonComplete.Click += new EventHandler(this.simpleButtonComplete_Click);
            this.simpleButtonClose.Text = "Close";
            this.simpleButtonClose.DialogResult = DialogResult.OK;

            buttons.Dock = DockStyle.Bottom;
            buttons.Height = 36;
            buttons.Controls.Add(this.simpleButtonNewVersion);
            buttons.Controls.Add(this.simpleButtonComplete);
            buttons.Controls.Add(this.simpleButtonClose);

            this.Controls.Add(this.listViewVersions);
            this.Controls.Add(buttons);
            this.CancelButton = this.simpleButtonClose;
            this.ClientSize = new Size(570, 300);
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Manage Versions";
        }
    }
}
