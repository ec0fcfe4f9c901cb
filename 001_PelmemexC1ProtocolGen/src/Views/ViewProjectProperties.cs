/*
 * Builds a two-column form in code, with one caption and one editor per row, and fills it in
 * RefreshVersion from the controller's active version. RefreshVersion rebuilds the version combo
 * under the loading flag. Choosing an entry sets the controller's ActiveVersion, and the inherited
 * subscription then calls RefreshVersion again. Each text editor is data-bound to one property of
 * the shown version, so edits go straight into that object.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Pelmemex.C1.ProtocolGen.Views
{
    /// <summary>
    /// "Protocol Summary" page: the version shown (chosen from the project's versions) with its
    /// name, description, authorship and instructions. The text fields write to the version as
    /// they are typed; a version that is not Editable is shown read-only.
    /// </summary>
    public class ViewProjectProperties : ProjectEditorView, IProtocolProjectEditor
    {
        /// <summary>
        /// True while RefreshVersion refills the combo. Without it, clearing the items and setting
        /// SelectedIndex would push a version back into the controller in the middle of the
        /// refresh.
        /// </summary>
        private bool loading = false;
        private TableLayoutPanel tableLayoutPanel1;
        private ComboBoxEdit comboBoxEditVersion;
        private LabelControl labelControlState;
        private TextEdit textEditName;
        private MemoEdit memoEditDescription;
        private TextEdit textEditAuthor;
        private TextEdit textEditLab;
        private TextEdit textEditInstitution;
        private MemoEdit memoEditInstructions;

        public ViewProjectProperties()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.ColumnCount = 2;
            // Captions take a fixed 160 pixels and editors take the rest of the width.
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 160F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Padding = new Padding(10);

            this.comboBoxEditVersion = new ComboBoxEdit();
            this.comboBoxEditVersion.Name = "comboBoxEditVersion";
            // Versions can only be picked from the list, not typed.
            this.comboBoxEditVersion.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.comboBoxEditVersion.SelectedIndexChanged += comboBoxEditVersion_SelectedIndexChanged;
            this.labelControlState = new LabelControl();
            this.labelControlState.Name = "labelControlState";
            this.textEditName = new TextEdit();
            this.textEditName.Name = "textEditName";
            this.memoEditDescription = new MemoEdit();
            this.memoEditDescription.Name = "memoEditDescription";
            this.textEditAuthor = new TextEdit();
            this.textEditAuthor.Name = "textEditAuthor";
            this.textEditLab = new TextEdit();
            this.textEditLab.Name = "textEditLab";
            this.textEditInstitution = new TextEdit();
            this.textEditInstitution.Name = "textEditInstitution";
            this.memoEditInstructions = new MemoEdit();
            this.memoEditInstructions.Name = "memoEditInstructions";

            AddRow("Version", this.comboBoxEditVersion, 28);
            AddRow("State", this.labelControlState, 28);
            AddRow("Protocol name", this.textEditName, 28);
            AddRow("Description", this.memoEditDescription, 90);
            AddRow("Author", this.textEditAuthor, 28);
            AddRow("Lab", this.textEditLab, 28);
            AddRow("Institution", this.textEditInstitution, 28);
            AddRow("Special instructions", this.memoEditInstructions, 90);
            // A last percent row takes the spare height, so the fixed-height rows stay packed at
            // the top.
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));

            this.Controls.Add(this.tableLayoutPanel1);
        }

        private void AddRow(string caption, Control control, int height)
        {
            // RowCount++ yields the old count, so the first call gets row 0 and the second gets
            // row 1. The row style is added in the same order, so it matches that row.
            int row = this.tableLayoutPanel1.RowCount++;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, height));
            Label label = new Label();
            label.Text = caption;
            label.Dock = DockStyle.Fill;
            control.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Controls.Add(label, 0, row);
            this.tableLayoutPanel1.Controls.Add(control, 1, row);
        }

        void comboBoxEditVersion_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (loading || protocolControl == null || protocolControl.Project == null)
                return;
            int index = this.comboBoxEditVersion.SelectedIndex;
            // Combo entries are added in the order of Versions, so the index maps straight to a
            // version. An index of -1 (no selection) is ignored.
            if (index >= 0 && index < protocolControl.Project.Versions.Length)
            {
                protocolControl.ActiveVersion = protocolControl.Project.Versions[index];
            }
        }

        private void Bind(Control control, C1ProtocolVersion version, string member)
        {
            // Clearing first stops the editor from writing into the version shown before.
            control.DataBindings.Clear();
            if (version != null)
            {
                // OnPropertyChanged writes each change into the version as it happens, instead of
                // when the editor is left.
                control.DataBindings.Add(new Binding("EditValue", version, member, false, DataSourceUpdateMode.OnPropertyChanged));
            }
            else
            {
                // With no version, the editor is left unbound and blank.
                control.Text = string.Empty;
            }
        }

        #region IProtocolProjectEditor
        public override void RefreshVersion()
        {
            C1ProtocolVersion version = protocolControl == null ? null : protocolControl.ActiveVersion;

            loading = true;
            this.comboBoxEditVersion.Properties.Items.Clear();
            if (protocolControl != null && protocolControl.Project != null)
            {
                foreach (C1ProtocolVersion v in protocolControl.Project.Versions)
                {
                    this.comboBoxEditVersion.Properties.Items.Add(string.Format("{0} {1}", v.Name, v.VersionOrRevisionString));
                }
                // IndexOf gives -1 when the active version is null or not in Versions, which
                // leaves the combo without a selection.
                this.comboBoxEditVersion.SelectedIndex = Array.IndexOf(protocolControl.Project.Versions, version);
            }
            loading = false;

            this.labelControlState.Text = version == null ? string.Empty : string.Format("{0}, chip family {1}", version.VersionState, version.ChipFamily);

            Bind(this.textEditName, version, "Name");
            Bind(this.memoEditDescription, version, "Description");
            Bind(this.textEditAuthor, version, "Author");
            Bind(this.textEditLab, version, "Lab");
            Bind(this.textEditInstitution, version, "Institution");
            Bind(this.memoEditInstructions, version, "SpecialInstructions");

            // Without a controller the fields are disabled too. The version combo stays enabled,
            // so another version can still be chosen.
            bool readOnly = protocolControl == null || protocolControl.IsReadOnly();
            foreach (Control c in new Control[] { textEditName, memoEditDescription, textEditAuthor, textEditLab, textEditInstitution, memoEditInstructions })
            {
                c.Enabled = !readOnly;
            }
        }

        public void EditorActivated()
        {
            // Reads everything again each time the page is shown.
            RefreshVersion();
        }

        /// <summary>
        /// Nothing to redraw here; the page is refreshed only through RefreshVersion.
        /// </summary>
        public void RedrawUI()
        {
        }
        #endregion
    }
}
