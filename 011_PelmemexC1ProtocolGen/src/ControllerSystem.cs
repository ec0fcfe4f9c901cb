/*
 * Holds process-wide settings. These are the advanced-mode flag, the default chip family,
 * directory locations based on the folder of the executing assembly, and per-user temp paths under
 * the local application data folder.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using System.Windows.Forms;

namespace Pelmemex.C1.ProtocolGen
{
    public static class ControllerSystem
    {
        public static bool AdvancedMode { get; set; }

        public static string DefaultChipFamily = "V01.1";
        public static DirectoryStructure SystemDirectories;

        /// <summary>
        /// Runs once before the first member access. It roots SystemDirectories at the folder that
        /// contains the executing assembly.
        /// </summary>
        static ControllerSystem()
        {
            string location = System.Reflection.Assembly.GetExecutingAssembly().Location;
            DirectoryInfo parentDir = Directory.GetParent(location);
            SystemDirectories = new DirectoryStructure(parentDir.FullName);
        }

        /// <summary>
        /// Matches "true" in any letter case. A missing key or value, or a read error, gives false.
        /// It only returns the result and does not set AdvancedMode.
        /// </summary>
        public static bool EnableAdvancedModeFromRegistry()
        {
            bool results = false;
            RegistryKey rkUser = Registry.CurrentUser.OpenSubKey(@"Software\Pelmemex\C1ProtocolGenerator");
            if (rkUser != null)
            {
                try
                {
                    string regValue = (string)rkUser.GetValue("AdvancedMode");
                    if (!String.IsNullOrWhiteSpace(regValue) && regValue.ToUpper() == "TRUE")
                    {
                        results = true;
                    }
                }
                catch
                {

                }
            }
            return results;
        }

        public static string GetApplicationRandomTempPath()
        {
            string appDataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Pelmemex");
            appDataPath = System.IO.Path.Combine(appDataPath, "ScriptBuilder");
            appDataPath = System.IO.Path.Combine(appDataPath, "Temp");
            // Each call appends a new random name, so each call yields a different subfolder.
            // Path.Combine only builds the string and does not create the folder.
            appDataPath = System.IO.Path.Combine(appDataPath, System.IO.Path.GetRandomFileName());
            return appDataPath;
        }

        /// <summary>
        /// The parent folder of the paths returned by GetApplicationRandomTempPath.
        /// </summary>
        public static string GetApplicationTempPath()
        {
            string appDataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Pelmemex");
            appDataPath = System.IO.Path.Combine(appDataPath, "ScriptBuilder");
            appDataPath = System.IO.Path.Combine(appDataPath, "Temp");
            return appDataPath;
        }
    }
}
