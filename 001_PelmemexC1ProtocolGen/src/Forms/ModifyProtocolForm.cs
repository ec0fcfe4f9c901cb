/*
 * Opens a template editor on a version built from the one passed in, with step, script and
 * protocol palettes for its chip family. On OK, the edit must contain at least one script. The
 * form then restores the original's identity fields, recomputes step completeness and closes with
 * OK. Cancel leaves the original version untouched.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Pelmemex.C1.ProtocolGen.Controls;

namespace Pelmemex.C1.ProtocolGen.Forms
{
    /// <summary>
    /// Edits the scripts and steps of a version on a copy: steps and scripts are dragged from the
    /// template palettes onto the flow chart and removed through its popups. On OK, Version holds
    /// the edited copy, which the caller puts in place of the original.
    /// </summary>
    public class ModifyProtocolForm : XtraForm
    {
        private ControllerProject protocolControl;
        private C1ProtocolVersion sourceVersion;
        private ControlProtocolTemplateEditor controlProtocolTemplateEditor1;
        private SimpleButton simpleButtonOK;
        private SimpleButton simpleButtonCancel;

        public ModifyProtocolForm(ControllerProject ctrl, C1ProtocolVersion version)
        {
            this.protocolControl = ctrl;
            this.sourceVersion = version;
            InitializeComponent();

            // A version without a chip family uses the default family's templates.
            ProtocolTemplates templates = ctrl.GetSystemTemplates(version.ChipFamily ?? ControllerSystem.DefaultChipFamily);
            this.controlProtocolTemplateEditor1.StepTemplates = templates.StepTemplates;
            this.controlProtocolTemplateEditor1.ScriptTemplates = templates.ScriptTemplates;
            this.controlProtocolTemplateEditor1.ProtocolTemplates = templates.VersionTemplates;
            this.controlProtocolTemplateEditor1.Version = new C1ProtocolVersion(version);
        }

        /// <summary>
        /// The edited copy of the version.
        /// </summary>
        public C1ProtocolVersion Version
        {
            // Returns whatever the editor holds now, which may be a dropped protocol template. It
            // is meant to be read after OK.
            get { return this.controlProtocolTemplateEditor1.Version; }
        }

        public ControlProtocolTemplateEditor Editor
        {
            get { return this.controlProtocolTemplateEditor1; }
        }

        public void ClearData()
        {
            this.controlProtocolTemplateEditor1.ClearData();
        }

        private void simpleButtonOK_Click(object sender, EventArgs e)
        {
            C1ProtocolVersion edited = this.controlProtocolTemplateEditor1.Version;
            // An empty chart or one with no scripts keeps the form open with a message.
            if ((edited == null) || (edited.Scripts.Count() == 0))
            {
                XtraMessageBox.Show(MessageStrings.NoProtocolDefined, "Modify Protocol", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            // A protocol template dropped on the chart replaces the copy; it keeps the identity of
            // the version being modified.
            edited.Name = this.sourceVersion.Name;
            edited.Description = this.sourceVersion.Description;
            edited.VersionNumber = this.sourceVersion.VersionNumber;
            edited.ParentVersionNumber = this.sourceVersion.ParentVersionNumber;
            edited.VersionState = this.sourceVersion.VersionState;
            edited.ChipFamily = this.sourceVersion.ChipFamily;
            edited.ChipDefinition = this.sourceVersion.ChipDefinition;
            // Completeness is recomputed after the identity fields are set, so the returned
            // version reflects the final steps.
            StepCompleteness.UpdateStepCompleteness(edited);
            this.DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.controlProtocolTemplateEditor1 = new ControlProtocolTemplateEditor();
            this.simpleButtonOK = new SimpleButton();
            this.simpleButtonCancel = new SimpleButton();
            FlowLayoutPanel bottom = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft };

            this.controlProtocolTemplateEditor1.Dock = DockStyle.Fill;

            bottom.Dock = DockStyle.Bottom;
            bottom.Height = 40;
            this.simpleButtonOK.Text = "OK";
            this.simpleButtonOK.Click += new EventHandler(this.simpleButtonOK_Click);
            this.simpleButtonCancel.Text = "Cancel";
            this.simpleButtonCancel.DialogResult = DialogResult.Cancel;
            bottom.Controls.Add(this.simpleButtonCancel);
            bottom.Controls.Add(this.simpleButtonOK);

            this.Controls.Add(this.controlProtocolTemplateEditor1);
            this.Controls.Add(bottom);
            this.CancelButton = this.simpleButtonCancel;
            this.ClientSize = new Size(894, 620);
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Modify Protocol";
        }
    }
}
