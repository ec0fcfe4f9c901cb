using System;
using System.Drawing;
using System.Collections;
using System.Runtime.Serialization;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel
{
	/// <summary>
	/// The definition of a chip.
	/// When acquire a new chip image, the VelnoriaSoft reads an xml file and instantiate an object based on the class definition.
	/// </summary>
	[Serializable]
	public class ChipDefinition : Element
	{
		///<summary> 
		/// For compatibility. Should be create by Family, Type, Version, Manufactures and Date instead of GUID.
		/// When read an xml file in an old format without the header, a header with empty family name is created.
		/// </summary>
		public PelmemexXmlHeaderInfo HeaderInfo;
		
		/// <summary>
		/// Description string about the Family of the chip which this object defines.  e.g. 96x96
		/// </summary>
		public string Family;

		/// <summary>
		///  Description string about the Type of the chip which this object defines.  e.g. 96.24
		/// </summary>
		public string Type;
		
		/// <summary>
		/// Version string of this Xml object.
		/// </summary>
		public string Version;

		/// <summary>
		/// Specifies the manufactures of the chip which this object defines.  e.g. Talisman;Bioinformatics
		/// </summary>
		public string ManufactureID;
		
		/// <summary>
		/// GUID of this object.
		/// </summary>
		public string GUID;

		/// <summary>
		/// Bit field defines applicaton types the chip could run.
		/// </summary>
		[OptionalField] public uint ApplicationTypes;

		/// <summary>
		///  Specifies the method of sample-to-reagent mixing.  e.g. PreMixing, PostMixing.
		/// </summary>
		[Serializable]
		public enum eMixMethod {
			PostMixing,
			PreMixing
		};

		/// <summary>
		///  Specifies the method of sample-to-reagent mixing.  This must be set either PreMixing or PostMixing.
		/// </summary>
		public eMixMethod Sample_Reagent_MixMethod;
		
		/// <summary>
		/// Parameter to adjust image acquisition results.
		/// </summary>
		public _AcquisitionSettings AcquisitionSettings;

		/// <summary>
        /// Version 1  Parameter to adjust image acquisition results.
		/// </summary>
		[Serializable]
		public class _AcquisitionSettings
		{
			/// <summary>
			/// Set +/- offset value in um to give a target image, in-focus to 0.
			/// </summary>
			public double FocusOffset;
			/// <summary>
			/// Surface detection offset in um.  
			/// </summary>
			public double dContactOffset;
			/// <summary>
			/// Coarse focus range in um.
			/// </summary>
			public double CoarseFocusRange;
			/// <summary>
			/// Coarse focus stepping length in um.
			/// </summary>
			public double CoarseFocusStepping;
			/// <summary>
			/// Fine focus range in um.
			/// </summary>
			public double FineFocusRange;
			/// <summary>
			/// Fine focus stepping length in um.
			/// </summary>
			public double FineFocusStepping;
			/// <summary>
			/// Vacuum assist to improve chip flatness.
			/// </summary>
			public bool bUseVacuum;
			/// <summary>
			/// Default chip temperature for image acquisition.
			/// </summary>
			public double dDefaultTemperature;
			/// <summary>
			/// Focus Wave length offset value in um/nm
			///	Specifies the magnitude to adjust the focal location according to the wavelength of the imaging illumination.
			/// </summary>
			public double dFocusWavelengthOffsetScaling;
			
			/// <summary>
			/// Version 2  paramters to adjust image acquisition results.
			/// </summary>
			public virtual double PostFocusOffset 
			{
				get
				{
					return 0.0;
				}
				set
				{
				}
			}
		}

		/// <summary>
		/// Version 2  paramters to adjust image acquisition results.
		/// </summary>
		[Serializable]
		public class _AcquisitionSettings2 : _AcquisitionSettings
		{
			/// <summary>
			/// Post Digital Image Processing Offset value. Applied adjustmen of the focus location.
			/// Specifies the magnitude to adjust the focal location of the final image created from post image processing algorithm.
			/// </summary>
			protected double dPostFocusOffset;
			/// <summary>
			/// A accessor instead of a public field.
			/// </summary>
			public override double PostFocusOffset 
			{
				get
				{
					return dPostFocusOffset;
				}
				set
				{
					dPostFocusOffset = value;
				}
			}
		}

		/// <summary>
		/// Parameter to adjust image analysis results.
		/// </summary>
		public _AnalysisSettings AnalysisSettings;

		/// <summary>
		/// Parameters to control image analysis.
		/// </summary>
		[Serializable]
		public class _AnalysisSettings
		{
			/// <summary>
			/// Not used.
			/// </summary>
			public double dBackgroundBoxSizeX;
			/// <summary>
			/// Not used.
			/// </summary>
			public double dBackgroundBoxSizeY;
			public double dChamberlOuterBorderInPixel;
			public double dChamberInnerBorderInPixel;
			
			/// <summary>
			/// Version 2  parameters to control image analysis.
			/// </summary>
			public virtual int GridFindingSensitivity 
			{
				get
				{
					return 0;
				}
				set
				{
				}
			}
		}

		/// <summary>
		/// Version 2  parameters to control image analysis.
		/// </summary>
		[Serializable]
		public class _AnalysisSettings2 : _AnalysisSettings
		{
			/// <summary>
			/// Specifies sensitivity of the algorithm to find chmaber locations. 0(lo) ~ 100(hi) in percent.
			/// </summary>
			protected int iGridFindingSensitivity;
			/// <summary>
			/// An accessor.
			/// </summary>
			public override int GridFindingSensitivity 
			{
				get
				{
					return iGridFindingSensitivity;
				}
				set
				{
					iGridFindingSensitivity = value;
				}
			}
		}

		/// <summary>
		/// A container definition object.
		/// </summary>
		public ReagentContainer reagentContainer;
		/// <summary>
		///  A container definition object.
		/// </summary>
		public SampleContainer sampleContainer;
		
		/// <summary>
		/// Wells are fluidics inlets to a chip. The matrix of wells as a container description object is defined by WellLayout object.  
		/// All wells are composite into another matrix of chambers located adjacent to the well.
		/// ChamberInfo object defines the chamber matrix composition.
		/// </summary>
		[Serializable]
		public class ChamberInfo
		{
			/// <summary>
			/// Specifies the number of chamber array blocks on a chip and the matrix of chambers in a block.
			/// </summary>
			[Serializable]
			public struct Number
			{
				/// <summary>
				/// Number of chamber blocks by X direction.
				/// </summary>
				public int X;
				/// <summary>
				/// Number of chamber blocks by Y direction.
				/// </summary>
				public int Y;
			}
			
			/// <summary>
			/// Specifies chambers' size in a chip.
			/// </summary>
			[Serializable]
			public struct Size
			{
				/// <summary>
				/// Width of a chamber in mm.
				/// </summary>
				public double dX;
				/// <summary>
				/// Height of a chamber in mm.
				/// </summary>
				public double dY;
			}
			
			/// <summary>
			/// Specifies chamber spacing in mm from center to center.
			/// </summary>
			[Serializable]
			public struct Space
			{
				/// <summary>
				/// Chamber spacing between horizontal adjacent chambers.
				/// </summary>
				public double dX;
				/// <summary>
				/// Chamber spacing between vertical adjacent chambers.
				/// </summary>
				public double dY;
			}
			
			////////////////////////////////////
			/// Chamber information 
			/// All dimensional numbers are meterized and 1000 times real size.
			/// That multiplier is applied by using Number struct and Space struct
			////////////////////////////////////
			/// <summary>
			/// Number of blocks on the chip.
			/// </summary>
			public Number NumOfBlocks;
			/// <summary>
			/// Specifies a chip's chamber conposition and matrix.
			/// </summary>
			public Space Inter_Block_Spacing;
			/// <summary>
			/// Total number of chambers in a chip which is equal to NumOfChambersPerBlock.X * NumOfChambersPerBlock.Y * 
			/// NumOfBlocks.X * NumOfBlocks.Y.
			/// </summary>
			public int TotalNumberOfChambers 
			{ 
				get
				{ 
					// For example, 48 x 48 chambers per block with 2 x 1 blocks gives 4608.
					return NumOfChambersPerBlock.X * NumOfChambersPerBlock.Y * NumOfBlocks.X * NumOfBlocks.Y; 
				} 
			}
			/// <summary>
			/// Number of chambers per block.
			/// </summary>
			public Number NumOfChambersPerBlock;
			
			/// <summary>
			/// Version 2  Chamber matrix composition of a sparse matrix chip.
			/// </summary>
			public virtual int NumOfXDetectableChambersPerBlock 
			{
				get
				{
					return 0;
				}
				set
				{
				}
			}
			/// <summary>
			/// Version 2  Chamber matrix composition of a sparse matrix chip.
			/// </summary>
			public virtual int[] PositionsOfXChambersPerBlock
			{
				get
				{
					return null;
				}
				set 
				{
				}
			}

			/// <summary>
			/// Version 2  Chamber matrix composition of a sparse matrix chip.
			/// </summary>
			public virtual int NumOfYDetectableChambersPerBlock
			{
				get
				{
					return 0;
				}
				set 
				{
				}
			}
			/// <summary>
			/// Version 2  Chamber matrix composition of a sparse matrix chip.
			/// </summary>
			public virtual int[] PositionsOfYChambersPerBlock
			{
				get
				{
					return null;
				}
				set 
				{
				}
			}

			/// <summary>
			/// Returns true if the chip has a sparse matrix composition.
			/// </summary>
			/// <returns>true if the chip has a sparse matrix composition.</returns>
			public bool IsSparseMatrix()
			{
				// A chip is sparse when either detectable count is nonzero. Base ChamberInfo
				// always returns 0, so only derived versions can be sparse.
				return NumOfXDetectableChambersPerBlock != 0 || NumOfYDetectableChambersPerBlock != 0;
			}

			/// <summary>
			/// Returns the abbreviated titles of all blocks.
			/// </summary>
			/// <returns>The abbreviated titles, or null if there is no block.</returns>
			public string[] GetBlockAbreviatedNames()
			{
				if (BlockInfoArray == null || BlockInfoArray.Length < 1)
					return null;

				string[] names = new string[BlockInfoArray.Length];
				for (int i = 0; i < BlockInfoArray.Length; i++)
					names[i] = BlockInfoArray[i].AbreviatedTitle;
				return names;
			}

			/// <summary>
			/// Returns the sorted abbreviated titles of active or reused blocks, separated by commas.
			/// </summary>
			/// <returns>The comma separated titles.</returns>
			public string GetActiveAbreviatedNames()
			{
				if (BlockInfoArray == null || BlockInfoArray.Length < 1)
					return "";

				string result = "";
				int activeCount = 0;
				for (int i = 0; i < BlockInfoArray.Length; i++)
				{
					// Reuse counts as active here and in every other active check in this class.
					if (BlockInfoArray[i].Usage == eBlockUsage.Active || BlockInfoArray[i].Usage == eBlockUsage.Reuse)
						activeCount++;
				}

				if (activeCount > 0)
				{
					string[] names = new string[activeCount];
					int n = 0;
					for (int i = 0; i < BlockInfoArray.Length; i++)
					{
						if (BlockInfoArray[i].Usage == eBlockUsage.Active || BlockInfoArray[i].Usage == eBlockUsage.Reuse)
							names[n++] = BlockInfoArray[i].AbreviatedTitle;
					}
					// The titles are sorted, so the result does not depend on block order. For
					// example, "B" and "A" give "A,B".
					Array.Sort<string>(names);
					for (int i = 0; i < activeCount; i++)
					{
						if (i != 0)
							result += ",";
						result += names[i];
					}
				}
				return result;
			}

			/// <summary>
			/// Marks blocks as used with their acquisition time, all others as not used.
			/// </summary>
			/// <param name="used">Usage flag per block.</param>
			/// <param name="acqTime">Acquisition time per block.</param>
			public void SetUsedBlocks(bool[] used, DateTime[] acqTime)
			{
				if (BlockInfoArray == null || BlockInfoArray.Length < 1)
					return;

				for (int i = 0; i < BlockInfoArray.Length; i++)
				{
					// A null used array marks every block NotUsed. acqTime is read only for used
					// blocks, and only at the same index.
					if (used != null && used[i])
					{
						BlockInfoArray[i].Usage = eBlockUsage.Used;
						BlockInfoArray[i].AcqTime = acqTime[i];
					}
					else
						BlockInfoArray[i].Usage = eBlockUsage.NotUsed;
				}
			}

			/// <summary>
			/// Marks blocks as active, all others as not used.
			/// </summary>
			/// <param name="active">Active flag per block.</param>
			public void SetActiveBlocks(bool[] active)
			{
				if (BlockInfoArray == null || BlockInfoArray.Length < 1)
					return;

				for (int i = 0; i < BlockInfoArray.Length; i++)
				{
					// active needs at least as many entries as BlockInfoArray.
					if (active[i])
						BlockInfoArray[i].Usage = eBlockUsage.Active;
					else
						BlockInfoArray[i].Usage = eBlockUsage.NotUsed;
				}
			}

			/// <summary>
			/// Marks all blocks as not used.
			/// </summary>
			public void ClearUsage()
			{
				if (BlockInfoArray == null || BlockInfoArray.Length < 1)
					return;

				for (int i = 0; i < BlockInfoArray.Length; i++)
					BlockInfoArray[i].Usage = eBlockUsage.NotUsed;
			}

			/// <summary>
			/// Returns per block whether it is active or reused.
			/// </summary>
			/// <returns>Active flag per block, or null if there is no block.</returns>
			public bool[] GetActiveBlocks()
			{
				if (BlockInfoArray == null || BlockInfoArray.Length < 1)
					return null;

				bool[] active = new bool[BlockInfoArray.Length];
				for (int i = 0; i < BlockInfoArray.Length; i++)
					active[i] = BlockInfoArray[i].Usage == eBlockUsage.Active || BlockInfoArray[i].Usage == eBlockUsage.Reuse;
				return active;
			}

			/// <summary>
			/// Returns true if any block is active or reused.
			/// </summary>
			/// <returns>true if any block is active or reused.</returns>
			public bool IsAnyActiveBlock()
			{
				if (BlockInfoArray == null || BlockInfoArray.Length < 1)
					return false;

				for (int i = 0; i < BlockInfoArray.Length; i++)
				{
					if (BlockInfoArray[i].Usage == eBlockUsage.Active || BlockInfoArray[i].Usage == eBlockUsage.Reuse)
						return true;
				}
				return false;
			}

			/// <summary>
			/// Calculates the pixel region of a block in a camera image, extended by a border.
			/// </summary>
			/// <returns>Always true.</returns>
			public bool GetBlockLocation(int blockIndex, bool for_focusing, double borderSizeinMM, int cam_width, int cam_height, double cam_rotation, double p_x, double p_y, ref int org_x, ref int org_y, ref int width, ref int height)
			{
				// Rounds the camera rotation to the nearest whole degree, so 89.6 counts as 90 and
				// both pixel sizes get swapped below.
				int rotation = (int)(cam_rotation + 0.5);
				if (rotation == 90 || rotation == 270)
				{
					// At 90 or 270 degrees the camera axes are swapped against the chip axes, so
					// the pixel size along the chip's X is the camera's Y pixel size.
					double temp = p_x;
					p_x = p_y;
					p_y = temp;
				}

				org_x = 0;
				org_y = 0;
				width = cam_width;
				height = cam_height;

				// Block size in pixels is the centre-to-centre chamber spacing times the chamber
				// count, divided by the pixel size. For example, spacing 300, 48 chambers and a
				// pixel size of 10 give (int)(14400 / 10) = 1440 pixels. The spacing and the pixel
				// size must be in the same unit.
				int blockWidth = (int)(Intra_Block_ChamberSpacing.dX * NumOfChambersPerBlock.X / p_x);
				int blockHeight = (int)(Intra_Block_ChamberSpacing.dY * NumOfChambersPerBlock.Y / p_y);
				// The chip spans one block plus (NumOfBlocks - 1) block pitches. With 2 blocks, a
				// pitch of 20000 and a pixel size of 10, that is 1440 + 2000 = 3440 pixels.
				int chipWidth = blockWidth + (int)((NumOfBlocks.X - 1) * Inter_Block_Spacing.dX / p_x);
				int chipHeight = blockHeight + (int)((NumOfBlocks.Y - 1) * Inter_Block_Spacing.dY / p_y);
				// The chip is assumed to be centred in the camera frame. BlockXIndex and
				// BlockYIndex are 1-based, so block 1 starts at the chip's left or top edge. Each
				// pitch is truncated to whole pixels before it is multiplied.
				int left = (cam_width - chipWidth) / 2 + (BlockInfoArray[blockIndex].BlockXIndex - 1) * (int)(Inter_Block_Spacing.dX / p_x);
				int top = (cam_height - chipHeight) / 2 + (BlockInfoArray[blockIndex].BlockYIndex - 1) * (int)(Inter_Block_Spacing.dY / p_y);
				int right = left + blockWidth;
				int bottom = top + blockHeight;

				int rotatedWidth = 0;
				int rotatedHeight = 0;
				int x1 = 0;
				int x2 = 0;
				int y1 = 0;
				int y2 = 0;
				// Two opposite corners are rotated into camera coordinates. Taking the minimum of
				// each coordinate below gives the top-left corner for any rotation direction.
				Pelmemex.VelnoRia.Common.Utilities.RotateCoordinateIndex(left, top, cam_width, cam_height, cam_rotation, ref x1, ref y1, ref rotatedWidth, ref rotatedHeight);
				Pelmemex.VelnoRia.Common.Utilities.RotateCoordinateIndex(right, bottom, cam_width, cam_height, cam_rotation, ref x2, ref y2, ref rotatedWidth, ref rotatedHeight);

				// From here on, org_x, org_y, width and height describe the block in the rotated
				// camera image.
				org_x = Math.Min(x1, x2);
				org_y = Math.Min(y1, y2);
				width = blockWidth;
				height = blockHeight;
				// At 90 or 270 degrees the block's width and height trade places in the image.
				if (rotation == 90 || rotation == 270)
				{
					width = blockHeight;
					height = blockWidth;
				}

				// The border is converted from mm to pixels using p_x for both axes. For example,
				// 0.5 mm with a pixel size of 10 gives 0.5 * 1000 / 10 = 50 pixels.
				int border = (int)(borderSizeinMM * 1000.0 / p_x);
				// Each side is clamped to the image bounds, 0 to cam_width - 1 and 0 to cam_height
				// - 1.
				int minX = Math.Max(0, org_x - border);
				int minY = Math.Max(0, org_y - border);
				int maxX = Math.Min(cam_width - 1, org_x + width + border);
				int maxY = Math.Min(cam_height - 1, org_y + height + border);
				// Both sides of an axis get the same margin, the smaller of the two clamped sides,
				// so the block stays centred in the region. For example, with org_x = 20, a border
				// of 50 and room on the right, the margin is 20 on both sides.
				int marginX = Math.Min(org_x - minX, maxX - (org_x + width));
				int marginY = Math.Min(org_y - minY, maxY - (org_y + height));
				width = width + 2 * marginX;
				height = height + 2 * marginY;
				// The origin moves out by the margin, so the returned region is the block plus an
				// equal border on each side.
				org_x = org_x - marginX;
				org_y = org_y - marginY;
				return true;
			}

			/// <summary>
			/// Intra-block spacing between horizontally adjacent chambers.
			/// </summary>
			public Space Intra_Block_ChamberSpacing;
			/// <summary>
			/// X and Y length per chamber.
			/// </summary>
			public Size ChamberSize;
			
			/// <summary>
			/// Version 3
			/// The matching score returned by the chamber detection algorithm. Used for image face validation.
			/// </summary>
			public virtual double ChamberMatchingScore 
			{
				get
				{
					return 0.0;
				}
				set
				{
				}
			}

			/// <summary>
			/// Version 3
			/// Parameters required for the chamber detection algorithm.
			/// </summary>
			public virtual UnicellAnalysis UCAnalysis 
			{
				get
				{
					return null;
				}
				set
				{
				}
			}

			/// <summary>
			/// Version 4
			/// Specifies shape of chambers.
			/// </summary>
			public virtual ChipDefinition.ChamberShape Shape 
			{
				get
				{
					return ChipDefinition.ChamberShape.Square;
				}
				set
				{
				}
			}

			/// <summary>
			/// Specifies block usage.
			/// </summary>
			public enum eBlockUsage {
				/// <summary>
				/// Specifies this block is not used.
				/// </summary>
				NotUsed,
				/// <summary>
				/// Specifies this block is used.
				/// </summary>
				Used,
				/// <summary>
				/// Specifies this block is active.
				/// </summary>
				Active,
				Reuse
			};
			
			/// <summary>
			/// Specifies the method of whether mapping replicated chambers in the row or by column.
			/// </summary>
			[Serializable]
			public enum eMappingMethod
			{
				/// <summary>
				/// The chamber-to-sample mapping follows a row-wise matrix (along X coordinate).
				/// </summary>
				MatrixRow,
				/// <summary>
				/// The chamber-to-sample mapping follows a column-wise matrix (along Y coordinate).
				/// </summary>
				MatrixColumn,
				/// <summary>
				/// Set to Single when the sample/reagent is not replicated as the chamber. 
				/// </summary>
				Single,
				Unknown
			};
			
			/// <summary>
            /// DataModel Version 1  A chip definition can have different chip array blocks according to its variants.
			/// </summary>
			[Serializable]
			public struct BlockInfo
			{
				////////////////////////////////////////
				// From the Chip Definition
				////////////////////////////////////////
				/// <summary>
				/// A block column position in index.
				/// </summary>
				public int BlockXIndex;
				/// <summary>
				/// A block row position in index.
				/// </summary>
				public int BlockYIndex;
				/// <summary>
				/// Specifies the of whether mapping replicated chambers in the row or by column.
				/// </summary>
				public eMappingMethod SampleToChamberMappingMethod;
				/// <summary>
				/// Specifies the of whether mapping replicated chambers in the row or by column.
				/// </summary>
				public int[] SampeToChamberMapping;
				
				/// <summary>
				/// Specifies the of whether mapping replicated chambers in the row or by column.
				/// </summary>
				public eMappingMethod ReagentToChamberMappingMethod;
				/// <summary>
				/// The chamber-to-reagent-well mapping.
				/// </summary>
				public int[] ReagentToChamberMapping;
				
				////////////////////////////////////////
				// measured
				////////////////////////////////////////
				/// <summary>
				/// The positoin of a block center in mm.
				/// </summary>
				[NonSerialized] public PointF BlockCenter;
				
				////////////////////////////////////////
				// From the Acquisition Schedule
				////////////////////////////////////////
				/// <summary>
				/// Block usage.
				/// </summary>
				[NonSerialized] public ChipDefinition.ChamberInfo.eBlockUsage Usage;
				/// <summary>
				/// A string to be used in the chip result window to display the block number taking a block from a chip.
				/// </summary>
				[NonSerialized] public string BlockTitle;
				/// <summary>
				/// Used in the Chip Outline Viewer window for brief legend display.
				/// </summary>
				[NonSerialized] public string AbreviatedTitle;
				/// <summary>
				/// The color used in the Chip Outline Viewer window.
				/// </summary>
				[NonSerialized] public Color BlockColor;
				[NonSerialized] public string BlockChipDef;
				[NonSerialized] public DateTime AcqTime;
			}

			/// <summary>
			/// The information of Chamber Array Blocks defined under the Chamber Information section.
			/// Imager block ID is used to specify how many chamber array blocks are present in the chip variant.
			/// A block ID is formulated by a block column index and a block row Index. These two parameters are used acquire 
			/// each chip array block and to mapping from image index to a chip identifier. 
			/// </summary>
			public BlockInfo[] BlockInfoArray;
		}

		/// <summary>
		/// Version 4  Specifies the chamber shape.
		/// </summary>
		public enum ChamberShape
		{
			/// <summary>
			/// Square shape.
			/// </summary>
			Square,
			/// <summary>
			/// Ellipse shape.
			/// </summary>
			Ellipse,
			/// <summary>
			/// InnerEllipse shape.
			/// </summary>
			InnerEllipse,
			/// <summary>
			/// InnerCircle shape.
			/// </summary>
			InnerCircle,
			/// <summary>
			/// HalfOnLong shape.
			/// </summary>
			HalfOnLong,
			/// <summary>
			/// ThirdOnLong shape.
			/// </summary>
			ThirdOnLong,
			/// <summary>
			/// Rentangle shape.
			/// </summary>
			Rectangle
		};
		
		/// <summary>
		/// Version 2  Chamber information.
		/// </summary>
		[Serializable]
		public class ChamberInfo2 : ChamberInfo
		{
			/// <summary>
			/// An internal variable to represent chip matrix composition of to be detected chambers by given algorithm.
			/// When a sparse matrix chip is defined in the chip definition xml file with NumOfXDetectableChambersPerBlock, 
			/// the defined value is returened, Otherwise the inherided function returns zero.
			/// </summary>
			[OptionalField] private int numOfXDetectableChambersPerBlock;
			/// <summary>
			/// An internal variable to represent chip matrix composition of to be detected chambers by given algorithm.
			/// When a sparse matrix chip is defined in the chip definition xml file with PositionsOfXChambersPerBlock, 
			/// defined values are returned, Otherwise the inherided function returns null.
			/// </summary>
            private int[] positionsOfXChambersPerBlock;
			/// <summary>
			/// An internal variable to represent chip matrix composition of to be detected chambers by given algorithm.
			/// When a sparse matrix chip is defined in the chip definition xml file with NumOfYDetectableChambersPerBlock, 
			/// the defined value is returened, Otherwise the inherided function returns zero.
			/// </summary>
			[OptionalField] private int numOfYDetectableChambersPerBlock;
			/// <summary>
			/// An internal variable to represent chip matrix composition of to be detected chambers by given algorithm.
			/// When a sparse matrix chip is defined in the chip definition xml file with PositionsOfYChambersPerBlock, 
			/// defined values are returned, Otherwise the inherided function returns null.
			/// </summary>
			private int[] positionsOfYChambersPerBlock;

			/// <summary>
			/// Version 2  Chamber matrix composition of a sparse matrix chip.
			/// </summary>
			public override int NumOfXDetectableChambersPerBlock 
			{
				get
				{
					return numOfXDetectableChambersPerBlock;
				}
				set 
				{
					numOfXDetectableChambersPerBlock = value;
				}
			}
			/// <summary>
			/// Version 2  Chamber matrix composition of a sparse matrix chip.
			/// </summary>
			public override int[] PositionsOfXChambersPerBlock
			{
				get
				{
					return positionsOfXChambersPerBlock;
				}
				set 
				{
					positionsOfXChambersPerBlock = value;
				}
			}

			/// <summary>
			/// Version 2  Chamber matrix composition of a sparse matrix chip.
			/// </summary>
			public override int NumOfYDetectableChambersPerBlock
			{
				get
				{
					return numOfYDetectableChambersPerBlock;
				}
				set
				{
					numOfYDetectableChambersPerBlock = value;
				}
			}
			/// <summary>
			/// Version 2  Chamber matrix composition of a sparse matrix chip.
			/// </summary>
			public override int[] PositionsOfYChambersPerBlock
			{
				get
				{
					return positionsOfYChambersPerBlock;
				}
				set
				{
					positionsOfYChambersPerBlock = value;
				}
			}
			
			/// <summary>
			/// System use only.
			/// </summary>
			/// <param name="sc"></param>
			[System.Runtime.Serialization.OnDeserializing]
			private void InitializeOptionalDataToDefault(System.Runtime.Serialization.StreamingContext sc)
			{
				// This runs before the stored fields are read. A stream that lacks these optional
				// fields therefore leaves both at 0, which IsSparseMatrix reads as a non-sparse
				// chip.
				numOfXDetectableChambersPerBlock = 0;
				numOfYDetectableChambersPerBlock = 0;
			}
		}
		
		/// <summary>
		/// Version 2  Chamber analysis definition.  Deprecated.
		/// </summary>
		[Serializable]
		public class ChamberAnalysisDescription 
		{
			/// <summary>
			/// Defines a matching mehtod to detect a coordinate of a chip which indicates its placement in the imaging field. 
			/// </summary>
			[Serializable]
			public enum eMatchingMethod
			{
				Line,
				ProjectionCorrelation
			};
			/// <summary>
			/// Specifies a referencing gradient.
			/// </summary>
			public const byte GradientXPositive = 0x1;
			/// <summary>
			/// Specifies a referencing gradient.
			/// </summary>
			public const byte GradientXNegative = 0x2;
			/// <summary>
			/// Specifies a referencing gradient.
			/// </summary>
			public const byte GradientYPositive = 0x4;
			/// <summary>
			/// Specifies a referencing gradient.
			/// </summary>
			public const byte GradientYNegative = 0x8;

			/// <summary>
			/// Context information to control an detection algortihm.
			/// </summary>
			[Serializable]
			public class MatchLine
			{
				public PointF StartPos;
				public PointF EndPos;
				public byte GradientDirections;
				public float LineThickness;
			}
			
			/// <summary>
			/// Needs to be sorted by time relative.
			/// </summary>
			public ChipDefinition.ChamberAnalysisDescription.eMatchingMethod MatchingMethod;
			/// <summary>
			/// Needs to sorted times relative.
			/// </summary>
			public System.Collections.ArrayList MatchingCoordinates;
				

			/// <summary>
			/// Regions description to calculate fluorescence level.
			/// </summary>
			[Serializable]
			public class CalculationRegion
			{
				public PointF[] Positions;
				public PointF SearchingRange;
			}

			/// <summary>
			/// Regions of the passive reference.
			/// </summary>
			public ChipDefinition.ChamberAnalysisDescription.CalculationRegion[] PassiveReferenceRegions;
			/// <summary>
			/// Regions of the reporter.
			/// </summary>
			public ChipDefinition.ChamberAnalysisDescription.CalculationRegion[] ReporterRegions;
			/// <summary>
			/// Regions of the background.
			/// </summary>
			public ChipDefinition.ChamberAnalysisDescription.CalculationRegion[] BackgroundRegions;
		}

		/// <summary>
		/// Version 3
		/// Parameters required to evalue chamber matching score for image face validation.
		/// </summary>
		[Serializable]
		public class UnicellAnalysis
		{
			public PointF org;

			public Analysis analysis;

			public object GetRegionPixelDefinition(int xp0, int yp0, double camera_rotation, double unicell_wd, double unicell_ht, double x_res, double y_res)
			{
				object region = null;
				// A region is built only when analysis is set and the rotation is exactly 270.0.
				// Any other angle returns null.
				if (analysis != null && camera_rotation == 270.0)
				{
					// No rotation calculation should be needed.  Different from xml definition writing
					int xp = xp0 + (int)(org.Y/x_res+0.5);
					int yp = yp0 + (int)(org.X/y_res+0.5);
					int w = (int)(unicell_ht/x_res+0.5);
					int h = (int)(unicell_wd/y_res+0.5);
					region = new Rectangle(xp, yp, w, h);
				}
				return region;
			}
		}

		/// <summary>
		/// Specifies whole regions or the sub regions of a chamber are used in calculation.
		/// </summary>
		public enum UniCellRegion
		{
			None,
			Whole,
			Sub
		};

		[Serializable]
		public class Analysis
		{
			public virtual UniCellRegion RegionType 
			{
				get
				{
					return UniCellRegion.None;
				}
				set
				{
				}
			}
			public virtual ArrayList Regions 
			{
				get
				{
					return null;
				}
				set
				{
				}
			}
		}
		
        [Serializable]
		public class CountingAnalysis : Analysis
		{
			private UniCellRegion region_type;
			private ArrayList regions;

			public override UniCellRegion RegionType 
			{
				get
				{
					return region_type;
				}
				set 
				{
					region_type = value;
				}
			}
			public override ArrayList Regions 
			{
				get
				{
					return regions;
				}
				set
				{
					regions = value;
				}
			}
		}
		
		/// <summary>
		/// Version 3  Chamber information.
		/// </summary>
		[Serializable]
		public class ChamberInfo3 : ChamberInfo2
		{
			/// <summary>
			/// The matching score returned by the chamber detection algorithm. Used for image face validation.
			/// </summary>
			private double chamber_matchingscore;
			private UnicellAnalysis uc_analysis;

			/// <summary>
			/// Version 3
			/// The matching score returned by the chamber detection algorithm. Used for image face validation.
			/// </summary>
			public override double  ChamberMatchingScore 
			{
				get
				{
					return chamber_matchingscore;
				}
				set
				{
					chamber_matchingscore = value;
				}
			}

			/// <summary>
			/// A parameters required for the chamber detection algorithm.
			/// </summary>
			public override UnicellAnalysis UCAnalysis 
			{
				get
				{
					return uc_analysis;
				}
				set
				{
					uc_analysis = value;
				}
			}
		}
	
        /// <summary>
        /// Version 4 chamber information.
        /// </summary>
		[Serializable]
		public class ChamberInfo4 : ChamberInfo3
		{
			private ChipDefinition.ChamberShape chamber_shape;

			/// <summary>
			/// Version 4
			/// Specifies shape of chambers.
			/// </summary>
			public override ChipDefinition.ChamberShape Shape 
			{
				get
				{
					return chamber_shape;
				}
				set
				{
					chamber_shape = value;
				}
			}
		}
		
		/// <summary>
		/// Version 2
		/// Chamber information included with analysis description.  Deprecated in favor of the UCAnalysis element.
		/// </summary>
		[Serializable]
		public class ChamberInfoAD : ChamberInfo
		{
			public ChipDefinition.ChamberAnalysisDescription AnalysisDescription;
		}
		
		/// <summary>
		/// Defines container layout information.
		/// </summary>
		public ChamberInfo CamberInformation;
		
		/// <summary>
		/// An internal structure represents chip's stripe information for high-density chip of which size exceeds a single image face capacity.
		/// </summary>
		[Serializable]
		public class StripeInformation
		{
			/// <summary>
			/// Specifies number of stripes in the high-density chip.
			/// </summary>
			public int NumberOfStripes;
			/// <summary>
			/// Specifies region of interest of the high-density chip in an image.
			/// </summary>
			public Rectangle ImageRoi;
			/// <summary>
			/// Specifies each stripe record (region of interest) in an image.
			/// </summary>
			public Rectangle[] StripeRois;
			/// <summary>
			/// Specifies number of unit cells per stripe element in the high-density chip.
			/// </summary>
			public int[] NumberOfUnitCellsPerStripe;
			/// <summary>
			/// Specifies number of per stripe element in the high-density chip.
			/// </summary>
			public int[] NumberOfSitesPerUnitCell;
			/// <summary>
			/// Specifies number of fiducials per stripe element in the high-density chip.
			/// </summary>
			public int[] NumberOfFiducialsPerUnitCell;
			/// <summary>
			/// Specifies number of focal region per stripe element in the high-density chip.
			/// </summary>
			public int[] NumberOfFocusRegionsPerUnitCell;
			/// <summary>
			/// Specifies size of unit cells per stripe element in the high-density chip.
			/// </summary>
            public Size[] UnitCellSizes;
			/// <summary>
			/// Specifies template information per unit cell per stripe element in the high-density chip.
			/// </summary>
			public UnitCellTemplate[] UnitCellTemplates;
		}
		
		/// <summary>
		/// Specifies chip's high-density block subunit information.
		/// </summary>
		[Serializable]
		public class UnitCellTemplate
		{
			/// <summary>
			/// Specifies fiducial's shape.
			/// </summary>
			public ChipDefinition.ChamberShape FiducialShape;
			/// <summary>
			/// Specifies fiducial's size.
			/// </summary>
			public Size FiducialSize;
			/// <summary>
			/// Specifies fiducial's offset within the unit cell.
			/// </summary>
			public Point[] FiducialOffsetsPerUnitCell;
			/// <summary>
			/// Specifies site's shape.
			/// </summary>
			public ChipDefinition.ChamberShape SiteShape;
			/// <summary>
			/// Specifies site's size.
			/// </summary>
			public Size SiteSize;
			/// <summary>
			/// Specifies site's offset within the unit cell.
			/// </summary>
			public Point[] SiteOffsetsPerUnitCell;
			/// <summary>
			/// Specifies focal region's shape.
			/// </summary>
			public ChipDefinition.ChamberShape FocusRegionShape;
			/// <summary>
			/// Specifies focal region's size.
			/// </summary>
			public Size FocusRegionSize;
			/// <summary>
			/// Specifies focal region's offset within the unit cell.
			/// </summary>
			public Point[] FocusRegionOffsetsPerUnitCell;
		}

		/// <summary>
		/// Specifies if this chip definition is used for a new chip run.
		/// </summary>
		[NonSerialized] public bool UseForNewChipRun = true;
		/// <summary>
		/// Expiration period in days.
		/// </summary>
		[NonSerialized] public int ExpirationDays;
		/// <summary>
		/// Stripe information of a high-density chip.
		/// </summary>
		[NonSerialized] public StripeInformation stripeInformation;
		/// <summary>
		/// Specifies layout ID of well map associated with a chip.
		/// </summary>
		[OptionalField] public string SampleReagentWellLayoutID;
		/// <summary>
		/// An internal structure.
		/// </summary>
		[NonSerialized]
        private MultiMap SampleInletToChamberIndexMapping;
		/// <summary>
		/// An internal structure.
		/// </summary>
		[NonSerialized]
        private int[] ReagentInletToChamberIndexMapping;
		[NonSerialized]
		public bool ChipBlockTracking;

		/// <summary>
		/// This runs after all fields are filled. It patches values that older serialized
		/// definitions either lack or hold in an older form.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		private void SetOptionalDataToDefault(System.Runtime.Serialization.StreamingContext sc)
		{
			// A stored value of 0 means no application bits were saved, so the definition falls
			// back to bit 1.
			if (ApplicationTypes == 0u)
				ApplicationTypes = 1u;

			// An explicitly stored layout ID is kept. Only "M48" and "DID" types get a default,
			// and every other type stays null.
			if (SampleReagentWellLayoutID == null && Type != null)
			{
				if (Type.Equals("M48"))
					SampleReagentWellLayoutID = "M48x48_WELL_LAYOUT_V1";
				else if (Type.Equals("DID"))
					SampleReagentWellLayoutID = "DID12_WELLLAYOUT_V1";
			}

			// After loading, both containers are always forced to FICC, whatever the stream held.
			if (reagentContainer != null)
				reagentContainer.ContainerType = eContainerType.FICC;
			if (sampleContainer != null)
				sampleContainer.ContainerType = eContainerType.FICC;

			// A chip definition named 48.48CS is renamed to 48.48CS (124X).
			if (Type != null && Type.ToLower() == "48.48cs")
				Type = "48.48cs (124x)";
		}

		/// <summary>
		/// Overridden method for debugging.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Returns null when Type is unset.
			return Type;
		}

		/// <summary>
		/// Builds a drawing layout of wells and block rectangles. Any exception, such as a null
		/// container or CamberInformation, or a division by zero column count, makes this return
		/// null rather than throw.
		/// </summary>
		public ChipUIRenderingDefinition GenerateRenderingDefinition()
		{
			try
			{
				ChipUIRenderingDefinition definition = new ChipUIRenderingDefinition();
				definition.format = reagentContainer.ContainerFormat;
				definition.SampleReagentWellLayoutID = SampleReagentWellLayoutID;
				definition.Name = Type;
				definition.ChipDefGUID = GUID;

				int nWells = reagentContainer.iNumberOfWells;
				// Integer division drops a partial last row. For example, 100 wells in 12 columns
				// give 8 rows.
				int nRows = nWells / reagentContainer.iNumberOfColumns;
				char cRow1st = reagentContainer.FirstInletLocation; // default firstIndex is 'A'
				int c1stCol = reagentContainer.FirstLocationColumnIndex();
				string RowIndex = reagentContainer.FirstLocationRowIndex();

				// The X chamber count per block acts as the number of reagent columns per block.
				// The Y count acts as the number of sample entries per block.
				int numBlocksPerReagentCol = CamberInformation.NumOfChambersPerBlock.X;
				int numBlocksPerSampleRow = CamberInformation.NumOfChambersPerBlock.Y;

				// When explicit inlet locations exist, they drive the wells in list order.
				// Otherwise a full grid is generated from the container's size.
				if(reagentContainer.ActualInletLocations != null)
				{
					for (int i = 0; i < reagentContainer.ActualInletLocations.Length; ++i)
					{
						string strLoc = reagentContainer.ActualInletLocations[i];
						// Empty and unparsable locations are skipped, but w.index still follows
						// the list position, so indices can have gaps.
						if(strLoc == String.Empty)
							continue;

						int col = 0;
						string row = "";
						if(ParseLocation(strLoc,out col, out row) == false)
							continue;

						ChipUIRenderingDefinitionWell w = new ChipUIRenderingDefinitionWell();
						// Well indices are 1-based.
						w.index = i + 1;
						w.sbsColIndex = col;
						w.sbsRowIndex = row;
						w.sbsLabel = strLoc;
						w.type = ChipUIRenderingDefinitionWell.WellType.Reagent;

						if(numBlocksPerReagentCol > 0)
						{
							// This is the block whose reagent mapping refers to this location.
							int blockInfoArrayIndex = GetReagentBlockInfoArrayIndex(strLoc);
							SetWellBlockInfo(w, blockInfoArrayIndex);
						}
						// This expects ActualInletTypes to have at least as many entries as
						// ActualInletLocations.
						if(reagentContainer.ActualInletTypes[i] == "NOTUSED")
							w.bIsAvailableForUse = false;

						definition.Wells.Add(w);
					}
				}
				else
				{
					for(int c=0;c<reagentContainer.iNumberOfColumns;c++)
					{
						for(int r=0;r<nRows;r++)
						{
							// The row letter is an offset from the first inlet row. For example,
							// 'A' + 2 gives 'C'.
							char ch = (char)(cRow1st + r);
							String sRow = Convert.ToString(ch);
							ChipUIRenderingDefinitionWell w = new ChipUIRenderingDefinitionWell();
							// Row-major order with 4 columns, r = 1 and c = 2 gives 1 * 4 + 2 + 1
							// = 7. Column-major order with 3 rows gives 2 * 3 + 1 + 1 = 8.
							if (reagentContainer.IndexedMethod == ContainerBase.eIndexedMethod.RowByRow) // default is RowByRow
								w.index = r*reagentContainer.iNumberOfColumns + c + 1;
							else // = ColumnByColumn
								w.index = c*nRows + r + 1;

							w.sbsColIndex = c1stCol+c;
							w.sbsRowIndex = sRow;
							w.sbsLabel = sRow + (c1stCol+c).ToString();
							w.type = ChipUIRenderingDefinitionWell.WellType.Reagent;

							if(numBlocksPerReagentCol > 0)
							{
								// Each group of numBlocksPerReagentCol columns maps to one block.
								// For example, column 50 with 48 per block goes to block 1. The
								// result is used directly as a BlockInfoArray index.
								int block_col = c/numBlocksPerReagentCol;
								SetWellBlockInfo(w, block_col);
							}

							definition.Wells.Add(w);
						}
					}
				}

				nWells = sampleContainer.iNumberOfWells;
				nRows = nWells / sampleContainer.iNumberOfColumns;
				cRow1st = sampleContainer.FirstInletLocation; // default firstIndex is 'A'
				c1stCol = sampleContainer.FirstLocationColumnIndex();
				RowIndex = sampleContainer.FirstLocationRowIndex();

				if(sampleContainer.ActualInletLocations != null)
				{
					for (int i = 0; i < sampleContainer.ActualInletLocations.Length; ++i)
					{
						string strLoc = sampleContainer.ActualInletLocations[i];
						if(strLoc == String.Empty)
							continue;

						int col = 0;
						string row = "";
						if(ParseLocation(strLoc,out col, out row) == false)
							continue;

						ChipUIRenderingDefinitionWell w = new ChipUIRenderingDefinitionWell();
						// As with reagents, the index is the 1-based list position, including
						// skipped entries.
						w.index = i + 1;
						w.sbsColIndex = col;
						w.sbsRowIndex = row;
						w.sbsLabel = strLoc;
						w.type = ChipUIRenderingDefinitionWell.WellType.Sample;

						if(numBlocksPerSampleRow > 0)
						{
							int blockInfoArrayIndex = GeSampleBlockInfoArrayIndex(strLoc);
							SetWellBlockInfo(w, blockInfoArrayIndex);
						}

						definition.Wells.Add(w);
					}
				}
				else
				{
					for(int c=0;c<sampleContainer.iNumberOfColumns;c++)
					{
						for(int r=0;r<nRows;r++)
						{
							char ch = (char)(cRow1st + r);
							String sRow = Convert.ToString(ch);
							ChipUIRenderingDefinitionWell w = new ChipUIRenderingDefinitionWell();
							if (sampleContainer.IndexedMethod == ContainerBase.eIndexedMethod.RowByRow) // default is RowByRow
								w.index = r*sampleContainer.iNumberOfColumns + c + 1;
							else // = ColumnByColumn
								w.index = c*nRows + r + 1;

							w.sbsColIndex = c1stCol+c;
							w.sbsRowIndex = sRow;
							w.sbsLabel = sRow + (c1stCol+c).ToString();
							w.type = ChipUIRenderingDefinitionWell.WellType.Sample;

							if(numBlocksPerSampleRow > 0)
							{
								// The grid's row index r selects the sample block here, in groups
								// of numBlocksPerSampleRow.
								int block_row = r/numBlocksPerSampleRow;
								SetWellBlockInfo(w, block_row);
							}

							definition.Wells.Add(w);
						}
					}
				}

				// set chip dimensions for graphic
				int blockCols = CamberInformation.NumOfBlocks.X;
				int blockRows = CamberInformation.NumOfBlocks.Y;
				// The graphics are drawn only when the chip has at least one block on each axis.
				// Otherwise only wells are returned.
				if (blockCols > 0 && blockRows > 0)
				{
					int nChamberCols = CamberInformation.NumOfChambersPerBlock.X;
					int nChamberRows = CamberInformation.NumOfChambersPerBlock.Y;

					float chamberSizeXmm = (float)CamberInformation.ChamberSize.dX;
					float chamberSizeYmm = (float)CamberInformation.ChamberSize.dY;

					// intra-block spacing is center-to-center spacing of chambers measured in mm
					float intraBlockSpacingXmm = (float)CamberInformation.Intra_Block_ChamberSpacing.dX - chamberSizeXmm;
					float intraBlockSpacingYmm = (float)CamberInformation.Intra_Block_ChamberSpacing.dY - chamberSizeYmm;

					// get block size measured in mm
					float blockWidthmm = chamberSizeXmm * nChamberCols + (nChamberCols-1)*intraBlockSpacingXmm;
					float blockHeightmm = chamberSizeYmm * nChamberRows + (nChamberRows-1)*intraBlockSpacingYmm;

					// inter-block spacing
					float interBlockSpacingXmm = (float)CamberInformation.Inter_Block_Spacing.dX - blockWidthmm;
					float interBlockSpacingYmm = (float)CamberInformation.Inter_Block_Spacing.dY - blockHeightmm;

					// get chip size measured in mm
					float chipWidthmm = blockWidthmm * blockCols + (blockCols-1)*interBlockSpacingXmm;
					float chipHeightmm = blockHeightmm * blockRows + (blockRows-1)*interBlockSpacingYmm;

					// body
					ChipUIRenderingDefinitionGraphic bodyGraphic = new ChipUIRenderingDefinitionGraphic();
					// Stored sizes are 1000 times real size, so dividing by 1000 gives mm.
					RectangleF mmChipRect = new RectangleF(0, 0, chipWidthmm/1000.0f, chipHeightmm/1000.0f); // original mm unit contains 1000 times real size
					RectangleF chipBounds = new RectangleF(mmChipRect.Location, mmChipRect.Size);
					float fLineWidth = 1f;
					// The body is grown by the line width on each side and then kept at least 32
					// by 32. It is rebuilt at the origin, so the inflation's negative offset is
					// dropped.
					chipBounds.Inflate(fLineWidth, fLineWidth);
					SizeF minSize = new SizeF(32, 32);
					chipBounds = new RectangleF(0, 0, Math.Max(chipBounds.Width, minSize.Width), Math.Max(chipBounds.Height, minSize.Height));
					bodyGraphic.rect = chipBounds;
					bodyGraphic.type = ChipUIRenderingDefinitionGraphic.GraphicType.Rectangle;
					definition.Graphics.Add(bodyGraphic);

					// blocks
					PointF ptOrigin = mmChipRect.Location;
					float xBlockOrigin = ptOrigin.X;
					float yBlockOrigin = ptOrigin.Y;
					float yCur = 0;
					for (int r=0; r<blockRows; ++r)
					{
						float xCur = 0;
						for (int c=0; c<blockCols; ++c)
						{
							ChipUIRenderingDefinitionGraphic block = new ChipUIRenderingDefinitionGraphic();

							// block geometry
							float x = xBlockOrigin + xCur/1000f + blockWidthmm/2000f;
							float y = yBlockOrigin + yCur/1000f + blockHeightmm/2000f;
							// Block rectangles are in the same mm units as the body.
							RectangleF rc = new RectangleF(x, y, blockWidthmm/1000f, blockHeightmm/1000f);
							block.rect = rc;
							block.type = ChipUIRenderingDefinitionGraphic.GraphicType.FilledRectangle;
							definition.Graphics.Add(block);

							// x position
							xCur += (blockWidthmm + interBlockSpacingXmm);
						}

						// y position
						yCur += (blockHeightmm + interBlockSpacingYmm);
					}
				}

				return definition;
			}
			catch
			{
				return null;
			}
		}

		///
		/// Returns a indexed number of structure element
		///  
		private int GetReagentBlockInfoArrayIndex(string strLoc)
		{
			int indexOfReagentInformation = -1;
			string[] ptR = reagentContainer.ActualInletLocations;
			int nBlock = CamberInformation.BlockInfoArray.Length;
			for (int bi=0; bi<nBlock; ++bi)
			{
				ChipDefinition.ChamberInfo.BlockInfo block = CamberInformation.BlockInfoArray[bi];
				int nLocations = block.ReagentToChamberMapping.Length;
				for (int li=0; li<nLocations; ++li)
				{
					// Mapping entries are 1-based inlet numbers into ActualInletLocations.
					int ii = block.ReagentToChamberMapping[li] - 1; // convert to index
					string locR = ptR[ii];
					if (locR == strLoc)
					{
						indexOfReagentInformation = bi;
						break;
					}
				}
			}

			return indexOfReagentInformation;
		}

		///
		/// Returns a indexed number of structure element
		///  
		private int GeSampleBlockInfoArrayIndex(string strLoc)
		{
			int indexOfSampleInformation = -1;
			string[] ptS = sampleContainer.ActualInletLocations;
			int nBlock = CamberInformation.BlockInfoArray.Length;
			for (int bi=0; bi<nBlock; ++bi)
			{
				ChipDefinition.ChamberInfo.BlockInfo block = CamberInformation.BlockInfoArray[bi];
				int nLocations = block.SampeToChamberMapping.Length;
				for (int li=0; li<nLocations; ++li)
				{
					int ii = block.SampeToChamberMapping[li] - 1; // convert to index
					string locS = ptS[ii];
					if (locS == strLoc)
					{
						indexOfSampleInformation = bi;
						break;
					}
				}
			}

			return indexOfSampleInformation;
		}

		/// <summary>
		/// blockInfoArrayIndex must be a valid index into BlockInfoArray.
		/// </summary>
		private void SetWellBlockInfo(ChipUIRenderingDefinitionWell well, int blockInfoArrayIndex)
		{
			well.blockIndex = blockInfoArrayIndex;
			well.blockXIndex = CamberInformation.BlockInfoArray[blockInfoArrayIndex].BlockXIndex;
			well.blockYIndex = CamberInformation.BlockInfoArray[blockInfoArrayIndex].BlockYIndex;
			well.blockColor = CamberInformation.BlockInfoArray[blockInfoArrayIndex].BlockColor;
			well.blockTitle = CamberInformation.BlockInfoArray[blockInfoArrayIndex].BlockTitle;
			well.Usage = CamberInformation.BlockInfoArray[blockInfoArrayIndex].Usage;
			well.LastUseDateTime = CamberInformation.BlockInfoArray[blockInfoArrayIndex].AcqTime;
		}

		/// <summary>
		/// Splits a location into its letters (the row) and its digits (the column). Characters are
		/// gathered wherever they appear, so "B23" gives row "B" and column 23, and "2A3" gives row
		/// "A" and column 23.
		/// </summary>
		private bool ParseLocation(string strLoc, out int column, out string row)
		{
			column = 0;
			row = "";
			if (strLoc == String.Empty)
				return false;

			// strLoc is "A1" "B23"
			String clmn = "";
			String r = "";
			for (int i = 0; i < strLoc.Length; ++i)
			{
				if (Char.IsDigit(strLoc[i]) == true)
					clmn += strLoc[i];
				if (Char.IsLetter(strLoc[i]) == true)
					r += strLoc[i];
			}

			// Both a letter part and a digit part are required.
			if (clmn == String.Empty)
				return false;
			if (r == String.Empty)
				return false;
			try 
			{
				// A digit string too large for Int32 throws here and yields false.
				column = Convert.ToInt32(clmn);
				row = r;
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Calls from AcquireAndSaveImage.cs.
		/// Use sample's mapping method. 
		/// </summary>
		/// <returns></returns>
		public ChamberInfo.eMappingMethod GetSampleToChamberMappingMethod()
		{
			// Only block 0 is consulted. An empty BlockInfoArray throws IndexOutOfRangeException.
			return CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod;
		}
		/// <summary>
		/// Calls from AcquireAndSaveImage.cs.
		/// Use per block's mapping method. 
		/// </summary>
		/// <returns></returns>
		public ChamberInfo.eMappingMethod GetReagentToChamberMappingMethod()
		{
			return CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod;
		}


		/// <summary>
		/// Returns true if the barcode starts with any of the ';'-separated IDs. An empty ID, for
		/// example from a trailing ';', matches every non-null barcode, because IndexOf("") is 0.
		/// </summary>
		public bool IsMyManufactureID(string szBarcode)
		{
			string[] ids = ManufactureID.Split(new char[] {';'});
			if (ids == null || szBarcode == null)
				return false;
			for (int i=0; i<ids.Length; i++)
				if (szBarcode.IndexOf(ids[i]) == 0)
					return true;
			return false;
		}

		/// <summary>
		/// si_index is 1-based. This returns the first chamber index recorded for that inlet, or -1
		/// when none is recorded.
		/// </summary>
		public int GetChamberIndexFromSampleInlet(int si_index)
		{
			const int iPlatformIndex = 1;
			const int ChamberIndexForUnset = -1;

			// The mapping is built once and cached. It is not serialized, so it is rebuilt after
			// loading.
			if (SampleInletToChamberIndexMapping == null)
				CreateSampleInletToChamberIndexMapping();

			// The mapping's keys are 0-based.
			ArrayList list = SampleInletToChamberIndexMapping[si_index - iPlatformIndex];
		    return list != null && list.Count > 0 ? (int)list[0] : ChamberIndexForUnset;
		}

		public ArrayList GetReplicatedChamberIndicesFromSampleInlet(int si_index)
		{
			if (SampleInletToChamberIndexMapping == null)
				CreateSampleInletToChamberIndexMapping();	
			
			// The key here is si_index exactly as given, while the mapping's keys are 0-based
			// inlet indices.
			ArrayList list = SampleInletToChamberIndexMapping[si_index];
			return list;
		}

		/// <summary>
		/// Maps each 0-based sample inlet to one or more chamber indices. When samples are
		/// replicated, the chamber index is the position j within a block's mapping. Otherwise it
		/// is offset by the block's base.
		/// </summary>
		private void CreateSampleInletToChamberIndexMapping()
		{
			// Initialize local variables.
			SampleInletToChamberIndexMapping = new MultiMap();
			bool bReplicated = IsSampleReplicated();
			
			// Create mapping.
			for (int i=0; i<CamberInformation.BlockInfoArray.Length; i++)
			{
				if (bReplicated)
				{
					for (int j=0; j<CamberInformation.BlockInfoArray[i].SampeToChamberMapping.Length; j++)
					{
						int si = CamberInformation.BlockInfoArray[i].SampeToChamberMapping[j] - 1;
						SampleInletToChamberIndexMapping.Add(si, j);
					}
				}
				else
				{
					int iBase;
					// For a MatrixColumn block the base steps by block column, otherwise by block
					// row. For example, BlockXIndex 2 with 48 chambers per block gives a base of
					// 48.
					if (CamberInformation.BlockInfoArray[i].SampleToChamberMappingMethod == ChamberInfo.eMappingMethod.MatrixColumn)
						iBase = (CamberInformation.BlockInfoArray[i].BlockXIndex - 1) * CamberInformation.NumOfChambersPerBlock.X;
					else
						iBase = (CamberInformation.BlockInfoArray[i].BlockYIndex - 1) * CamberInformation.NumOfChambersPerBlock.Y;
					
					for (int j=0; j<CamberInformation.BlockInfoArray[i].SampeToChamberMapping.Length; j++)
					{
						int si = CamberInformation.BlockInfoArray[i].SampeToChamberMapping[j] - 1;
						SampleInletToChamberIndexMapping.Add(si, j + iBase);
					}
				}
			}
		}

		/// <summary>
		/// Calls from Populate UI.  Use sample's mapping method. 
		/// </summary>
		/// <returns></returns>
		public bool IsSampleReplicated()
		{
			// Single never counts as replicated. The mapping method is read from block 0 only.
			if (CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod == ChamberInfo.eMappingMethod.Single)
				return false;

			// The chamber grid's total X and Y extents across all blocks.
			int sampleWellCount = CamberInformation.NumOfBlocks.X * CamberInformation.NumOfChambersPerBlock.X;
			int reagentWellCount = CamberInformation.NumOfBlocks.Y * CamberInformation.NumOfChambersPerBlock.Y;
			
			bool bResult = false;
			if (CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod == ChamberInfo.eMappingMethod.MatrixColumn)
				bResult = (sampleWellCount != sampleContainer.iNumberOfWells);
			else
				bResult = (reagentWellCount != sampleContainer.iNumberOfWells);

			// Replication requires both that the well count differs from the grid extent on the
			// mapped axis and that the total wells differ from the total chambers. For example, 48
			// samples and 48 reagents on a 48 x 48 grid give false.
			bool n = IsNumberOfExperimentsAndNumberOfChambersMismatched(sampleWellCount, reagentWellCount);
            if (bResult)
                return n;

			return false;
		}

		private bool IsNumberOfExperimentsAndNumberOfChambersMismatched(int nImageXDim, int nImageYDim)
		{
			// Experiments are every sample-reagent pair, so the product of the two well counts.
			int totalExperiments = sampleContainer.iNumberOfWells * reagentContainer.iNumberOfWells;
			int totalChambers = nImageXDim * nImageYDim;
			return (totalExperiments != totalChambers);
		}

		/// <summary>
		/// Calls from Populate UI.  Use per block's mapping method. 
		/// </summary>
		/// <returns></returns>
		public bool IsReagentReplicated()
		{
			// Same rule as IsSampleReplicated, applied to the reagent method and reagent well
			// count.
			if (CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod == ChamberInfo.eMappingMethod.Single)
				return false;

			int sampleWellCount = CamberInformation.NumOfBlocks.X * CamberInformation.NumOfChambersPerBlock.X;
			int reagentWellCount = CamberInformation.NumOfBlocks.Y * CamberInformation.NumOfChambersPerBlock.Y;
			
			bool bResult = false;
			if (CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod == ChamberInfo.eMappingMethod.MatrixColumn)
				bResult = (sampleWellCount != reagentContainer.iNumberOfWells);
			else
				bResult = (reagentWellCount != reagentContainer.iNumberOfWells);

			bool n = IsNumberOfExperimentsAndNumberOfChambersMismatched(sampleWellCount, reagentWellCount);
			if (bResult)
				return n;

			return false;
		}

		/// <summary>
		/// ri_index is 1-based. The table is built once on first use and then reused. Any inlet not
		/// named by a mapping keeps chamber index 0.
		/// </summary>
		public int GetChamberIndexFromReagentInlet(int ri_index)
		{
			if (ReagentInletToChamberIndexMapping == null)
			{
				ReagentInletToChamberIndexMapping = new int[reagentContainer.iNumberOfWells];
				for (int i = 0; i < CamberInformation.BlockInfoArray.Length; ++i)
				{
					int iBase;				
					// The same base rule as for samples: by block column for MatrixColumn,
					// otherwise by block row.
					if ( CamberInformation.BlockInfoArray[i].ReagentToChamberMappingMethod == ChamberInfo.eMappingMethod.MatrixColumn )
						iBase = (CamberInformation.BlockInfoArray[i].BlockXIndex - 1) * CamberInformation.NumOfChambersPerBlock.X;
					else
						iBase = (CamberInformation.BlockInfoArray[i].BlockYIndex - 1) * CamberInformation.NumOfChambersPerBlock.Y;
					
					for (int j = 0; j < CamberInformation.BlockInfoArray[i].ReagentToChamberMapping.Length; ++j)
					{
						int ri = CamberInformation.BlockInfoArray[i].ReagentToChamberMapping[j] - 1;
						ReagentInletToChamberIndexMapping[ri] = j + iBase;
					}
				}
			}
			return ReagentInletToChamberIndexMapping[ri_index - 1];
		}

		public int GetReagentInletFromChamberIndex(int image_index)
		{
			const int iPlatformIndex = 1;
			// If there is one chamber, it must be single reagent chip.
			if (CamberInformation.NumOfChambersPerBlock.X == 1 && CamberInformation.NumOfChambersPerBlock.Y == 1)
				return iPlatformIndex;	// always one
			// Only checks the first mapping.
			return CamberInformation.BlockInfoArray[0].ReagentToChamberMapping[image_index];
		}
	}
}
