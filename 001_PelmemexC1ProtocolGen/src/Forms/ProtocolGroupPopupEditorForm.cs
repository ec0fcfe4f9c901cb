/*
 * Popup editor for one script: the constructor copies the script's name and description into text
 * boxes, OK writes them back onto the passed script object, and Remove Script only sets a flag and
 * closes with OK, leaving removal to the caller, which tells the two apart through RemoveGroup.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Pelmemex.C1.ProtocolGen.Forms
{
    /// <summary>
    /// Popup for a script (a group of steps) clicked in the protocol flow chart: edit its name and
    /// description, or ask for it to be removed (RemoveGroup; the caller removes it on OK).
    /// </summary>
    public class ProtocolGroupPopupEditorForm : XtraForm
    {
        private C1ProtocolScript script;
        /// <summary>
        /// Stays false unless Remove Script was clicked; since both buttons close with OK, the
        /// caller must check it.
        /// </summary>
        private bool removeGroup = false;
        private TextBox textBoxName;
        private TextBox textBoxDescription;
        private SimpleButton simpleButtonRemove;
        private SimpleButton simpleButtonOK;
        private SimpleButton simpleButtonCancel;

        public ProtocolGroupPopupEditorForm(C1ProtocolScript script)
        {
            this.script = script;
            InitializeComponent();
            this.textBoxName.Text = script.Name;
            this.textBoxDescription.Text = script.Description;
        }

        public bool RemoveGroup
        {
            get { return this.removeGroup; }
        }

        private void simpleButtonRemove_Click(object sender, EventArgs e)
        {
            this.removeGroup = true;
            this.DialogResult = DialogResult.OK;
        }

        private void simpleButtonOK_Click(object sender, EventArgs e)
        {
            // A blank name keeps the popup open; the name is trimmed, the description is stored as
            // typed.
            if (string.IsNullOrWhiteSpace(this.textBoxName.Text))
            {
                XtraMessageBox.Show("A script must have a name", "Script", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            this.script.Name = this.textBoxName.Text.Trim();
            this.script.Description = this.textBoxDescription.Text;
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// StartPosition is Manual, so the popup opens at whatever Location the caller sets before
        /// showing it.
        /// </summary>
        private void InitializeComponent()
        {
            Label labelName = new Label();
            Label labelDescription = new Label();
            this.textBoxName = new TextBox();
            this.textBoxDescription = new TextBox();
            this.simpleButtonRemove = new SimpleButton();
            this.simpleButtonOK = new SimpleButton();
            this.simpleButtonCancel = new SimpleButton();

            labelName.Text = "Script name";
            labelName.Location = new Point(8, 8);
            labelName.AutoSize = true;
            this.textBoxName.Location = new Point(8, 26);
            this.textBoxName.Width = 250;
            labelDescription.Text = "Description";
            labelDescription.Location = new Point(8, 52);
            labelDescription.AutoSize = true;
            this.textBoxDescription.Location = new Point(8, 70);
            this.textBoxDescription.Size = new Size(250, 48);
            this.textBoxDescription.Multiline = true;

            this.simpleButtonRemove.Text = "Remove Script";
            this.simpleButtonRemove.Location = new Point(8, 126);
            this.simpleButtonRemove.Width = 90;
            this.simpleButtonRemove.Click += new EventHandler(this.simpleButtonRemove_Click);
            this.simpleButtonOK.Text = "OK";
            this.simpleButtonOK.Location = new Point(132, 126);
            this.simpleButtonOK.Width = 60;
            this.simpleButtonOK.Click += new EventHandler(this.simpleButtonOK_Click);
            this.simpleButtonCancel.Text = "Cancel";
            this.simpleButtonCancel.DialogResult = DialogResult.Cancel;
            this.simpleButtonCancel.Location = new Point(198, 126);
            this.simpleButtonCancel.Width = 60;

            this.Controls.Add(labelName);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(labelDescription);
            this.Controls.Add(this.textBoxDescription);
            this.Controls.Add(this.simpleButtonRemove);
            this.Controls.Add(this.simpleButtonOK);
            this.Controls.Add(this.simpleButtonCancel);
            this.CancelButton = this.simpleButtonCancel;
            this.ClientSize = new Size(266, 158);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Edit Script";
        }
    }
}
