/*
 * Holds one run of a chip experiment as a serializable record: instrument and user identifiers,
 * camera, run protocol, chip definition, image data, and the sample and reagent containers. The
 * constructor that takes an application type stamps the schema and start and end times. The
 * New*Container methods build containers from the chip definition according to ApplicationType and
 * raise the content-modified flags. The chamber mapping methods convert between image chamber
 * positions and sample and reagent inlet indices, using the chip's block layout and the camera
 * rotation rounded to whole degrees. In-memory state is marked NonSerialized, and later members
 * are OptionalField so that older data files still deserialize.
 */
namespace Pelmemex.VelnoRia.DataModel
{
	using System;
	using System.IO;
	using System.Runtime.Serialization;
	using System.Collections;

	using Pelmemex.VelnoRia.Common;
	using Pelmemex.VelnoRia.DataModel.Images;
	using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
	using Pelmemex.VelnoRia.DataModel.SystemCalibrations;
	using Pelmemex.VelnoRia.DataModel.Dispensing;


	/***********************************************************************
	 *  S E R I A L I Z A T I O N   W A R N I N G
	 *  
	 * ADD NEW MEMBER WITH OptionalField ATTRIBUTE OR THE OLD DATA FILES WILL FAIL!!!
	 *
	 ***********************************************************************/

	[Serializable()]
	public partial class ChipRun : Element, IParameterStore
	{
		#region Constants
		/// <summary>
		/// Written into schema only by the constructor that takes an application type, so a run
		/// built with the parameterless constructor, or loaded from a file without the field, keeps
		/// schema at 0.
		/// </summary>
		const int ChipRunObjectSchema = 1;
		const string GeneExpressionAppName = "Gene Expression";
		const string SNPAppName = "Genotyping";
		const string DIDAppName = "Digital PCR";
		const string ImmunoAssayAppName = "Immuno Assay";
		const string MeltingCurveAppName = "Melting Curve";
		const string ThermalOnlyName = "Thermal Only";

		#endregion // Constants

		#region data members

		public string SystemID;
		public string UserName;
		public CameraBase CCDCamera;
		public string ThermoCyclerID;
		/// <summary>
		/// Write-only. The value goes into ReferenceID from Element, so code that needs to read it
		/// back must use ReferenceID.
		/// </summary>
		public string SystemConfig {set{this.ReferenceID = value;}}
		/// <summary>
		/// The application-type constructor sets StartTime and EndTime to local DateTime.Now. The
		/// parameterless constructor leaves both at default(DateTime).
		/// </summary>
		public DateTime StartTime;
		public DateTime EndTime;
		public RunProtocol   runProtocol;
		public Dye PassiveReferenceDye;
		public ProbeType[] probeTypeArray;
		public ChipDefinition chipDefinition;
		/// <summary>
		/// Gates the three content-modified flags below. While it is 0 or less, their setters store
		/// nothing in the flag and only raise m_bModified.
		/// </summary>
		public int iNumOfImageData;
		public ArrayList ImageDataArrayList;
		public SampleContainer sampleContainer;
		public ReagentContainer reagentContainer;
		/// <summary>
		/// Exposes the private ProtocolLog, which is serialized with the run. The immuno properties
		/// replace any object held here that is not an ImmunoAppData.
		/// </summary>
		public object ApplicationData { get{return ProtocolLog; }
										set{ProtocolLog = value;} }
		public ProtocolModelTemplate ModelProtocol;

		[NonSerialized]
		public SystemCalibrationDB UniformityNormalization;	// undesired reference for persistent data item

		/// <summary>
		/// Typed as object so it can hold any application-specific data. Its runtime type must
		/// itself be serializable for the run to serialize.
		/// </summary>
		private object ProtocolLog;

		/// <summary>
		/// Not serialized, so after loading it is null until the loader assigns it.
		/// CreateBackupFile works from this path.
		/// </summary>
		[NonSerialized]
		public string Filename;

		[NonSerialized]
		public string ProjectPath;

		[NonSerialized]
		public string DataPath;

		/// <summary>
		/// Raised by any content-flag setter that receives true, whether or not iNumOfImageData
		/// allows the flag itself to change. A false value leaves it untouched.
		/// </summary>
		[NonSerialized]
		private bool m_bModified;

		[NonSerialized]
		private FileStream streamFileLock;

		/// <summary>
		/// Example: with iNumOfImageData at 0, setting true leaves the getter returning false but
		/// sets m_bModified. With 3 images, setting true stores true. Setting false later stores
		/// false, and m_bModified stays true.
		/// </summary>
		public bool IsSampleContentModifiedForAnalysis
		{
			set
			{
				if (iNumOfImageData > 0)
					m_bIsSampleContentModifiedForAnalysis = value;
				if (value == true)
					m_bModified = true;
			}
			get
			{
				return (m_bIsSampleContentModifiedForAnalysis);
			}
		}

		/// <summary>
		/// Follows the same rule as the sample flag, but for the reagent content.
		/// </summary>
		public bool IsReagentContentModifiedForAnalysis
		{
			set
			{
				if (iNumOfImageData > 0)
					m_bIsReagentContentModifiedForAnalysis = value;
				if (value == true)
					m_bModified = true;
			}
			get
			{
				return (m_bIsReagentContentModifiedForAnalysis);
			}
		}

		/// <summary>
		/// Follows the same rule as the sample flag, but for quality-call content.
		/// </summary>
		public bool IsQualityCallContentModifiedForAnalysis
		{
			set
			{
				if (iNumOfImageData > 0)
					m_bIsQualityCallContentModifiedForAnalysis = value;
				if (value == true)
					m_bModified = true;
			}
			get
			{
				return (m_bIsQualityCallContentModifiedForAnalysis);
			}
		}
		
		/// <summary>
		/// Optional in serialization, so AcqVersion and AcqBuild are null for runs loaded from
		/// files written before these fields existed.
		/// </summary>
		[OptionalField]
		public string AcqVersion;

		[OptionalField]
		public string AcqBuild;
		
		/// <summary>
		/// Selects which containers the New*Container methods build. When a loaded file lacks this
		/// field, it holds the enum's default value.
		/// </summary>
		[OptionalField]
		public VelnoRiaApplications ApplicationType;
		
		/// <summary>
		/// The three flag fields are optional. Files without them load with false, meaning not
		/// modified.
		/// </summary>
		[OptionalField]
		private bool m_bIsSampleContentModifiedForAnalysis;

		[OptionalField]
		private bool m_bIsReagentContentModifiedForAnalysis;	
	
		[OptionalField]
		private bool m_bIsQualityCallContentModifiedForAnalysis;
		
		[OptionalField]
		private ChipRunComments chipRunComments;
		public ChipRunComments ChipRunComments
		{
			get { return chipRunComments; }
			set { chipRunComments = value; }
		}

		/// <summary>
		/// Not serialized, so every loaded run starts with IsReadOnly false until a caller sets it.
		/// </summary>
		[NonSerialized]
		private bool m_bReadOnly;
		public bool IsReadOnly
		{
			get { return m_bReadOnly; }
			set { m_bReadOnly = value; }
		}

		/// <summary>
		/// Created lazily on first access and then cached with this run as its source. Being
		/// NonSerialized, it is rebuilt on first use after loading.
		/// </summary>
		[NonSerialized]
		private ChipAssaysIterator m_chipAssaysIterator;
		public ChipAssaysIterator ChipAssaysIterator
		{
			get
			{
				if (m_chipAssaysIterator == null)
					m_chipAssaysIterator = new ChipAssaysIterator(this);
				return m_chipAssaysIterator;
			}
		}

		/// <summary>
		/// Follows the same lazy, cached, NonSerialized pattern as ChipAssaysIterator.
		/// </summary>
		[NonSerialized]
		private ChipSamplesIterator m_chipSamplesIterator;
		public ChipSamplesIterator ChipSamplesIterator
		{
			get
			{
				if (m_chipSamplesIterator == null)
					m_chipSamplesIterator = new ChipSamplesIterator(this);
				return m_chipSamplesIterator;
			}
		}

		[OptionalField]
		private CustomHeatMapLayout customHeatMapLayout;
		public CustomHeatMapLayout CustomHeatMapLayout
		{
			get
			{
				return customHeatMapLayout;
			}
			set
			{
				customHeatMapLayout = value;
			}
		}

		/// <summary>
		/// A whole ChipRun referenced from this one. When set, it is serialized in the same object
		/// graph as this run.
		/// </summary>
		[OptionalField]
		private ChipRun secondaryAnalysisChipRun;
		public ChipRun SecondaryAnalysisChipRun
		{
			get
			{
				return secondaryAnalysisChipRun;
			}
			set
			{
				secondaryAnalysisChipRun = value;
			}
		}

		[NonSerialized]
		private Hashtable ht_srii;

		[NonSerialized]
		private Hashtable ht_rrii;

		/// <summary>
		/// Exposed read-only through Schema, so the schema number can be set only by the
		/// constructor or by deserialization.
		/// </summary>
		[OptionalField]
		private int schema;
		public int Schema { get { return schema; } }

		#endregion // data members

		#region public methods
		/// <summary>
		/// Copies the run file next to itself with the extension appended; for example, Filename
		/// "run.dat" with backupExt "bak" gives "run.dat.bak". Nothing happens when Filename is
		/// null or the file does not exist. Every exception from File.Copy is swallowed, including
		/// an existing target when overwrite is false, so the caller gets no signal of failure.
		/// </summary>
		public void CreateBackupFile(string backupExt, bool overwrite)
		{
			if (File.Exists(this.Filename))
			{
				string backupFilename = string.Format("{0}.{1}", this.Filename, backupExt);
				try { File.Copy(this.Filename, backupFilename, overwrite); }
				catch {}
			}
		}
		public void CreateSchemaBackup() {}

		#endregion

		#region defContractor
		/// <summary>
		/// Leaves schema at 0, ApplicationType at its default and both times at default(DateTime).
		/// </summary>
		public ChipRun(){}
		/// <summary>
		/// This constructor is the one that stamps the current schema number, so new runs are
		/// distinguishable from runs that were loaded without it.
		/// </summary>
		public ChipRun(VelnoRiaApplications appType)
		{
			this.ApplicationType = appType;
			this.schema = ChipRunObjectSchema;
			this.StartTime = DateTime.Now;
			this.EndTime = DateTime.Now;
		}
		#endregion
		#region data method
		
		/// <summary>
		/// Returns the field as stored, even when it is a multi-plate container. The
		/// GetSourceSampleContainter overloads resolve a single plate instead.
		/// </summary>
		public SampleContainer GetSampleContainter() { return this.sampleContainer; }

		/// <summary>
		/// For a multi-plate container this returns the plate that container reports as current.
		/// For any other container it returns the field itself, which may be null.
		/// </summary>
		public SampleContainer GetSourceSampleContainter()
		{
			SampleContainer retSC = this.sampleContainer;
			if (this.sampleContainer is MultiSBS96DNASampleContainer)
			{
				MultiSBS96DNASampleContainer multiSC = this.sampleContainer as MultiSBS96DNASampleContainer;
				retSC = multiSC.GetCurrentSampleContainer();
			}
			return retSC;
		}

		/// <summary>
		/// The index is chosen only by well count: 12 or fewer sample wells gives 1, and more gives
		/// 0. For example, 12 wells gives 1 and 48 wells gives 0. chipDefinition must not be null.
		/// </summary>
		public int GetDefaultSampleSourceContainerTypeIndex()
		{
			if (chipDefinition.sampleContainer.iNumberOfWells  <= 12)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// Applies the same rule as the sample version to the chip's reagent well count, so 12 or
		/// fewer wells gives 1.
		/// </summary>
		public int GetDefaultReagentSourceContainerTypeIndex()
		{
			if (chipDefinition.reagentContainer.iNumberOfWells  <= 12)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// Only a multi-plate container uses the index. Otherwise the single container is returned
		/// regardless of the index value.
		/// </summary>
		public SampleContainer GetSourceSampleContainter(int index)
		{
			SampleContainer retSC = this.sampleContainer;
			if (this.sampleContainer is MultiSBS96DNASampleContainer)
			{
				MultiSBS96DNASampleContainer multiSC =  this.sampleContainer as MultiSBS96DNASampleContainer;
				retSC = multiSC.GetSampleContainerByIndex(index);
			}
			return retSC;
		}

		/// <summary>
		/// Only a multi-plate container resolves the name. Otherwise the single container is
		/// returned regardless of the name.
		/// </summary>
		public SampleContainer GetSourceSampleContainter(string szName)
		{
			SampleContainer retSC = this.sampleContainer;
			if (this.sampleContainer is MultiSBS96DNASampleContainer)
			{
				MultiSBS96DNASampleContainer multiSC = this.sampleContainer as MultiSBS96DNASampleContainer;
				retSC = multiSC.GetCurrentSampleContainer(szName);
			}
			return retSC;
		}

		/// <summary>
		/// A multi-plate container returns its SourcePlates list. A single container is wrapped in
		/// a new one-element list. With no container the result is null, not an empty list.
		/// </summary>
		public ArrayList GetSourceSampleContainters()
		{
			ArrayList SourcePlates = null;
			if (this.sampleContainer is MultiSBS96DNASampleContainer)
			{
				MultiSBS96DNASampleContainer multiSC = this.sampleContainer as MultiSBS96DNASampleContainer;
				SourcePlates = multiSC.SourcePlates;
			}
			else if (this.sampleContainer != null)
			{
				SourcePlates = new ArrayList();
				SourcePlates.Add(this.sampleContainer);
			}
			return SourcePlates;
		}
	#region immuno method
		/// <summary>
		/// The setter turns ApplicationData into an ImmunoAppData whenever it is not one, even when
		/// the value is null, which discards any other application data it held.
		/// </summary>
		public ImmunoRowsContainer ImmunoRowsContainer
		{
			set
			{
				ImmunoAppData iad = this.ApplicationData as ImmunoAppData;
				if (iad == null)
				{
					this.ApplicationData = new ImmunoAppData();
					iad = this.ApplicationData as ImmunoAppData;
				}
				iad.ImmunoRowsContainer = value;
			}
			// Without immuno application data the getter returns null and leaves the data as it is.
			get
			{
				ImmunoAppData iad = this.ApplicationData as ImmunoAppData;
				if (iad != null)
					return iad.ImmunoRowsContainer;
				else
				{
					return null;
				}
			}
		}
		
		/// <summary>
		/// Rows and columns live in the same ImmunoAppData instance, so setting one after the other
		/// keeps both.
		/// </summary>
		public ImmunoColumnsContainer ImmunoColumnsContainer
		{
			set
			{
				ImmunoAppData iad = this.ApplicationData as ImmunoAppData;
				if (iad == null)
				{
					this.ApplicationData = new ImmunoAppData();
					iad = this.ApplicationData as ImmunoAppData;
				}
				iad.ImmunoColumnsContainer = value;
			}
			get
			{
				ImmunoAppData iad = this.ApplicationData as ImmunoAppData;
				if (iad != null)
					return iad.ImmunoColumnsContainer;
				else
					return null;
			}
		}

		public ImmunoRowsContainer GetImmunoRowsContainer()
		{
			return this.ImmunoRowsContainer;
		}
		
		public ImmunoColumnsContainer GetImmunoColumnsContainer()
		{
			return this.ImmunoColumnsContainer;
		}
		
	
		/// <summary>
		/// Only ImmunoMatrix runs get a container. A FICC type is built from the chip's sample
		/// inlet definition and named after the chip type, while other types are built from
		/// cformat. Other applications store null, which still installs an empty ImmunoAppData. The
		/// sample flag is raised in every case.
		/// </summary>
		public ImmunoRowsContainer NewImmunoRowsContainer(eContainerType ctype, eContainerFormat cformat)
		{			
			if (this.ApplicationType == VelnoRiaApplications.ImmunoMatrix)
			{
				if (ctype == eContainerType.FICC)
				{
					ImmunoRowsContainer iri = new ImmunoRowsContainer(this.chipDefinition.sampleContainer, this.ApplicationType);
					iri.ContainerTypeName = string.Copy(this.chipDefinition.Type) + " : Rows Inlets";
					this.ImmunoRowsContainer = iri;
				}
				else
				{
					this.ImmunoRowsContainer = new ImmunoRowsContainer(cformat, this.ApplicationType);
				}
			}
			else
			{
				this.ImmunoRowsContainer = null;
			}
			this.IsSampleContentModifiedForAnalysis = true;
			return this.ImmunoRowsContainer;
		}

		/// <summary>
		/// Mirrors NewImmunoRowsContainer but builds from the chip's reagent inlet definition and
		/// raises the reagent flag instead.
		/// </summary>
		public ImmunoColumnsContainer NewImmunoColumnsContainer(eContainerType ctype, eContainerFormat cformat)
		{
			if (this.ApplicationType == VelnoRiaApplications.ImmunoMatrix)
			{
				if (ctype == eContainerType.FICC)
				{
					ImmunoColumnsContainer ici = new ImmunoColumnsContainer(this.chipDefinition.reagentContainer, this.ApplicationType);
					ici.ContainerTypeName = string.Copy(this.chipDefinition.Type) + " : Columns Inlets";
					this.ImmunoColumnsContainer = ici;
				}
				else
				{
					this.ImmunoColumnsContainer = new ImmunoColumnsContainer(cformat, this.ApplicationType);
				}
			}
			else
			{
				this.ImmunoColumnsContainer = null;
			}
			this.IsReagentContentModifiedForAnalysis = true;
			return this.ImmunoColumnsContainer;
		}
	#endregion
		/// <summary>
		/// Only the four DNA application types get a container, built from the chip's sample inlet
		/// definition. DID runs name it as shared sample-and-detector inlets. Unlike the overload
		/// below, this one does not set the passive reference name.
		/// </summary>
		public SampleContainer NewSampleContainer()
		{
			if (this.ApplicationType == VelnoRiaApplications.GeneExpression ||
				this.ApplicationType == VelnoRiaApplications.SNP ||
				this.ApplicationType == VelnoRiaApplications.DID ||
				this.ApplicationType == VelnoRiaApplications.MeltingCurve)
			{
				DNASampleContainer	sample = new DNASampleContainer(this.chipDefinition.sampleContainer, this.ApplicationType);
				this.sampleContainer = sample;
				if (this.ApplicationType == VelnoRiaApplications.DID)
				{
					sample.ContainerTypeName = string.Copy(this.chipDefinition.Type) + " : Sample and Detector Inlets";
				}
				else
				{
					sample.ContainerTypeName = string.Copy(this.chipDefinition.Type) + " : Sample Inlets";
				}
			}
			else
			{
				this.sampleContainer = null;
			}
			this.IsSampleContentModifiedForAnalysis = true;
			return this.sampleContainer;
		}
		/// <summary>
		/// A FICC type follows the chip's inlets. An SBS96 column plate on a chip with more than 96
		/// sample wells becomes a multi-plate container with wells/96 plates, using integer
		/// division: 192 wells gives 2 plates, and 200 wells also gives 2. Every other type is a
		/// single container of cformat. PassiveReferenceDye must be set, because its name is copied
		/// into the contents.
		/// </summary>
		public SampleContainer NewSampleContainer(eContainerType ctype, eContainerFormat cformat)
		{
			if (this.ApplicationType == VelnoRiaApplications.GeneExpression ||
				this.ApplicationType == VelnoRiaApplications.SNP ||
				this.ApplicationType == VelnoRiaApplications.DID ||
				this.ApplicationType == VelnoRiaApplications.MeltingCurve)
			{
				DNASampleContainer sample = null;
				if (ctype == eContainerType.FICC)
				{
					sample = new DNASampleContainer(this.chipDefinition.sampleContainer, this.ApplicationType);
					if (this.ApplicationType == VelnoRiaApplications.DID)
					{
						sample.ContainerTypeName = string.Copy(this.chipDefinition.Type) + " : Sample and Detector Inlets";
					}
					else
					{
						sample.ContainerTypeName = string.Copy(this.chipDefinition.Type) + " : Sample Inlets";
					}
				}
				else
				{
					if (cformat == eContainerFormat.Column_SBS96_Plate && this.chipDefinition.sampleContainer.iNumberOfWells > 96)
						sample = new MultiSBS96DNASampleContainer(this.chipDefinition.sampleContainer.iNumberOfWells/96, this.chipDefinition.sampleContainer, this.ApplicationType);
					else
						sample = new DNASampleContainer(cformat, this.ApplicationType);
				}
				sample.dnaSampleContents.PassiveReferenceName = string.Copy(this.PassiveReferenceDye.Name);
				this.sampleContainer = sample;
			}
			else
			{
				this.sampleContainer = null;
			}
			this.IsSampleContentModifiedForAnalysis = true;
			return this.sampleContainer;
		}
		public ReagentContainer GetReagentContainter()	{ return this.reagentContainer;	}
		/// <summary>
		/// Registers each probe type name in array order before InitReagents receives the same
		/// array. For DNA application types, probeTypeArray must not be null. Other application
		/// types clear the reagent container.
		/// </summary>
		public ReagentContainer NewReagentContainer()
		{
			if (this.ApplicationType == VelnoRiaApplications.GeneExpression ||
				this.ApplicationType == VelnoRiaApplications.SNP ||
				this.ApplicationType == VelnoRiaApplications.DID ||
				this.ApplicationType == VelnoRiaApplications.MeltingCurve)
			{
				DetectorContainer reagent = new DetectorContainer(this.chipDefinition.reagentContainer);
				for (int i = 0; i <this.probeTypeArray.Length; i++)
				{
					reagent.detectorMixContents.AddProbeTypeName(this.probeTypeArray[i].Name, this.ApplicationType);
				}
				reagent.InitReagents(this.probeTypeArray);
				this.reagentContainer = reagent;
				if (this.ApplicationType == VelnoRiaApplications.DID)
				{
					reagent.ContainerTypeName = string.Copy(this.chipDefinition.Type) + " : Sample and Detector Inlets";
				}
				else
				{
					reagent.ContainerTypeName = string.Copy(this.chipDefinition.Type) + " : Assay Detector Inlets";
				}
			}
			else
			{
				this.reagentContainer = null;
			}
			this.IsReagentContentModifiedForAnalysis = true;
			return this.reagentContainer;
		}
		/// <summary>
		/// The container comes from the chip's reagent inlets for FICC, or from cformat otherwise.
		/// Only the FICC branch sets ContainerTypeName. The probe type registration and
		/// InitReagents follow the same order as the parameterless overload.
		/// </summary>
		public ReagentContainer NewReagentContainer(eContainerType ctype, eContainerFormat cformat)
		{
			if (this.ApplicationType == VelnoRiaApplications.GeneExpression ||
				this.ApplicationType == VelnoRiaApplications.SNP ||
				this.ApplicationType == VelnoRiaApplications.DID ||
				this.ApplicationType == VelnoRiaApplications.MeltingCurve)
			{
				DetectorContainer reagent = null;
				if (ctype == eContainerType.FICC)
				{
					reagent = new DetectorContainer(this.chipDefinition.reagentContainer);
					if (this.ApplicationType == VelnoRiaApplications.DID)
					{
						reagent.ContainerTypeName = string.Copy(this.chipDefinition.Type) + " : Sample and Detector Inlets";
					}
					else
					{
						reagent.ContainerTypeName = string.Copy(this.chipDefinition.Type) + " : Assay Detector Inlets";
					}
				}
				else
				{
					reagent = new DetectorContainer(cformat);
				}
				for (int i = 0; i < this.probeTypeArray.Length; i++)
				{
					reagent.detectorMixContents.AddProbeTypeName(this.probeTypeArray[i].Name, this.ApplicationType);
				}
				reagent.InitReagents(this.probeTypeArray);
				this.reagentContainer = reagent;
			}
			else
			{
				this.reagentContainer = null;
			}
			this.IsReagentContentModifiedForAnalysis = true;
			return this.reagentContainer;
		}
		/// <summary>
		/// Only the sample container is updated. The reagent container is not touched.
		/// </summary>
		public void UpdateSampleReagentContainer()
		{
			if(this.sampleContainer != null)
				this.sampleContainer.UpdateContainer();
		}
		#region chamber/dispensing mapping
		/// <summary>
		/// The rotation is rounded by adding 0.5 and truncating, so 89.6 becomes 90 and counts as
		/// rotated, while 269.4 becomes 269 and does not.
		/// </summary>
		public bool IsCameraRotated90or270Degrees()
		{
			if (this.CCDCamera == null)
				return false;
			int ri = (int)(this.CCDCamera.ImageRotationRelatedToChipDefinition + 0.5);
			return (ri == 90 || ri == 270);
		}
		/// <summary>
		/// Example: 4 chambers per block along Y times 12 blocks along Y gives 48 image rows. At 90
		/// or 270 degrees the row and column counts are swapped. Without a camera or chip
		/// definition, both outputs are -1 and the result is false.
		/// </summary>
		public bool GetImageChamberNumberRowsAndColumns(out int numImageRows, out int numImageCols)
		{
			numImageRows = numImageCols = -1;
			if (this.CCDCamera == null || this.chipDefinition == null)
				return false;

			numImageRows =(this.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y
							* this.chipDefinition.CamberInformation.NumOfBlocks.Y);
			numImageCols = (this.chipDefinition.CamberInformation.NumOfChambersPerBlock.X
							* this.chipDefinition.CamberInformation.NumOfBlocks.X);

			int ri = (int)(this.CCDCamera.ImageRotationRelatedToChipDefinition + 0.5);
			if (ri == 90 || ri == 270)
			{
				int t = numImageRows;
				numImageRows = numImageCols;
				numImageCols = t;
			}
			return true;
		}

		/// <summary>
		/// Converts the chip's inter-block spacing into pixels by dividing by the camera's pixel
		/// resolution. For example, dX 1.2 over resolution 0.012 gives 100. When the camera is
		/// rotated, image X is taken from the chip's Y spacing and Y resolution.
		/// </summary>
		public bool GetImageBlockIntervals(out double ibX, out double ibY)
		{
			ibX = ibY = 0.0;

			if (this.CCDCamera == null || this.chipDefinition == null)
				return false;

			if (IsCameraRotated90or270Degrees())
			{
				ibX = this.chipDefinition.CamberInformation.Inter_Block_Spacing.dY / this.CCDCamera.PixelResolution.Y;
				ibY = this.chipDefinition.CamberInformation.Inter_Block_Spacing.dX / this.CCDCamera.PixelResolution.X;
			}
			else
			{
			ibX = this.chipDefinition.CamberInformation.Inter_Block_Spacing.dX / this.CCDCamera.PixelResolution.X;
			ibY = this.chipDefinition.CamberInformation.Inter_Block_Spacing.dY / this.CCDCamera.PixelResolution.Y;
			}
			return true;

		}

		/// <summary>
		/// Chamber sizes are truncated to whole pixels, so 0.25 / 0.012 = 20.83 gives 20, while the
		/// spacings stay fractional. The axes are swapped for 90 or 270 degree rotation in the same
		/// way as GetImageBlockIntervals.
		/// </summary>
		public bool GetImageChamberSizeAndInterval(out int cX, out int cY, out double iX, out double iY)
		{
			cX = cY = 0;
			iX = iY = 0.0;
			if (this.CCDCamera == null || this.chipDefinition == null)
				return false;
			if (IsCameraRotated90or270Degrees())
			{
				cX =(int)(this.chipDefinition.CamberInformation.ChamberSize.dY / this.CCDCamera.PixelResolution.Y);
				cY =(int)(this.chipDefinition.CamberInformation.ChamberSize.dX / this.CCDCamera.PixelResolution.X);

				iX = this.chipDefinition.CamberInformation.Intra_Block_ChamberSpacing.dY / this.CCDCamera.PixelResolution.Y;
				iY = this.chipDefinition.CamberInformation.Intra_Block_ChamberSpacing.dX / this.CCDCamera.PixelResolution.X;
			}
			else
			{
			cX =(int)(this.chipDefinition.CamberInformation.ChamberSize.dX / this.CCDCamera.PixelResolution.X);
			cY =(int)(this.chipDefinition.CamberInformation.ChamberSize.dY / this.CCDCamera.PixelResolution.Y);

			iX = this.chipDefinition.CamberInformation.Intra_Block_ChamberSpacing.dX / this.CCDCamera.PixelResolution.X;
			iY = this.chipDefinition.CamberInformation.Intra_Block_ChamberSpacing.dY / this.CCDCamera.PixelResolution.Y;
			}
			return true;
		}

		/// <summary>
		/// The block row picks a 1-based sample inlet from the block's mapping. FICC inlet n reads
		/// SampleArray[n-1]. Otherwise the inlet is looked up as a source well. In column-by-column
		/// order the index becomes (column-1)*rows + row; for example, column 3 and row 2 on an
		/// 8-row plate gives 18, which reads SampleArray[17].
		/// </summary>
		private Sample GetSample(int x,int y)
		{
			Sample retSample = null;
			int blockIndex, blockRow, blockCol, sampleToChamberIndex, sourceWellIndex = -1;

			if (this.sampleContainer != null && this.sampleContainer.IsContentDefined( ) == true)
			{
				if(GetChamberIndex(x, y, out blockIndex, out blockRow, out blockCol))
				{
					sampleToChamberIndex = this.chipDefinition.CamberInformation.BlockInfoArray[blockIndex].SampeToChamberMapping[blockRow];
					if (this.sampleContainer.ContainerType == eContainerType.FICC)
					{
						retSample = this.sampleContainer.SampleArray[sampleToChamberIndex -1];
					}
					else
					{
						if (this.sampleContainer.ToChipContainerMapping.WellMapLookup(sampleToChamberIndex, ref sourceWellIndex))
						{
							if (this.sampleContainer.IndexedMethod == ContainerBase.eIndexedMethod.ColumnByColumn)
							{
								ContainerWell cw = this.sampleContainer.ToChipContainerMapping.GetSourceWell(sourceWellIndex);
								sourceWellIndex = (cw.ColumnIndex - 1) * this.sampleContainer.iNumberOfRows + cw.RowNumericIndex;
							}
							retSample = this.sampleContainer.SampleArray[sourceWellIndex-1];
						}
					}
				}
			}
			return retSample;
		}

		/// <summary>
		/// FICC inlets outside 1..SampleArray.Length return null. For plates, a missing mapping or
		/// a failed lookup returns null, and a found well is converted to the array position the
		/// same way as in GetSample.
		/// </summary>
		public Sample GetSampleByInlet(int InletIndex)
		{
			Sample retSample = null;

			if (this.sampleContainer != null)
			{
				if (this.sampleContainer.ContainerType == eContainerType.FICC)
				{
					if (InletIndex >= 1 && InletIndex <= this.sampleContainer.SampleArray.Length)
					{
						retSample = this.sampleContainer.SampleArray[InletIndex - 1];
					}
				}
				else
				{
					int sourceWellIndex = -1;
					if (this.sampleContainer.ToChipContainerMapping == null)
					{
						return null;
					}
					if (this.sampleContainer.ToChipContainerMapping.WellMapLookup(InletIndex, ref sourceWellIndex))
					{
						if (this.sampleContainer.IndexedMethod == ContainerBase.eIndexedMethod.ColumnByColumn)
						{
							ContainerWell cw = this.sampleContainer.ToChipContainerMapping.GetSourceWell(sourceWellIndex);
							sourceWellIndex = (cw.ColumnIndex - 1) * this.sampleContainer.iNumberOfRows + cw.RowNumericIndex;
						}
						retSample = this.sampleContainer.SampleArray[sourceWellIndex - 1];
					}
				}
			}
			return retSample;
		}

		/// <summary>
		/// Resolves the chamber's reagent mix through the block column, using the same path as
		/// GetReagentMix. It then returns the first non-null reagent whose probe type name matches
		/// exactly with a case-sensitive comparison. It returns null if there is no mix or no
		/// match.
		/// </summary>
		public Reagent GetReagent(int x, int y, string probeTypeName)
		{
			ReagentMix retReagentMix = null;
			int blockIndex, blockRow, blockCol, reagentToChamberIndex, sourceWellIndex = -1;

			if (this.reagentContainer != null && this.reagentContainer.IsContentDefined() == true)
			{
				if(GetChamberIndex(x, y, out blockIndex, out blockRow, out blockCol))
				{
					reagentToChamberIndex = this.chipDefinition.CamberInformation.BlockInfoArray[blockIndex].ReagentToChamberMapping[blockCol];
					if (this.reagentContainer.ContainerType == eContainerType.FICC)
					{
						retReagentMix = this.reagentContainer.ReagentMixArray[reagentToChamberIndex -1];
					}
					else
					{
						if (this.reagentContainer.ToChipContainerMapping.WellMapLookup(reagentToChamberIndex, ref sourceWellIndex))
						{
							if (this.reagentContainer.IndexedMethod == ContainerBase.eIndexedMethod.ColumnByColumn)
							{
								ContainerWell cw = this.reagentContainer.ToChipContainerMapping.GetSourceWell(sourceWellIndex);
								sourceWellIndex = (cw.ColumnIndex - 1) * this.reagentContainer.iNumberOfRows + cw.RowNumericIndex;
							}
							retReagentMix = this.reagentContainer.ReagentMixArray[sourceWellIndex-1];
						}
					}
				}
			}
			Reagent reagent = null;
			if (retReagentMix != null)
			{
                for (int indx = 0; indx < retReagentMix.ReagentArray.Length; indx++)
				{
					if (retReagentMix.ReagentArray[indx] != null && retReagentMix.ReagentArray[indx].GetProbeTypeName() == probeTypeName)
					{
						reagent = retReagentMix.ReagentArray[indx];
						break;
					}
				}
			}
			return reagent;
		}

		/// <summary>
		/// Follows the same chamber-to-mix path as the first half of GetReagent, using the block
		/// column and ReagentToChamberMapping.
		/// </summary>
		private ReagentMix GetReagentMix(int x, int y)
		{
			ReagentMix retReagentMix = null;
			int blockIndex, blockRow, blockCol, reagentToChamberIndex, sourceWellIndex = -1;

			if (this.reagentContainer != null && this.reagentContainer.IsContentDefined() == true)
			{
				if(GetChamberIndex(x, y, out blockIndex, out blockRow, out blockCol))
				{
					reagentToChamberIndex = this.chipDefinition.CamberInformation.BlockInfoArray[blockIndex].ReagentToChamberMapping[blockCol];
					if (this.reagentContainer.ContainerType == eContainerType.FICC)
					{
						retReagentMix = this.reagentContainer.ReagentMixArray[reagentToChamberIndex -1];
					}
					else
					{
						if (this.reagentContainer.ToChipContainerMapping.WellMapLookup(reagentToChamberIndex, ref sourceWellIndex))
						{
							if (this.reagentContainer.IndexedMethod == ContainerBase.eIndexedMethod.ColumnByColumn)
							{
								ContainerWell cw = this.reagentContainer.ToChipContainerMapping.GetSourceWell(sourceWellIndex);
								sourceWellIndex = (cw.ColumnIndex - 1) * this.reagentContainer.iNumberOfRows + cw.RowNumericIndex;
							}
							retReagentMix = this.reagentContainer.ReagentMixArray[sourceWellIndex-1];
						}
					}
				}
			}
			return retReagentMix;
		}
		
		/// <summary>
		/// This is the reagent counterpart of GetSampleByInlet. It applies the same FICC range
		/// check, the same null mapping and failed lookup results, and the same column-by-column
		/// conversion.
		/// </summary>
		public ReagentMix GetReagentMixByInlet(int InletIndex)
		{
			ReagentMix retReagentMix = null;
			if (this.reagentContainer != null)
			{
				if (this.reagentContainer.ContainerType == eContainerType.FICC)
				{
					if (InletIndex >=1 && InletIndex <= this.reagentContainer.ReagentMixArray.Length)
					{
						retReagentMix = this.reagentContainer.ReagentMixArray[InletIndex - 1];
					}
				}
				else
				{
					int sourceWellIndex = -1;
					if (this.reagentContainer.ToChipContainerMapping == null)
					{
						return null;
					}
					if (this.reagentContainer.ToChipContainerMapping.WellMapLookup(InletIndex, ref sourceWellIndex))
					{
						if (this.reagentContainer.IndexedMethod == ContainerBase.eIndexedMethod.ColumnByColumn)
						{
							ContainerWell cw = this.reagentContainer.ToChipContainerMapping.GetSourceWell(sourceWellIndex);
							sourceWellIndex = (cw.ColumnIndex - 1) * this.reagentContainer.iNumberOfRows + cw.RowNumericIndex;
						}
						retReagentMix = this.reagentContainer.ReagentMixArray[sourceWellIndex-1];
					}
				}
			}
			return retReagentMix;
		}

		/// <summary>
		/// With no inlet type given, or no inlet types defined on the chip, the block row indexes
		/// the sample mapping directly. Otherwise blockRow counts only inlets of the requested
		/// type. For example, with types [A,B,A,B], "B" and blockRow 1, the second B at position 3
		/// selects mapping[3]. If too few inlets match, si_index stays -1, yet the method still
		/// returns true with ri_index set.
		/// </summary>
		public bool ChamberImageIndexToInletIndex(int x, int y, string szInletType, out int si_index, out int ri_index)
		{
			si_index = -1;
			ri_index = -1;
			
			if (this.CCDCamera == null || this.chipDefinition == null)
				return false;

			int blockIndex, blockRow, blockCol;
			bool ret = false;

			if(GetChamberIndex(x, y, out blockIndex, out blockRow, out blockCol))
			{
				if (string.IsNullOrEmpty(szInletType) || this.chipDefinition.sampleContainer.ActualInletTypes == null)
				{
					si_index = this.chipDefinition.CamberInformation.BlockInfoArray[blockIndex].SampeToChamberMapping[blockRow];
				}
				else
				{
					int inletType = -1;
					for (int indx = 0; indx < this.chipDefinition.sampleContainer.ActualInletTypes.Length; indx++)
					{
						if (this.chipDefinition.sampleContainer.ActualInletTypes[indx] == szInletType)
						{
							inletType++;
							if (inletType == blockRow)
							{
								si_index = this.chipDefinition.CamberInformation.BlockInfoArray[blockIndex].SampeToChamberMapping[indx];
								break;
							}
						}
					}
				}

				ri_index = this.chipDefinition.CamberInformation.BlockInfoArray[blockIndex].ReagentToChamberMapping[blockCol];
				ret = true;
			}

			return ret;
		}

		public int GetChamberIndexFromReagentIndex(int ri_index)
		{
			return this.chipDefinition.GetChamberIndexFromReagentInlet(ri_index);		
		}

		public int GetReagentIndexFromChamberIndex(int chamberIndex)
		{
			return this.chipDefinition.GetReagentInletFromChamberIndex(chamberIndex);
		}

		/// <summary>
		/// Decides whether the image order runs opposite to chamber order. Without MatrixColumn
		/// mapping this happens at 180 and 270 degrees, and with MatrixColumn mapping at 90 and
		/// 180. The reagent well count overrides the grid count. Indices are wrapped and then
		/// mirrored; for example, with 48 wells, 5 becomes 42 and 50 becomes 45. CCDCamera must be
		/// set.
		/// </summary>
		public int GetReagentIndexFromImageIndex(int imageIndex)
		{
			int chamberIndex = imageIndex;
			bool ifReversed = GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;
			int rotateDegree = (int)(this.CCDCamera.ImageRotationRelatedToChipDefinition + 0.5);
			bool needChange = false;
			if (ifReversed == false)
			{
				if (rotateDegree == 180 || rotateDegree == 270)
				{
					needChange = true;
				}
			}
			if (ifReversed == true)
			{
				if (rotateDegree == 180 || rotateDegree == 90)
				{
					needChange = true;
				}
			}
			if (needChange == true)
			{
				int numInletCol = (this.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y
												* this.chipDefinition.CamberInformation.NumOfBlocks.Y);
				if (ifReversed == false)
				{
					numInletCol= (this.chipDefinition.CamberInformation.NumOfChambersPerBlock.X * this.chipDefinition.CamberInformation.NumOfBlocks.X);
				}
				if (numInletCol != this.chipDefinition.reagentContainer.iNumberOfWells)
				{
					numInletCol = this.chipDefinition.reagentContainer.iNumberOfWells;
				}
				if (imageIndex > numInletCol - 1) imageIndex %= numInletCol;
				chamberIndex = numInletCol - imageIndex - 1;
			}
			return GetReagentIndexFromChamberIndex(chamberIndex);
		}

		public ArrayList GetReplicatedChamberIndicesFromSampleInlet(int si_index)
		{
			return this.chipDefinition.GetReplicatedChamberIndicesFromSampleInlet(si_index);
		}

		/// <summary>
		/// Each inlet's chamber index goes into the column when its mapping is MatrixColumn, and
		/// into the row otherwise. The reagent is assigned second, so if both use the same axis the
		/// reagent wins and the other axis stays 0. The grid position is then rotated by the shared
		/// utility, whose block outputs are ignored.
		/// </summary>
		public bool ChamberInletIndexToImageIndex(int si_index, int ri_index, out int x, out int y)
		{
			x = -1;
			y = -1;

			if (this.CCDCamera == null || this.chipDefinition == null)
				return false;

			int chamberIndex;
			int row = 0;
			int col = 0;

			chamberIndex = this.chipDefinition.GetChamberIndexFromSampleInlet(si_index);
			if (this.chipDefinition.GetSampleToChamberMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
				col = chamberIndex;
			else
				row = chamberIndex;

			chamberIndex = this.chipDefinition.GetChamberIndexFromReagentInlet(ri_index);
			if (this.chipDefinition.GetReagentToChamberMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
				col = chamberIndex;
			else
				row = chamberIndex;

			int rotateDegree = (int)(this.CCDCamera.ImageRotationRelatedToChipDefinition + 0.5);
			int colSize = this.chipDefinition.CamberInformation.NumOfChambersPerBlock.X * this.chipDefinition.CamberInformation.NumOfBlocks.X;
			int rowSize = this.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y * this.chipDefinition.CamberInformation.NumOfBlocks.Y;

			bool ifRotated = false;
			int rtnX = 0;
			int rtnY = 0;
			int blockX = 0;
			int blockY = 0;

			if (Pelmemex.VelnoRia.Common.Utilities.RotateCoordinateIndex(row, col, rowSize, colSize, rotateDegree,
						 ref rtnX, ref rtnY, ref blockX, ref blockY))
			{
				x = rtnX;
				y = rtnY;
				ifRotated = true;
			}
			else
			{
				x = y = -1;
			}
			return ifRotated;
		}

		/// <summary>
		/// With MatrixColumn mapping, 180 and 270 degrees mirror the index against the sample well
		/// count; otherwise 90 and 180 mirror it. For example, with 48 wells, index 0 becomes 47.
		/// Any other rounded angle returns the index unchanged. CCDCamera must be set.
		/// </summary>
		public int GetRotatedSampleImageIndex(int si_index)
		{
			int rtnRow = si_index;
			int rotateDegree = (int)(this.CCDCamera.ImageRotationRelatedToChipDefinition + 0.5);
			if (this.chipDefinition.GetSampleToChamberMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
			{

				if (rotateDegree == 0)
				{
					rtnRow = si_index;
				}
				else if (rotateDegree == 90)
				{
					rtnRow = si_index;
				}
				else if (rotateDegree == 180)
				{
					rtnRow = this.chipDefinition.sampleContainer.iNumberOfWells - si_index - 1;
				}
				else if (rotateDegree == 270)
				{
					rtnRow = this.chipDefinition.sampleContainer.iNumberOfWells - si_index - 1;
				}
			}
			else
			{
				if (rotateDegree == 0)
				{
					rtnRow = si_index;
				}
				else if (rotateDegree == 90)
				{
					rtnRow = this.chipDefinition.sampleContainer.iNumberOfWells - si_index - 1;
				}
				else if (rotateDegree == 180)
				{
					rtnRow = this.chipDefinition.sampleContainer.iNumberOfWells - si_index - 1;
				}
				else if (rotateDegree == 270)
				{
					rtnRow = si_index;
				}
			}
			return rtnRow;
		}

		/// <summary>
		/// Applies the same angle table as GetRotatedSampleImageIndex, mirrored against the reagent
		/// well count and selected by the reagent mapping method.
		/// </summary>
		public int GetRotatedReagentImageIndex(int ri_index)
		{
			int rtnColumn = ri_index;
			int rotateDegree = (int)(this.CCDCamera.ImageRotationRelatedToChipDefinition + 0.5);
			if (this.chipDefinition.GetReagentToChamberMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
			{

				if (rotateDegree == 0)
				{
					rtnColumn = ri_index;
				}
				else if (rotateDegree == 90)
				{
					rtnColumn = ri_index;
				}
				else if (rotateDegree == 180)
				{
					rtnColumn = this.chipDefinition.reagentContainer.iNumberOfWells - ri_index - 1;
				}
				else if (rotateDegree == 270)
				{
					rtnColumn = this.chipDefinition.reagentContainer.iNumberOfWells - ri_index - 1;
				}
			}
			else
			{
				if (rotateDegree == 0)
				{
					rtnColumn = ri_index;
				}
				else if (rotateDegree == 90)
				{
					rtnColumn = this.chipDefinition.reagentContainer.iNumberOfWells - ri_index - 1;
				}
				else if (rotateDegree == 180)
				{
					rtnColumn = this.chipDefinition.reagentContainer.iNumberOfWells - ri_index - 1;
				}
				else if (rotateDegree == 270)
				{
					rtnColumn = ri_index;
				}
			}
			return rtnColumn;
		}
		#endregion // chamber/dispense mapping

		#endregion


		#region Persistent Members

		/// <summary>
		/// Optional in serialization, so runs loaded from files without it hold null parameters
		/// until Params is assigned.
		/// </summary>
		[OptionalField]
		private Pelmemex.VelnoRia.Common.ParameterCollection parameters;
		public Pelmemex.VelnoRia.Common.ParameterCollection Params
		{
			get { return this.parameters; }
			set { this.parameters = value; }
		}
		#endregion // Persistent Members
	}
}
