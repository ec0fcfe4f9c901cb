/*
 * Builds the set of chip definitions the program works with: it scans a folder, keeps the files
 * that parse as XML under the chip definition root, and fills one ChipDefinition per kept file
 * from its attributes. RetrieveChipDefinitions drives the scan in two passes and fills a static
 * array, so every instance and every static accessor sees the result of the latest scan.
 * LoadChipDefinition reads the attributes section by section. It returns false at the first
 * required value that is missing or unrecognised, logging it through ErrorHandlingManager, and
 * gives optional values defaults. Settings and chamber types that vary by file layout are picked
 * by probing for marker attributes before their fields are read. Private helpers turn bracketed,
 * comma- and semicolon-separated text into Points, Sizes, Rectangles and int arrays.
 */
#region Using Directives

using System;
using System.IO;
using System.Collections;
using System.Drawing;

using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.ErrorHandle;

#endregion

namespace Pelmemex.VelnoRia.DataModel.AcquisitionDataType
{
	/// <summary>
	/// Summary description for VelnoRiaChip.
	/// </summary>
	public class VelnoRiaChip
	{
		#region Valid Chip Definition List
		/// <summary>
		/// The count and the selected index are static, so every VelnoRiaChip instance shares the
		/// chips loaded by the most recent RetrieveChipDefinitions call.
		/// </summary>
		private static int m_iNumOfChips								= 0;
		/// <summary>
		/// Index into ChipDefinitionArray of the chosen chip. Only the CurrentSelectedChipIndex
		/// setter changes it, and that setter keeps it within 0 to NumOfChips-1 as counted at the
		/// moment of setting.
		/// </summary>
		private static int m_iCurrentSelectChipIdx						= 0;
		/// <summary>
		/// Per-instance record of every file found by the last RetrieveChipDefinitions call on this
		/// object, valid or not, one entry per file in the order Directory.GetFiles returned them.
		/// The second loading pass walks it to map the valid files onto consecutive array slots.
		/// </summary>
		private ValidChipDefinitionFile[] m_ValidChipDefinitionFileList	= null;
		/// <summary>
		/// Pairs a file path with the result of IsValidChipDefinitionFile. bValid only says the
		/// file parsed as XML with the expected root, not that every required attribute is present,
		/// so a valid entry can still fail in LoadChipDefinition.
		/// </summary>
		public struct ValidChipDefinitionFile
		{
			public string FileName;
			public bool   bValid;
		};
		#endregion

		#region Chip Definition Xml File Information
		/// <summary>
		/// Folder scanned by RetrieveChipDefinitions. The constructor seeds it from
		/// DATA_FILE_PATH.ChipDefinitionDirectory, and the setter lets a caller point the next scan
		/// elsewhere; changing it does not alter definitions already loaded.
		/// </summary>
		private string m_ChipDefinitionPath	= null;
		public string ChipDefinitionPath
		{
			get {return m_ChipDefinitionPath;}
			set {m_ChipDefinitionPath = value;}
		}
		/// <summary>
		/// Each member's name, taken through ToString(), is the exact XML attribute name passed to
		/// CXMLParser.GetAttributeValue. Renaming or re-spelling a member therefore changes which
		/// attribute is looked up, and existing files would stop matching. Only the names are used
		/// in this class, never the numeric values, so member order does not matter here.
		/// </summary>
		public enum eChipDefinitionXmlAttributes
		{
			Family,
			Type,
			Version,
			Description,
			ManufactureID,
			GUID,
			Sample_Reagent_MixMethod,
			SampleReagentWellLayoutID,
			FocusOffset,
			dContactOffset,
			CoarseFocusRange,
			CoarseFocusStepping,
			FineFocusRange,
			FineFocusStepping,
			bUseVacuum,
			dDefaultTemperature,
			dFocusWavelengthOffsetScaling,
			dPostFocusOffset,
			dBackgroundBoxSizeX,
			dBackgroundBoxSizeY,
			dChamberlOuterBorderInPixel,
			dChamberInnerBorderInPixel,
			GridFindingSensitivity,
			ContainerFormat,
			NumberOfWells,
			IndexingMethod,
			NumberOfColumns,
			FirstInletLocation,
			NumOfXBlocks,
			NumOfYBlocks,
			Inter_Block_SpacingX,
			Inter_Block_SpacingY,
			NumOfXChambersPerBlock,
			NumOfYChambersPerBlock,
			Intra_Block_ChamberSpacingX,
			Intra_Block_ChamberSpacingY,
			ChamberSizeX,
			ChamberSizeY,
			BlockXIndex,
			BlockYIndex,
			SampleToChamberMappingMethod,
			SampleToChamberMapping,
			ReagentToChamberMappingMethod,
			ReagentToChamberMapping,
			ApplicationTypes,
			MatchingMethod,
			MatchingCoordinates,
			PR_NumberOfRegions,
			PR_RegionCoordinates,
			PR_SearchingRange,
			P_NumberOfRegions,
			P_RegionCoordinates,
			P_SearchingRange,
			NumOfXDetectableChambersPerBlock,
			PositionOfXChambersPerBlock,
			NumOfYDetectableChambersPerBlock,
			PositionOfYChambersPerBlock,
			X0,
			Y0,
			Analysis,
			ChamberMatchingScore,
			Shape,
			ChipBlockTracking,
			BlockTitle,
			AbreviatedTitle,
			BlockColor,
			BlockChipDef,
			ExpirationDays,
			UseForNewChipRun,
			BlockCenter,

			NumberOfStripes,
			ImageRoi,
			StripeRois,		
			NumberOfUnitCellsPerStripe,
			NumberOfSitesPerUnitCell,
			NumberOfFiducialsPerUnitCell,
			NumberOfFocusRegionsPerUnitCell,
			UnitCellSizes,
			FiducialShape,
			FiducialSize, 
			FiducialOffsetsPerUnitCell,
			SiteShape,
			SiteSize,
			SiteOffsetsPerUnitCell,
			FocusRegionShape,
			FocusRegionSize,
			FocusRegionOffsetsPerUnitCell
		}

		/// <summary>
		/// Member names are the XML element names searched for. Block and UnitCellTemplate are used
		/// as prefixes with a 1-based number appended, so files hold elements such as Block1,
		/// Block2 and UnitCellTemplate1 rather than a bare Block.
		/// </summary>
		public enum eChipDefinitionXmlElements
		{
			Chip,
			AcquisitionSettings,
			AnalysisSettings,
			SampleContainer,
			ReagentContainer,
			ChamberInformation,
			Block,
			AnalysisDescription,
			PassiveReferenceCalculationRegion,
			ReporterCalculationRegion,
			BackgroundCalculationRegion,
			UnicellAnalysis,
			
			//for Rainbow and VelnoRia HD
			StripeInformation,
			UnitCellTemplate
			
		}
		#endregion
	
		#region Chip Information
		/// <summary>
		/// Shared store of loaded definitions, one slot per valid file, in the order the valid
		/// files were listed. It stays null until the first scan gets past the zero-file check, and
		/// after that it is sized to the count of valid files found.
		/// </summary>
		static ChipDefinition[]	ChipDefinitionArray				= null;
		/// <summary>
		/// Count of files that passed IsValidChipDefinitionFile in the last scan. The static
		/// accessors use this count, not the array length, when checking whether any chip is
		/// available.
		/// </summary>
		public static int NumOfChips
		{
			get {return m_iNumOfChips;}
		}
		/// <summary>
		/// Both accessors throw IndexOutOfRangeException rather than returning a sentinel: the
		/// getter when no chip is counted, the setter for any value outside 0 to NumOfChips-1. With
		/// 3 chips loaded, setting 2 is accepted, while setting 3 or -1 throws.
		/// </summary>
		public static int CurrentSelectedChipIndex
		{
			get
			{
				if(m_iNumOfChips == 0)
					throw new IndexOutOfRangeException("No available CHIP definition");
				return m_iCurrentSelectChipIdx;
			}
			set
			{
				if(value < 0 || value >= m_iNumOfChips)
					throw new IndexOutOfRangeException("Out of range of available CHIPs");
				m_iCurrentSelectChipIdx = value;
			}
		}
		/// <summary>
		/// Returns the definition at the selected index from the shared array. It throws when the
		/// count is zero, so RetrieveChipDefinitions must have counted at least one valid file
		/// first.
		/// </summary>
		public static ChipDefinition CurrestSelectedChip
		{
			get
			{
				if(m_iNumOfChips == 0)
					throw new IndexOutOfRangeException("No available CHIP definition");
				return ChipDefinitionArray[m_iCurrentSelectChipIdx];
			}
		}
		/// <summary>
		/// Linear search on the Type attribute read from each file. The comparison uses string
		/// equality, so the match is exact and case-sensitive. When two files share a Type, the one
		/// earlier in the array wins. It throws when nothing is counted but returns null when chips
		/// exist and none matches, so callers must handle both outcomes.
		/// </summary>
		public static ChipDefinition GetChipDef(string chipdef_name)
		{
			if(m_iNumOfChips == 0)
				throw new IndexOutOfRangeException("No available CHIP definition");

			for(int i=0; i<m_iNumOfChips; i++)
			{
				if(ChipDefinitionArray[i].Type == chipdef_name)
					return ChipDefinitionArray[i];
			}
			return null;
		}
		#endregion

		/// <summary>
		/// Only sets the scan folder; no file is read until RetrieveChipDefinitions is called.
		/// </summary>
		public VelnoRiaChip()
		{
			m_ChipDefinitionPath		= DATA_FILE_PATH.ChipDefinitionDirectory;
		}
	
		/// <summary>
		/// Scans ChipDefinitionPath in two passes and returns true only when every file that passed
		/// the validity check also loaded. Any exception raised inside goes to the bare catch and
		/// becomes false with no log entry, unlike the logged failures. Examples are
		/// Directory.GetFiles on a folder that does not exist, or an unparseable number, colour or
		/// enum name inside LoadChipDefinition.
		/// </summary>
		public bool RetrieveChipDefinitions()
		{
			try
			{
				//////////////////////////////////////////////////////////////////////////
				// 1. Read the Chip Definition File
				string[] FileArray		= Directory.GetFiles(m_ChipDefinitionPath);
				// Every file in the folder is considered, whatever its extension; other kinds of
				// file drop out only by failing the XML root check.
				int NumOfFiles			= FileArray.Length;
				m_ValidChipDefinitionFileList = new ValidChipDefinitionFile[NumOfFiles];

				// check file format to get the valid chip definition file
				m_iNumOfChips			= 0;
				// First pass: the static count is rebuilt from zero so it reflects only this scan.
				// Each file is parsed here just to test its root, and each valid file is parsed a
				// second time in the loading pass.
				for(int idx=0; idx<NumOfFiles; idx++)
				{
					m_ValidChipDefinitionFileList[idx].FileName = FileArray[idx];
					// A file that throws during the check counts as invalid instead of aborting
					// the scan, because IsValidChipDefinitionFile catches its own exceptions.
					m_ValidChipDefinitionFileList[idx].bValid		= IsValidChipDefinitionFile(m_ValidChipDefinitionFileList[idx].FileName);
					if(m_ValidChipDefinitionFileList[idx].bValid)
						m_iNumOfChips ++;
				}
				// An empty folder, or one with no valid file, is logged and reported as false
				// before the shared array is reallocated. The array from an earlier scan is left
				// in place while NumOfChips reads 0, so the static accessors throw.
				if(m_iNumOfChips == 0)
				{
					string strErrorMsg = "Invaild folder or could not find any Chip Definition files in " + m_ChipDefinitionPath;
					ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_LOADCFGFILE_FAILED, strErrorMsg);
					return false;
				}
			
				//////////////////////////////////////////////////////////////////////////
				// 2. Load the valided Chip Definition file
				ChipDefinitionArray = new ChipDefinition[m_iNumOfChips];
				// Each slot gets an empty ChipDefinition up front, so LoadChipDefinition receives
				// a non-null reference and fills that object in place instead of creating a new
				// one.
				for(int idx=0; idx<m_iNumOfChips; idx++)
				{
					ChipDefinitionArray[idx] = new ChipDefinition();
				}

				// iLoadIdx advances only for valid files, compacting them into consecutive slots.
				// Example: in five files where the second and fourth are invalid, the count is 3,
				// and files one, three and five go to slots 0, 1 and 2.
				int iLoadIdx = 0;
				// The second pass walks the full file list again and skips invalid entries. Both
				// passes depend on the per-instance list built above, which is why they run within
				// the same call.
				for(int idx=0; idx<NumOfFiles; idx++)
				{
					if(m_ValidChipDefinitionFileList[idx].bValid)
					{
						// The first file that fails to load stops the loop and returns false.
						// Slots after it keep their empty ChipDefinition objects, while NumOfChips
						// already counts them.
						if(!LoadChipDefinitionFile(m_ValidChipDefinitionFileList[idx].FileName, iLoadIdx++))
						{
							string strErrorMsg = "Failed to load "+m_ValidChipDefinitionFileList[idx].FileName;
							ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_LOADCFGFILE_FAILED, strErrorMsg);
							return false;
						}
					}
				}
			}
			catch
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Filters the shared array by bitwise overlap. A definition qualifies when its
		/// ApplicationTypes mask shares at least one bit with the requested value and
		/// UseForNewChipRun is true. Example: a mask of 5 (bits 1 and 4) matches a request of 4 but
		/// not a request of 2. It returns null when no scan has allocated the array and an empty
		/// list when none qualify, so the two cases differ.
		/// </summary>
		public ArrayList GetCompatibleChipDefinitionsForNewChipRuns(VelnoRiaApplications ApplicationType)
		{
			if(ChipDefinitionArray == null) return null;

			ArrayList al = new ArrayList();
			for(int idx=0; idx<ChipDefinitionArray.Length; idx++)
			{
				// Files without a UseForNewChipRun attribute qualify here because
				// LoadChipDefinition defaults that flag to true.
				if((ChipDefinitionArray[idx].ApplicationTypes & (uint)ApplicationType) != 0 && ChipDefinitionArray[idx].UseForNewChipRun)
				{
					al.Add(ChipDefinitionArray[idx]);
				}
			}
			return al;
		}

		/// <summary>
		/// Loads into a slot of the shared array by passing the element by reference, so a
		/// ChipDefinition created for a null slot is stored back into the array. iIdx must be below
		/// the array length or the indexing throws.
		/// </summary>
		public bool LoadChipDefinitionFile(string strFileName, int iIdx)
		{
			return LoadChipDefinition(strFileName, ref ChipDefinitionArray[iIdx]);
		}

		/// <summary>
		/// Reads one file into chipDef in this order: Chip, stripe information and unit cell
		/// templates, AcquisitionSettings, AnalysisSettings, the two containers, then
		/// ChamberInformation with its blocks and, when present, the analysis description. The
		/// first required attribute that is missing or unrecognised stops the method with a logged
		/// false and leaves chipDef partly filled. Being static, it can fill a definition outside
		/// the shared array, and a null chipDef is replaced by a new object that the caller sees
		/// through the ref.
		/// </summary>
		public static bool LoadChipDefinition(string strFileName, ref ChipDefinition chipDef)
		{
			// strValue is a scratch buffer reused for many text attributes, and at any point it
			// holds the text of the last successful read into it; the mix method check relies on
			// this.
			string strValue = "";

			if(chipDef == null)
			{
				chipDef = new ChipDefinition();
			}

			CXMLParser XMLParser					= new CXMLParser();
			// The whole file is parsed once here, and every later GetAttributeValue call queries
			// that parsed content. A file that fails to parse or lacks the root returns false
			// without a log entry from this method.
			bool bRV								= XMLParser.ParseXMLFile(strFileName, XML_FILE_PATH.ChipDefinitionXmlRoot);
			if(!bRV)
			{
				return false;
				
			}
			chipDef.HeaderInfo						= XMLParser.ReadHeaderInfo();
			//////////////////////////////////////////////////////////////////////////
			// Chip
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(), eChipDefinitionXmlAttributes.Family.ToString(), ref chipDef.Family))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.Chip.ToString()+"->"+eChipDefinitionXmlAttributes.Family.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(), eChipDefinitionXmlAttributes.Type.ToString(), ref chipDef.Type))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.Chip.ToString()+"->"+eChipDefinitionXmlAttributes.Type.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(), eChipDefinitionXmlAttributes.Version.ToString(), ref chipDef.Version))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.Chip.ToString()+"->"+eChipDefinitionXmlAttributes.Version.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(), eChipDefinitionXmlAttributes.Description.ToString(), ref chipDef.Description))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.Chip.ToString()+"->"+eChipDefinitionXmlAttributes.Description.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(), eChipDefinitionXmlAttributes.ManufactureID.ToString(), ref chipDef.ManufactureID))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.Chip.ToString()+"->"+eChipDefinitionXmlAttributes.ManufactureID.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(), eChipDefinitionXmlAttributes.GUID.ToString(), ref chipDef.GUID))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.Chip.ToString()+"->"+eChipDefinitionXmlAttributes.GUID.ToString());
				return false;
			}
			// ApplicationTypes is read as a bitmask that
			// GetCompatibleChipDefinitionsForNewChipRuns tests with a bitwise AND.
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(), eChipDefinitionXmlAttributes.ApplicationTypes.ToString(), ref chipDef.ApplicationTypes))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.Chip.ToString()+"->"+eChipDefinitionXmlAttributes.ApplicationTypes.ToString());
				return false;
			}
			// The mix method is read as text into strValue and only converted after the next three
			// reads. Those reads write into chipDef fields, not strValue, so the text survives.
			// Any new read placed between here and the conversion must not use strValue, or the
			// conversion would test the wrong text.
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(), eChipDefinitionXmlAttributes.Sample_Reagent_MixMethod.ToString(), ref strValue))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.Chip.ToString()+"->"+eChipDefinitionXmlAttributes.Sample_Reagent_MixMethod.ToString());
				return false;
			}
			// Unlike its neighbours, a missing layout ID is logged but does not stop the load.
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(), eChipDefinitionXmlAttributes.SampleReagentWellLayoutID.ToString(), ref chipDef.SampleReagentWellLayoutID))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.Chip.ToString()+"->"+eChipDefinitionXmlAttributes.SampleReagentWellLayoutID.ToString());
			}
			// A file without ChipBlockTracking gets false, and one without ExpirationDays gets 0,
			// so files lacking these attributes still load.
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(), eChipDefinitionXmlAttributes.ChipBlockTracking.ToString(), ref chipDef.ChipBlockTracking))
			{
				chipDef.ChipBlockTracking = false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(), eChipDefinitionXmlAttributes.ExpirationDays.ToString(), ref chipDef.ExpirationDays))
			{
				chipDef.ExpirationDays = 0;
			}

			// Conversion is an exact, case-sensitive comparison with the two eMixMethod member
			// names; any other text fails the load.
			if(string.Compare(strValue, ChipDefinition.eMixMethod.PostMixing.ToString())==0)
				chipDef.Sample_Reagent_MixMethod	= ChipDefinition.eMixMethod.PostMixing;
			else if(string.Compare(strValue, ChipDefinition.eMixMethod.PreMixing.ToString())==0)
				chipDef.Sample_Reagent_MixMethod	= ChipDefinition.eMixMethod.PreMixing;
			else
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_LOADCFGFILE_FAILED, "Failed to load Sample_Reagent_MixMethod.");
				return false;
			}
			// A missing UseForNewChipRun attribute means the chip is offered for new runs.
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.Chip.ToString(), eChipDefinitionXmlAttributes.UseForNewChipRun.ToString(), ref chipDef.UseForNewChipRun))
			{
				chipDef.UseForNewChipRun = true;
			}
			
			//stripe information
			if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.StripeInformation.ToString(), eChipDefinitionXmlAttributes.NumberOfStripes.ToString(), ref strValue))
			{
				// Stripe information is entirely optional. Its object is created by whichever of
				// its attributes is found first, so it stays null when a file has none, and the
				// template step checks for null before using it. int.Parse here throws on
				// non-numeric text instead of returning false.
				if(chipDef.stripeInformation == null) chipDef.stripeInformation = new ChipDefinition.StripeInformation();
				chipDef.stripeInformation.NumberOfStripes = int.Parse(strValue);
			}

			if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.StripeInformation.ToString(), eChipDefinitionXmlAttributes.ImageRoi.ToString(), ref strValue))
			{
				if(chipDef.stripeInformation == null) chipDef.stripeInformation = new ChipDefinition.StripeInformation();
				// A malformed rectangle does not fail the load; ParseRectangleValue yields
				// Rectangle.Empty instead.
				chipDef.stripeInformation.ImageRoi = ParseRectangleValue( strValue );
			}

			if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.StripeInformation.ToString(), eChipDefinitionXmlAttributes.StripeRois.ToString(), ref strValue))
			{
				if(chipDef.stripeInformation == null) chipDef.stripeInformation = new ChipDefinition.StripeInformation();
				// Semicolon-separated rectangles: '(0,0,10,20);(0,20,10,20)' gives two rectangles,
				// and a malformed entry becomes Rectangle.Empty in its own slot.
				chipDef.stripeInformation.StripeRois = ParseArrayOfRectangleValues( strValue );
			}

			if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.StripeInformation.ToString(), eChipDefinitionXmlAttributes.NumberOfUnitCellsPerStripe.ToString(), ref strValue))
			{
				if(chipDef.stripeInformation == null) chipDef.stripeInformation = new ChipDefinition.StripeInformation();
				// Semicolon-separated integers. An entry that is not an integer becomes
				// int.MinValue rather than failing, so '8;8;x' gives 8, 8, int.MinValue.
				chipDef.stripeInformation.NumberOfUnitCellsPerStripe = ParseIntValueArray( strValue );
			}
			
			if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.StripeInformation.ToString(), eChipDefinitionXmlAttributes.NumberOfSitesPerUnitCell.ToString(), ref strValue))
			{
				if(chipDef.stripeInformation == null) chipDef.stripeInformation = new ChipDefinition.StripeInformation();
				chipDef.stripeInformation.NumberOfSitesPerUnitCell = ParseIntValueArray( strValue );
			}
			
			if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.StripeInformation.ToString(), eChipDefinitionXmlAttributes.NumberOfFiducialsPerUnitCell.ToString(), ref strValue))
			{
				if(chipDef.stripeInformation == null) chipDef.stripeInformation = new ChipDefinition.StripeInformation();
				chipDef.stripeInformation.NumberOfFiducialsPerUnitCell = ParseIntValueArray( strValue );
			}
			
			if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.StripeInformation.ToString(), eChipDefinitionXmlAttributes.NumberOfFocusRegionsPerUnitCell.ToString(), ref strValue))
			{
				if(chipDef.stripeInformation == null) chipDef.stripeInformation = new ChipDefinition.StripeInformation();
				chipDef.stripeInformation.NumberOfFocusRegionsPerUnitCell = ParseIntValueArray( strValue );
			}
			
			if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.StripeInformation.ToString(), eChipDefinitionXmlAttributes.UnitCellSizes.ToString(), ref strValue))
			{
				if(chipDef.stripeInformation == null) chipDef.stripeInformation = new ChipDefinition.StripeInformation();
				// Semicolon-separated '(w,h)' pairs; a pair that does not parse becomes a 0 by 0
				// size.
				chipDef.stripeInformation.UnitCellSizes = ParseArrayOfSizes( strValue );
			}
						
			//unit cell templates
			if(chipDef.stripeInformation!=null && chipDef.stripeInformation.NumberOfStripes > 0)
			{
				// One template slot per stripe. A slot whose element has none of the attributes
				// stays null, so each entry must be checked before use.
				chipDef.stripeInformation.UnitCellTemplates = new ChipDefinition.UnitCellTemplate[chipDef.stripeInformation.NumberOfStripes];
				for(int i=0; i < chipDef.stripeInformation.NumberOfStripes; ++i)
				{
					// Element names are built as UnitCellTemplate plus the 1-based stripe number,
					// so array index 0 reads UnitCellTemplate1 and, with 3 stripes, index 2 reads
					// UnitCellTemplate3.
					string element_name = eChipDefinitionXmlElements.UnitCellTemplate.ToString() + (i+1).ToString();
					if(XMLParser.GetAttributeValue(element_name, eChipDefinitionXmlAttributes.FiducialShape.ToString(), ref strValue))
					{
						if(chipDef.stripeInformation.UnitCellTemplates[i] == null) chipDef.stripeInformation.UnitCellTemplates[i] = new ChipDefinition.UnitCellTemplate();
						// Enum.Parse is case-sensitive and throws on a name that is not a
						// ChamberShape member. That exception leaves this method; within this
						// class, RetrieveChipDefinitions' catch turns it into false. The IsDefined
						// fallback only applies to numeric text that names no member. It gives
						// Ellipse for fiducials here and Rectangle for sites and focus regions
						// below.
						object obj = Enum.Parse( typeof(ChipDefinition.ChamberShape), strValue );
						if(Enum.IsDefined(typeof(ChipDefinition.ChamberShape), obj))
						{
							chipDef.stripeInformation.UnitCellTemplates[i].FiducialShape = (ChipDefinition.ChamberShape)obj;
						}
						else
						{
							chipDef.stripeInformation.UnitCellTemplates[i].FiducialShape = ChipDefinition.ChamberShape.Ellipse;

						}
					}
					
					if(XMLParser.GetAttributeValue(element_name, eChipDefinitionXmlAttributes.FiducialSize.ToString(), ref strValue))
					{
						if(chipDef.stripeInformation.UnitCellTemplates[i] == null) chipDef.stripeInformation.UnitCellTemplates[i] = new ChipDefinition.UnitCellTemplate();
						// A FiducialSize of '(12,12)' becomes a 12 by 12 Size, and a malformed
						// value becomes 0 by 0.
						chipDef.stripeInformation.UnitCellTemplates[i].FiducialSize = ParseSize( strValue );
					}

					if(XMLParser.GetAttributeValue(element_name, eChipDefinitionXmlAttributes.FiducialOffsetsPerUnitCell.ToString(), ref strValue))
					{
						if(chipDef.stripeInformation.UnitCellTemplates[i] == null) chipDef.stripeInformation.UnitCellTemplates[i] = new ChipDefinition.UnitCellTemplate();
						// Offsets are semicolon-separated '(x,y)' pairs, so '(4,4);(60,4)' gives
						// two Points. Bad entries become Point.Empty in place, so the array length
						// still equals the number of entries.
						chipDef.stripeInformation.UnitCellTemplates[i].FiducialOffsetsPerUnitCell = ParseArrayOfPairIntValues( strValue );
					}
					
					if(XMLParser.GetAttributeValue(element_name, eChipDefinitionXmlAttributes.SiteShape.ToString(), ref strValue))
					{
						if(chipDef.stripeInformation.UnitCellTemplates[i] == null) chipDef.stripeInformation.UnitCellTemplates[i] = new ChipDefinition.UnitCellTemplate();
						object obj = Enum.Parse( typeof(ChipDefinition.ChamberShape), strValue );
						if(Enum.IsDefined(typeof(ChipDefinition.ChamberShape), obj))
						{
							chipDef.stripeInformation.UnitCellTemplates[i].SiteShape = (ChipDefinition.ChamberShape)obj;
						}
						else
						{
							chipDef.stripeInformation.UnitCellTemplates[i].SiteShape = ChipDefinition.ChamberShape.Rectangle;

						}
					}
					
					if(XMLParser.GetAttributeValue(element_name, eChipDefinitionXmlAttributes.SiteSize.ToString(), ref strValue))
					{
						if(chipDef.stripeInformation.UnitCellTemplates[i] == null) chipDef.stripeInformation.UnitCellTemplates[i] = new ChipDefinition.UnitCellTemplate();
						chipDef.stripeInformation.UnitCellTemplates[i].SiteSize = ParseSize( strValue );
					}
					
					if(XMLParser.GetAttributeValue(element_name, eChipDefinitionXmlAttributes.SiteOffsetsPerUnitCell.ToString(), ref strValue))
					{
						if(chipDef.stripeInformation.UnitCellTemplates[i] == null) chipDef.stripeInformation.UnitCellTemplates[i] = new ChipDefinition.UnitCellTemplate();
						chipDef.stripeInformation.UnitCellTemplates[i].SiteOffsetsPerUnitCell = ParseArrayOfPairIntValues( strValue );
					}

					if(XMLParser.GetAttributeValue(element_name, eChipDefinitionXmlAttributes.FocusRegionShape.ToString(), ref strValue))
					{
						if(chipDef.stripeInformation.UnitCellTemplates[i] == null) chipDef.stripeInformation.UnitCellTemplates[i] = new ChipDefinition.UnitCellTemplate();
						object obj = Enum.Parse( typeof(ChipDefinition.ChamberShape), strValue );
						if(Enum.IsDefined(typeof(ChipDefinition.ChamberShape), obj))
						{
							chipDef.stripeInformation.UnitCellTemplates[i].FocusRegionShape = (ChipDefinition.ChamberShape)obj;
						}
						else
						{
							chipDef.stripeInformation.UnitCellTemplates[i].FocusRegionShape = ChipDefinition.ChamberShape.Rectangle;

						}
					}
					
					if(XMLParser.GetAttributeValue(element_name, eChipDefinitionXmlAttributes.FocusRegionSize.ToString(), ref strValue))
					{
						if(chipDef.stripeInformation.UnitCellTemplates[i] == null) chipDef.stripeInformation.UnitCellTemplates[i] = new ChipDefinition.UnitCellTemplate();
						chipDef.stripeInformation.UnitCellTemplates[i].FocusRegionSize = ParseSize( strValue );
					}
					
					if(XMLParser.GetAttributeValue(element_name, eChipDefinitionXmlAttributes.FocusRegionOffsetsPerUnitCell.ToString(), ref strValue))
					{
						if(chipDef.stripeInformation.UnitCellTemplates[i] == null) chipDef.stripeInformation.UnitCellTemplates[i] = new ChipDefinition.UnitCellTemplate();
						chipDef.stripeInformation.UnitCellTemplates[i].FocusRegionOffsetsPerUnitCell = ParseArrayOfPairIntValues( strValue );
					}
				}
			}

			//////////////////////////////////////////////////////////////////////////
			// AcquisitionSettings
			bool bVersion2		= false;
			// Cleared so that no leftover text matters. Only the probe's return value is used: a
			// dPostFocusOffset attribute marks the newer settings layout.
			strValue			= "";
			if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(), eChipDefinitionXmlAttributes.dPostFocusOffset.ToString(), ref strValue))
			{
				bVersion2 = true;
			}

			// The settings object is chosen and created before its fields are filled, because the
			// reads below write straight into its fields by reference; creating it afterwards
			// would discard them.
			if(bVersion2)
			{
				chipDef.AcquisitionSettings	= new ChipDefinition._AcquisitionSettings2();
			}
			else
			{
				chipDef.AcquisitionSettings = new ChipDefinition._AcquisitionSettings();			
			}

			// All nine of these acquisition attributes are required in both layouts, and the first
			// one missing ends the load.
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(), eChipDefinitionXmlAttributes.FocusOffset.ToString(), ref chipDef.AcquisitionSettings.FocusOffset))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.AcquisitionSettings.ToString()+"->"+eChipDefinitionXmlAttributes.FocusOffset.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(), eChipDefinitionXmlAttributes.dContactOffset.ToString(), ref chipDef.AcquisitionSettings.dContactOffset))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.AcquisitionSettings.ToString()+"->"+eChipDefinitionXmlAttributes.dContactOffset.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(), eChipDefinitionXmlAttributes.CoarseFocusRange.ToString(), ref chipDef.AcquisitionSettings.CoarseFocusRange))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.AcquisitionSettings.ToString()+"->"+eChipDefinitionXmlAttributes.CoarseFocusRange.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(), eChipDefinitionXmlAttributes.CoarseFocusStepping.ToString(), ref chipDef.AcquisitionSettings.CoarseFocusStepping))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.AcquisitionSettings.ToString()+"->"+eChipDefinitionXmlAttributes.CoarseFocusStepping.ToString());
				return false;
			}

			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(), eChipDefinitionXmlAttributes.FineFocusRange.ToString(), ref chipDef.AcquisitionSettings.FineFocusRange))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.AcquisitionSettings.ToString()+"->"+eChipDefinitionXmlAttributes.FineFocusRange.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(), eChipDefinitionXmlAttributes.FineFocusStepping.ToString(), ref chipDef.AcquisitionSettings.FineFocusStepping))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.AcquisitionSettings.ToString()+"->"+eChipDefinitionXmlAttributes.FineFocusStepping.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(), eChipDefinitionXmlAttributes.bUseVacuum.ToString(), ref chipDef.AcquisitionSettings.bUseVacuum))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.AcquisitionSettings.ToString()+"->"+eChipDefinitionXmlAttributes.bUseVacuum.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(), eChipDefinitionXmlAttributes.dDefaultTemperature.ToString(), ref chipDef.AcquisitionSettings.dDefaultTemperature))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.AcquisitionSettings.ToString()+"->"+eChipDefinitionXmlAttributes.dDefaultTemperature.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(), eChipDefinitionXmlAttributes.dFocusWavelengthOffsetScaling.ToString(), ref chipDef.AcquisitionSettings.dFocusWavelengthOffsetScaling))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.AcquisitionSettings.ToString()+"->"+eChipDefinitionXmlAttributes.dFocusWavelengthOffsetScaling.ToString());
				return false;
			}


			double postFocusOffset				=0.0;
			// dPostFocusOffset is read a second time, now as a number, and assigned only when
			// present. In the older layout it is absent, so PostFocusOffset is not set here.
			if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AcquisitionSettings.ToString(), eChipDefinitionXmlAttributes.dPostFocusOffset.ToString(), ref postFocusOffset))
			{
				chipDef.AcquisitionSettings.PostFocusOffset = postFocusOffset;	
			}
			//////////////////////////////////////////////////////////////////////////
			// AnalysisSettings
			bool bAnalysisVersion2		= false;
			strValue					= "";
			// GridFindingSensitivity plays the same marker role for the analysis settings as
			// dPostFocusOffset does for acquisition.
			if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AnalysisSettings.ToString(), eChipDefinitionXmlAttributes.GridFindingSensitivity.ToString(), ref strValue))
			{
				bAnalysisVersion2 = true;
			}

			if(bAnalysisVersion2)
			{
				chipDef.AnalysisSettings	= new ChipDefinition._AnalysisSettings2();
			}
			else
			{
				chipDef.AnalysisSettings = new ChipDefinition._AnalysisSettings();			
			}

			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AnalysisSettings.ToString(), eChipDefinitionXmlAttributes.dBackgroundBoxSizeX.ToString(), ref chipDef.AnalysisSettings.dBackgroundBoxSizeX))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.AnalysisSettings.ToString()+"->"+eChipDefinitionXmlAttributes.dBackgroundBoxSizeX.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AnalysisSettings.ToString(), eChipDefinitionXmlAttributes.dBackgroundBoxSizeY.ToString(), ref chipDef.AnalysisSettings.dBackgroundBoxSizeY))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.AnalysisSettings.ToString()+"->"+eChipDefinitionXmlAttributes.dBackgroundBoxSizeY.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AnalysisSettings.ToString(), eChipDefinitionXmlAttributes.dChamberlOuterBorderInPixel.ToString(), ref chipDef.AnalysisSettings.dChamberlOuterBorderInPixel))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.AnalysisSettings.ToString()+"->"+eChipDefinitionXmlAttributes.dChamberlOuterBorderInPixel.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AnalysisSettings.ToString(), eChipDefinitionXmlAttributes.dChamberInnerBorderInPixel.ToString(), ref chipDef.AnalysisSettings.dChamberInnerBorderInPixel))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.AnalysisSettings.ToString()+"->"+eChipDefinitionXmlAttributes.dChamberInnerBorderInPixel.ToString());
				return false;
			}
			// Assigned only when present. Since its presence is also what selected the newer
			// analysis layout above, it is only ever assigned to that layout's object.
			int grid_finding_sensitivity		=0;
			if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AnalysisSettings.ToString(), eChipDefinitionXmlAttributes.GridFindingSensitivity.ToString(), ref grid_finding_sensitivity))
			{
				chipDef.AnalysisSettings.GridFindingSensitivity	= grid_finding_sensitivity;	
			}

			//////////////////////////////////////////////////////////////////////////
			// SampleContainer
			chipDef.sampleContainer					= new SampleContainer();
			// The container type is fixed to FICC rather than read from the file. Only the format,
			// well count, indexing method, column count and first inlet location come from XML.
			chipDef.sampleContainer.ContainerType	= eContainerType.FICC;
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.SampleContainer.ToString(), eChipDefinitionXmlAttributes.ContainerFormat.ToString(), ref strValue))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.SampleContainer.ToString()+"->"+eChipDefinitionXmlAttributes.ContainerFormat.ToString());
				return false;
			}
			// Format text must equal one of the four eContainerFormat names exactly; the reagent
			// container accepts the same four.
			if(string.Compare(strValue, eContainerFormat.SBS384.ToString())==0)
				chipDef.sampleContainer.ContainerFormat		= eContainerFormat.SBS384;
			else if(string.Compare(strValue, eContainerFormat.SBS384Mod.ToString())==0)
				chipDef.sampleContainer.ContainerFormat		= eContainerFormat.SBS384Mod;
			else if(string.Compare(strValue, eContainerFormat.SBS1536.ToString())==0)
				chipDef.sampleContainer.ContainerFormat		= eContainerFormat.SBS1536;
			else if(string.Compare(strValue, eContainerFormat.SBS96.ToString())==0)
				chipDef.sampleContainer.ContainerFormat		= eContainerFormat.SBS96;
			else
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_LOADCFGFILE_FAILED, "Failed to load sampleContainer.ContainerFormat.");
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.SampleContainer.ToString(), eChipDefinitionXmlAttributes.NumberOfWells.ToString(), ref chipDef.sampleContainer.iNumberOfWells))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.SampleContainer.ToString()+"->"+eChipDefinitionXmlAttributes.NumberOfWells.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.SampleContainer.ToString(), eChipDefinitionXmlAttributes.IndexingMethod.ToString(), ref strValue))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.SampleContainer.ToString()+"->"+eChipDefinitionXmlAttributes.IndexingMethod.ToString());
				return false;
			}
			// Only RowByRow and ColumnByColumn are accepted as indexing methods.
			if(string.Compare(strValue, ContainerBase.eIndexedMethod.RowByRow.ToString())==0)
				chipDef.sampleContainer.IndexedMethod		= ContainerBase.eIndexedMethod.RowByRow;
			else if(string.Compare(strValue, ContainerBase.eIndexedMethod.ColumnByColumn.ToString())==0)
				chipDef.sampleContainer.IndexedMethod		= ContainerBase.eIndexedMethod.ColumnByColumn;
			else
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_LOADCFGFILE_FAILED, "Failed to load sampleContainer.IndexedMethod.");
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.SampleContainer.ToString(), eChipDefinitionXmlAttributes.NumberOfColumns.ToString(), ref chipDef.sampleContainer.iNumberOfColumns))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.SampleContainer.ToString()+"->"+eChipDefinitionXmlAttributes.NumberOfColumns.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.SampleContainer.ToString(), eChipDefinitionXmlAttributes.FirstInletLocation.ToString(), ref chipDef.sampleContainer.FirstInletLocation))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.SampleContainer.ToString()+"->"+eChipDefinitionXmlAttributes.FirstInletLocation.ToString());
				return false;
			}
			// Called only once FirstInletLocation has been read into the container, and only when
			// that read succeeded.
			chipDef.sampleContainer.ParseFirstInletLocationData();

			//////////////////////////////////////////////////////////////////////////
			// ReagentContainer
			chipDef.reagentContainer					= new ReagentContainer();
			// The reagent container is read with the same steps and rules as the sample container,
			// from the ReagentContainer element.
			chipDef.reagentContainer.ContainerType		= eContainerType.FICC;
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ReagentContainer.ToString(), eChipDefinitionXmlAttributes.ContainerFormat.ToString(), ref strValue))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.ReagentContainer.ToString()+"->"+eChipDefinitionXmlAttributes.ContainerFormat.ToString());
				return false;
			}
			if(string.Compare(strValue, eContainerFormat.SBS384.ToString())==0)
				chipDef.reagentContainer.ContainerFormat	= eContainerFormat.SBS384;
			else if(string.Compare(strValue, eContainerFormat.SBS384Mod.ToString())==0)
				chipDef.reagentContainer.ContainerFormat	= eContainerFormat.SBS384Mod;
			else if(string.Compare(strValue, eContainerFormat.SBS1536.ToString())==0)
				chipDef.reagentContainer.ContainerFormat	= eContainerFormat.SBS1536;
			else if(string.Compare(strValue, eContainerFormat.SBS96.ToString())==0)
				chipDef.reagentContainer.ContainerFormat	= eContainerFormat.SBS96;
			else
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_LOADCFGFILE_FAILED, "Failed to load ReagentContainer.ContainerFormat.");
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ReagentContainer.ToString(), eChipDefinitionXmlAttributes.NumberOfWells.ToString(), ref chipDef.reagentContainer.iNumberOfWells))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.ReagentContainer.ToString()+"->"+eChipDefinitionXmlAttributes.NumberOfWells.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ReagentContainer.ToString(), eChipDefinitionXmlAttributes.IndexingMethod.ToString(), ref strValue))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.ReagentContainer.ToString()+"->"+eChipDefinitionXmlAttributes.IndexingMethod.ToString());
				return false;
			}
			if(string.Compare(strValue, ContainerBase.eIndexedMethod.RowByRow.ToString())==0)
				chipDef.reagentContainer.IndexedMethod		= ContainerBase.eIndexedMethod.RowByRow;
			else if(string.Compare(strValue, ContainerBase.eIndexedMethod.ColumnByColumn.ToString())==0)
				chipDef.reagentContainer.IndexedMethod		= ContainerBase.eIndexedMethod.ColumnByColumn;
			else
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_LOADCFGFILE_FAILED, "Failed to load sampleContainer.IndexedMethod.");
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ReagentContainer.ToString(), eChipDefinitionXmlAttributes.NumberOfColumns.ToString(), ref chipDef.reagentContainer.iNumberOfColumns))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.ReagentContainer.ToString()+"->"+eChipDefinitionXmlAttributes.NumberOfColumns.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ReagentContainer.ToString(), eChipDefinitionXmlAttributes.FirstInletLocation.ToString(), ref chipDef.reagentContainer.FirstInletLocation))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.ReagentContainer.ToString()+"->"+eChipDefinitionXmlAttributes.FirstInletLocation.ToString());
				return false;
			}
			chipDef.reagentContainer.ParseFirstInletLocationData();

			//////////////////////////////////////////////////////////////////////////
			// ChamberInformation
			bool bAnalysisDescription	= false;
			// Another marker probe: a MatchingMethod attribute under AnalysisDescription selects
			// ChamberInfoAD and later switches on the analysis description block.
			strValue					= "";

			//ANALYSIS DESCRIPTION
			if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AnalysisDescription.ToString(), eChipDefinitionXmlAttributes.MatchingMethod.ToString(), ref strValue))
			{
				bAnalysisDescription = true;
			}

			if(bAnalysisDescription)
			{
				chipDef.CamberInformation = new ChipDefinition.ChamberInfoAD();			
			}
			else
			{
				chipDef.CamberInformation = new ChipDefinition.ChamberInfo();			
			}


			// These three flags are computed independently, then resolved with V4 over V3 and V3
			// over V2. If any is set, the object chosen just above is replaced, so the AD-or-plain
			// choice survives only when none is set.
			bool BIVInformationV2 						= false;
			bool BIVInformationV3 						= false;
			bool BIVInformationV4 						= false;

			//check to see if chamber inforamtion is v2
			if((XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.NumOfXDetectableChambersPerBlock.ToString(), ref strValue))
				|| (XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.NumOfYDetectableChambersPerBlock.ToString(), ref strValue)))
			{
				BIVInformationV2 = true;
			}
			
			//check to see if chamber inforamtion is v3
			if((XMLParser.GetAttributeValue(eChipDefinitionXmlElements.UnicellAnalysis.ToString(), eChipDefinitionXmlAttributes.X0.ToString(), ref strValue)) 
					|| (XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.ChamberMatchingScore.ToString(), ref strValue))
						|| (XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.Shape.ToString(), ref strValue)))
			{
				// Any of three attributes marks V3: X0 under UnicellAnalysis, or
				// ChamberMatchingScore or Shape under ChamberInformation. A Shape attribute
				// therefore sets both V3 and V4 and always ends in ChamberInfo4.
				BIVInformationV3 = true;
			}
			//check to see if chamber inforamtion is v4
			if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.Shape.ToString(), ref strValue))
			{
				BIVInformationV4 = true;
			}

			// The chamber object must be final before the reads below, because they write into its
			// fields by reference.
			if(BIVInformationV4)
				chipDef.CamberInformation				= new ChipDefinition.ChamberInfo4();					
			else if(BIVInformationV3)
				chipDef.CamberInformation				= new ChipDefinition.ChamberInfo3();
			else if(BIVInformationV2)
				chipDef.CamberInformation				= new ChipDefinition.ChamberInfo2();

			// The block grid and the per-block chamber grid are required. NumOfBlocks.X times
			// NumOfBlocks.Y later decides how many Block elements must exist.
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.NumOfXBlocks.ToString(), ref chipDef.CamberInformation.NumOfBlocks.X))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.ChamberInformation.ToString()+"->"+eChipDefinitionXmlAttributes.NumOfXBlocks.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.NumOfYBlocks.ToString(), ref chipDef.CamberInformation.NumOfBlocks.Y))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.ChamberInformation.ToString()+"->"+eChipDefinitionXmlAttributes.NumOfYBlocks.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.Inter_Block_SpacingX.ToString(), ref chipDef.CamberInformation.Inter_Block_Spacing.dX))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.ChamberInformation.ToString()+"->"+eChipDefinitionXmlAttributes.Inter_Block_SpacingX.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.Inter_Block_SpacingY.ToString(), ref chipDef.CamberInformation.Inter_Block_Spacing.dY))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.ChamberInformation.ToString()+"->"+eChipDefinitionXmlAttributes.Inter_Block_SpacingY.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.NumOfXChambersPerBlock.ToString(), ref chipDef.CamberInformation.NumOfChambersPerBlock.X))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.ChamberInformation.ToString()+"->"+eChipDefinitionXmlAttributes.NumOfXChambersPerBlock.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.NumOfYChambersPerBlock.ToString(), ref chipDef.CamberInformation.NumOfChambersPerBlock.Y))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.ChamberInformation.ToString()+"->"+eChipDefinitionXmlAttributes.NumOfYChambersPerBlock.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.Intra_Block_ChamberSpacingX.ToString(), ref chipDef.CamberInformation.Intra_Block_ChamberSpacing.dX))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.ChamberInformation.ToString()+"->"+eChipDefinitionXmlAttributes.Intra_Block_ChamberSpacingX.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.Intra_Block_ChamberSpacingY.ToString(), ref chipDef.CamberInformation.Intra_Block_ChamberSpacing.dY))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.ChamberInformation.ToString()+"->"+eChipDefinitionXmlAttributes.Intra_Block_ChamberSpacingY.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.ChamberSizeX.ToString(), ref chipDef.CamberInformation.ChamberSize.dX))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.ChamberInformation.ToString()+"->"+eChipDefinitionXmlAttributes.ChamberSizeX.ToString());
				return false;
			}
			if(!XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.ChamberSizeY.ToString(), ref chipDef.CamberInformation.ChamberSize.dY))
			{
				ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.ChamberInformation.ToString()+"->"+eChipDefinitionXmlAttributes.ChamberSizeY.ToString());
				return false;
			}
			// Detectable chamber counts are optional. When the X count is present, the position
			// array gets one slot per chamber in the block, NumOfChambersPerBlock.X, not one per
			// detectable chamber.
			int numOfDetectableChambers	= 0;
			if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.NumOfXDetectableChambersPerBlock.ToString(), ref numOfDetectableChambers))
			{
				chipDef.CamberInformation.NumOfXDetectableChambersPerBlock = numOfDetectableChambers;
				chipDef.CamberInformation.PositionsOfXChambersPerBlock	= new int[chipDef.CamberInformation.NumOfChambersPerBlock.X];
			}
			if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.PositionOfXChambersPerBlock.ToString(), ref strValue))
			{
				string[] strArray = strValue.Split(',');
				// The positions list must have exactly NumOfChambersPerBlock.X comma-separated
				// integers. With 4 chambers per block, '3,5,7,9' is accepted and '3,5,7' fails the
				// load. Convert.ToInt32 throws on non-numeric entries.
				if(strArray.Length != chipDef.CamberInformation.NumOfChambersPerBlock.X)
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition X Detectable Chamber Information");
					return false;
				}
				for(int i=0; i<strArray.Length; i++)
				{
					chipDef.CamberInformation.PositionsOfXChambersPerBlock[i] = Convert.ToInt32(strArray[i]);
				}
			}
			if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.NumOfYDetectableChambersPerBlock.ToString(), ref numOfDetectableChambers))
			{
				chipDef.CamberInformation.NumOfYDetectableChambersPerBlock = numOfDetectableChambers;
				// Same rules as for X, but sized by NumOfChambersPerBlock.Y.
				// numOfDetectableChambers is reused, and this count is only assigned when its own
				// read succeeds.
				chipDef.CamberInformation.PositionsOfYChambersPerBlock	= new int[chipDef.CamberInformation.NumOfChambersPerBlock.Y];
			}
			if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.PositionOfYChambersPerBlock.ToString(), ref strValue))
			{
				string[] strArray = strValue.Split(',');
				if(strArray.Length != chipDef.CamberInformation.NumOfChambersPerBlock.Y)
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Y Detectable Chamber Information");
					return false;
				}
				for(int i=0; i<strArray.Length; i++)
				{
					chipDef.CamberInformation.PositionsOfYChambersPerBlock[i] = Convert.ToInt32(strArray[i]);
				}
			}
			// m_value is a local scratch double reused for the matching score and both origin
			// coordinates.
			double m_value		= 0.0;
			if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.ChamberMatchingScore.ToString(), ref  m_value))
			{
				chipDef.CamberInformation.ChamberMatchingScore = m_value;
			}
			if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.UnicellAnalysis.ToString(), eChipDefinitionXmlAttributes.X0.ToString(), ref  m_value))
			{
				// The UnicellAnalysis object is created only when X0 is present. The Y0 and
				// Analysis reads below write into it, so they rely on X0 having been found first.
				chipDef.CamberInformation.UCAnalysis = new ChipDefinition.UnicellAnalysis();
				chipDef.CamberInformation.UCAnalysis.org.X		= (float)m_value;
			}
			if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.UnicellAnalysis.ToString(), eChipDefinitionXmlAttributes.Y0.ToString(), ref  m_value))
			{
				chipDef.CamberInformation.UCAnalysis.org.Y		= (float)m_value;
			}
			string analysis	= null;
			if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.UnicellAnalysis.ToString(), eChipDefinitionXmlAttributes.Analysis.ToString(), ref analysis))
			{
				string[] _params = analysis.Split(';');
				// Only the exact text 'CountingAnalysis;Whole' produces an analysis object; any
				// other value is ignored and leaves analysis unset.
				if(_params.Length == 2 && _params[0] == "CountingAnalysis" && _params[1]=="Whole")
				{
					chipDef.CamberInformation.UCAnalysis.analysis = new ChipDefinition.CountingAnalysis();	
					chipDef.CamberInformation.UCAnalysis.analysis.RegionType	= ChipDefinition.UniCellRegion.Whole;
				}
			}

			// The Shape text reuses the analysis variable. Any present value starts as Square and
			// is changed only by one of five exact names, so unrecognised text becomes Square.
			if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ChamberInformation.ToString(), eChipDefinitionXmlAttributes.Shape.ToString(), ref analysis))
			{
				chipDef.CamberInformation.Shape		= ChipDefinition.ChamberShape.Square;
				if(analysis == "Ellipse")
				{
					chipDef.CamberInformation.Shape		= ChipDefinition.ChamberShape.Ellipse;
				}
				else if(analysis == "InnerEllipse") 
				{
					chipDef.CamberInformation.Shape		= ChipDefinition.ChamberShape.InnerEllipse;					
				}
				else if(analysis == "InnerCircle")
				{
					chipDef.CamberInformation.Shape		= ChipDefinition.ChamberShape.InnerCircle;
				}
				else if(analysis == "HalfOnLong")
				{
					chipDef.CamberInformation.Shape		= ChipDefinition.ChamberShape.HalfOnLong;
				}
				else if(analysis == "ThirdOnLong")
				{
					chipDef.CamberInformation.Shape		= ChipDefinition.ChamberShape.ThirdOnLong;
				}
			}

			//////////////////////////////////////////////////////////////////////////
			int iNumOfBlocks						= chipDef.CamberInformation.NumOfBlocks.X * chipDef.CamberInformation.NumOfBlocks.Y;
			// One BlockInfo per block in the grid. A 2 by 3 grid needs elements Block1 to Block6,
			// and a missing required attribute in any of them fails the whole file.
			chipDef.CamberInformation.BlockInfoArray= new ChipDefinition.ChamberInfo.BlockInfo[iNumOfBlocks];
			for(int idx=0; idx<iNumOfBlocks; idx++)
			{
				// Block numbers are 1-based in the file while the array is 0-based, so slot idx
				// reads Block(idx+1).
				string strBlockNumber = eChipDefinitionXmlElements.Block.ToString() + (idx+1).ToString();

				if(!XMLParser.GetAttributeValue(strBlockNumber, eChipDefinitionXmlAttributes.BlockXIndex.ToString(), ref chipDef.CamberInformation.BlockInfoArray[idx].BlockXIndex))
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+strBlockNumber+"->"+eChipDefinitionXmlAttributes.BlockXIndex.ToString());
					return false;
				}
				if(!XMLParser.GetAttributeValue(strBlockNumber, eChipDefinitionXmlAttributes.BlockYIndex.ToString(), ref chipDef.CamberInformation.BlockInfoArray[idx].BlockYIndex))
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+strBlockNumber+"->"+eChipDefinitionXmlAttributes.BlockYIndex.ToString());
					return false;
				}
				if(!XMLParser.GetAttributeValue(strBlockNumber, eChipDefinitionXmlAttributes.SampleToChamberMappingMethod.ToString(), ref strValue))
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+strBlockNumber+"->"+eChipDefinitionXmlAttributes.SampleToChamberMappingMethod.ToString());
					return false;
				}
				// Mapping method text must be exactly MatrixColumn, MatrixRow or Single.
				if(string.Compare(strValue, ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn.ToString())==0)
					chipDef.CamberInformation.BlockInfoArray[idx].SampleToChamberMappingMethod	= ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;
				else if(string.Compare(strValue, ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow.ToString())==0)
					chipDef.CamberInformation.BlockInfoArray[idx].SampleToChamberMappingMethod	= ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow;
				else if(string.Compare(strValue, ChipDefinition.ChamberInfo.eMappingMethod.Single.ToString())==0)
					chipDef.CamberInformation.BlockInfoArray[idx].SampleToChamberMappingMethod	= ChipDefinition.ChamberInfo.eMappingMethod.Single;
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_LOADCFGFILE_FAILED, "Failed to load CamberInformation.BlockInfoArray[i].SampleToChamberMappingMethod.");
					return false;
				}
				string strTemp = null;
				// The mapping list is required even though it is read inside an if: its absence
				// takes the else branch and fails the load. It goes through strTemp, so strValue
				// is not touched.
				if(XMLParser.GetAttributeValue(strBlockNumber, eChipDefinitionXmlAttributes.SampleToChamberMapping.ToString(), ref strTemp))
				{
					int iRV	= Utilities.ParseCommaDelimitedStringToIntArray(strTemp, ref chipDef.CamberInformation.BlockInfoArray[idx].SampeToChamberMapping);
					// The value returned by the parse is checked against the method. Single needs
					// exactly 1, MatrixColumn at least NumOfChambersPerBlock.X, and MatrixRow at
					// least NumOfChambersPerBlock.Y. With 12 by 8 chambers per block, a
					// MatrixColumn list returning 12 or more passes and 11 fails; values beyond
					// the minimum are accepted.
					if(((chipDef.CamberInformation.BlockInfoArray[idx].SampleToChamberMappingMethod==ChipDefinition.ChamberInfo.eMappingMethod.Single) && (iRV!=1))||
						((chipDef.CamberInformation.BlockInfoArray[idx].SampleToChamberMappingMethod==ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn) && (iRV<chipDef.CamberInformation.NumOfChambersPerBlock.X))||
						((chipDef.CamberInformation.BlockInfoArray[idx].SampleToChamberMappingMethod==ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow) && (iRV<chipDef.CamberInformation.NumOfChambersPerBlock.Y)))
					{
						ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+strBlockNumber+"->"+eChipDefinitionXmlAttributes.SampleToChamberMapping.ToString());
						return false;
					}
				}
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+strBlockNumber+"->"+eChipDefinitionXmlAttributes.SampleToChamberMapping.ToString());
					return false;
				}

				if(!XMLParser.GetAttributeValue(strBlockNumber, eChipDefinitionXmlAttributes.ReagentToChamberMappingMethod.ToString(), ref strValue))
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+strBlockNumber+"->"+eChipDefinitionXmlAttributes.ReagentToChamberMappingMethod.ToString());
					return false;
				}
				if(string.Compare(strValue, ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn.ToString())==0)
					chipDef.CamberInformation.BlockInfoArray[idx].ReagentToChamberMappingMethod	= ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;
				else if(string.Compare(strValue, ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow.ToString())==0)
					chipDef.CamberInformation.BlockInfoArray[idx].ReagentToChamberMappingMethod	= ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow;
				else if(string.Compare(strValue, ChipDefinition.ChamberInfo.eMappingMethod.Single.ToString())==0)
					chipDef.CamberInformation.BlockInfoArray[idx].ReagentToChamberMappingMethod	= ChipDefinition.ChamberInfo.eMappingMethod.Single;
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_LOADCFGFILE_FAILED, "Failed to load CamberInformation.BlockInfoArray[i].ReagentToChamberMappingMethod.");
					return false;
				}
				// The reagent mapping follows the same method and count rules as the sample
				// mapping above.
				if(XMLParser.GetAttributeValue(strBlockNumber, eChipDefinitionXmlAttributes.ReagentToChamberMapping.ToString(), ref strTemp))
				{
					int iRV	= Utilities.ParseCommaDelimitedStringToIntArray(strTemp, ref chipDef.CamberInformation.BlockInfoArray[idx].ReagentToChamberMapping);
					if(((chipDef.CamberInformation.BlockInfoArray[idx].ReagentToChamberMappingMethod==ChipDefinition.ChamberInfo.eMappingMethod.Single) && (iRV!=1))||
						((chipDef.CamberInformation.BlockInfoArray[idx].ReagentToChamberMappingMethod==ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn) && (iRV<chipDef.CamberInformation.NumOfChambersPerBlock.X))||
						((chipDef.CamberInformation.BlockInfoArray[idx].ReagentToChamberMappingMethod==ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow) && (iRV<chipDef.CamberInformation.NumOfChambersPerBlock.Y)))
					{
						ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+strBlockNumber+"->"+eChipDefinitionXmlAttributes.ReagentToChamberMapping.ToString());
						return false;
					}
				}
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+strBlockNumber+"->"+eChipDefinitionXmlAttributes.ReagentToChamberMapping.ToString());
					return false;
				}

				//extra property
				if(!XMLParser.GetAttributeValue(strBlockNumber, eChipDefinitionXmlAttributes.BlockTitle.ToString(), ref chipDef.CamberInformation.BlockInfoArray[idx].BlockTitle))
				{
					// When the attribute is absent the field is set to an empty string rather than
					// left as the failed read left it; the abbreviated title is handled the same
					// way.
					chipDef.CamberInformation.BlockInfoArray[idx].BlockTitle = "";
				}
				//extra property
				if(!XMLParser.GetAttributeValue(strBlockNumber, eChipDefinitionXmlAttributes.AbreviatedTitle.ToString(), ref chipDef.CamberInformation.BlockInfoArray[idx].AbreviatedTitle))
				{
					chipDef.CamberInformation.BlockInfoArray[idx].AbreviatedTitle = "";
				}
				//extra property
				if(XMLParser.GetAttributeValue(strBlockNumber, eChipDefinitionXmlAttributes.BlockColor.ToString(), ref strTemp))
				{
					// BlockColor is 'r,g,b', for example '255,128,0', and Color.FromArgb with
					// three values gives a fully opaque colour. Fewer than three parts, or
					// non-numeric parts, throw, which ends the load by exception rather than by a
					// logged false.
					string[] values =strTemp.Split(',');
					chipDef.CamberInformation.BlockInfoArray[idx].BlockColor = System.Drawing.Color.FromArgb(System.Convert.ToInt32(values[0]), System.Convert.ToInt32(values[1]), System.Convert.ToInt32(values[2]));
				}
				//extra property and default to maintain existing chip definitions
				if(!XMLParser.GetAttributeValue(strBlockNumber, eChipDefinitionXmlAttributes.BlockChipDef.ToString(), ref chipDef.CamberInformation.BlockInfoArray[idx].BlockChipDef))
				{
					chipDef.CamberInformation.BlockInfoArray[idx].BlockChipDef = "";
				}

				XMLParser.GetAttributeValue(strBlockNumber, eChipDefinitionXmlAttributes.BlockCenter.ToString(), ref strValue);
			}
		
			//Chamber analysis description
			if(bAnalysisDescription)
			{
				// Runs only when the MatchingMethod marker was found. It works on the chamber
				// object through its ChamberInfoAD type, and once this block is entered the
				// method, the coordinates and all three region sets are required.
				ChipDefinition.ChamberInfoAD info = chipDef.CamberInformation as ChipDefinition.ChamberInfoAD;
				info.AnalysisDescription	= new ChipDefinition.ChamberAnalysisDescription();		
				//description method
				if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AnalysisDescription.ToString(), eChipDefinitionXmlAttributes.MatchingMethod.ToString(), ref strValue))
				{
				
					try
					{

					// Enum.Parse is wrapped here, so an unknown method name is logged and returns
					// false instead of throwing.
					info.AnalysisDescription.MatchingMethod	= (ChipDefinition.ChamberAnalysisDescription.eMatchingMethod)Enum.Parse(typeof(ChipDefinition.ChamberAnalysisDescription.eMatchingMethod), strValue);
					
					}
					catch(Exception)
					{
						ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.AnalysisDescription.ToString()+"->"+eChipDefinitionXmlAttributes.MatchingMethod.ToString());
						return false;
					}
				
				}
				else 
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.AnalysisDescription.ToString()+"->"+eChipDefinitionXmlAttributes.MatchingMethod.ToString());
					return false;
				}
				
				
				// Parsing alone is not enough: ProjectionCorrelation is the only accepted method,
				// and any other valid member is logged as unsupported.
				if(info.AnalysisDescription.MatchingMethod != ChipDefinition.ChamberAnalysisDescription.eMatchingMethod.ProjectionCorrelation)
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Method is not supported: "+eChipDefinitionXmlAttributes.MatchingMethod.ToString());
					return false;	
				}


				// MatchingCoordinates holds semicolon-separated lines of six comma values: start
				// x, start y, end x, end y, a byte for GradientDirections, and a line thickness.
				// For example, '0,0,10,0,1,2.5' gives a line from (0,0) to (10,0) with
				// GradientDirections 1 and thickness 2.5. All numbers use the invariant culture,
				// so a period is the decimal separator whatever the system locale.
				if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.AnalysisDescription.ToString(), eChipDefinitionXmlAttributes.MatchingCoordinates.ToString(), ref strValue))
				{
					bool _parsable = false;
					string[] _params = strValue.Split(';');
					// Split always returns at least one element, so this always sets _parsable to
					// true. Only an exception in the loop clears it, such as a line with fewer
					// than six values or a gradient value outside 0 to 255.
					if(_params.Length>0) _parsable = true;
					try
					{
						info.AnalysisDescription.MatchingCoordinates = new ArrayList();
						for(int i=0; i < _params.Length; i++)
						{
							string[] _p = _params[i].Split(',');
							ChipDefinition.ChamberAnalysisDescription.MatchLine line = new ChipDefinition.ChamberAnalysisDescription.MatchLine();
							line.StartPos = new PointF(float.Parse(_p[0],System.Globalization.CultureInfo.InvariantCulture), float.Parse(_p[1],System.Globalization.CultureInfo.InvariantCulture));
							line.EndPos = new PointF(float.Parse(_p[2],System.Globalization.CultureInfo.InvariantCulture), float.Parse(_p[3],System.Globalization.CultureInfo.InvariantCulture));
							line.GradientDirections = byte.Parse(_p[4],System.Globalization.CultureInfo.InvariantCulture);
							line.LineThickness = float.Parse(_p[5],System.Globalization.CultureInfo.InvariantCulture);
							info.AnalysisDescription.MatchingCoordinates.Add(line);
						}
					}
					catch (Exception)
					{
						_parsable = false;
					}
					if(!_parsable) 
					{
						ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.AnalysisDescription.ToString()+"->"+eChipDefinitionXmlAttributes.MatchingCoordinates.ToString());
						return false;	
					}
				}
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.AnalysisDescription.ToString()+"->"+eChipDefinitionXmlAttributes.MatchingCoordinates.ToString());
					return false;
				}

				//passive reference description
				int regions = 0;
				// Each of the three region sets is read in three steps: a required count that
				// sizes the array, coordinates that must supply exactly that many groups, and a
				// searching range shared by every region in the set.
				if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.PassiveReferenceCalculationRegion.ToString(), eChipDefinitionXmlAttributes.PR_NumberOfRegions.ToString(), ref regions))
				{
					// Every slot gets a fresh CalculationRegion, so with a count of 3 the
					// coordinate loop below has three objects to fill.
					info.AnalysisDescription.PassiveReferenceRegions = new ChipDefinition.ChamberAnalysisDescription.CalculationRegion[regions];
					for(int i=0; i<regions; i++)
					{
						info.AnalysisDescription.PassiveReferenceRegions[i]	= new ChipDefinition.ChamberAnalysisDescription.CalculationRegion();
					}

				}
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.PassiveReferenceCalculationRegion.ToString()+"->"+eChipDefinitionXmlAttributes.PR_NumberOfRegions.ToString());
					return false;
				}

				if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.PassiveReferenceCalculationRegion.ToString(), eChipDefinitionXmlAttributes.PR_RegionCoordinates.ToString(), ref strValue))
				{
					//1,2,2,2,2,3,5,6,1,1;5,2,2,2,2,3,5,6,1,1
					bool _parsable = false;
					// Groups are separated by semicolons and must number exactly as many as the
					// count. A count of 0 can never pass this, because Split yields at least one
					// group.
					string[] regionsr = strValue.Split(';');
					if(regionsr.Length == regions)
					{
						_parsable = true;
						try
						{
							for(int i=0; i<regions; i++)
							{
								string[] dynRegionCords = regionsr[i].Split(',');
								// Each group needs an even number of values, read as x,y pairs.
								// With a count of 2, '1,2,3,4;5,6,7,8' gives region 0 the points
								// (1,2),(3,4) and region 1 the points (5,6),(7,8). An odd group
								// clears _parsable while the loop continues, and the final check
								// then fails the load.
								if(dynRegionCords.Length%2==0)
								{
									info.AnalysisDescription.PassiveReferenceRegions[i].Positions = new PointF[dynRegionCords.Length/2];
									for(int j=0; j<(dynRegionCords.Length/2); j++)
									{
										info.AnalysisDescription.PassiveReferenceRegions[i].Positions[j]= new PointF(float.Parse(dynRegionCords[j*2],System.Globalization.CultureInfo.InvariantCulture), float.Parse(dynRegionCords[j*2+1],System.Globalization.CultureInfo.InvariantCulture));
									}
								}
								else _parsable = false;
							}
						}
						catch(Exception) { _parsable = false; }
					}
					if(!_parsable) 
					{
						ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.PassiveReferenceCalculationRegion.ToString()+"->"+eChipDefinitionXmlAttributes.PR_RegionCoordinates.ToString());
						return false;	
					}
				}
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.PassiveReferenceCalculationRegion.ToString()+"->"+eChipDefinitionXmlAttributes.PR_RegionCoordinates.ToString());
					return false;
				}
	
				if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.PassiveReferenceCalculationRegion.ToString(), eChipDefinitionXmlAttributes.PR_SearchingRange.ToString(), ref strValue))
				{
					//2,2
					bool _parsable = false;
					// The range must be exactly two values, for example '2,2', and the same X and
					// Y are copied into every region of this set.
					string[] dynRegion = strValue.Split(',');
					if(dynRegion.Length == 2)
					{
						_parsable = true;
						try
						{
							for(int j=0; j<info.AnalysisDescription.PassiveReferenceRegions.Length; j++)
							{
							info.AnalysisDescription.PassiveReferenceRegions[j].SearchingRange.X = float.Parse(dynRegion[0],System.Globalization.CultureInfo.InvariantCulture);
							info.AnalysisDescription.PassiveReferenceRegions[j].SearchingRange.Y = float.Parse(dynRegion[1],System.Globalization.CultureInfo.InvariantCulture);
							}
						}
						catch(Exception) { _parsable = false; }
					}
					if(!_parsable) 
					{
						ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.PassiveReferenceCalculationRegion.ToString()+"->"+eChipDefinitionXmlAttributes.PR_SearchingRange.ToString());
						return false;	
					}
				}
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.PassiveReferenceCalculationRegion.ToString()+"->"+eChipDefinitionXmlAttributes.PR_SearchingRange.ToString());
					return false;
				}


				//reporter region description

				if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ReporterCalculationRegion.ToString(), eChipDefinitionXmlAttributes.P_NumberOfRegions.ToString(), ref regions))
				{
					// Reporter regions use the P_ attribute names. regions is overwritten with
					// this set's count, so the coordinate check below compares against the
					// reporter count, not the passive reference count.
					info.AnalysisDescription.ReporterRegions = new ChipDefinition.ChamberAnalysisDescription.CalculationRegion[regions];
					for(int i=0; i<regions; i++)
					{
						info.AnalysisDescription.ReporterRegions[i]	= new ChipDefinition.ChamberAnalysisDescription.CalculationRegion();
					}

				}
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.ReporterCalculationRegion.ToString()+"->"+eChipDefinitionXmlAttributes.P_NumberOfRegions.ToString());
					return false;
				}

				if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ReporterCalculationRegion.ToString(), eChipDefinitionXmlAttributes.P_RegionCoordinates.ToString(), ref strValue))
				{
					//1,2,2,2,2,3,5,6,1,1;5,2,2,2,2,3,5,6,1,1
					bool _parsable = false;
					string[] regionsr = strValue.Split(';');
					if(regionsr.Length == regions)
					{
						_parsable = true;
						try
						{
							for(int i=0; i<regions; i++)
							{
								string[] dynRegionCords = regionsr[i].Split(',');
								if(dynRegionCords.Length%2==0)
								{
									info.AnalysisDescription.ReporterRegions[i].Positions = new PointF[dynRegionCords.Length/2];
									for(int j=0; j<(dynRegionCords.Length/2); j++)
									{
										info.AnalysisDescription.ReporterRegions[i].Positions[j]= new PointF(float.Parse(dynRegionCords[j*2],System.Globalization.CultureInfo.InvariantCulture), float.Parse(dynRegionCords[j*2+1],System.Globalization.CultureInfo.InvariantCulture));
									}
								}
								else _parsable = false;
							}
						}
						catch(Exception) { _parsable = false; }
					}
					if(!_parsable) 
					{
						ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.ReporterCalculationRegion.ToString()+"->"+eChipDefinitionXmlAttributes.P_RegionCoordinates.ToString());
						return false;	
					}
				}
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.ReporterCalculationRegion.ToString()+"->"+eChipDefinitionXmlAttributes.P_RegionCoordinates.ToString());
					return false;
				}
	
				if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.ReporterCalculationRegion.ToString(), eChipDefinitionXmlAttributes.P_SearchingRange.ToString(), ref strValue))
				{
					//2,2
					bool _parsable = false;
					string[] dynRegion = strValue.Split(',');
					if(dynRegion.Length == 2)
					{
						_parsable = true;
						try
						{
							for(int j=0; j<info.AnalysisDescription.ReporterRegions.Length; j++)
							{
								info.AnalysisDescription.ReporterRegions[j].SearchingRange.X = float.Parse(dynRegion[0], System.Globalization.CultureInfo.InvariantCulture);
								info.AnalysisDescription.ReporterRegions[j].SearchingRange.Y = float.Parse(dynRegion[1], System.Globalization.CultureInfo.InvariantCulture);
							}
						}
						catch(Exception) { _parsable = false; }						
					}
					if(!_parsable) 
					{
						ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.ReporterCalculationRegion.ToString()+"->"+eChipDefinitionXmlAttributes.P_SearchingRange.ToString());
						return false;	
					}
				}
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.ReporterCalculationRegion.ToString()+"->"+eChipDefinitionXmlAttributes.P_SearchingRange.ToString());
					return false;
				}

			
				//background region description

				if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.BackgroundCalculationRegion.ToString(), eChipDefinitionXmlAttributes.P_NumberOfRegions.ToString(), ref regions))
				{
					// The background set is read with the same P_ attribute names as the reporter
					// set, told apart only by the BackgroundCalculationRegion element that holds
					// them.
					info.AnalysisDescription.BackgroundRegions = new ChipDefinition.ChamberAnalysisDescription.CalculationRegion[regions];
					for(int i=0; i<regions; i++)
					{
						info.AnalysisDescription.BackgroundRegions[i]	= new ChipDefinition.ChamberAnalysisDescription.CalculationRegion();
					}

				}
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.BackgroundCalculationRegion.ToString()+"->"+eChipDefinitionXmlAttributes.P_NumberOfRegions.ToString());
					return false;
				}

				if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.BackgroundCalculationRegion.ToString(), eChipDefinitionXmlAttributes.P_RegionCoordinates.ToString(), ref strValue))
				{
					//1,2,2,2,2,3,5,6,1,1;5,2,2,2,2,3,5,6,1,1
					bool _parsable	= false;
					string[] regionsr = strValue.Split(';');
					if(regionsr.Length == regions)
					{
						_parsable = true;
						try
						{
							for(int i=0; i<regions; i++)
							{
								string[] dynRegionCords = regionsr[i].Split(',');
								if(dynRegionCords.Length%2==0)
								{
									info.AnalysisDescription.BackgroundRegions[i].Positions = new PointF[dynRegionCords.Length/2];
									for(int j=0; j<(dynRegionCords.Length/2); j++)
									{
										info.AnalysisDescription.BackgroundRegions[i].Positions[j]= new PointF(float.Parse(dynRegionCords[j*2],System.Globalization.CultureInfo.InvariantCulture), float.Parse(dynRegionCords[j*2+1],System.Globalization.CultureInfo.InvariantCulture));
									}
								}
								else _parsable = false;
							}
						}
						catch(Exception) { _parsable = false; }
					}
					if(!_parsable) 
					{
						ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.BackgroundCalculationRegion.ToString()+"->"+eChipDefinitionXmlAttributes.P_RegionCoordinates.ToString());
						return false;	
					}
				}
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.BackgroundCalculationRegion.ToString()+"->"+eChipDefinitionXmlAttributes.P_RegionCoordinates.ToString());
					return false;
				}
	
				if(XMLParser.GetAttributeValue(eChipDefinitionXmlElements.BackgroundCalculationRegion.ToString(), eChipDefinitionXmlAttributes.P_SearchingRange.ToString(), ref strValue))
				{
					//2,2
					bool _parsable = false;
					string[] dynRegion = strValue.Split(',');
					if(dynRegion.Length == 2)
					{
						_parsable = true;
						try
						{
							for(int j=0; j<info.AnalysisDescription.BackgroundRegions.Length; j++)
							{
								info.AnalysisDescription.BackgroundRegions[j].SearchingRange.X = float.Parse(dynRegion[0], System.Globalization.CultureInfo.InvariantCulture);
								info.AnalysisDescription.BackgroundRegions[j].SearchingRange.Y = float.Parse(dynRegion[1], System.Globalization.CultureInfo.InvariantCulture);								
							}
						}
						catch(Exception) { _parsable = false; }						
					}
					if(!_parsable) 
					{
						ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.BackgroundCalculationRegion.ToString()+"->"+eChipDefinitionXmlAttributes.P_SearchingRange.ToString());
						return false;	
					}
				}
				else
				{
					ErrorHandlingManager.ErrorLog(eAcqERROR.ACQUISITION_PARSECFGFILE_FAILED, "Failed to read Chip Definition Attribute: "+eChipDefinitionXmlElements.BackgroundCalculationRegion.ToString()+"->"+eChipDefinitionXmlAttributes.P_SearchingRange.ToString());
					return false;
				}
			}

			// Reaching here means every required attribute was read. Optional sections absent from
			// the file are left null or at their defaults.
			return true;
		}
		
		//parse the string (64,64) to a point and returns empty if unable
		private static Point ParsePairIntValues ( string inputString )
		{
			// Reads the first '(x,y)' in the text into a Point and returns Point.Empty for any
			// malformed input, so callers cannot tell '(0,0)' from a failure. Example: '(64,64)'
			// has '(' at 0 and ')' at 6, so the inner length is 6-0+1-2 = 5 and the substring is
			// '64,64'.
			int indexOfStart = inputString.IndexOf('(');
			if(indexOfStart < 0) return Point.Empty;
			int indexOfEnd	= inputString.IndexOf(')');
			if(indexOfEnd < 0) return Point.Empty;

			// The length leaves out the two brackets. If the first ')' comes before the first '('
			// or directly after it, as in ')(' or '()', the length is below 1 and Empty is
			// returned.
			int length = indexOfEnd - indexOfStart + 1 - 2;
			if(length < 1) return Point.Empty;
			string pairValues = inputString.Substring(indexOfStart+1,length);

			if(string.IsNullOrEmpty(pairValues)) return Point.Empty;
			string[] values = pairValues.Split(',');
			if(values.Length != 2) return Point.Empty;
			int x, y;
			// TryParse with the default integer style accepts surrounding whitespace, so '( 64, 64
			// )' also parses; any text after the first ')' is ignored.
			if(!int.TryParse(values[0], out x)) return Point.Empty;
			if(!int.TryParse(values[1], out y)) return Point.Empty;

			return new Point(x,y);
		}

		/// <summary>
		/// A failed pair gives a 0 by 0 Size, because Point.Empty has both coordinates at 0.
		/// </summary>
		private static Size ParseSize( string inputString )
		{
			Point p = ParsePairIntValues( inputString );
			return new Size(p.X, p.Y);
		}

		/// <summary>
		/// Splits on ';' and parses each part on its own, keeping one slot per part. An empty input
		/// yields a single Point.Empty, since Split returns one empty part.
		/// </summary>
		private static Point[] ParseArrayOfPairIntValues(string inputString)
		{
			string[] pairs = inputString.Split(';');
			int numPairs = pairs.Length;
			if(numPairs < 1) return null;

			Point[] points = new Point[numPairs];
			for(int i=0; i<numPairs; i++)
			{
				string pair = pairs[i];
				points[i] = ParsePairIntValues(pair);
			}

			return points;
		}

		/// <summary>
		/// Copies each parsed Point into a Size field by field, so '(10,20);(30,40)' gives sizes of
		/// 10 by 20 and 30 by 40.
		/// </summary>
		private static Size[] ParseArrayOfSizes( string inputString )
		{
			Point[] points = ParseArrayOfPairIntValues( inputString );
			Size[] sizes = new Size[points.Length];
			for(int i=0; i<points.Length; ++i)
			{
				sizes[i].Width = points[i].X;
				sizes[i].Height = points[i].Y;
			}

			return sizes;
		}

		//parse the string (64,16,16,64) into a rectangle, returns empty if failed
		private static Rectangle ParseRectangleValue ( string inputString )
		{
			// Uses the same bracket handling as ParsePairIntValues, but for four values: x, y,
			// width, height. '(64,16,16,64)' has ')' at 12, which gives length 11 and the
			// substring '64,16,16,64'. That becomes a rectangle at (64,16) that is 16 wide and 64
			// high.
			int indexOfStart = inputString.IndexOf('(');
			if(indexOfStart < 0) return Rectangle.Empty;
			int indexOfEnd	= inputString.IndexOf(')');
			if(indexOfEnd < 0) return Rectangle.Empty;

			int length = indexOfEnd - indexOfStart + 1 - 2;
			// Inner text shorter than 3 characters is rejected at once. Longer text must still
			// split into exactly four integers.
			if(length < 3) return Rectangle.Empty;
			string pairValues = inputString.Substring(indexOfStart+1,length);

			if(string.IsNullOrEmpty(pairValues)) return Rectangle.Empty;
			string[] values = pairValues.Split(',');
			if(values.Length != 4) return Rectangle.Empty;
			int x, y, width, height;
			if(!int.TryParse(values[0], out x)) return Rectangle.Empty;
			if(!int.TryParse(values[1], out y)) return Rectangle.Empty;
			if(!int.TryParse(values[2], out width)) return Rectangle.Empty;
			if(!int.TryParse(values[3], out height)) return Rectangle.Empty;

			return new Rectangle(x,y,width, height);
		}

		private static Rectangle[] ParseArrayOfRectangleValues(string inputString)
		{
			// Each semicolon part is parsed separately, so one bad rectangle becomes
			// Rectangle.Empty in its slot without affecting the others.
			string[] rects = inputString.Split(';');
			int numRects = rects.Length;
			if(numRects < 1) return null;

			Rectangle[] rectangles = new Rectangle[numRects];
			for(int i=0; i<numRects; i++)
			{
				string rectStr = rects[i];
				rectangles[i] = ParseRectangleValue(rectStr);
			}

			return rectangles;
		}

		/// <summary>
		/// Parses semicolon-separated integers and marks each entry that fails with int.MinValue,
		/// so the array length always equals the number of parts: '4;;7' gives 4, int.MinValue, 7.
		/// </summary>
		private static int[] ParseIntValueArray( string inputString )
		{
			string[] values = inputString.Split(';');
			if(values.Length < 1) return null;

			int[] retvalues = new int[values.Length];
			int iValue;

			for(int i=0; i<values.Length; i++)
			{
				if(int.TryParse(values[i], out iValue))
				{
					retvalues[i] = iValue;
				}
				else
				{
					retvalues[i] = int.MinValue;
				}
			}

			return retvalues;
		}

		/// <summary>
		/// A file counts as valid when CXMLParser parses it with the chip definition root. Any
		/// exception, such as from an unreadable file, counts as invalid, and attribute content is
		/// left to LoadChipDefinition.
		/// </summary>
		public bool IsValidChipDefinitionFile(string strFileName)
		{
			CXMLParser xmlParser = new CXMLParser();
			try
			{
				return  xmlParser.ParseXMLFile(strFileName, XML_FILE_PATH.ChipDefinitionXmlRoot);
			}
			catch 
			{
				
			}
			return false;
		}
	}
}
