using System;
using System.ComponentModel.Design;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Pelmemex.C1.ProtocolGen
{
    public class LegalAgreementControl
    {
        /// <summary>
        /// Shows a legal agreement form based on a file located in the same directory as the running executable.
        /// </summary>
        /// <param name="strAppName">Specifies the app name used for the registry entry.</param>
        /// <returns>True if the user has accepted the agreement.</returns>
        public static bool ShowAgreementDefaultFile(string strAppName)
        {
            bool bAgreed = false;

            try
            {
                // determine the path and file name of the license file
                string strExeLoc = Assembly.GetEntryAssembly().Location;
                string strPath = System.IO.Directory.GetParent(strExeLoc).FullName;
                // The licence file must be named license.txt and sit in the entry executable's
                // folder.
                string strFile = strPath + @"\license.txt";

                bAgreed = ShowAgreementFile(strAppName, strFile);
            }
            catch (Exception ex)
            {
                // Errors are reported once here and the caller gets false, so the program treats
                // the agreement as not accepted.
                XtraMessageBox.Show(ex.Message);
                return false;
            }

            return bAgreed;
        }

        /// <summary>
        /// Shows a legal agreement form based on the specified file.
        /// </summary>
        /// <param name="strAppName">Specifies the app name used for the registry entry.</param>
        /// <param name="strFileName">Specifies the file name used for the license agreement file.</param>
        /// <returns>True if the user has accepted the agreement.</returns>
        public static bool ShowAgreementFile(string strAppName, string strFileName)
        {
            bool bAgreed = false;

            try
            {
                // check the registry and only show the agreement if the user has not agreed before.
                // This avoids showing the agreement every time a client utility is run.
                if (CheckForAgreement(strAppName)) { return true; }

                // create the form and read the license file into it
                using (Pelmemex.C1.ProtocolGen.Forms.LegalAgreementForm2 LegalAgreementForm = new Forms.LegalAgreementForm2())
                {
                    StreamReader LicenseReader;
                    LicenseReader = new StreamReader(strFileName);
                    LegalAgreementForm.AgreementText = LicenseReader.ReadToEnd();

                    // show the form
                    LegalAgreementForm.ShowDialog();
                    bAgreed = LegalAgreementForm.AgreementAccepted;
                    // A refusal is stored as well, but only a stored true skips the dialog, so a
                    // user who declined is asked again next time.
                    SetAgreementRegKey(strAppName, bAgreed);
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing or unreadable file, is reported and treated as
                // not accepted.
                XtraMessageBox.Show(ex.Message);
                return false;
            }

            return bAgreed;
        }

        /// <summary>
        /// Shows a legal agreement form based on the supplied string.
        /// </summary>
        /// <param name="strAppName">Specifies the app name used for the registry entry.</param>
        /// <param name="strAgreementString">Specifies the content used to populate the license agreement viewer.</param>
        /// <returns>True if the user has accepted the agreement.</returns>
        public static bool ShowAgreementString(string strAppName, string strAgreementString)
        {
            bool bAgreed = false;

            try
            {
                // check the registry and only show the agreement if the user has not agreed before.
                // This avoids showing the agreement every time a client utility is run.
                if (CheckForAgreement(strAppName)) { return true; }

                // create the form and put the agreement text into it
                using (Pelmemex.C1.ProtocolGen.Forms.LegalAgreementForm2 LegalAgreementForm = new Forms.LegalAgreementForm2())
                {
                    // The text is shown exactly as given, with no file involved.
                    LegalAgreementForm.AgreementText = strAgreementString;

                    // show the form
                    LegalAgreementForm.ShowDialog();
                    bAgreed = LegalAgreementForm.AgreementAccepted;
                    // A refusal is stored as well, but only a stored true skips the dialog, so a
                    // user who declined is asked again next time.
                    SetAgreementRegKey(strAppName, bAgreed);
                }
            }
            catch (Exception ex)
            {
                XtraMessageBox.Show(ex.Message);
                return false;
            }

            return bAgreed;
        }

        /// <summary>
        /// Checks the registry for the specified app to determine if the user has previously agreed to the license.
        /// </summary>
        /// <param name="strAppName">Specifies the app key name</param>
        /// <returns>True if the user has previously accepted the agreement.</returns>
        private static bool CheckForAgreement(string strAppName)
        {
            bool bAgreed = false;

            try
            {
                // This path must stay identical to the one in SetAgreementRegKey, or stored
                // answers will never be found.
                string strPath = @"Software\Pelmemex\VelnoRia\LegalAgreement\" + strAppName;
                // OpenSubKey opens read-only and returns null when the key does not exist, which
                // means this app was never answered.
                Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(strPath);
                if (rk != null)
                {
                    // A missing "Accepted" value counts as not agreed. A stored string that is not
                    // "True" or "False" makes Convert.ToBoolean throw, which lands in the catch
                    // and also counts as not agreed.
                    bAgreed = Convert.ToBoolean(rk.GetValue("Accepted", (object)false));
                }
            }
            catch (Exception ex)
            {
                // On a registry read error the result stays false, so the agreement is shown
                // rather than skipped.
                XtraMessageBox.Show(ex.Message);
            }

            return bAgreed;
        }

        /// <summary>
        /// Sets the registry agreement key to specify whether the user has previously agreed to the legal agreement.
        /// </summary>
        /// <param name="strAppName">Specifies the app key name</param>
        /// <param name="bAgreed">True if the user accepted the terms.</param>
        public static void SetAgreementRegKey(string strAppName, bool bAgreed)
        {
            try
            {
                string strPath = @"Software\Pelmemex\VelnoRia\LegalAgreement\" + strAppName;
                // CreateSubKey opens the key if it exists and creates the whole path if not, so
                // the first answer needs no setup.
                Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(strPath);
                if (rk != null)
                {
                    // RegistryKey.SetValue stores a bool as the string "True" or "False", not as a
                    // DWORD. Convert.ToBoolean in CheckForAgreement relies on reading that string
                    // back.
                    rk.SetValue("Accepted", (object)bAgreed);
                }
            }
            catch (Exception ex)
            {
                // If writing fails, the answer is still returned to the caller, but the dialog
                // will appear again on the next run.
                XtraMessageBox.Show(ex.Message);
            }
        }
    }
}
