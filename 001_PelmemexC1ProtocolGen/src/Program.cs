using System;
using System.Windows.Forms;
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

            Application.Run(new AlternateMainForm());
        }
    }
}
