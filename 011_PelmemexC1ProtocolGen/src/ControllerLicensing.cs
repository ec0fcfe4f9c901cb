/*
 * Handles license data for the application. It finds key files on removable drives, sends them by
 * mail through a MAPI popup, stores and reads the license string in the current user's registry,
 * and builds C1Licensing objects from that string. The GetSystemSecurity overload with no
 * arguments chains the registry read into the licensing object.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using Pelmemex.C1.Programmability;
using Microsoft.Win32;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.C1.ProtocolGen
{
    public class ControllerLicensing
    {
        /// <summary>
        /// Passed to every C1Licensing instance created in this class.
        /// </summary>
        private static string EncryptionKey = "<ENCRYPTION_KEY>";
        public static List<string> LocateSystemKeys()
        {
            List<string> foundLicenseList = new List<string>();
            var removableDrives = DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Removable);

            foreach (var drive in removableDrives)
            {
                // Only the root directory of each removable drive is checked, not its subfolders.
                var matches = drive.RootDirectory.EnumerateFiles("C1SystemKey.txt");

                foreach (var foundFile in matches)
                {
                    foundLicenseList.Add(foundFile.FullName);
                }
            }
            return foundLicenseList;
        }

        public static void RequestLicense(string toAddress, string subject, string message, List<string> licenseFiles)
        {
            MapiWrapper mapi = new MapiWrapper();

            foreach (string file in licenseFiles)
            {
                mapi.AddAttachment(file);
            }

            mapi.AddRecipientTo(toAddress);

            // Opens a mail window for the user rather than sending silently. Attachments and the
            // recipient must be added before this call.
            mapi.SendMailPopup(subject, message);
        }

        public static void WriteLicenseDataToRegistry(string licenseData)
        {
            // CreateSubKey creates the key if it is missing. Any failure while writing the value
            // is ignored.
            RegistryKey rkUser = Registry.CurrentUser.CreateSubKey(@"Software\Pelmemex\C1ProtocolGenerator");
            if (rkUser != null)
            {
                try
                {
                    rkUser.SetValue("License", licenseData);
                }
                catch
                {
 
                }
            }
        }

        public static string ReadLicenseDataFromRegistry()
        {
            string results = string.Empty;
            RegistryKey rkUser = Registry.CurrentUser.OpenSubKey(@"Software\Pelmemex\C1ProtocolGenerator");
            if (rkUser != null)
            {
                try
                {
                    // If the key exists but has no License value, the cast yields null, so the
                    // method can return null as well as empty. A non-string value throws inside
                    // the try and gives empty.
                    results = (string)rkUser.GetValue("License");
                }
                catch
                {
                    results = string.Empty;
                }
            }
            return results;
        }

        public static C1Licensing GetSystemSecurity(string licenseData)
        {
            C1Licensing security = new C1Licensing(EncryptionKey);

            // With blank data, the licensing object is returned without any license read into it.
            if (!string.IsNullOrWhiteSpace(licenseData))
            {
                // True = NoChecksum
                security.ReadLicenseKeyString(licenseData, true);
            }
            return security;
        }

        public static C1Licensing GetSystemSecurity()
        {
            C1Licensing security = new C1Licensing(EncryptionKey);
            string regFileData = ReadLicenseDataFromRegistry();

            if (!string.IsNullOrWhiteSpace(regFileData))
            {
                // True = NoChecksum
                security.ReadLicenseKeyString(regFileData, true);
            }
            return security;
        }
    }
}
