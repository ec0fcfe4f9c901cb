using System;
using System.Reflection;
using System.IO;

namespace Pelmemex.VelnoRia.Common
{
	/*****************************************************************************/
	/*  Name: DATA_FILE_PATH Class                                               */
	/*                                                                           */
	/*  Description - Provides the paths of the data folders and files         */
	/*****************************************************************************/

    public class DATA_FILE_PATH
   {
      /// <summary>
      /// Separate from XML_FILE_PATH's copy; each class's InitAppDirectories or setter fills only
      /// its own.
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
      /// Sub-folder names end in a backslash because they are appended straight to
      /// m_strProjectPath.
      /// </summary>
      private static string m_strDefaultCalibrationDataSubFolder = @"Cals\";
      private static string m_strDefaultImageDataPathSubFolder  = @"Data\";
      private static string m_strChipRunFileName                = "ChipRun.bml";
      private static string m_strChipRunRecoveryFileName        = "ChipRun.rfn";
	  private static string m_strCalibrationDataPath = "";
	  public static string CalibrationDataPath
	  {
		 get
		 {
			return m_strCalibrationDataPath;
		 }
	  }

      private static string m_strImageDataPath = "";
	  public static string ImageDataPath
	  {
		 get
		 {
			return m_strImageDataPath;
		 }
	  }

      private static string m_strProjectPath = "";
	  public static string ProjectPath
	  {
		 get
		 {
			return m_strProjectPath;
		 }
	  }

	  public static string ChipRunFileName
	  {
		 get
		 {
				// Until CreateUserDefinedProjectFolders sets the project path, this is bare
				// "ChipRun.bml", relative to the current directory.
				return m_strProjectPath + m_strChipRunFileName;
		 }
	  }

      public static string ChipRunFileNameWithoutPath
      {
          get
          {
              return m_strChipRunFileName;
          }
      }

      public static string ChipRunRecoveryFileExt
      {
          get
          {
              return ".rfn";
          }
      }

      public static string ChipRunRecoveryFileName
      {
          get
          {
              return m_strProjectPath + m_strChipRunRecoveryFileName;
          }
      }

      public static string ChipRunRecoveryFileNameWithoutPath
      {
          get
          {
              return m_strChipRunRecoveryFileName;
          }
      }

      public static string ChipRunRecoveryXMLFileNameWithoutPath
      {
          get
          {
              return "ChipRunRecovery.xml";
          }
      }

      private static int m_iNumOfImageFiles = 0;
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
      private static string m_strImageDataInfo = "";

      /// <summary>
      /// Must stay above DataFileName and DataFilePath, since static fields initialise in text
      /// order. Below them it would still be null, leaving DataFileName as just "Image.raw". The
      /// prefix is relative to the current directory, not the application folder.
      /// </summary>
      private static string strDataPrefixPath = "..\\Data\\";
      public static string DataFileName = strDataPrefixPath + "Image.raw";
      public static string DataFilePath = strDataPrefixPath;

      public static void ClearImageDataInfo()
      {
          m_strImageDataInfo = "";
      }

       // Enables folders in user selected directory
       public static bool CreateUserDefinedProjectFolders(string strUserDefinedProjectPath, bool CreateDataFolder, bool CreateCalFolder)
       {
           //check if project exists or not
           if (!Directory.Exists(strUserDefinedProjectPath))
           {
               // A null or malformed path fails Exists and then throws here, which becomes a false
               // return. An existing folder skips creation.
               try
               {
                   Directory.CreateDirectory(strUserDefinedProjectPath);
               }
               catch (Exception)
               {
                   return false;
               }
           }

           //determine the project path at run time since this does not touche
           //any report or data folder structure
           if (!strUserDefinedProjectPath.EndsWith("\\"))
           {
               // Normalise to one trailing backslash so sub-folder and file names can be appended
               // directly. Example: "D:\Runs\P1" gives "D:\Runs\P1\", then "D:\Runs\P1\Cals\" and
               // "D:\Runs\P1\ChipRun.bml".
               m_strProjectPath = strUserDefinedProjectPath + "\\";
           }
           else
           {
               m_strProjectPath = strUserDefinedProjectPath;
           }

           // check if this project sub path exists or not
           if (CreateCalFolder)
           {
               // The project path is already replaced at this point, so a false return from here
               // on leaves the new project path in place. With the flag false, the calibration
               // path keeps whatever value it had before.
               m_strCalibrationDataPath = m_strProjectPath + m_strDefaultCalibrationDataSubFolder;
               try
               {
                   // CreateDirectory does nothing for a folder that already exists, so reopening a
                   // project keeps its contents.
                   Directory.CreateDirectory(m_strCalibrationDataPath);
               }
               catch (Exception)
               {
                   return false;
               }
           }

           //create data folder if need be
           if (CreateDataFolder)
           {
               // With the flag false, the image data path keeps its previous value, which may
               // point into an earlier project.
               m_strImageDataPath = m_strProjectPath + m_strDefaultImageDataPathSubFolder;
               try
               {
                   Directory.CreateDirectory(m_strImageDataPath);
               }
               catch (Exception)
               {
                   return false;
               }
           }
           return true;
       }
      // Creates the calibration and data folders together; the overload above
      // allows creating specific folders only
      public static bool CreateUserDefinedProjectFolders(string strUserDefinedProjectPath, bool CreateCalDataFolders)
      {
          // One flag drives both the data and the calibration folder.
          return CreateUserDefinedProjectFolders(strUserDefinedProjectPath, CreateCalDataFolders, CreateCalDataFolders);
      }

      public static void InitAppDirectories()
      {
          // Same derivation as XML_FILE_PATH.InitAppDirectories, but it fills only this class's
          // fields.
          string strProgramPath = Assembly.GetEntryAssembly().Location;

          DirectoryInfo dirInfo = Directory.GetParent(strProgramPath);

          m_strApplicationProgramFolderPath = dirInfo.FullName;

          DirectoryInfo dirParentInfo = Directory.GetParent(m_strApplicationProgramFolderPath);

          m_strApplicationFolderPath = dirParentInfo.FullName;
      }

      #region default template directory list
      //This should always be under the Data Collection Directory...this is read only
      private static readonly string m_szChipPreparationReportTemplate = "ChipPrepReportTemplate.htm";
      /// <summary>
      /// Get the chip preparation report path name
      /// </summary>
      ///
      public static string DefaultReportTemplate
      {
        // The template folder begins with a backslash, so ApplicationFolderPath must carry no
        // trailing one. Example: "C:\Inst\ApplicationData\HtmlReports\ChipPrepReportTemplate.htm".
        get { return ApplicationFolderPath + @"\ApplicationData\HtmlReports\" + m_szChipPreparationReportTemplate; }
      }

      private static readonly string m_szInstallPCRTestReportTemplate = "InstallPCRTestReportTemplate.htm";
      /// <summary>
      /// Get the install PCR test report path name
      /// </summary>
      ///
      public static string DefaultInstallPCRTestReportTemplate
      {
          get { return ApplicationFolderPath + @"\ApplicationData\HtmlReports\" + m_szInstallPCRTestReportTemplate; }
      }

      private static readonly string m_szDAChipRunReportTemplate = "DAChipRunReportTemplate.htm";
      /// <summary>
      /// Get the DA chip run report path name
      /// </summary>
      ///
      public static string DAChipRunReportTemplate
      {
          get { return ApplicationFolderPath + @"\ApplicationData\HtmlReports\" + m_szDAChipRunReportTemplate; }
      }

      private static readonly string m_szDAChipPreparationReportTemplate = "DAChipPrepReportTemplate.htm";
      /// <summary>
      /// Get the DA chip preparation report path name
      /// </summary>
      ///
      public static string DAChipPreparationReportTemplate
      {
          get { return ApplicationFolderPath + @"\ApplicationData\HtmlReports\" + m_szDAChipPreparationReportTemplate; }
      }

      private static readonly string m_szChipPreparationReportCss = "ChipPrepReportTemplate.css";
      /// <summary>
      /// Get the chip preparation report style sheet path file name
      /// </summary>
      ///
      public static string DefaultReportTemplateCss
      {
        get { return ApplicationFolderPath + @"\ApplicationData\HtmlReports\" + m_szChipPreparationReportCss; }
      }

      private static readonly string m_szGenoTypingChipRunReportTemplate = "GenoTypingChipRunReportTemplate.htm";
      /// <summary>
      /// Get the GenoTypingChipRun report path name
      /// </summary>
      public static string GenoTypingChipRunReportTemplate
      {
          get { return ApplicationFolderPath + @"\ApplicationData\HtmlReports\" + m_szGenoTypingChipRunReportTemplate; }
      }

      private static readonly string m_szChipPreparationGenoTypingReportTemplate = "ChipPrepGenoTypingReportTemplate.htm";
      /// <summary>
      /// Get the chip preparation genotyping report path name
      /// </summary>
      ///
      public static string DefaultGenoTypingReportTemplate
      {
          get { return ApplicationFolderPath + @"\ApplicationData\HtmlReports\" + m_szChipPreparationGenoTypingReportTemplate; }
      }

      private static readonly string m_szInstallMeltingCurveTestReportTemplate = "InstallMeltingCurveTestReportTemplate.htm";
      /// <summary>
      /// Get the Melting Curve Test Report Path Name
      /// </summary>
      ///
      public static string MeltingCurveTestReportTemplate
      {
          get { return ApplicationFolderPath + @"\ApplicationData\HtmlReports\" + m_szInstallMeltingCurveTestReportTemplate; }
      }

      private static readonly string m_szChipPreparationMeltingCurveReportTemplate = "ChipPrepMeltingCurveReportTemplate.htm";
      /// <summary>
      /// Get the Chip Preparation Melting Curve Report Path Name
      /// </summary>
      ///
      public static string DefaultMeltingCurveReportTemplate
      {
          get { return ApplicationFolderPath + @"\ApplicationData\HtmlReports\" + m_szChipPreparationMeltingCurveReportTemplate; }
      }

      private static readonly string PREP_PREPORT_TEMPLATE = m_HtmlReportDirectory + m_szChipPreparationReportTemplate;
      private static readonly string PREP_PREPORT_CSS = m_HtmlReportDirectory + m_szChipPreparationReportCss;
      #endregion

      #region Default Directory List 
      //This should always be under the Data Collection Directory...this is read only
      private const string m_HtmlReportDirectory = @"ApplicationData\HtmlReports";
      /// <summary>
      /// Each folder below is joined to ApplicationFolderPath with one backslash. The results have
      /// no trailing separator, unlike the XML_FILE_PATH folders.
      /// </summary>
      private const string m_ChipDefinitionDirectory = @"ApplicationData\ChipDefinitions";
      private const string m_SamplePlateDirectory = @"ApplicationData\SamplePlate";
      private const string m_ReagentPlateDirectory = @"ApplicationData\ReagentPlate";
      private const string m_PlateMappingDirectory = @"ApplicationData\PlateMapping";
      private const string m_QCRulesDirectory = @"ApplicationData\QCRules";
      private const string m_GenotypeLabelDirectory = @"ApplicationData\GenotypeLabel";
      private const string m_MeltingCurveAnalysisDirectory = @"ApplicationData\MeltingCurveAnalysis";
      private const string m_ProtocolDirectory = @"ApplicationData\Protocols";
      private const string m_ColorLookupTableDirectory = @"ApplicationData\ColorLookupTable";
      private const string m_ApplicationTemplateDirectory = @"ApplicationData\ApplicationTemplates";
      /// <summary>
      /// The only folder here placed directly under the application folder rather than under
      /// ApplicationData.
      /// </summary>
      private const string m_AnalysisConfigDirectory = @"AnalysisConfig";
      private const string m_DefaultChipRunCommentsAcceleratorKeysDirector = @"ApplicationData\ChipRunCommentsAcceleratorKeys";

      /// <summary>
      /// This is where the default sample plate xml resides
      /// </summary>
      public static string DefaultSamplePlateDirectory
      {
        get { return ApplicationFolderPath + @"\" + m_SamplePlateDirectory; }
      }

      /// <summary>
      /// This holds the default reagent plate
      /// </summary>
      public static string DefaultReagentPlateDirectory
      {
        get { return ApplicationFolderPath + @"\" + m_ReagentPlateDirectory; }
      }

      /// <summary>
      /// This holds the default sample layout
      /// </summary>
      public static string DefaultPlateMappingDirectory
      {
        get { return ApplicationFolderPath + @"\" + m_PlateMappingDirectory; }
      }

      /// <summary>
      /// This holds the default QC rules
      /// </summary>
      public static string DefaultQCRulesDirectory
      {
        get { return ApplicationFolderPath + @"\" + m_QCRulesDirectory; }
      }

      /// <summary>
      /// This holds the default genotype labels
      /// </summary>
      public static string DefaultGenoTypeLabelDirectory
      {
        // Also the fallback for DATACOLLECTION_WRITTABLE_FILE_PATH.GenoTypeLabelPath before major
        // version 6.
        get { return ApplicationFolderPath + @"\" + m_GenotypeLabelDirectory; }
      }
      /// <summary>
      /// This holds the default Chip Comment Key Accelerator folder
      /// </summary>
      public static string DefaultChipRunCommentsAcceleratorKeysDirector
      {
          get { return ApplicationFolderPath + @"\" + m_DefaultChipRunCommentsAcceleratorKeysDirector; }
      }

      /// <summary>
      /// This holds the default Melting Curve Analysis folder
      /// </summary>
      public static string DefaultMeltingCurveAnalysisDirectory
      {
          get { return ApplicationFolderPath + @"\" + m_MeltingCurveAnalysisDirectory; }
      }

      /// <summary>
      /// This holds the default sample mapping
      /// </summary>
      public static string DefaultSampleMappingDirectory
      {
        // Same folder as DefaultSamplePlateDirectory.
        get { return ApplicationFolderPath + @"\" + m_SamplePlateDirectory; }
      }

      /// <summary>
      /// This holds the default reagent mapping
      /// </summary>
      public static string DefaultReagentMappingDirectory
      {
        // Same folder as DefaultReagentPlateDirectory.
        get { return ApplicationFolderPath + @"\" + m_ReagentPlateDirectory; }
      }

      /// <summary>
      /// This holds the prep protocols
      /// </summary>
      public static string DefaultProtocolDirectory
      {
        get { return ApplicationFolderPath + @"\" + m_ProtocolDirectory; }
      }

      /// <summary>
      /// This holds the chip diagram xml
      /// </summary>
      public static string ChipDefinitionDirectory
      {
        get { return ApplicationFolderPath + @"\" + m_ChipDefinitionDirectory; }
      }

      /// <summary>
      /// This holds the result viewer display configuration files
      /// </summary>
      public static string AnalysisConfigDirectory
      {
        get { return ApplicationFolderPath + @"\" + m_AnalysisConfigDirectory; }
      }

      /// <summary>
      /// This holds the default color lookup tables
      /// </summary>
      public static string DefaultColorLookupTableDirectory
      {
        get { return ApplicationFolderPath + @"\" + m_ColorLookupTableDirectory; }
      }

      /// <summary>
      /// Gets the ReportTemplate directory name
      /// </summary>
      public static string DefaultReportTemplateDirectory
      {
        get { return ApplicationFolderPath + @"\" + m_HtmlReportDirectory; }
      }

      /// <summary>
      /// This is where the default application template xml resides
      /// </summary>
      public static string DefaultApplicationTemplateDirectory
      {
          // Also the fallback for DATACOLLECTION_WRITTABLE_FILE_PATH.ApplicationTemplatePath
          // before major version 6.
          get { return ApplicationFolderPath + @"\" + m_ApplicationTemplateDirectory; }
      }
      #endregion

   }
}
