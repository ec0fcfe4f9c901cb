/*
 * Builds a dialog that picks a chip family, then a system protocol template of that family, then a
 * name, and on OK returns a new project with a single version built from the template. Changing
 * the family reloads the template list through LoadTemplates; selecting a template fills the name
 * box only while it is blank, so a typed name is kept. The OK handler copies the template, makes
 * it Editable, binds it to the chosen family and its chip definition, gives each script new GUIDs,
 * recomputes step completeness and wraps the version in a new project exposed through NewProject.
 * ClearData lets the caller drop the listed templates and the result afterwards.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Pelmemex.C1.ProtocolGen.Forms
{
    /// <summary>
    /// File ▸ New: a new project with one Editable version copied from a system protocol template
    /// of the chosen chip family.
    /// </summary>
    public class NewProtocolForm : XtraForm
    {
        private ControllerProject protocolControl;
        private ComboBoxEdit comboBoxEditChipFamily;
        private ListBoxControl listBoxControlTemplates;
        private TextEdit textEditName;
        private SimpleButton simpleButtonOK;
        private SimpleButton simpleButtonCancel;

        public NewProtocolForm(ControllerProject protocolControl)
        {
            this.protocolControl = protocolControl;

            this.Text = "New Protocol";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ClientSize = new System.Drawing.Size(420, 330);

            Label labelFamily = new Label { Text = "IFC family", Location = new System.Drawing.Point(12, 15), AutoSize = true };
            this.comboBoxEditChipFamily = new ComboBoxEdit { Name = "comboBoxEditChipFamily", Location = new System.Drawing.Point(120, 12), Width = 288 };
            this.comboBoxEditChipFamily.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            Label labelTemplates = new Label { Text = "Protocol template", Location = new System.Drawing.Point(12, 45), AutoSize = true };
            this.listBoxControlTemplates = new ListBoxControl { Name = "listBoxControlTemplates", Location = new System.Drawing.Point(120, 42), Size = new System.Drawing.Size(288, 200) };
            // The list shows each template's Name while the items stay C1ProtocolVersion objects,
            // which both handlers read back with an as-cast.
            this.listBoxControlTemplates.DisplayMember = "Name";
            Label labelName = new Label { Text = "Protocol name", Location = new System.Drawing.Point(12, 255), AutoSize = true };
            this.textEditName = new TextEdit { Name = "textEditName", Location = new System.Drawing.Point(120, 252), Width = 288 };
            this.simpleButtonOK = new SimpleButton { Name = "simpleButtonOK", Text = "OK", Location = new System.Drawing.Point(240, 292), Size = new System.Drawing.Size(80, 26) };
            this.simpleButtonCancel = new SimpleButton { Name = "simpleButtonCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(328, 292), Size = new System.Drawing.Size(80, 26) };

            // Wired before the constructor sets the initial family, so that assignment fills the
            // template list for the first time.
            this.comboBoxEditChipFamily.SelectedIndexChanged += (s, e) => LoadTemplates();
            this.listBoxControlTemplates.SelectedIndexChanged += (s, e) =>
            {
                C1ProtocolVersion template = this.listBoxControlTemplates.SelectedItem as C1ProtocolVersion;
                // Only a blank name is filled: after the first template sets it, picking other
                // templates leaves the name alone.
                if (template != null && string.IsNullOrWhiteSpace(this.textEditName.Text))
                    this.textEditName.Text = template.Name;
            };
            this.simpleButtonOK.Click += simpleButtonOK_Click;

            this.Controls.AddRange(new Control[] { labelFamily, comboBoxEditChipFamily, labelTemplates, listBoxControlTemplates, labelName, textEditName, simpleButtonOK, simpleButtonCancel });
            this.AcceptButton = this.simpleButtonOK;
            this.CancelButton = this.simpleButtonCancel;

            // The families are those of the loaded chip definitions; the default family is offered
            // even before the chip definitions are loaded.
            var families = protocolControl.ChipDefinitions.Select(x => x.FamilyName).ToList();
            // The case-insensitive check keeps a family spelled with other casing from being added
            // twice; when missing, the default goes first at index 0.
            if (!families.Any(x => string.Equals(x, ControllerSystem.DefaultChipFamily, StringComparison.OrdinalIgnoreCase)))
                families.Insert(0, ControllerSystem.DefaultChipFamily);
            this.comboBoxEditChipFamily.Properties.Items.AddRange(families.ToArray());
            // The step above puts the default family in the list, so FindIndex finds it; the
            // assignment raises SelectedIndexChanged and loads its templates.
            this.comboBoxEditChipFamily.SelectedIndex = families.FindIndex(x => string.Equals(x, ControllerSystem.DefaultChipFamily, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The project made on OK; null until then.
        /// </summary>
        public C1ProtocolProject NewProject { get; private set; }

        private void LoadTemplates()
        {
            // Cleared first so a family change never mixes templates; with no family selected the
            // list stays empty.
            this.listBoxControlTemplates.Items.Clear();
            string family = this.comboBoxEditChipFamily.SelectedItem as string;
            if (family == null)
                return;
            // Templates are listed in the order GetSystemTemplates returns them, and the first is
            // selected when any exist, which may in turn fill the name.
            foreach (C1ProtocolVersion template in this.protocolControl.GetSystemTemplates(family).VersionTemplates)
            {
                this.listBoxControlTemplates.Items.Add(template);
            }
            if (this.listBoxControlTemplates.Items.Count > 0)
                this.listBoxControlTemplates.SelectedIndex = 0;
        }

        void simpleButtonOK_Click(object sender, EventArgs e)
        {
            // SelectedItem is null when the family has no templates or none is selected.
            C1ProtocolVersion template = this.listBoxControlTemplates.SelectedItem as C1ProtocolVersion;
            if (template == null)
            {
                XtraMessageBox.Show("Select a protocol template.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // Both checks return without setting DialogResult, so the dialog stays open for
            // another try.
            if (string.IsNullOrWhiteSpace(this.textEditName.Text))
            {
                XtraMessageBox.Show("Enter a protocol name.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The project gets a new copy object, not the template instance shown in the list.
            C1ProtocolVersion version = new C1ProtocolVersion(template);
            version.Name = this.textEditName.Text.Trim();
            version.VersionState = C1ProtocolVersion.VersionStates.Editable;
            // The family is set before GetChipDefinition, which is handed the version; in the
            // other order the lookup would see the family the copy carried over from the template.
            version.ChipFamily = (string)this.comboBoxEditChipFamily.SelectedItem;
            version.ChipDefinition = this.protocolControl.GetChipDefinition(version);
            foreach (C1ProtocolScript script in version.Scripts)
            {
                script.NewGUIDs();
            }
            // Runs last, on the version with its name, family, chip definition and GUIDs already
            // set.
            StepCompleteness.UpdateStepCompleteness(version);

            // As with New from existing, NewProject is set before DialogResult closes the dialog.
            C1ProtocolProject project = new C1ProtocolProject();
            project.AddVersion(version);
            this.NewProject = project;

            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Lets go of the templates shown; the new project stays with the caller.
        /// </summary>
        public void ClearData()
        {
            // Clearing the list lets go of the template objects; setting NewProject to null does
            // not touch the project the caller already took.
            this.listBoxControlTemplates.Items.Clear();
            this.NewProject = null;
        }
    }
}
