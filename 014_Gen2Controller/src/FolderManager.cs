using System;
using System.IO;
using System.Linq;

namespace Gen2Controller
{
    /// <summary>
    /// Where the controller keeps its files. The internal folders live under rootPath (set once at
    /// start; a caller may point them elsewhere, as the estimator does). The external folders mirror
    /// the same layout on a removable drive and are null until SearchForThumbdrive finds one.
    /// </summary>
    public static class FolderManager
    {
        public static string rootPath = @"C:\Data";

        public static string InternalScript { get; set; } = Path.Combine(rootPath, "Scripts");
        public static string LibScript { get; set; } = Path.Combine(rootPath, "Scripts", "Common");
        public static string ScriptThermalProtocol { get; set; } = Path.Combine(rootPath, "Scripts");
        public static string UserFolder { get; set; } = Path.Combine(rootPath, "Users");
        public static string ProtocolPath { get; set; } = Path.Combine(rootPath, "Protocols");
        public static string RampRatesConfigurationFile { get; set; } = Path.Combine(rootPath, "Configuration", "RampRates.xml");

        /// <summary>Extension of thermal protocol files.</summary>
        public static string ProtocolFileExtenson { get { return ".pclc"; } }

        /// <summary>Root folder of the removable drive last found, or null.</summary>
        public static string ThumbdriveRoot { get; private set; }

        public static string ExternalScript { get { return External("Scripts"); } }
        public static string ExternalLibScript { get { return External(Path.Combine("Scripts", "Common")); } }
        public static string ExternalScriptThermalProtocol { get { return External("Scripts"); } }
        public static string ExternalProtocol { get { return External("Protocols"); } }

        private static string External(string relative)
        {
            return ThumbdriveRoot == null ? null : Path.Combine(ThumbdriveRoot, relative);
        }

        /// <summary>
        /// Looks for a ready removable drive and remembers its root. Returns false when there is
        /// none (the external folders are then null).
        /// </summary>
        public static bool SearchForThumbdrive()
        {
            DriveInfo drive = null;
            try
            {
                drive = DriveInfo.GetDrives().LastOrDefault(d => d.DriveType == DriveType.Removable && d.IsReady);
            }
            catch (Exception)
            {
                drive = null;
            }
            ThumbdriveRoot = drive == null ? null : drive.RootDirectory.FullName;
            return ThumbdriveRoot != null;
        }
    }
}
