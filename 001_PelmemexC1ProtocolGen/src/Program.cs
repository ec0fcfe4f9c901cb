using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Pelmemex.C1.ProtocolGen.Forms;

namespace Pelmemex.C1.ProtocolGen
{
    static class Program
    {
        /// <summary>
        /// The legal agreement (license.txt beside the program) is shown until it has been
        /// accepted once; the program opens only after it is accepted.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();

            if (!LegalAgreementControl.ShowAgreementDefaultFile(Application.ProductName))
            {
                return;
            }

            // A command that fails shows its error and the program goes on with the open project, as
            // on .NET Framework; without a handler Mono ends the process.
            Application.ThreadException += (sender, e) => XtraMessageBox.Show(e.Exception.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            Application.Run(new AlternateMainForm());
        }
    }
}
