/*
 * Popup editor for one step: it shows the step type and name, OK renames the step in place when
 * the trimmed name differs, and Remove Step only sets a flag and closes with OK, so the caller
 * removes the step after checking RemoveStep.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Pelmemex.C1.ProtocolGen.Forms
{
    /// <summary>
    /// Popup for a step clicked in the protocol flow chart: rename it, or ask for it to be
    /// removed (RemoveStep; the caller removes it when the popup returns OK).
    /// </summary>
    public class ProtocolStepPopupEditorForm : XtraForm
    {
        private C1ProtocolScriptStep step;
        /// <summary>
        /// Stays false unless Remove Step was clicked; both buttons close with OK, so RemoveStep is
        /// how the caller tells them apart.
        /// </summary>
        private bool removeStep = false;
        private Label labelType;
        private TextBox textBoxName;
        private SimpleButton simpleButtonRemove;
        private SimpleButton simpleButtonOK;
        private SimpleButton simpleButtonCancel;

        public ProtocolStepPopupEditorForm(C1ProtocolScriptStep step)
        {
            this.step = step;
            InitializeComponent();
            this.labelType.Text = "Step: " + step.StepType.ToString();
            this.textBoxName.Text = step.Name;
        }

        public bool RemoveStep
        {
            get { return this.removeStep; }
        }

        private void simpleButtonRemove_Click(object sender, EventArgs e)
        {
            this.removeStep = true;
            this.DialogResult = DialogResult.OK;
        }

        private void simpleButtonOK_Click(object sender, EventArgs e)
        {
            string name = this.textBoxName.Text.Trim();
            // An unchanged name skips all checks, so OK with the same name always closes; a new
            // name must be non-blank and, when the step has a script, StepNameInUse is asked with
            // this step and the new name. A blank name gets the same uniqueness message.
            if (name != this.step.Name)
            {
                if (string.IsNullOrWhiteSpace(name) || ((this.step.Script != null) && this.step.Script.StepNameInUse(this.step, name)))
                {
                    XtraMessageBox.Show("Step names must be unique", "Step", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                this.step.Name = name;
            }
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// StartPosition is Manual, so the caller positions the popup; Enter runs the validated OK
        /// handler through AcceptButton.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelType = new Label();
            this.textBoxName = new TextBox();
            this.simpleButtonRemove = new SimpleButton();
            this.simpleButtonOK = new SimpleButton();
            this.simpleButtonCancel = new SimpleButton();

            this.labelType.Location = new Point(8, 8);
            this.labelType.AutoSize = true;
            this.textBoxName.Location = new Point(8, 28);
            this.textBoxName.Width = 230;

            this.simpleButtonRemove.Text = "Remove Step";
            this.simpleButtonRemove.Location = new Point(8, 58);
            this.simpleButtonRemove.Width = 80;
            this.simpleButtonRemove.Click += new EventHandler(this.simpleButtonRemove_Click);
            this.simpleButtonOK.Text = "OK";
            this.simpleButtonOK.Location = new Point(112, 58);
            this.simpleButtonOK.Width = 60;
            this.simpleButtonOK.Click += new EventHandler(this.simpleButtonOK_Click);
            this.simpleButtonCancel.Text = "Cancel";
            this.simpleButtonCancel.DialogResult = DialogResult.Cancel;
            this.simpleButtonCancel.Location = new Point(178, 58);
            this.simpleButtonCancel.Width = 60;

            this.Controls.Add(this.labelType);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.simpleButtonRemove);
            this.Controls.Add(this.simpleButtonOK);
            this.Controls.Add(this.simpleButtonCancel);
            this.AcceptButton = this.simpleButtonOK;
            this.CancelButton = this.simpleButtonCancel;
            this.ClientSize = new Size(246, 90);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Edit Step";
        }
    }
}
