/*
 * Builds the full paths of the instrument's configuration, application data, protocol, chip
 * definition and log files from one root folder. InitAppDirectories sets that root to the parent
 * of the folder that holds the entry assembly, and the setter can replace it. ConfigPrefixPath,
 * AppDataPath, ProtocolsPath and ChipDefinitionsPath each add a fixed subfolder, and each file
 * property appends a file name to one of them. The system configuration and thermal calibration
 * names come from a registry value, which is created from the computer name when it is missing.
 * Log paths use the common documents folder on OS major version 6 or later, and otherwise
 * DATA_FILE_PATH's application folder.
 */
using System;
using System.Reflection;
using System.IO;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.Common
{
    /*****************************************************************************/
    /*  Name: XML_FILE_PATH Class                                                */
    /*                                                                           */
    /*  Description - Provides the paths of the XML files                        */
    /*****************************************************************************/
    public class XML_FILE_PATH
    {

        /// <summary>
        /// Only strSystemXmlFile reads this. A blank or whitespace value falls through to the
        /// registry lookup, and a set name is appended straight to ConfigPrefixPath.
        /// </summary>
        public static string strSystemXmlFileName { get; set; } //If this string is set to non-empty with a file name, pick this file name instead.
        // Provided for Automated Testing & Demo-ing diff configuration. For Automated Testing, even for system with configuration not consistent
        // in terms of camera,  the system can still pass the automated testing. IT IS FOR SOFTWARE DEV USE ONLY, NOT FOR USER USAGE.

        public static string strSystemXmlRoot = "SysConfig_XML";        // Instrument
        public static string strAppDataRoot = "AppData_XML";        // Instrument
        public static string strProtocolXmlRoot = "Protocol_XML";        // Protocol

        private static string strLogPrefixPath = "Log\\";
        /// <summary>
        /// It starts and ends with a backslash because ApplicationFolderPath comes from
        /// DirectoryInfo.FullName, which has no trailing separator. For example, a root of X\App
        /// gives X\App\SystemConfig\.
        /// </summary>
        private static string strConfigPrefixPath = "\\SystemConfig\\";

        public static string strSystemXmlFile
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(strSystemXmlFileName)) return ConfigPrefixPath + strSystemXmlFileName;
                else
                {
                    // The computer name assigned here is always overwritten, because the call must
                    // assign an out argument. On success the value used is the one read from the
                    // registry.
                    string strSysConfig = SystemInformation.ComputerName;
                    if (RegistryAccess.GetLocalMachineValue(RegistryAccess.SystemConfigFileName, out strSysConfig))
                    {
                        return ConfigPrefixPath + strSysConfig + ".xml";
                    }
                    else
                    {
                        // The computer name is written after a failed read so that later calls
                        // find the value and return the same name. For example, computer RIG7
                        // gives ...\SystemConfig\RIG7.xml now and on every later call.
                        RegistryAccess.SetLocalMachineValue(RegistryAccess.SystemConfigFileName, SystemInformation.ComputerName);
                        return ConfigPrefixPath + SystemInformation.ComputerName + ".xml";
                    }
                }
            }
        }
        /// <summary>
        /// This uses the same registry value as strSystemXmlFile but ignores strSystemXmlFileName,
        /// so an override of the system file leaves this name unchanged. It also writes the
        /// computer name when the value is missing.
        /// </summary>
        public static string strSystemTCCalFile
        {
            get
            {
                string strComputerName = SystemInformation.ComputerName;
                if (RegistryAccess.GetLocalMachineValue(RegistryAccess.SystemConfigFileName, out strComputerName))
                {
                    return ConfigPrefixPath + strComputerName + "_TCCalibration.xml";
                }
                else
                {
                    RegistryAccess.SetLocalMachineValue(RegistryAccess.SystemConfigFileName, SystemInformation.ComputerName);
                    return ConfigPrefixPath + SystemInformation.ComputerName + "_TCCalibration.xml";
                }
            }
        }
        /// <summary>
        /// The fixed-name files from here on ignore the registry and sit directly in
        /// ConfigPrefixPath.
        /// </summary>
        public static string strFixedSystemXmlFile
        {
            get
            {
                return ConfigPrefixPath + "sysconfig.xml";

            }
        }
        public static string strLogConfigXmlfile
        {
            get
            {
                return ConfigPrefixPath + "logconfig.xml";

            }
        }
        public static string strSystemXmlFile_LastGoodOne
        {
            get
            {
                return ConfigPrefixPath + "SysConfig_LastGoodOne.xml";
            }
        }
        public static string strThermoCompensationModels
        {
            get
            {
                return ConfigPrefixPath + "ThermoCompensationModels.xml";
            }
        }
        public static string strSystemUserRegistryFile
        {
            get
            {
                return ConfigPrefixPath + "UserRegistry.reg";
            }
        }

        /// <summary>
        /// On OS major version 6 or later the folder is Pelmemex\DataCollection\Log\ under the
        /// common documents folder. Path.Combine keeps the trailing backslash of strLogPrefixPath,
        /// so callers can append a file name directly.
        /// </summary>
        public static string LogPrefixPath
        {
            get
            {
                if (Environment.OSVersion.Version.Major >= 6)
                {
                    string a = Path.Combine(Environment.GetFolderPath(
                                        Environment.SpecialFolder.CommonDocuments),
                                        @"Pelmemex\DataCollection");
                    return Path.Combine(a, strLogPrefixPath);
                }
                else
                {
                    // This reads DATA_FILE_PATH's application folder, not this class's, so
                    // DATA_FILE_PATH must be initialised for this branch. That folder has no
                    // trailing backslash, so one is put before "Log\\".
                    return DATA_FILE_PATH.ApplicationFolderPath + "\\" + strLogPrefixPath;
                }
            }
        }

        /// <summary>
        /// Returns exactly LogPrefixPath, a folder ending in a backslash, with no file name added.
        /// </summary>
        public static string LogFilePathName
        {
            get
            {
                return LogPrefixPath;
            }
        }

        /// <summary>
        /// The leading and trailing backslashes let AppDataPath be built by plain concatenation,
        /// giving root\ApplicationData\General\ for the three files below.
        /// </summary>
        private static string strAppDataPath = "\\ApplicationData\\General\\";
        public static string strAppDataXmlfile
        {
            get
            {
                string strPath = AppDataPath;
                return strPath + "AppData.XML";

            }
        }
        public static string strAppDataAppendXmlfile
        {
            get
            {
                string strPath = AppDataPath;
                return strPath + "DefaultAppData.XML";

            }
        }
        public static string strGenotypingDefaultLabelSetupfile
        {
            get
            {
                string strPath = AppDataPath;
                return strPath + "GenotypingDefaultLabelSetup.glb";

            }
        }

        public static string Foo1XmlFile
        {
            get
            {
                string strPath = ConfigPrefixPath;
                return strPath + "StatemachineFoo1.xml";
            }
        }
        public static string Foo2XmlFile
        {
            get
            {
                string strPath = ConfigPrefixPath;
                return strPath + "StatemachineFoo2.xml";
            }
        }

        public static string HeaderFile
        {
            get
            {
                string strPath = ConfigPrefixPath;
                return strPath + "Header.xml";
            }
        }

        /// <summary>
        /// ProtocolsPath and ChipDefinitionsPath build on this class's ApplicationFolderPath, not
        /// on DATA_FILE_PATH's, so the two classes agree only when both roots are initialised to
        /// the same folder.
        /// </summary>
        private static string strProtocolsPath = "\\ApplicationData\\Protocols\\";
        public static string ProtocolsPath
        {
            get
            {
                return ApplicationFolderPath + strProtocolsPath;
            }
        }



        private static string strChipDefinitionsPath = "\\ApplicationData\\ChipDefinitions\\";
        public static string ChipDefinitionsPath
        {
            get
            {
                return ApplicationFolderPath + strChipDefinitionsPath;
            }
        }

        // Chip Definition folder in data collection has different xsu file so need different root tag.
        public static string ChipDefinitionXmlRoot = "ChipDefinition_XML";        // Header

        /// <summary>
        /// The verbatim string keeps the spaces in the file name, which is appended directly to
        /// ConfigPrefixPath.
        /// </summary>
        public static string ProtocolParserXmlFile
        {
            get
            {
                return ConfigPrefixPath + @"Protocol Gene Expression Example.xml";

            }
        }
        public static string RunProtocolManagerXmlFile
        {
            get
            {
                return ConfigPrefixPath + @"RunProtocolManager.xml";
            }
        }

        /// <summary>
        /// Unlike the other files, this one is taken from the protocols folder rather than the
        /// configuration folder.
        /// </summary>
        public static string ThermoProtocolModelTemplatesXmlFile
        {
            get
            {
                return ProtocolsPath + @"ThermoProtocolModel.xml";
            }
        }
        /// <summary>
        /// Each device control file from here on has a fixed name directly under ConfigPrefixPath,
        /// so changing the root moves all of them together.
        /// </summary>
        public static string LightSourceXmlFile
        {
            get
            {
                string strPath = ConfigPrefixPath;
                return strPath + "ControlLightSource.xml";
            }
        }
        public static string ThermoCyclerXmlFile
        {
            get
            {
                string strPath = ConfigPrefixPath;
                return strPath + "ControlThermoCycler.xml";
            }
        }
        public static string ThermoCyclerTemperatureMonitorXmlFile
        {
            get
            {
                string strPath = ConfigPrefixPath;
                return strPath + "ControlThermoCyclerTemperatureMonitor.xml";
            }
        }
        public static string BarcodeXmlFile
        {
            get
            {
                string strPath = ConfigPrefixPath;
                return strPath + "ControlBarcode.xml";
            }
        }
        public static string ZStageXmlFile
        {
            get
            {
                string strPath = ConfigPrefixPath;
                return strPath + "ControlZStage.xml";
            }
        }
        public static string GripperXmlFile
        {
            get
            {
                string strPath = ConfigPrefixPath;
                return strPath + "ControlGripper.xml";
            }
        }
        public static string TransferXmlFile
        {
            get
            {
                string strPath = ConfigPrefixPath;
                return strPath + "ControlTransfer.xml";
            }
        }
        public static string EmissionFilterXmlFile
        {
            get
            {
                string strPath = ConfigPrefixPath;
                return strPath + "ControlEmissionFilter.xml";
            }
        }
        public static string EmissionShutterXmlFile
        {
            get
            {
                string strPath = ConfigPrefixPath;
                return strPath + "ControlEmissionShutter.xml";
            }
        }
        public static string ExcitationFilterXmlFile
        {
            get
            {
                string strPath = ConfigPrefixPath;
                return strPath + "ControlExcitationFilter.xml";
            }
        }
        public static string ExcitationShutterXmlFile
        {
            get
            {
                string strPath = ConfigPrefixPath;
                return strPath + "ControlExcitationShutter.xml";
            }
        }
        public static string VacuumChuckXmlFile
        {
            get
            {
                string strPath = ConfigPrefixPath;
                return strPath + "ControlVacuumChuck.xml";
            }
        }
        public static string ImageCaptureXmlFile
        {
            get
            {
                string strPath = ConfigPrefixPath;
                return strPath + "ControlImageCapture.xml";
            }
        }
        public static string OasisFifthAxisRampFile
        {
            get
            {
                string strPath = ConfigPrefixPath;
                return strPath + "OasisRampT.xml";
            }
        }

        /// <summary>
        /// Until InitAppDirectories or the ApplicationFolderPath setter runs, the root is empty and
        /// this yields \ApplicationData\General\, a path rooted at the current drive. The same
        /// holds for every path built from ApplicationFolderPath.
        /// </summary>
        public static string AppDataPath
        {
            get
            {
                return ApplicationFolderPath + strAppDataPath;
            }
        }

        /// <summary>
        /// This is built on every read, so a change to ApplicationFolderPath takes effect at once
        /// for all configuration file properties.
        /// </summary>
        public static string ConfigPrefixPath
        {
            get
            {
                return ApplicationFolderPath + strConfigPrefixPath;
            }
        }

        // Get chipDefinition directory
        public static string ChipDefinitionPath
        {
            // Gives the same value as ChipDefinitionsPath.
            get
            {
                return ApplicationFolderPath + strChipDefinitionsPath;
            }
        }

        /// <summary>
        /// This is the shared root for all paths in this class. It is separate from
        /// DATA_FILE_PATH's field of the same name, so setting one leaves the other unchanged.
        /// </summary>
        private static string m_strApplicationFolderPath = "";
        public static string ApplicationFolderPath
        {
            get
            {
                return m_strApplicationFolderPath;
            }
            set
            {
                m_strApplicationFolderPath = value;
            }
        }

        private static string m_strApplicationProgramFolderPath = "";
        public static string ApplicationProgramFolderPath
        {
            get
            {
                return m_strApplicationProgramFolderPath;
            }
            set
            {
                m_strApplicationProgramFolderPath = value;
            }
        }

        /// <summary>
        /// Steps up two levels from the entry assembly file: X\App\Bin\Prog.exe gives program
        /// folder X\App\Bin and application folder X\App. It must run before the path properties
        /// are read. It does not set DATA_FILE_PATH, which has its own InitAppDirectories doing the
        /// same for that class.
        /// </summary>
        public static void InitAppDirectories()
        {
            string strProgramPath = Assembly.GetEntryAssembly().Location;

            DirectoryInfo dirInfo = Directory.GetParent(strProgramPath);

            m_strApplicationProgramFolderPath = dirInfo.FullName;

            DirectoryInfo dirParentInfo = Directory.GetParent(m_strApplicationProgramFolderPath);

            m_strApplicationFolderPath = dirParentInfo.FullName;
        }
    }
}
