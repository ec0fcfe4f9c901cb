/*
 * Collects a masked code in a fixed dialog. OK or Enter closes it with OK, and Cancel or Escape
 * closes it with Cancel; the caller reads Code after it closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Pelmemex.C1.ProtocolGen.Forms
{
    /// <summary>
    /// Asks for the advanced-mode code. The form only collects it; the caller compares it.
    /// Cancel leaves Code empty.
    /// </summary>
    public class AdvancedModeEnableForm : XtraForm
    {
        private Label labelCode;
        private TextBox textBoxCode;
        private SimpleButton simpleButtonOK;
        private SimpleButton simpleButtonCancel;

        public AdvancedModeEnableForm()
        {
            InitializeComponent();
        }

        public string Code
        {
            // Surrounding whitespace is dropped, so " 1234 " gives "1234". Closing the dialog any
            // way other than OK gives an empty string.
            get { return (this.DialogResult == DialogResult.OK) ? this.textBoxCode.Text.Trim() : string.Empty; }
        }

        private void InitializeComponent()
        {
            this.labelCode = new Label();
            this.textBoxCode = new TextBox();
            this.simpleButtonOK = new SimpleButton();
            this.simpleButtonCancel = new SimpleButton();

            this.labelCode.Text = "Enter the advanced mode code:";
            this.labelCode.Location = new Point(12, 14);
            this.labelCode.AutoSize = true;
            this.textBoxCode.Location = new Point(12, 36);
            this.textBoxCode.Width = 240;
            this.textBoxCode.UseSystemPasswordChar = true;

            this.simpleButtonOK.Text = "OK";
            this.simpleButtonOK.DialogResult = DialogResult.OK;
            this.simpleButtonOK.Location = new Point(96, 70);
            this.simpleButtonCancel.Text = "Cancel";
            this.simpleButtonCancel.DialogResult = DialogResult.Cancel;
            this.simpleButtonCancel.Location = new Point(177, 70);

            this.Controls.Add(this.labelCode);
            this.Controls.Add(this.textBoxCode);
            this.Controls.Add(this.simpleButtonOK);
            this.Controls.Add(this.simpleButtonCancel);
            this.AcceptButton = this.simpleButtonOK;
            this.CancelButton = this.simpleButtonCancel;
            this.ClientSize = new Size(266, 106);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Enable Advanced Mode";
        }
    }
}
