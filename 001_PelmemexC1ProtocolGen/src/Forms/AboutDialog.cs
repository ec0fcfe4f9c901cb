using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Pelmemex.C1.ProtocolGen.Forms
{
    /// <summary>
    /// About box: the logo, the product name and the program's version.
    /// </summary>
    public class AboutDialog : XtraForm
    {
        private PictureBox pictureBoxLogo;
        private Label labelProductName;
        private Label labelVersion;
        private Label labelCopyright;
        private SimpleButton simpleButtonOK;

        public AboutDialog()
        {
            InitializeComponent();
            this.labelVersion.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
            var copyright = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute));
            this.labelCopyright.Text = (copyright != null) ? copyright.Copyright : string.Empty;
        }

        public Image Logo
        {
            get { return this.pictureBoxLogo.Image; }
            set { this.pictureBoxLogo.Image = value; }
        }

        public string DialogTitle
        {
            get { return this.Text; }
            // The getter returns the prefixed text, so setting "Builder" reads back as "About
            // Builder".
            set { this.Text = "About " + value; }
        }

        public new string ProductName
        {
            get { return this.labelProductName.Text; }
            set { this.labelProductName.Text = value; }
        }

        public string VersionText
        {
            get { return this.labelVersion.Text; }
        }

        private void InitializeComponent()
        {
            this.pictureBoxLogo = new PictureBox();
            this.labelProductName = new Label();
            this.labelVersion = new Label();
            this.labelCopyright = new Label();
            this.simpleButtonOK = new SimpleButton();

            this.pictureBoxLogo.Location = new Point(12, 12);
            this.pictureBoxLogo.Size = new Size(64, 64);
            this.pictureBoxLogo.SizeMode = PictureBoxSizeMode.Zoom;

            this.labelProductName.Location = new Point(90, 14);
            this.labelProductName.Size = new Size(280, 22);
            this.labelProductName.Font = new Font(this.Font.FontFamily, 11f, FontStyle.Bold);
            this.labelProductName.Text = Application.ProductName;

            this.labelVersion.Location = new Point(90, 40);
            this.labelVersion.Size = new Size(280, 18);

            this.labelCopyright.Location = new Point(90, 60);
            this.labelCopyright.Size = new Size(280, 18);

            this.simpleButtonOK.Text = "OK";
            this.simpleButtonOK.DialogResult = DialogResult.OK;
            this.simpleButtonOK.Location = new Point(295, 92);

            this.Controls.Add(this.pictureBoxLogo);
            this.Controls.Add(this.labelProductName);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.labelCopyright);
            this.Controls.Add(this.simpleButtonOK);
            this.AcceptButton = this.simpleButtonOK;
            this.CancelButton = this.simpleButtonOK;
            this.ClientSize = new Size(384, 128);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "About";
        }
    }
}
