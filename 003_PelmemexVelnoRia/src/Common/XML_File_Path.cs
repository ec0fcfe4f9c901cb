/*
 * Builds the locations of configuration, application-data, protocol, chip definition and log files
 * from one settable root, ApplicationFolderPath, which defaults to \Hard Disk\TC. Each getter
 * joins the root, a subfolder string and usually a file name at the moment it is read, so a new
 * root takes effect on the next read. The class also holds public root element name strings.
 */
namespace Pelmemex.VelnoRia.Common
{
    public class XML_FILE_PATH
    {

        /// <summary>
        /// With the default root this reads \Hard Disk\TC\Configuration\sysconfig.xml; the other
        /// Configuration getters differ only in the file name.
        /// </summary>
        public static string strFixedSystemXmlFile
        {
            get
            {
                return ConfigPrefixPath + "sysconfig.xml";
            }
        }

        public static string strSystemXmlFile_LastGoodOne
        {
            get
            {
                return ConfigPrefixPath + "SysConfig_LastGoodOne.xml";
            }
        }

        /// <summary>
        /// ThermalCompensationModels.ReadThermalCompensationModelFile reads this file.
        /// </summary>
        public static string strThermoCompensationModels
        {
            get
            {
                return ConfigPrefixPath + "ThermoCompensationModels.xml";
            }
        }
        /// <summary>
        /// A public static field, not a constant, so an assignment anywhere changes it for the
        /// whole process; the same holds for strAppDataRoot, ChipDefinitionXmlRoot and
        /// strProtocolXmlRoot.
        /// </summary>
        public static string strSystemXmlRoot = "SysConfig_XML";
        public static string strSystemUserRegistryFile
        {
            get
            {
                return ConfigPrefixPath + "UserRegistry.reg";
            }
        }

        /// <summary>
        /// Uses the ApplicationData\General folder instead of Configuration, giving \Hard
        /// Disk\TC\ApplicationData\General\AppData.XML by default.
        /// </summary>
        public static string strAppDataXmlfile
        {
            get
            {
                return AppDataPath + "AppData.XML";
            }
        }
        public static string strGenotypingDefaultLabelSetupfile
        {
            get
            {
                return AppDataPath + "GenotypingDefaultLabelSetup.glb";
            }
        }
        public static string strAppDataRoot = "AppData_XML";
        public static string Foo1XmlFile
        {
            get
            {
                return ConfigPrefixPath + "StatemachineFoo1.xml";
            }
        }

        public static string Foo2XmlFile
        {
            get
            {
                return ConfigPrefixPath + "StatemachineFoo2.xml";
            }
        }

        public static string HeaderFile
        {
            get
            {
                return ConfigPrefixPath + "Header.xml";
            }
        }
        public static string ProtocolParserXmlFile
        {
            get
            {
                return ConfigPrefixPath + "Protocol Gene Expression Example.xml";
            }
        }
        public static string RunProtocolManagerXmlFile
        {
            get
            {
                return ConfigPrefixPath + "RunProtocolManager.xml";
            }
        }

        /// <summary>
        /// Lives in the Protocols folder, not in Configuration.
        /// </summary>
        public static string ThermoProtocolModelTemplatesXmlFile
        {
            get
            {
                return ProtocolsPath + "ThermoProtocolModel.xml";
            }
        }
        public static string LightSourceXmlFile
        {
            get
            {
                return ConfigPrefixPath + "ControlLightSource.xml";
            }
        }

        public static string ThermoCyclerXmlFile
        {
            get
            {
                return ConfigPrefixPath + "ControlThermoCycler.xml";
            }
        }
        public static string ThermoCyclerTemperatureMonitorXmlFile
        {
            get
            {
                return ConfigPrefixPath + "ControlThermoCyclerTemperatureMonitor.xml";
            }
        }
        public static string BarcodeXmlFile
        {
            get
            {
                return ConfigPrefixPath + "ControlBarcode.xml";
            }
        }
        public static string ZStageXmlFile
        {
            get
            {
                return ConfigPrefixPath + "ControlZStage.xml";
            }
        }
        public static string GripperXmlFile
        {
            get
            {
                return ConfigPrefixPath + "ControlGripper.xml";
            }
        }
        public static string TransferXmlFile
        {
            get
            {
                return ConfigPrefixPath + "ControlTransfer.xml";
            }

        }

        public static string EmissionFilterXmlFile
        {
            get
            {
                return ConfigPrefixPath + "ControlEmissionFilter.xml";
            }
        }
        public static string EmissionShutterXmlFile
        {
            get
            {
                return ConfigPrefixPath + "ControlEmissionShutter.xml";
            }

        }

        public static string ExcitationFilterXmlFile
        {
            get
            {
                return ConfigPrefixPath + "ControlExcitationFilter.xml";
            }
        }
        public static string ExcitationShutterXmlFile
        {
            get
            {
                return ConfigPrefixPath + "ControlExcitationShutter.xml";
            }

        }
        public static string VacuumChuckXmlFile
        {
            get
            {
                return ConfigPrefixPath + "ControlVacuumChuck.xml";
            }
        }
        public static string ImageCaptureXmlFile
        {
            get
            {
                return ConfigPrefixPath + "ControlImageCapture.xml";
            }
        }
        /// <summary>
        /// Returns the log folder itself, ending in a backslash, with no file name appended.
        /// </summary>
        public static string LogFilePathName
        {
            get
            {
                return LogPrefixPath;
            }
        }
        /// <summary>
        /// Stored without a trailing backslash, because every folder suffix below starts with one.
        /// This storage is separate from DATA_FILE_PATH.ApplicationFolderPath, so the two must be
        /// set separately.
        /// </summary>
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
        /// <summary>
        /// Stored and returned as set; no getter here builds a path from it.
        /// </summary>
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
        public static string AppDataPath
        {
            get
            {
                return ApplicationFolderPath + strAppDataPath;
            }
        }
        public static string ProtocolsPath
        {
            get
            {
                return ApplicationFolderPath + strProtocolsPath;
            }
        }

        public static string ChipDefinitionsPath
        {
            get
            {
                return ApplicationFolderPath + strChipDefinitionsPath;
            }
        }
        public static string LogPrefixPath
        {
            get
            {
                return ApplicationFolderPath + strLogPrefixPath;
            }
        }
        public static string ConfigPrefixPath
        {
            get
            {
                return ApplicationFolderPath + strConfigPrefixPath;
            }
        }

        public static string ChipDefinitionXmlRoot = "ChipDefinition_XML";

        /// <summary>
        /// Returns the same value as ChipDefinitionsPath.
        /// </summary>
        public static string ChipDefinitionPath
        {
            get
            {
                return ApplicationFolderPath + strChipDefinitionsPath;
            }

        }
        /// <summary>
        /// Each folder suffix begins and ends with a backslash, so it joins the root on one side
        /// and a file name on the other with no extra separator.
        /// </summary>
        static private string strAppDataPath = "\\ApplicationData\\General\\";
        static private string strProtocolsPath = "\\ApplicationData\\Protocols\\";
        static public string strProtocolXmlRoot = "Protocol_XML";
        static private string strChipDefinitionsPath = "\\ApplicationData\\ChipDefinitions\\";

        private static string strLogPrefixPath = "\\Log\\";
        private static string strConfigPrefixPath = "\\Configuration\\";
        private static string m_strApplicationFolderPath = "\\Hard Disk\\TC";

        private static string m_strApplicationProgramFolderPath = "";
    }

}
