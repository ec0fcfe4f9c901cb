/*
 * Translates between chamber positions in the camera image, chip blocks, sample and reagent
 * inlets, and the text IDs shown for chambers, allowing for the camera's rotation relative to the
 * chip definition. Most lookups start from an image (x, y) chamber position. GetChamberIndex turns
 * that position back into chip orientation with Utilities.RotateCoordinateIndex and splits it into
 * a block entry plus positions inside that block, while the block-to-image methods call the same
 * helper with the forward rotation. The naming methods build IDs from those indices, such as
 * sample-assay pairs, DID panel IDs and immuno row and column names, and fall back to plain image
 * row and column numbers when a mapping fails. Most results depend on the shared chipDefinition
 * chamber layout and on CCDCamera. When either is missing, many methods return fixed fallbacks
 * such as 0, 1, -1 or null.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Security.Permissions;

using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.DataModel.Dispensing;

namespace Pelmemex.VelnoRia.DataModel
{
   public partial class ChipRun : Element, IParameterStore
   {
      /// <summary>
      /// Maps an image chamber coordinate to the block entry that contains it and to the sample and
      /// reagent positions inside that block. It returns false, with all three outputs at -1, when
      /// the camera or chip definition is missing, when the rotation helper rejects the point, or
      /// when no BlockInfoArray entry matches. GetBlockIndex, GetDIDBlockNumericID, GetImmunoRow
      /// and GetImmunoColumn all rely on it.
      /// </summary>
      private bool GetChamberIndex( int x, int y, out int block_index, out int s_index, out int r_index )
      {
         bool success = false;

         block_index = -1;
         s_index = -1;
         r_index = -1;

         if( CCDCamera == null || chipDefinition == null )
         {
            return false;
         }

         // The image is turned back by the camera rotation, so the complement is taken and
         // rounded. A rotation of 90.0 gives (int)270.5 = 270, and a rotation of 0 gives 360,
         // which is passed on unchanged.
         int rotate = (int)( 360.0 - CCDCamera.ImageRotationRelatedToChipDefinition + 0.5 );

         // Chip-wide chamber counts in chip orientation. For 90 and 270 the two counts are
         // exchanged before they are passed with the image point to the rotation helper.
         int cxs = chipDefinition.CamberInformation.NumOfChambersPerBlock.X * chipDefinition.CamberInformation.NumOfBlocks.X;
         int cys = chipDefinition.CamberInformation.NumOfChambersPerBlock.Y * chipDefinition.CamberInformation.NumOfBlocks.Y;

         if( rotate == 90 || rotate == 270 )
         { int tmp = cys; cys = cxs; cxs = tmp; }

         int ox, oy;
         int bx = 0, by = 0;

         ox = oy = -1;
         // On success, ox and oy hold the chamber position in chip orientation.
         if( Utilities.RotateCoordinateIndex( x, y, cxs, cys, rotate, ref ox, ref oy, ref bx, ref by ) )
         {
            // Splits the chip position into a position inside its block and a 1-based block column
            // and row, matching the 1-based BlockXIndex and BlockYIndex of BlockInfoArray. Example
            // with 8 chambers per block in X: ox = 19 gives x_in_block 3 and block_x 19 / 8 + 1 =
            // 3.
            int x_in_block = ox % chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
            int y_in_block = oy % chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;

            int block_x = (ox / chipDefinition.CamberInformation.NumOfChambersPerBlock.X) + 1;
            int block_y = (oy / chipDefinition.CamberInformation.NumOfChambersPerBlock.Y) + 1;

            int found_index;
            // Linear search in which the first entry with a matching block column and row wins.
            // found_index equals the array length when nothing matches.
            for( found_index = 0; found_index < chipDefinition.CamberInformation.BlockInfoArray.Length; found_index++ )
            {
               if( chipDefinition.CamberInformation.BlockInfoArray[found_index].BlockXIndex == block_x &&
                   chipDefinition.CamberInformation.BlockInfoArray[found_index].BlockYIndex == block_y )
               {
                  break;
               }
            }

            if( found_index < chipDefinition.CamberInformation.BlockInfoArray.Length )
            {
               block_index = found_index;

               // The matched block's mapping method decides which in-block axis indexes its
               // reagent. Single always gives 0, MatrixColumn uses the column position, and any
               // other value uses the row position. The sample index below follows the same rule
               // with its own method.
               if(       ChipDefinition.ChamberInfo.eMappingMethod.Single == chipDefinition.CamberInformation.BlockInfoArray[block_index].ReagentToChamberMappingMethod )
               {
                  r_index = 0;
               }
               else if( ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn == chipDefinition.CamberInformation.BlockInfoArray[block_index].ReagentToChamberMappingMethod )
               {
                  r_index = x_in_block;
               }
               else
               {
                  r_index = y_in_block;
               }

               if(       ChipDefinition.ChamberInfo.eMappingMethod.Single == chipDefinition.CamberInformation.BlockInfoArray[block_index].SampleToChamberMappingMethod )
               {
                  s_index = 0;
               }
               else if( ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn == chipDefinition.CamberInformation.BlockInfoArray[block_index].SampleToChamberMappingMethod )
               {
                  s_index = x_in_block;
               }
               else
               {
                  s_index = y_in_block;
               }

               success = true;
            }
         }

         return success;
      }

      /// <summary>
      /// Reports the sample mapping method as seen in the image. It is read from the first block
      /// only, with MatrixColumn and MatrixRow exchanged when the camera direction is turned by 90
      /// degrees, while Single and other values pass through. Without a chip definition or camera
      /// it returns MatrixColumn.
      /// </summary>
      public ChipDefinition.ChamberInfo.eMappingMethod GetSampleMappingMethod()
      {
         ChipDefinition.ChamberInfo.eMappingMethod result = ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;
         if( chipDefinition != null && CCDCamera != null )
         {
            result = chipDefinition.CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod;

            if( CCDCamera.IsDirectionRotatedBy90Degrees )  // In case the direction of the camera has been changed.
            {
               if( result == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn )
               {
                  result = ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow;
               }
               else if( result == ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow )
               {
                  result = ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;
               }
            }
         }

         return result;
      }

      /// <summary>
      /// Collects distinct (name, relative concentration) pairs of samples whose type is Standard,
      /// in first-seen order, and returns how many were found. Each sample is read at the first
      /// chamber its iterator yields.
      /// </summary>
      public int GetStandardSampleNamesAndConcentrations( out System.Collections.Generic.List<string> arStandardNames, out System.Collections.Generic.List<double> arStandardConc )
      {
         arStandardNames = new System.Collections.Generic.List<string>();
         arStandardConc = new System.Collections.Generic.List<double>();

         foreach( SampleChambersIterator iterator in ChipSamplesIterator )
         {
            System.Drawing.Point pt = iterator[ 0 ];        // get anyone of related chamber index
            int sx = pt.X;
            int sy = pt.Y;

            string sampleName = GetSampleName( sx, sy );
            string sampleType = GetSampleTypeName( sx, sy );
            double sampleRelConc = GetSampleRelativeConc ( sx, sy );
            // The type is compared as text against the enum member's name, because
            // GetSampleTypeName yields a string.
            if( sampleType == eDNASampleType.Standard.ToString() )
            {
               bool isNew = true;
               // A duplicate needs both name and concentration to be equal, with the doubles
               // compared exactly. The same standard name at two concentrations is therefore kept
               // twice.
               for( int i = 0; i < arStandardNames.Count; i++ )
               {
                  if( arStandardNames[ i ] == sampleName && arStandardConc [ i ] == sampleRelConc )
                  {
                     isNew = false;
                     break;
                  }
               }

               if( isNew )
               {
                  arStandardNames.Add( sampleName );
                  arStandardConc.Add( sampleRelConc );
               }
            }
         }

         return arStandardNames.Count;
      }

      /// <summary>
      /// Number of sample wells defined on the chip, or 0 without a chip definition.
      /// </summary>
      public int GetNumberOfSamples()
      {
         int count = 0;

         if( chipDefinition != null )
         {
            count = chipDefinition.sampleContainer.iNumberOfWells;
         }

         return count;
      }

      /// <summary>
      /// Returns distinct sample names in well order. It returns null rather than an empty list
      /// when there is no chip definition, no sample container or no wells. Names are fetched by
      /// 1-based well number, so loop step i asks for well i + 1.
      /// </summary>
      public List<string> GetSampleNames()
      {
         int count = 0;
         if( chipDefinition != null && chipDefinition.sampleContainer != null )
         {
            count = chipDefinition.sampleContainer.iNumberOfWells;
         }

         if (count < 1)
         {
            return null;
         }

         System.Collections.Generic.List<string> arNames = new System.Collections.Generic.List<string>();

         for( int i = 0; i < count; i++ )
         {
            string name = GetSampleName( i + 1 );
            if (!arNames.Contains(name))
            {
                arNames.Add(name);
            }
         }

         return arNames;
      }

      /// <summary>
      /// Returns true as soon as any sample in the DNA sample container has a relative
      /// concentration different from the sample at column 1, row 1. It returns false when all
      /// values match exactly or when the container is not a DNASampleContainer. GetSample is
      /// called with a 1-based column, then a 1-based row.
      /// </summary>
      public bool ContainMultipleSampleConcentration()
      {
         DNASampleContainer dnsamleContainer = sampleContainer as DNASampleContainer;
         double first = 0.0;
         if (dnsamleContainer != null)
         {
             DNASample dnsamle = dnsamleContainer.GetSample(1, 1) as DNASample;
             first = dnsamle.GetRelativeConcentration();
             for (int i = 0; i < dnsamleContainer.iNumberOfColumns; i++)
             {
                 for (int j = 0; j < dnsamleContainer.iNumberOfRows; j++)
                 {
                     dnsamle = dnsamleContainer.GetSample(i + 1, j + 1) as DNASample;
                     if (first != dnsamle.GetRelativeConcentration())
                     {
                         return true;
                     }
                 }
             }
         }
         return false;
      }

      /// <summary>
      /// Number of blocks in the chip grid, X times Y, so a 2 by 3 grid gives 6. Falls back to 1
      /// when no chamber information is present.
      /// </summary>
      public int GetBlockCount()
      {
         int count = 1;
         if( chipDefinition.CamberInformation == null )
         {
            return count;
         }

         count = chipDefinition.CamberInformation.NumOfBlocks.X * chipDefinition.CamberInformation.NumOfBlocks.Y;

         return count;
      }

      /// <summary>
      /// Number of reagent wells, or 0 without a chip definition.
      /// </summary>
      public int GetNumberOfAssays()
      {
         int count = 0;

         if( chipDefinition != null )
         {
            count = chipDefinition.reagentContainer.iNumberOfWells;
         }

         return count;
      }

      public bool IsDIDChipRun()
      {
         return ( ApplicationType == VelnoRiaApplications.DID );
      }

      /// <summary>
      /// Image sets in the protocol, times (probe types + 1), times camera width, times height,
      /// times 2. For example, 10 sets, 2 probe types and a 1000 by 1000 camera give 10 * 3 *
      /// 2,000,000 = 60,000,000. Returns 0 without a camera.
      /// </summary>
      public ulong GetTotalImageSize()
      {
         if( CCDCamera == null )
         { return 0; }

         ulong totalSize = (ulong)ModelProtocol.GetNumberOfImageSets() * (ulong) ( probeTypeArray.Length + 1 ) * (ulong)( CCDCamera.size.Width * CCDCamera.size.Height * 2 );

         return totalSize;
      }

      /// <summary>
      /// Fills in the block grid size as seen in the image, swapping X and Y when the camera
      /// direction is turned by 90 degrees. Returns false and leaves both refs unchanged when there
      /// is no camera.
      /// </summary>
      public bool GetBlockSize( ref int numCols, ref int numRows )
      {
         bool returnValue = false;

         if( CCDCamera != null )
         {
            if(CCDCamera.IsDirectionRotatedBy90Degrees)
            {
               numCols = chipDefinition.CamberInformation.NumOfBlocks.Y;
               numRows = chipDefinition.CamberInformation.NumOfBlocks.X;
            }
            else
            {
               numCols = chipDefinition.CamberInformation.NumOfBlocks.X;
               numRows = chipDefinition.CamberInformation.NumOfBlocks.Y;
            }

            returnValue = true;
         }

         return returnValue;
      }

      /// <summary>
      /// Turns a block position into a chamber coordinate by scaling with the sizes from
      /// GetImageMatrixSize, then resolves the block through GetBlockIndex, so any failure ends up
      /// as block 0.
      /// </summary>
      public int GetBlockIndexFromImageBlockCoordinate( int block_x, int block_y )
      {
         int width = 0, height = 0;

         GetImageMatrixSize( out width, out height );
         return GetBlockIndex( width * block_x, height * block_y );
      }

      #region DID_Common

      /// <summary>
      /// Long DID panel label. Numeric ID 3 gives "Panel03", and a failed lookup of -1 gives
      /// "Panel-01".
      /// </summary>
      public string GetDIDBlockID( int x, int y)
      {
         return "Panel" + GetDIDBlockNumericID(x, y).ToString("00");
      }

      /// <summary>
      /// Short form of the same label, such as "P03", used as the prefix of DID chamber IDs.
      /// </summary>
      public string GetDIDBlockShortID( int x, int y )
      {
         return "P" + GetDIDBlockNumericID( x, y ).ToString( "00" );
      }

      /// <summary>
      /// DID panel number of an image chamber, read as the sample mapping value at the chamber's
      /// sample position within its block. Returns 1 when the layout is missing or has no blocks,
      /// and -1 when the chamber cannot be resolved or the mapping has no entry at that position.
      /// </summary>
      public int GetDIDBlockNumericID( int x, int y )
      {
         if( chipDefinition == null )
         { return 1; }

         if( chipDefinition.CamberInformation == null )
         { return 1; }

         if( chipDefinition.CamberInformation.NumOfBlocks.X * chipDefinition.CamberInformation.NumOfBlocks.Y <= 0 )
         { return 1; }

         int block_index = 1;   // DIds always have only one block so we assume it is the first and only block.
         int s_index = 1;
         int r_index = 1;
         int didPortID = -1;
         // GetChamberIndex always overwrites the initial values above and sets them to -1 when it
         // fails.
         if( GetChamberIndex( x, y, out block_index, out s_index, out r_index ) )
         {
            try
            {
               // Any exception from this lookup, such as an index outside the mapping, is
               // swallowed and leaves -1.
               didPortID = chipDefinition.CamberInformation.BlockInfoArray[ block_index ].SampeToChamberMapping[ s_index ];
            }
            catch { }
         }

         return didPortID;
      }

      /// <summary>
      /// Builds "PanelNN" directly from a number, in the same format as GetDIDBlockID.
      /// </summary>
      public string GetDIDBlockIDFromBlockNumbericID( int blockNumID )
      {
         return "Panel" + blockNumID.ToString( "00" );
      }

      /// <summary>
      /// Parses a long "PanelNN" label back to a block index. Characters 5 and 6 follow the
      /// five-letter prefix, so "Panel03" yields 3. Labels shorter than 7 characters, non-numeric
      /// digits and unknown panels give -1.
      /// </summary>
      public int GetDIDBlockIndexFromBlockID( string blockID )
      {
         if( string.IsNullOrEmpty( blockID ) || blockID.Length < 7 )
         { return -1; }

         string PortID = blockID.Substring( 5, 2 );
         int blockIndex = -1;
         try
         {
            int blockNumID = Convert.ToInt32( PortID );
            blockIndex = GetDIDBlockIndexFromBlockNumericID( blockNumID );
         }
         catch( Exception )
         {

         }
         
         return blockIndex;
      }

      /// <summary>
      /// DID blocks are recognised by a sample mapping with exactly one entry, and this returns the
      /// index of the block whose single entry equals the number. The loop does not stop at a
      /// match, so if several blocks match, the last one wins. Returns -1 when none matches.
      /// </summary>
      public int GetDIDBlockIndexFromBlockNumericID( int blockNumID )
      {
         int portID = blockNumID;   // In DIDs, the portIndex is the same as the port number. In other words, the block number
         // takes the same value as the port ID. The mapping uses a single common method for all DIDs

         int blockIndex = -1;
         for( int i = 0; i < chipDefinition.CamberInformation.BlockInfoArray.Length; i++ )
         {
            if( chipDefinition.CamberInformation.BlockInfoArray[ i ].SampeToChamberMapping.Length == 1 &&
                chipDefinition.CamberInformation.BlockInfoArray[ i ].SampeToChamberMapping[ 0 ] == portID )
            {
               blockIndex = i;
            }
         }

         return blockIndex;
      }

      /// <summary>
      /// Reverse of the search above: returns the first sample mapping entry of the given block.
      /// Returns -1 when the index is out of range, the mapping is empty or any other exception
      /// occurs.
      /// </summary>
      public int GetDIDBlockNumericIDFromBlockIndex( int blockIndex )
      {
         int blockNumID = -1;
         try
         {
            blockNumID = chipDefinition.CamberInformation.BlockInfoArray[ blockIndex ].SampeToChamberMapping[ 0 ];
         }
         catch( Exception )
         { }

         return blockNumID;
      }
#endregion

      /// <summary>
      /// Block index of an image chamber. Every failure, including a missing layout or a point
      /// outside any block, returns 0, so 0 serves both as the first block and as the fallback.
      /// </summary>
      public int GetBlockIndex( int x, int y )
      {
         if( chipDefinition == null )
         { return 0; }

         if( chipDefinition.CamberInformation == null )
         { return 0; }

         if( chipDefinition.CamberInformation.NumOfBlocks.X * chipDefinition.CamberInformation.NumOfBlocks.Y <= 0 )
         { return 0; }

         int block_index = 0;
         int s_index = 1;
         int r_index = 1;
         if( !GetChamberIndex( x, y, out block_index, out s_index, out r_index ) )
         {
            block_index = 0;
         }

         return block_index;
      }

      /// <summary>
      /// Image coordinate of a block's first chamber. The block's top-left chamber in chip
      /// orientation is rotated by the camera rotation itself, the opposite direction to
      /// GetChamberIndex. Example with 8 by 4 chambers per block: block (2, 1) starts at chip
      /// chamber (8, 0) before rotation. Returns false for a negative index or a missing camera,
      /// leaving x and y unchanged.
      /// </summary>
      public bool GetFirstImageCoordinateFromBlockIndex( int blockIndex, ref int x, ref int y )
      {
         bool returnValue = false;

         int block_x = 0;
         int block_y = 0;
         int numBlockCols = 0;
         int numBlockRols = 0;

         if( blockIndex < 0 )
         { return returnValue; }

         if( CCDCamera == null )
         { return returnValue; }

         block_x = (chipDefinition.CamberInformation.BlockInfoArray[ blockIndex ].BlockXIndex - 1) * chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
         block_y = (chipDefinition.CamberInformation.BlockInfoArray[ blockIndex ].BlockYIndex - 1) * chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
         // Chip-wide chamber counts in chip orientation, forming the grid that block_x and block_y
         // index into.
         numBlockCols = chipDefinition.CamberInformation.NumOfChambersPerBlock.X * chipDefinition.CamberInformation.NumOfBlocks.X;
         numBlockRols = chipDefinition.CamberInformation.NumOfChambersPerBlock.Y * chipDefinition.CamberInformation.NumOfBlocks.Y;

         int rotate = (int)( CCDCamera.ImageRotationRelatedToChipDefinition + 0.5 );

         int ox = 0;
         int oy = 0;

         // Both outputs are preset to -1 before the helper writes them.
         x = -1;
         y = -1;

         if( Utilities.RotateCoordinateIndex( block_x, block_y, numBlockCols, numBlockRols, rotate, ref x, ref y, ref ox, ref oy ) )
         {
            returnValue = true;
         }
         else
         {
            returnValue = false;
         }

         return returnValue;
      }

      /// <summary>
      /// Inclusive image-coordinate box of a block. An index outside 0 to GetBlockCount() - 1
      /// yields the whole image, from (0, 0) to the last chamber row and column, and returns true.
      /// </summary>
      public bool GetImageCoordinateBoundingBoxFromBlockIndex( int blockIndex, ref int x0, ref int y0, ref int x1, ref int y1 )
      {
         bool returnValue = false;
         if( blockIndex < 0 || blockIndex >= GetBlockCount() )
         {
             x0 = y0 = 0;
             // The first output receives the row count and goes into y1, the second the column
             // count into x1. Subtracting 1 turns counts into last indices, so 24 rows give y1 =
             // 23.
             GetImageChamberNumberRowsAndColumns( out y1, out x1 );
             x1 = x1 - 1;
             y1 = y1 - 1;
             return true;
         }

         int block_x = 0;
         int block_y = 0;
         int numBlockCols = 0;
         int numBlockRols = 0;

         // The block's top-left and bottom-right chambers in chip orientation are each rotated
         // into the image. The far corner is the block start plus the per-block size minus 1.
         block_x = ( chipDefinition.CamberInformation.BlockInfoArray[ blockIndex ].BlockXIndex - 1 ) * chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
         block_y = ( chipDefinition.CamberInformation.BlockInfoArray[ blockIndex ].BlockYIndex - 1 ) * chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
         numBlockCols = chipDefinition.CamberInformation.NumOfChambersPerBlock.X * chipDefinition.CamberInformation.NumOfBlocks.X;
         numBlockRols = chipDefinition.CamberInformation.NumOfChambersPerBlock.Y * chipDefinition.CamberInformation.NumOfBlocks.Y;

         int rotate = (int)( CCDCamera.ImageRotationRelatedToChipDefinition + 0.5 );

         int ox = 0;
         int oy = 0;

         x0 = -1;
         y0 = -1;
         if( Utilities.RotateCoordinateIndex( block_x, block_y, numBlockCols, numBlockRols, rotate, ref x0, ref y0, ref ox, ref oy ) )
         {
            returnValue = true;
         }
         else
         {
            returnValue = false;
         }

         int vx = block_x + chipDefinition.CamberInformation.NumOfChambersPerBlock.X - 1;
         int vy = block_y + chipDefinition.CamberInformation.NumOfChambersPerBlock.Y - 1;
         x1 = -1;
         y1 = -1;
         // The second corner is only rotated when the first succeeded, so either failure makes the
         // whole result false.
         if( returnValue &&
             Utilities.RotateCoordinateIndex( vx, vy, numBlockCols, numBlockRols, rotate, ref x1, ref y1, ref ox, ref oy ) )
         {
            returnValue = true;
         }
         else
         {
            returnValue = false;
         }

         // A rotation such as 180 degrees can move the far corner left of or above the first one.
         // The coordinates are therefore reordered to keep x0 <= x1 and y0 <= y1, and this also
         // runs when the result is false.
         if( x0 > x1 )
         {
            int tmp = x0; x0 = x1; x1 = tmp;
         }

         if( y0 > y1 )
         {
            int tmp = y0; y0 = y1; y1 = tmp;
         }

         return returnValue;
      }

      /// <summary>
      /// Builds the display ID of an image chamber. DID runs, and melting-curve runs with more than
      /// one block in both directions, use the panel form from GetDIDChamberID. All other runs use
      /// sample-dash-assay IDs with optional replicate suffixes.
      /// </summary>
      public string GetChamberID( int x, int y )
      {
         if(ApplicationType == VelnoRiaApplications.DID ||
            (ApplicationType == VelnoRiaApplications.MeltingCurve && chipDefinition.CamberInformation.NumOfBlocks.X > 1 && chipDefinition.CamberInformation.NumOfBlocks.Y > 1))
         {
            return GetDIDChamberID( x, y );
         }

         string sample_id = "";
         string reagent_id = "";
         int s_index = 0;
         int r_index = 0;

         bool success = false;

         // Chips whose reagent well count differs from the chamber count along the assay axis take
         // the asymmetric path. The rest use ChamberImageIndexToInletIndex.
         if (IsAsymmetricalChip())
         {
            success = AsymmetricalChipInletIndices(x, y, out s_index, out r_index);
         }
         else
         {
            success = ChamberImageIndexToInletIndex(x, y, null, out s_index, out r_index);
         }

         if( success )
         {
            // Indices get three digits when the container has 100 or more wells, otherwise two.
            // Sample 7 and assay 12 on a 96-well chip give "S07-A12".
            if( chipDefinition.sampleContainer.iNumberOfWells >= 100 )
            {
               sample_id = "S" + s_index.ToString( "000" );
            }
            else
            {
               sample_id = "S" + s_index.ToString( "00" );
            }
            if( chipDefinition.reagentContainer.iNumberOfWells >= 100 )
            {
               reagent_id = "A" + r_index.ToString( "000" );
            }
            else
            {
               reagent_id = "A" + r_index.ToString( "00" );
            }

            success = true;
         }
         else
         {
            // Without inlet indices, the ID falls back to the 1-based image row and column, so (x
            // = 4, y = 0) gives "R01-C05".
            sample_id = "R" + ( y + 1 ).ToString( "00" );
            reagent_id = "C" + ( x + 1 ).ToString( "00" );
         }

         StringBuilder sb = new StringBuilder();

         sb.Append( sample_id );
         sb.Append( "-" );
         sb.Append( reagent_id );

         const int numOneSample = 1;
         const int numTwoSamples = 2;
         // Replicate suffixes are only added when the inlet mapping succeeded.
         if( success && chipDefinition.IsSampleReplicated() )
         {
            int replicate = GetSampleReplicateIndex( s_index, x, y );
            // ImmunoMatrix numbers the two replicates of sample s as 2s - 1 and 2s. Sample 3 gives
            // "-r5" for replicate 0 and "-r6" for replicate 1, and any other replicate value
            // leaves a bare "-r".
            if( ApplicationType == VelnoRiaApplications.ImmunoMatrix )
            {
               sb.Append("-r");
               switch (replicate)
               {
                  case 0:
                     sb.Append((s_index * numTwoSamples - numOneSample).ToString());
                     break;
                  case 1:
                     sb.Append((s_index * numTwoSamples).ToString());
                     break;
               }
            }
            else
            {
               // Other applications append the 1-based replicate number, so replicate 0 gives
               // "-s1".
               sb.Append( "-s" );
               sb.Append( ( replicate + numOneSample ).ToString() );
            }
         }

         // Reagent replicate suffixes are skipped for barcodes starting with "160" or "166".
         // Barcode must not be null here, because StartsWith is called on it.
         if( success && chipDefinition.IsReagentReplicated() &&
             ( !Barcode.StartsWith( "160" ) ) && ( !Barcode.StartsWith( "166" ) )  )
         {
            int replicate = GetReagentReplicateIndex( r_index, x, y );

            sb.Append( "-r");
            sb.Append( ( replicate + numOneSample ).ToString() );
         }

         return sb.ToString();
      }

      /// <summary>
      /// The chip counts as asymmetric when the number of reagent wells differs from the chamber
      /// count along the assay axis returned by NumberOfReagentChambersOnAsymmetricalChip, for
      /// example 12 chambers but 10 wells.
      /// </summary>
      public bool IsAsymmetricalChip()
      {
         int expectedAssays = NumberOfReagentChambersOnAsymmetricalChip();
         int idefinedAssays = chipDefinition.reagentContainer.iNumberOfWells;
         return (expectedAssays != idefinedAssays);
      }

      /// <summary>
      /// Chamber count along the axis that carries assays: the Y direction when
      /// GetReagentMappingMethod reports MatrixColumn, otherwise X. With 8 by 4 chambers per block
      /// and 2 by 3 blocks, this gives 12 or 16.
      /// </summary>
      private int NumberOfReagentChambersOnAsymmetricalChip()
      {
         int assays = chipDefinition.CamberInformation.NumOfChambersPerBlock.Y * chipDefinition.CamberInformation.NumOfBlocks.Y;
         bool reagentMappedAsColumns = (GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn);
         if (!reagentMappedAsColumns)
         {
            assays = chipDefinition.CamberInformation.NumOfChambersPerBlock.X * chipDefinition.CamberInformation.NumOfBlocks.X;
         }
         return assays;
      }

      /// <summary>
      /// Picks the assay axis and the sample axis, x and y respectively for MatrixColumn reagent
      /// mapping and the reverse otherwise. Both are converted to 1-based inlet numbers, and the
      /// method always returns true.
      /// </summary>
      private bool AsymmetricalChipInletIndices(int x, int y, out int si_index, out int ri_index)
      {
         ri_index = -1;
         si_index = -1;
         int assayImageIndex = x;
         int sampleImageIndex = y;
         bool reagentMappedAsColumns = (GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn);
         if (!reagentMappedAsColumns)
         {
            assayImageIndex = y;
            sampleImageIndex = x;
         }

         // The +1 undoes the -1 applied by the inlet helpers, giving the 1-based inlet number
         // stored in the mapping.
         ri_index = GetAssayInletIndex(assayImageIndex) + 1;
         si_index = GetSampleInletIndex(assayImageIndex, sampleImageIndex) + 1;

         return true;
      }

      /// <summary>
      /// Returns the assay inlet number minus one. The unrotated index is split into a block (index
      /// / chambers per block) and a position (index % chambers per block), and that block's
      /// reagent mapping gives the inlet. With 4 chambers per block, index 6 reads block 1,
      /// position 2.
      /// </summary>
      private int GetAssayInletIndex(int assayImageIndex)
      {
         int iUnrotatedAssayIndex = GetAssayUnrotatedIndex(assayImageIndex);
         int iNumberOfAssayChamberPerBlock = GetNumberOfAssayChambersPerBlock();
         int blockIndex = iUnrotatedAssayIndex / iNumberOfAssayChamberPerBlock;
         ChipDefinition.ChamberInfo.BlockInfo[] blockInfo = chipDefinition.CamberInformation.BlockInfoArray;
         int[] reagentChamberMapping = blockInfo[blockIndex].ReagentToChamberMapping;
         // For indices below the block size the remainder equals the index, so this step only
         // changes indices from the second block on.
         if (iUnrotatedAssayIndex > iNumberOfAssayChamberPerBlock - 1)
         {
            iUnrotatedAssayIndex = iUnrotatedAssayIndex % iNumberOfAssayChamberPerBlock;
         }
         return reagentChamberMapping[iUnrotatedAssayIndex] - 1;
      }

      /// <summary>
      /// Undoes the camera rotation along the assay axis by mirroring the index wherever the
      /// rotation reverses it, using the rotated chamber counts from GetChamberDimensions. With 16
      /// chambers across and a rotation of 180, image index 3 becomes 16 - 3 - 1 = 12. Rotations
      /// other than 0, 90, 180 and 270 return -1.
      /// </summary>
      private int GetAssayUnrotatedIndex(int assayImageIndex)
      {
         int unrotatedAssayInletIndex = -1;
         int cameraRotation = GetCameraRotation();
         int xChambers = -1;
         int yChambers = -1;
         GetChamberDimensions(ref xChambers, ref yChambers);
         ChipDefinition.ChamberInfo chamberInfo = chipDefinition.CamberInformation;
         // Reads the first block's reagent method directly rather than calling
         // GetReagentMappingMethod. Each branch mirrors the index for its own pair of angles and
         // against its own count.
         if (chamberInfo.BlockInfoArray[0].ReagentToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
         {
            if (cameraRotation == 0)
            {
               unrotatedAssayInletIndex = assayImageIndex;
            }
            else if (cameraRotation == 180)
            {
               unrotatedAssayInletIndex = xChambers - assayImageIndex - 1;
            }
            else if (cameraRotation == 90)
            {
               unrotatedAssayInletIndex = assayImageIndex;
            }
            else if (cameraRotation == 270)
            {
               unrotatedAssayInletIndex = yChambers - assayImageIndex - 1;
            }
         }
         else
         {
            if (cameraRotation == 0)
            {
               unrotatedAssayInletIndex = assayImageIndex;
            }
            else if (cameraRotation == 180)
            {
               unrotatedAssayInletIndex = yChambers - assayImageIndex - 1;
            }
            else if (cameraRotation == 90)
            {
               unrotatedAssayInletIndex = xChambers - assayImageIndex - 1;
            }
            else if (cameraRotation == 270)
            {
               unrotatedAssayInletIndex = assayImageIndex;
            }
         }
         return unrotatedAssayInletIndex;
      }

      /// <summary>
      /// Chip-wide chamber counts, exchanged when IsCameraRotated90or270Degrees reports a quarter
      /// turn so that they match the image orientation.
      /// </summary>
      private void GetChamberDimensions(ref int xChambers, ref int yChambers)
      {
         ChipDefinition.ChamberInfo chamberInfo = chipDefinition.CamberInformation;
         xChambers = chamberInfo.NumOfChambersPerBlock.X * chamberInfo.NumOfBlocks.X;
         yChambers = chamberInfo.NumOfChambersPerBlock.Y * chamberInfo.NumOfBlocks.Y;
         bool hasRoationAngle90or270 = IsCameraRotated90or270Degrees();
         if (hasRoationAngle90or270)
         {
            int tmp = xChambers;
            xChambers = yChambers;
            yChambers = tmp;
         }
      }

      /// <summary>
      /// Chambers per block along the assay axis, chosen by the same rule as
      /// NumberOfReagentChambersOnAsymmetricalChip.
      /// </summary>
      private int GetNumberOfAssayChambersPerBlock()
      {
         ChipDefinition.ChamberInfo chamberInfo = chipDefinition.CamberInformation;
         int assaysPerBlock = chamberInfo.NumOfChambersPerBlock.Y;
         bool reagentMappedAsColumns = (GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn);
         if (!reagentMappedAsColumns)
         {
            assaysPerBlock = chamberInfo.NumOfChambersPerBlock.X;
         }
         return assaysPerBlock;
      }

      /// <summary>
      /// Returns the sample inlet number minus one. The block comes from the assay index, while the
      /// position within that block's sample mapping comes from the unrotated sample index.
      /// </summary>
      private int GetSampleInletIndex(int assayImageIndex, int sampleImageIndex)
      {
         int unrotatedSampleInletIndex = GetSampleUnrotatedIndex(sampleImageIndex);
         int blockIndex = GetBlockIndexForAsymmetricalChip(assayImageIndex);
         int[] sampleInletToSampleChamberMapping = chipDefinition.CamberInformation.BlockInfoArray[blockIndex].SampeToChamberMapping;
         return sampleInletToSampleChamberMapping[unrotatedSampleInletIndex] - 1;
      }

      /// <summary>
      /// Same mirroring scheme as GetAssayUnrotatedIndex, but for the sample axis, with its own
      /// table of which angles mirror the index and against which count. With a rotation of 90,
      /// MatrixColumn reagent mapping and 16 chambers across, index 0 becomes 15. Unlisted
      /// rotations give -1.
      /// </summary>
      private int GetSampleUnrotatedIndex(int sampleImageIndex)
      {
         int unrotatedSampleInletIndex = -1;
         int cameraRotation = GetCameraRotation();
         int xChambers = -1;
         int yChambers = -1;
         GetChamberDimensions(ref xChambers, ref yChambers);
         if (chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
         {
            if (cameraRotation == 0)
            {
               unrotatedSampleInletIndex = sampleImageIndex;
            }
            else if (cameraRotation == 180)
            {
               unrotatedSampleInletIndex = yChambers - sampleImageIndex - 1;
            }
            else if (cameraRotation == 90)
            {
               unrotatedSampleInletIndex = xChambers - sampleImageIndex - 1;
            }
            else if (cameraRotation == 270)
            {
               unrotatedSampleInletIndex = sampleImageIndex;
            }
         }
         else
         {
            if (cameraRotation == 0)
            {
               unrotatedSampleInletIndex = sampleImageIndex;
            }
            else if (cameraRotation == 180)
            {
               unrotatedSampleInletIndex = xChambers - sampleImageIndex - 1;
            }
            else if (cameraRotation == 90)
            {
               unrotatedSampleInletIndex = sampleImageIndex;
            }
            else if (cameraRotation == 270)
            {
               unrotatedSampleInletIndex = yChambers - sampleImageIndex - 1;
            }
         }
         return unrotatedSampleInletIndex;
      }

      /// <summary>
      /// Block along the assay axis: the unrotated assay index divided by the chambers per block,
      /// so 9 / 4 gives block 2.
      /// </summary>
      private int GetBlockIndexForAsymmetricalChip(int assayImageIndex)
      {
         int assayUnrotatedIndex = GetAssayUnrotatedIndex(assayImageIndex);
         int assaysperblock = GetNumberOfAssayChambersPerBlock();
         return assayUnrotatedIndex / assaysperblock;
      }

      /// <summary>
      /// Camera rotation rounded to whole degrees, so 89.7 becomes (int)90.2 = 90.
      /// </summary>
      private int GetCameraRotation()
      {
         if (CCDCamera == null)
         {
            // This case shall never occur! Since the images has a dependency on a camera definition 
            // This test is here to demonstrate that. 
            // Normally no test is needed but if the appliction is changed or the user clobber code 
            // this will protect from crashing the program.
            throw new Exception("Camera is null in ChipRun.GetCameraRotation() method.");
         }
         return (int)(CCDCamera.ImageRotationRelatedToChipDefinition + 0.5);
      }

      /// <summary> Support for DIDs and Multi-Melt. For many probe chips, returns the image block ID.
      /// </summary>
      private string GetDIDChamberID(int x, int y)
      {
         // Chamber position inside its block, 1-based, with the per-block sizes swapped when the
         // camera is turned 90 degrees. With 5 chambers per block across, x = 12 gives 12 % 5 + 1
         // = 3. Without a chip definition or camera, the raw 1-based image coordinates are used.
         int bx = 0;
         int by = 0;
         int xCHMod = 1;
         int yCHMod = 1;

         if( chipDefinition != null && CCDCamera != null )
         {
            if( CCDCamera.IsDirectionRotatedBy90Degrees )
            {
               xCHMod = chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
               yCHMod = chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
            }
            else
            {
               xCHMod = chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
               yCHMod = chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
            }

            bx = x % xCHMod + 1;
            by = y % yCHMod + 1;
         }
         else
         {
            bx = x + 1;
            by = y + 1;
         }
         // The result looks like "P02-X03-Y01": the panel short ID followed by the in-block
         // position.
         return GetDIDBlockShortID( x, y ) + "-X" + bx.ToString( "00" ) + "-Y" + by.ToString( "00" );
      }

      /// <summary>
      /// Formats an inlet number as given, without adding 1. 5 gives "S05", or "S005" when there
      /// are 100 or more sample wells.
      /// </summary>
      public string GetSampleInletIndexName( int si_index, bool withPrefix )
      {
         string prefix = "";
         if( withPrefix )
         {
            prefix = "S";
         }

         string szInletIndex;
         if( chipDefinition.sampleContainer.iNumberOfWells >= 100 )
         {
            szInletIndex = prefix + si_index.ToString( "000" );
         }
         else
         {
            szInletIndex = prefix + si_index.ToString( "00" );
         }

         return szInletIndex;
      }

      /// <summary>
      /// Formats a 0-based image index as a 1-based label after GetRotatedSampleImageIndex adjusts
      /// it. The prefix is "C" when samples run along columns in the image and "R" otherwise.
      /// </summary>
      public string GetSampleImageIndexName(int si_index, bool withPrefix)
      {
          string prefix = "";
          if (withPrefix)
          {
              if (GetSampleMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
                  prefix = "C";
              else
                  prefix = "R";
          }
          // rotate the index if appropriate
          si_index = GetRotatedSampleImageIndex(si_index);
          string szInletIndex;
          if (chipDefinition.sampleContainer.iNumberOfWells >= 100)
          {
              szInletIndex = prefix + (si_index + 1).ToString("000");
          }
          else
          {
              szInletIndex = prefix + (si_index + 1).ToString("00");
          }

          return szInletIndex;
      }

     /// <summary>Get list of sample inlets containing given sample with given concentration
     /// </summary>
     public System.Collections.Generic.List<int> GetIndicesOfSampleWithGivenConcentration( string GivenSampleName, double GivenConc )
     {
         // Walks the first image row or column, along the axis that GetSampleMappingMethod names,
         // and returns the 0-based positions whose sample name and relative concentration match
         // exactly. Returns null when no sample wells are defined, and an empty list when none
         // match. The walk covers as many positions as there are sample wells.
         int sampleCount = 0;
         if( chipDefinition != null && chipDefinition.sampleContainer != null )
         {
            sampleCount = chipDefinition.sampleContainer.iNumberOfWells;
         }

         if (sampleCount < 1)
         {
            return null;
         }

         System.Collections.Generic.List<int> arIndices = new System.Collections.Generic.List<int>();

         if (GetSampleMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
         {
             for (int i = 0; i < sampleCount; i++)
             {
                 string c_name = GetSampleName(i, 0);
                 double c_conc = GetSampleRelativeConc(i, 0);

                 if (c_name == GivenSampleName && c_conc == GivenConc)
                 {
                     arIndices.Add(i);
                 }
             }
         }
         else
         {
             for (int i = 0; i < sampleCount; i++)
             {
                 string c_name = GetSampleName(0, i);
                 double c_conc = GetSampleRelativeConc(0, i);

                 if (c_name == GivenSampleName && c_conc == GivenConc)
                 {
                     arIndices.Add(i);
                 }
             }
         }
         return arIndices;
      }

       /// <summary>
       /// Finds the immuno row solution for an image chamber. The three outputs of GetChamberIndex
       /// are block index, sample position and reagent position, so bx selects the block and by
       /// indexes its sample mapping, giving a 1-based row number.
       /// </summary>
       public ImmunoComponentSolutionMix GetImmunoRow(int x, int y)
       {
           ImmunoComponentSolutionMix immunoRow = null;
           int bx, by, inletIndex;
           if (ImmunoRowsContainer != null && ImmunoRowsContainer.IsContentDefined() &&
               GetChamberIndex(x, y, out bx, out by, out inletIndex))
           {
               int mapRowIndex = chipDefinition.CamberInformation.BlockInfoArray[bx].SampeToChamberMapping[by];
               // FICC containers are indexed directly by that number minus 1. Other containers go
               // through the chip mapping to a user-selected well.
               if (ImmunoRowsContainer.ContainerType == Pelmemex.VelnoRia.Common.eContainerType.FICC)
               {
                   immunoRow = ImmunoRowsContainer[mapRowIndex - 1];
               }
               else
               {
                   int userSelWellIndex = -1;
                   if (ImmunoRowsContainer.ToChipContainerMapping.WellMapLookup(mapRowIndex, ref userSelWellIndex))
                   {
                       // For column-by-column containers, the well is recomputed as a linear
                       // index. Column 3, row 2 in an 8-row container gives (3 - 1) * 8 + 2 = 18,
                       // which is then read at position 17.
                       if (ImmunoRowsContainer.IndexedMethod == ContainerBase.eIndexedMethod.ColumnByColumn)
                       {
                           ContainerWell wellLocation = ImmunoRowsContainer.ToChipContainerMapping.GetSourceWell(userSelWellIndex);
                           userSelWellIndex = ((wellLocation.ColumnIndex - 1) * ImmunoRowsContainer.iNumberOfRows) + wellLocation.RowNumericIndex;  //Column by Column specific
                       }
                       immunoRow = ImmunoRowsContainer[userSelWellIndex - 1];
                   }
               }
           }

           // Null when the container is missing or empty, the chamber is not resolved, or the well
           // lookup fails.
           return immunoRow;
       }

       /// <summary>
       /// Uses the solution's name when one is found. Otherwise it uses "S" plus the two-digit
       /// sample inlet, or "R" plus the 1-based image row when the inlet mapping also fails.
       /// </summary>
       public string GetImmunoRowName(int x, int y)
       {
           ImmunoComponentSolutionMix immunoRow = GetImmunoRow(x, y);
           string szImmunoRowName;
           if (immunoRow != null)
           {
               szImmunoRowName = immunoRow.Name;
           }
           else
           {
               int si_index, ri_index;
               if (this.ChamberImageIndexToInletIndex(x, y, null, out si_index, out ri_index))
               {
                   szImmunoRowName = "S" + si_index.ToString("00");
               }
               else
               {
                   szImmunoRowName = "R" + (y + 1).ToString("00");
               }
           }
           return szImmunoRowName;
       }

       /// <summary>
       /// Row ID built from the sample inlet and the replicate. Replicate 0 of sample 4 gives "7",
       /// replicate 1 gives "8", and other replicates keep the two-digit "04". Empty when the inlet
       /// mapping fails.
       /// </summary>
       public string GetImmunoRowID(int x, int y)
       {
            int si_index, ri_index;
            string ID = string.Empty;
            const int numOneSample = 1;
            const int numTwoSamples = 2;
            if (this.ChamberImageIndexToInletIndex(x, y, null, out si_index, out ri_index))
            {
                ID = si_index.ToString("00");
                int replicate = GetSampleReplicateIndex(si_index, x, y);

                switch (replicate)
                {
                    case 0:
                        int id = si_index * numTwoSamples - numOneSample;
                        ID = id.ToString();
                        break;
                    case 1:
                        ID = (si_index * numTwoSamples).ToString();
                        break;
                    default:
                        break;
                }                                 
            }
            return ID;
        }

       /// <summary>
       /// Reorders reagent inlet numbers by their remainder modulo 3: ri_index 3 gives "1", 4 gives
       /// "6" and 5 gives "5". A negative ri_index has a negative remainder in C#, falls to default
       /// and gives an empty string.
       /// </summary>
       public string GetImmunoColumnID(int x, int y)
        {
            int si_index, ri_index;
            string szImmunoRowName = string.Empty;
            this.ChamberImageIndexToInletIndex(x, y, null, out si_index, out ri_index);
            int mod = ri_index % 3;           
            switch (mod)
            {
                case 0:
                    int AS = ri_index - 2;
                    szImmunoRowName = AS.ToString();
                    break;
                case 1:
                    szImmunoRowName = (ri_index + 2).ToString();
                    break;
                case 2:
                    szImmunoRowName = ri_index.ToString();
                    break;
                default:
                    break;
            }
            return szImmunoRowName;
        }

       /// <summary>
       /// Type name of the row solution, or an empty string when none is found.
       /// </summary>
       public string GetImmunoRowTypeName(int x, int y)
       {
           ImmunoComponentSolutionMix immunoRow = GetImmunoRow(x, y);
           if (immunoRow != null)
           {
               return immunoRow.GetTypeName();
           }
           else
           {
               return "";
           }
       }

       /// <summary>
       /// Name of the column solution when one is found. Otherwise it uses a label built from the
       /// reagent inlet: "T" for Secondary, "B" for Primary and "A" otherwise, so inlet 2 as
       /// Primary gives "B02". When the inlet mapping also fails, it uses "C" plus the 1-based
       /// image y.
       /// </summary>
       public string GetImmunoColumnName(int x, int y, string probeTypeName, string szInletType)
       {
           ImmunoComponentSolutionMix immunoColumn = GetImmunoColumn(x, y, probeTypeName, szInletType);
           string szImmunoColumnName;
           if (immunoColumn != null)
           {
               szImmunoColumnName = immunoColumn.Name;
           }
           else
           {
               int si_index, ri_index;
               if (this.ChamberImageIndexToInletIndex(x, y, szInletType, out si_index, out ri_index))
               {
                   if (szInletType == "Secondary")
                   {
                       szImmunoColumnName = "T" + ri_index.ToString("00");
                   }
                   else if (szInletType == "Primary")
                   {
                       szImmunoColumnName = "B" + ri_index.ToString("00");
                   }
                   else
                   {
                       szImmunoColumnName = "A" + ri_index.ToString("00");
                   }
               }
               else
               {
                   szImmunoColumnName = "C" + (y + 1).ToString("00");
               }
           }

           return szImmunoColumnName;
       }

       /// <summary>
       /// Type name of the column solution, or an empty string when none is found.
       /// </summary>
       public string GetImmunoColumnTypeName(int x, int y, string probeTypeName, string szInletType)
       {
           ImmunoComponentSolutionMix immunoColumn = GetImmunoColumn(x, y, probeTypeName, szInletType);

           if (immunoColumn != null)
           {
               return immunoColumn.GetTypeName();
           }

           return string.Empty;
       }

       /// <summary>
       /// Chamber count across the chip: along X when GetReagentMappingMethod reports MatrixColumn,
       /// along Y otherwise.
       /// </summary>
       private int GetNumberOfReagentColumn()
       {
           int assays = 0;
           if (GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
           {
               assays = chipDefinition.CamberInformation.NumOfChambersPerBlock.X * chipDefinition.CamberInformation.NumOfBlocks.X;
           }
           else
           {
               assays = chipDefinition.CamberInformation.NumOfChambersPerBlock.Y * chipDefinition.CamberInformation.NumOfBlocks.Y;
           }
           return assays;
       }


       /// <summary>
       /// Finds the column solution for an image chamber. The block's reagent mapping at the
       /// chamber's reagent position gives a 1-based column number, which is then resolved in the
       /// same two ways as in GetImmunoRow. szInletType must not be null, because CompareTo is
       /// called on it.
       /// </summary>
       public ImmunoComponentSolutionMix GetImmunoColumn(int x, int y, string probeTypeName, string szInletType)
       {
           ImmunoComponentSolutionMix immunoColumn = null;
           int bx, by, inletIndex;
            
           if (ImmunoColumnsContainer != null && ImmunoColumnsContainer.IsContentDefined() &&
               GetChamberIndex(x, y, out bx, out by, out inletIndex))
           {
               int mapColumnIndex = chipDefinition.CamberInformation.BlockInfoArray[bx].ReagentToChamberMapping[inletIndex];

               if (szInletType.CompareTo("Primary") == 0)
               {
                   // For Primary inlets, reagent positions 0 to 17 are replaced by fixed numbers,
                   // and each later group of three lands three numbers lower. Positions 0 to 2
                   // become 43 to 45, positions 3 to 5 become 40 to 42, and so on down to 28 to 30
                   // for positions 15 to 17. Positions from 18 on keep their mapped value.
                   if(0 <=inletIndex && inletIndex <= 2)
                       mapColumnIndex = inletIndex+43; //B01-B03
                   else if(3 <=inletIndex && inletIndex <= 5)
                       mapColumnIndex = inletIndex+37; //B04-B06
                   else if(6 <=inletIndex && inletIndex <= 8)
                       mapColumnIndex = inletIndex+31; //B07-B09
                   else if(9 <=inletIndex && inletIndex <= 11)
                       mapColumnIndex = inletIndex+25; //B10-B12
                   else if(12 <=inletIndex && inletIndex <= 14)
                       mapColumnIndex = inletIndex + 19; //B13-B15
                   else if(15 <=inletIndex && inletIndex <= 17)
                       mapColumnIndex = inletIndex+13; //B16-B18
               }
               // Container positions start at 0 while the mapped numbers start at 1, hence the
               // subtraction below.
               const int afterArrayStart = 1;
               if (ImmunoColumnsContainer.ContainerType == Pelmemex.VelnoRia.Common.eContainerType.FICC)
               {
                   immunoColumn = ImmunoColumnsContainer[mapColumnIndex - afterArrayStart];
               }
               else
               {
                   int userSelWellIndex = -1;
                   if (ImmunoColumnsContainer.ToChipContainerMapping.WellMapLookup(mapColumnIndex, ref userSelWellIndex))
                   {
                       if (ImmunoColumnsContainer.IndexedMethod == ContainerBase.eIndexedMethod.ColumnByColumn)
                       {
                           ContainerWell wellLocation = ImmunoColumnsContainer.ToChipContainerMapping.GetSourceWell(userSelWellIndex);
                           userSelWellIndex = ((wellLocation.ColumnIndex - afterArrayStart) * ImmunoColumnsContainer.iNumberOfRows) + wellLocation.RowNumericIndex;  //Column by Column specific
                       }
                       immunoColumn = ImmunoColumnsContainer[userSelWellIndex - afterArrayStart];
                   }
               }
           }

           // Null when the container is missing or empty, the chamber is not resolved, or the well
           // lookup fails.
           return immunoColumn;
       }
   }

}
