/*
 * Holds the program's folder and file locations in static fields and builds full paths from them
 * on demand, so all callers share one state. ApplicationFolderPath is set from outside and
 * prefixes the ApplicationData, AnalysisConfig and report-template paths, which are rebuilt on
 * each read. CreateUserDefinedProjectFolders sets the project, calibration and image folders,
 * which ChipRunFileName, CalibrationDataPath and ImageDataPath return. Until that method has run,
 * those getters return empty strings, or the bare chip run file name.
 */
using System;
using System.IO;



namespace Pelmemex.VelnoRia.Common
{
    public class DATA_FILE_PATH
    {
        /// <summary>
        /// Expected without a trailing backslash, because each directory getter below adds a
        /// leading one. For example, set to C:\App, DefaultProtocolDirectory reads
        /// C:\App\ApplicationData\Protocols. Its storage is separate from
        /// XML_FILE_PATH.ApplicationFolderPath, so setting one does not set the other.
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
        /// Stored and returned as set; no path in this class is built from it.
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

        /// <summary>
        /// Joins the project folder and ChipRun.bml. After CreateUserDefinedProjectFolders runs
        /// with D:\Runs\P1, it reads D:\Runs\P1\ChipRun.bml. Before any call, it is just the
        /// relative name ChipRun.bml.
        /// </summary>
        public static string ChipRunFileName
        {
            get
            {
                return  m_strProjectPath +  m_strChipRunFileName; 
            }
        }
        public static string ChipRunFileNameWithoutPath
        {
            get
            {
                return m_strChipRunFileName;
            }
        }
        public static string CalibrationDataPath
        {
            get
            {
                return m_strCalibrationDataPath;
            }
        }

        public static string ImageDataPath
        {
            get
            {
                return m_strImageDataPath;
            }
        }
        public static string ProjectPath
        {
            get
            {
                return m_strProjectPath;
            }
        }

        public static int NumOfImageFiles
        {
            get
            {
                return m_iNumOfImageFiles;
            }

            set
            {
                m_iNumOfImageFiles = value;
            }
        }

        public static void ClearImageDataInfo()
        {
            m_strImageDataInfo = "";
        }

        /// <summary>
        /// Creates the project folder if it is missing, and returns false if that fails, leaving
        /// all paths unchanged. Otherwise it stores the path with a trailing backslash. When
        /// CreateCalDataFolders is true, it also creates Cals\ and Data\ beneath it, so D:\Runs\P1
        /// gives D:\Runs\P1\, D:\Runs\P1\Cals\ and D:\Runs\P1\Data\. CreateDirectory does nothing
        /// on an existing folder, so repeated calls succeed.
        /// </summary>
        public static bool CreateUserDefinedProjectFolders(string strUserDefinedProjectPath, bool CreateCalDataFolders)
        {
            if (!Directory.Exists(strUserDefinedProjectPath))
            {
                try
                {
                    Directory.CreateDirectory(strUserDefinedProjectPath);
                }
                catch (Exception )
                {
                    return false;
                }
            }


            // Normalizing here lets the subfolder names and ChipRun.bml be appended with no
            // separator; a path that already ends in a backslash is kept as it is.
            if (!strUserDefinedProjectPath.EndsWith(@"\"))
            {
                m_strProjectPath = strUserDefinedProjectPath + @"\";
            }
            else
            {
                m_strProjectPath = strUserDefinedProjectPath;
            }


            // When this is false, CalibrationDataPath and ImageDataPath keep whatever an earlier
            // call set.
            if (CreateCalDataFolders)
            {
                m_strCalibrationDataPath = m_strProjectPath + m_strDefaultCalibrationDataSubFolder;
                try
                {
                    Directory.CreateDirectory(m_strCalibrationDataPath);
                }
                catch (Exception )
                {
                    // By this point the project path has already switched. A failure here leaves
                    // the new project path, a calibration path to a folder that may not exist, and
                    // the image path from before.
                    return false;
                }

                m_strImageDataPath = m_strProjectPath + m_strDefaultImageDataPathSubFolder;
                try
                {
                    Directory.CreateDirectory(m_strImageDataPath);
                }
                catch (Exception )
                {
                    return false;
                }

            }
            return true;

        }
        static private string m_strApplicationFolderPath = "";
        static private string m_strApplicationProgramFolderPath = "";
        /// <summary>
        /// Both subfolder names end in a backslash, so the folder paths built from them do too.
        /// </summary>
        static private string m_strDefaultCalibrationDataSubFolder = @"Cals\";
        static private string m_strDefaultImageDataPathSubFolder = @"Data\";

        static private string m_strChipRunFileName = "ChipRun.bml";
        static private string m_strCalibrationDataPath = "";

        static private string m_strImageDataPath = "";

        /// <summary>
        /// Set only by CreateUserDefinedProjectFolders; once set, it ends in a backslash in both of
        /// that method's branches.
        /// </summary>
        static private string m_strProjectPath = "";

        static private int m_iNumOfImageFiles = 0;
        static private string m_strImageDataInfo = "";

        /// <summary>
        /// This path is relative to the process's current directory, not to ApplicationFolderPath.
        /// Static initializers run in textual order, so this field must stay above DataFileName and
        /// DataFilePath, which are computed once as ..\Data\Image.raw and ..\Data\.
        /// </summary>
        static string strDataPrefixPath = @"..\Data\";

        public static string DataFileName =
           strDataPrefixPath + "Image.raw";

        public static string DataFilePath = strDataPrefixPath;

        private static readonly string m_szChipPreparationReportTemplate = "ChipPrepReportTemplate.htm";
        private static readonly string m_szInstallPCRTestReportTemplate = "InstallPCRTestReportTemplate.htm";
        private static readonly string m_szDAChipRunReportTemplate = "DAChipRunReportTemplate.htm";
        private static readonly string m_szDAChipPreparationReportTemplate = "DAChipPrepReportTemplate.htm";
        private static readonly string m_szChipPreparationReportCss = "ChipPrepReportTemplate.css";
        private static readonly string m_szGenoTypingChipRunReportTemplate = "GenoTypingChipRunReportTemplate.htm";
        private static readonly string m_szChipPreparationGenoTypingReportTemplate = "ChipPrepGenoTypingReportTemplate.htm";
        private static readonly string m_szInstallMeltingCurveTestReportTemplate = "InstallMeltingCurveTestReportTemplate.htm";
        private static readonly string m_szChipPreparationMeltingCurveReportTemplate = "ChipPrepMeltingCurveReportTemplate.htm";

        /// <summary>
        /// Built from the constants below. Constants are compile-time values, so declaring them
        /// after this line does not change the result.
        /// </summary>
        private static readonly string PREP_PREPORT_TEMPLATE = m_HtmlReportDirectory + m_szChipPreparationReportTemplate;
        private static readonly string PREP_PREPORT_CSS = m_HtmlReportDirectory + m_szChipPreparationReportCss;

        /// <summary>
        /// The getters below write these folders out as literals instead of reading these
        /// constants, so changing a constant here alone does not move any getter's path.
        /// </summary>
        private const string m_HtmlReportDirectory = "ApplicationData\\HtmlReports";
        private const string m_ChipDefinitionDirectory = "ApplicationData\\ChipDefinitions";
        private const string m_SamplePlateDirectory = "ApplicationData\\SamplePlate";
        private const string m_ReagentPlateDirectory = "ApplicationData\\ReagentPlate";
        private const string m_GenotypeLabelDirectory = "ApplicationData\\GenotypeLabel";
        private const string m_ProtocolDirectory = "ApplicationData\\Protocols";
        private const string m_ColorLookupTableDirectory = "ApplicationData\\ColorLookupTable";
        private const string m_ApplicationTemplateDirectory = "ApplicationData\\ApplicationTemplates";
        private const string m_AnalysisConfigDirectory = "AnalysisConfig";


        public static string DefaultSamplePlateDirectory
        {
            get
            {
                return ApplicationFolderPath + "\\ApplicationData\\SamplePlate";
            }
        }
        public static string DefaultReagentPlateDirectory
        {
            get
            {
                return ApplicationFolderPath + "\\ApplicationData\\ReagentPlate";
            }
        }
        public static string DefaultGenoTypeLabelDirectory
        {
            get
            {
                return ApplicationFolderPath + "\\ApplicationData\\GenotypeLabel";
            }
        }
        /// <summary>
        /// Returns the same folder as DefaultSamplePlateDirectory.
        /// </summary>
        public static string DefaultSampleMappingDirectory
        {
            get
            {
                return ApplicationFolderPath + "\\ApplicationData\\SamplePlate";
            }
        }
        /// <summary>
        /// Returns the same folder as DefaultReagentPlateDirectory.
        /// </summary>
        public static string DefaultReagentMappingDirectory
        {
            get
            {
                return ApplicationFolderPath + "\\ApplicationData\\ReagentPlate";
            }
        }
        public static string DefaultProtocolDirectory
        {
            get
            {
                return ApplicationFolderPath + "\\ApplicationData\\Protocols";
            }
        }
        public static string ChipDefinitionDirectory
        {
            get
            {
                return ApplicationFolderPath + "\\ApplicationData\\ChipDefinitions";
            }
        }
        public static string AnalysisConfigDirectory
        {
            get
            {
                return ApplicationFolderPath + "\\AnalysisConfig";
            }
        }
        public static string DefaultColorLookupTableDirectory
        {
            get
            {
                return ApplicationFolderPath + "\\ApplicationData\\ColorLookupTable";
            }
        }
        public static string DefaultReportTemplateDirectory
        {
            get
            {
                return ApplicationFolderPath + "\\ApplicationData\\HtmlReports";
            }
        }
        public static string DefaultApplicationTemplateDirectory
        {
            get
            {
                return ApplicationFolderPath + "\\ApplicationData\\ApplicationTemplates";
            }
        }
        /// <summary>
        /// Resolves to ChipPrepReportTemplate.htm under ApplicationData\HtmlReports. Like the other
        /// template getters, it is rebuilt from ApplicationFolderPath on every read, so it follows
        /// later changes to the root.
        /// </summary>
        public static string DefaultReportTemplate
        {
            get
            {
                return ApplicationFolderPath + "\\ApplicationData\\HtmlReports\\" + m_szChipPreparationReportTemplate;
            }
        }

        public static string DefaultGenoTypingReportTemplate
        {
            get
            {
                return ApplicationFolderPath + "\\ApplicationData\\HtmlReports\\" + m_szChipPreparationGenoTypingReportTemplate;
            }
        }

        public static string DefaultMeltingCurveReportTemplate
        {
            get
            {
                return ApplicationFolderPath + "\\ApplicationData\\HtmlReports\\" + m_szChipPreparationMeltingCurveReportTemplate;
            }
        }

        public static string DefaultInstallPCRTestReportTemplate
        {
            get
            {
                return ApplicationFolderPath + "\\ApplicationData\\HtmlReports\\" + m_szInstallPCRTestReportTemplate;
            }
        }

        public static string GenoTypingChipRunReportTemplate
        {
            get
            {
                return ApplicationFolderPath + "\\ApplicationData\\HtmlReports\\" + m_szGenoTypingChipRunReportTemplate;

            }
        }

        public static string MeltingCurveTestReportTemplate
        {
            get
            {
                return ApplicationFolderPath + "\\ApplicationData\\HtmlReports\\" + m_szInstallMeltingCurveTestReportTemplate;

            }
        }

        public static string DAChipRunReportTemplate
        {
            get
            {
                return ApplicationFolderPath + "\\ApplicationData\\HtmlReports\\" + m_szDAChipRunReportTemplate;

            }
        }
        public static string DAChipPreparationReportTemplate
        {
            get
            {
                return ApplicationFolderPath + "\\ApplicationData\\HtmlReports\\" + m_szDAChipPreparationReportTemplate;
            }
        }
        public static string DefaultReportTemplateCss
        {
            get
            {
                return ApplicationFolderPath + "\\ApplicationData\\HtmlReports\\" + m_szChipPreparationReportCss;
            }
        }
    }
}
