/*
 * Fills the form with read-only, scrolling agreement text and puts Accept and Decline buttons
 * along the bottom. Each button's handler records the choice and closes the dialog; Enter accepts
 * and Escape declines.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Pelmemex.C1.ProtocolGen.Forms
{
    /// <summary>
    /// Shows the legal agreement text; AgreementAccepted is true only when the user pressed Accept.
    /// </summary>
    public class LegalAgreementForm2 : XtraForm
    {
        private TextBox textBoxAgreement;
        private SimpleButton simpleButtonAccept;
        private SimpleButton simpleButtonDecline;
        /// <summary>
        /// Stays false when the form is closed any other way, such as from the title bar.
        /// </summary>
        private bool agreementAccepted = false;

        public LegalAgreementForm2()
        {
            InitializeComponent();
        }

        public string AgreementText
        {
            get { return this.textBoxAgreement.Text; }
            set { this.textBoxAgreement.Text = value; }
        }

        public bool AgreementAccepted
        {
            get { return this.agreementAccepted; }
        }

        private void simpleButtonAccept_Click(object sender, EventArgs e)
        {
            this.agreementAccepted = true;
            // The buttons carry no DialogResult, so the handler both records the choice and closes
            // the modal form.
            this.DialogResult = DialogResult.OK;
        }

        private void simpleButtonDecline_Click(object sender, EventArgs e)
        {
            this.agreementAccepted = false;
            this.DialogResult = DialogResult.Cancel;
        }

        private void InitializeComponent()
        {
            this.textBoxAgreement = new TextBox();
            this.simpleButtonAccept = new SimpleButton();
            this.simpleButtonDecline = new SimpleButton();
            FlowLayoutPanel buttons = new FlowLayoutPanel();

            this.textBoxAgreement.Multiline = true;
            this.textBoxAgreement.ReadOnly = true;
            this.textBoxAgreement.ScrollBars = ScrollBars.Vertical;
            this.textBoxAgreement.Dock = DockStyle.Fill;

            this.simpleButtonAccept.Text = "I Accept";
            this.simpleButtonAccept.Click += new EventHandler(this.simpleButtonAccept_Click);
            this.simpleButtonDecline.Text = "I Do Not Accept";
            this.simpleButtonDecline.Width = 110;
            this.simpleButtonDecline.Click += new EventHandler(this.simpleButtonDecline_Click);

            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Dock = DockStyle.Bottom;
            buttons.Height = 36;
            buttons.Controls.Add(this.simpleButtonDecline);
            buttons.Controls.Add(this.simpleButtonAccept);

            this.Controls.Add(this.textBoxAgreement);
            this.Controls.Add(buttons);
            this.ActiveControl = this.simpleButtonAccept;
            this.AcceptButton = this.simpleButtonAccept;
            this.CancelButton = this.simpleButtonDecline;
            this.ClientSize = new Size(600, 480);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "License Agreement";
        }
    }
}
