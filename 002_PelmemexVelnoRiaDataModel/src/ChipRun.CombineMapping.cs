/*
 * Builds the merged state of a combined chip run from several input chip runs. It lays each
 * input's sample or reagent chamber mapping end to end in one enlarged array. It records for every
 * input how its chambers line up with those of the run it is matched against, copies sample and
 * reagent annotations into a freshly made container, and fills the composite record that lists the
 * inputs. AnnotationMatchType picks the path: Reagent grows the sample side, Sample grows the
 * reagent side, and ReagentAndSample works on a 2D lattice of runs that Combined2DConfiguration
 * maps to indices in the chipRuns array. All methods are static and change combinedChipRun in
 * place, and later slices are shifted by the running total of earlier slice sizes so their numbers
 * land after earlier runs.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel
{
    public partial class ChipRun : Element,IParameterStore
    {
        /// <summary>
        /// Widens the sample-to-chamber mapping of block 0 of the combined run to hold one slice
        /// per sample-axis chip run, then fills slices 1 onward from the other runs along that
        /// axis. Slice 0 keeps the entries already present. Each copied value is shifted by its
        /// slice start. Example: with a 48-entry mapping and three runs the array becomes 144 long,
        /// and run 2's first entry of value 5 is written at position 96 as 96 + 5 = 101.
        /// </summary>
        private static void SetSampleSideMapping(ChipRun combinedChipRun, ChipRun[] chipRuns, Combined2DConfiguration combined2DConfiguration)
        {
            int numberOfAxisChipRuns = combined2DConfiguration.NumberOfSampleAxisChipRuns;
            // Only block 0 of the combined run is read and resized, and its original length is the
            // slice size used for every run on the axis.
            ChipDefinition.ChamberInfo.BlockInfo[] firstChipRunBlockInfoArrayOfCombinedChipRun = combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray;
            int sampleMappingLength = firstChipRunBlockInfoArrayOfCombinedChipRun[0].SampeToChamberMapping.Length;
            int newMappingLength = sampleMappingLength * numberOfAxisChipRuns;
            // The block's array field is passed by ref, so the block itself now holds the larger
            // array; entries past the old length start at zero until the loop below writes them.
            ExpandIntegerArrayDimension(ref firstChipRunBlockInfoArrayOfCombinedChipRun[0].SampeToChamberMapping, newMappingLength);

            bool reagentsInX = combined2DConfiguration.ReagentsInX;

            // Running start of the next slice in the combined mapping. It also serves as the value
            // offset, so slice positions and chamber numbers advance together.
            int beginingting = sampleMappingLength;
            // The first chip run has already been initialized, no point in setting it again.
            for (int i = 1; i < numberOfAxisChipRuns; i++)
            {
                // Sample-axis runs sit along the second lattice coordinate when reagents are in X,
                // and along the first coordinate otherwise.
                Point axialChipRunLatticeLocation = reagentsInX ? new Point(0, i) : new Point(i, 0);
                int axialChipRunIndex = combined2DConfiguration.GetInputChipRunIndexFromLatticePoint(axialChipRunLatticeLocation);
                ChipDefinition.ChamberInfo.BlockInfo[] axialChipRunBlockInfoArray = chipRuns[axialChipRunIndex].chipDefinition.CamberInformation.BlockInfoArray;
                int numberOfBlocks = axialChipRunBlockInfoArray.Length;
                // Integer division of the combined run's slice length by this run's block count.
                // For example, 48 entries and 2 blocks give 24 entries per block.
                int blockLength = sampleMappingLength / numberOfBlocks;
                for (int j = 0; j < numberOfBlocks; j++)
                {
                    int blockBegining = j * blockLength;
                    // Block j of this run fills positions j × blockLength onward inside the
                    // current slice, so blocks stay in their original order.
                    int firstIndexInCombinedSampleMapping = blockBegining + beginingting;
                    for (int k = 0; k < blockLength; k++)
                    {
                        int xx = k + firstIndexInCombinedSampleMapping;
                        // Only the first blockLength entries of each block's own mapping are read.
                        // The slice start is added so this run's chamber numbers follow those of
                        // earlier slices.
                        int combinedReagentMappingValue = axialChipRunBlockInfoArray[j].SampeToChamberMapping[k] + beginingting;
                        firstChipRunBlockInfoArrayOfCombinedChipRun[0].SampeToChamberMapping[xx] = combinedReagentMappingValue;
                    }
                }
                // Every slice has the combined run's slice length, whatever the length of the
                // other run's own mapping.
                beginingting += sampleMappingLength;
            }
        }

        /// <summary>
        /// Grows an int array through ref. The entries are copied to a scratch array, a new array
        /// of newSize is allocated, and the entries are copied back to the front, so the added
        /// entries are zero. A newSize smaller than the original length makes the second Array.Copy
        /// throw ArgumentException because the destination is too short.
        /// </summary>
        private static void ExpandIntegerArrayDimension(ref int[] integerArray, int newSize)
        {
            int originalLength = integerArray.Length;
            int[] tempIntArray = new int[originalLength];

            Array.Copy(integerArray, tempIntArray, originalLength);
            integerArray = new int[newSize];
            Array.Copy(tempIntArray, integerArray, originalLength);
        }

        /// <summary>
        /// Chooses which side's mapping to lengthen from the match type. When reagents are matched
        /// across runs the sample side grows, and when samples are matched the reagent side grows.
        /// ReagentAndSample, or any other value, leaves the mapping untouched here.
        /// </summary>
        private static void ExpandingMutlipleBlcoksMappingByNumberOfChipRuns(ChipRun combinedChipRun, ChipRun[] chipRuns, int[] wellSizes, AnnotationMatchType annotationMatchType, ChipDefinition.ChamberInfo.BlockInfo[] tempBlockInfoArray)
        {
            ChipDefinition.ChamberInfo.BlockInfo[] combinedBlockInfoArray = combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray;

            if (annotationMatchType == AnnotationMatchType.Reagent)
            {
                ExpandingSampleMappingByNumberOfChipRuns(chipRuns, wellSizes, combinedBlockInfoArray, tempBlockInfoArray);
            }
            else if (annotationMatchType == AnnotationMatchType.Sample)
            {
                ExpandingReagentMappingByNumberOfChipRuns(chipRuns, wellSizes, combinedBlockInfoArray, tempBlockInfoArray);
            }
        }

        /// <summary>
        /// Rebuilds block 0's sample-to-chamber mapping as one array with a slice per input run,
        /// sized by the sum of wellSizes. The first slice repeats the template blocks from
        /// tempBlockInfoArray unchanged. Each later slice repeats that run's own blocks, with every
        /// value shifted by the slice start. Example: wellSizes {48, 48}, a template of two
        /// 24-entry blocks, and run 1 with 24-entry blocks give slice 0 = template block 0 at 0–23
        /// and again at 24–47, and slice 1 = run 1's block 0 plus 48, twice.
        /// </summary>
        private static void ExpandingSampleMappingByNumberOfChipRuns(ChipRun[] chipRuns, int[] wellSizes, ChipDefinition.ChamberInfo.BlockInfo[] combinedBlockInfoArray, ChipDefinition.ChamberInfo.BlockInfo[] tempBlockInfoArray)
        {
            int inputChipRunsLength = chipRuns.Length;

            int firstArraySize = 0;
            for (int i = 0; i < inputChipRunsLength; i++)
            {
                firstArraySize += wellSizes[i];
            }
            // Assigning a fresh array replaces whatever mapping block 0 held, and entries the
            // loops below do not reach stay zero.
            combinedBlockInfoArray[0].SampeToChamberMapping = new int[firstArraySize];

            int blockCount = tempBlockInfoArray.Length;
            int reagentLengthOneBlock = tempBlockInfoArray[0].SampeToChamberMapping.Length;
            int reagentLength = reagentLengthOneBlock * blockCount;
            // With exactly two template blocks of 24 entries, only block 0 is tiled, 24 entries
            // per pass. Any other shape lays all blocks out in order, so one pass covers
            // blockCount times the block length.
            if (blockCount == 2 && reagentLengthOneBlock == 24)
            {
                reagentLength = reagentLengthOneBlock;  //no combining the blocks
            }


            int idxBeginingFirstBlocks = wellSizes[0];
            int begining = 0;
            // Passes continue while the start is below wellSizes[0], and each pass writes its full
            // length. If wellSizes[0] is not a multiple of the pass length, the last pass reaches
            // into the next slice, or past the end of the array when there is only one run.
            while (begining < idxBeginingFirstBlocks)
            {

                if (blockCount == 2 && reagentLengthOneBlock == 24) // ABI 96 and LJS96 default headers
                {
                    for (int j = 0; j < reagentLengthOneBlock; j++)
                    {
                        int index = begining + j;
                        combinedBlockInfoArray[0].SampeToChamberMapping[index] = tempBlockInfoArray[0].SampeToChamberMapping[j];
                    }
                }
                else
                {

                    for (int i = 0; i < blockCount; i++)
                    {
                        for (int j = 0; j < reagentLengthOneBlock; j++)
                        {

                            int index = begining + i * reagentLengthOneBlock + j;
                            combinedBlockInfoArray[0].SampeToChamberMapping[index] = tempBlockInfoArray[i].SampeToChamberMapping[j];
                        }
                    }
                }
                // When this loop ends, begining is at least wellSizes[0]. It then serves as both
                // the slice start and the value offset for run 1.
                begining += reagentLength;
            }




            // Runs 1 onward each fill a slice of wellSizes[i] entries starting at begining,
            // reading their own block layout rather than the template's.
            for (int i = 1; i < inputChipRunsLength; i++)
            {

                ChipDefinition.ChamberInfo.BlockInfo[] blockInfoArray = chipRuns[i].chipDefinition.CamberInformation.BlockInfoArray;
                int tempLength = blockInfoArray.Length;
                int tempReagentLength = blockInfoArray[0].SampeToChamberMapping.Length;

                int offset = 0;
                int sliceSize = wellSizes[i];
                while (offset < sliceSize)
                {
                    // The shortcut tests the template's block count together with this run's block
                    // length, so it applies only when both have the two-by-24 shape.
                    if (blockCount == 2 && tempReagentLength == 24)  // ABI 96 and LJS96 default headers
                    {
                        for (int j = 0; j < tempReagentLength; j++)
                        {
                            // Adding begining turns this run's local chamber numbers into combined
                            // ones. For example, with begining at 48 a local value of 7 becomes
                            // 55.
                            combinedBlockInfoArray[0].SampeToChamberMapping[begining + offset + j] = blockInfoArray[0].SampeToChamberMapping[j] + begining;
                        }
                    }
                    else
                    {
                        for (int j = 0; j < tempLength; j++)
                        {
                            for (int k = 0; k < tempReagentLength; k++)
                            {
                                int index = begining + offset + j * tempReagentLength + k;
                                combinedBlockInfoArray[0].SampeToChamberMapping[index] = blockInfoArray[j].SampeToChamberMapping[k] + begining;
                            }
                        }
                    }
                    // Two 24-entry blocks lay down 24 entries a pass, as in the first run's slice.
                    offset += (blockCount == 2 && tempReagentLength == 24) ? tempReagentLength : tempReagentLength * tempLength;
                }

                // Because begining is both the next slice start and the next value offset, each
                // later run's values are shifted by the total size of all earlier slices.
                begining += wellSizes[i];
            }

        }
        /// <summary>
        /// Reagent-side counterpart of ExpandingSampleMappingByNumberOfChipRuns for block 0's
        /// reagent-to-chamber mapping. The total length is the sum of wellSizes, slice 0 repeats
        /// the template blocks unchanged, and slice i repeats run i's blocks with values shifted by
        /// the slice start. Here offset is the slice start and value offset, and end walks within
        /// the current slice.
        /// </summary>
        private static void ExpandingReagentMappingByNumberOfChipRuns(ChipRun[] chipRuns, int[] wellSizes, ChipDefinition.ChamberInfo.BlockInfo[] combinedBlockInfoArray, ChipDefinition.ChamberInfo.BlockInfo[] tempBlockInfoArray)
        {
            int inputChipRunsLength = chipRuns.Length;

            int firstArraySize = 0;
            for (int i = 0; i < inputChipRunsLength; i++)
            {
                firstArraySize += wellSizes[i];
            }
            // Replaces block 0's reagent mapping outright, and entries that are never written stay
            // zero.
            combinedBlockInfoArray[0].ReagentToChamberMapping = new int[firstArraySize];
            // This straight copy reads at most the first template block; the loop that follows
            // writes the whole first slice again.
            for (int i = 0; i < wellSizes[0] && i < tempBlockInfoArray[0].ReagentToChamberMapping.Length; i++)
            {
                combinedBlockInfoArray[0].ReagentToChamberMapping[i] = tempBlockInfoArray[0].ReagentToChamberMapping[i];
            }

            int blockCount = tempBlockInfoArray.Length;
            int sampleLengthOneBlock = tempBlockInfoArray[0].ReagentToChamberMapping.Length;
            int sampleLength = sampleLengthOneBlock * blockCount;
            // As on the sample side, two 24-entry template blocks form a 24-entry pass that uses
            // only block 0. Any other shape lays all blocks end to end in each pass.
            if (blockCount == 2 && sampleLengthOneBlock == 24)
            {
                sampleLength = sampleLengthOneBlock;  //no combining the blocks
            }
            int idxBeginingFirstBlocks = wellSizes[0];
            int offset = 0;
            // offset leaves this loop at the first multiple of the pass length that is not below
            // wellSizes[0], and run 1's slice starts there.
            while (offset < idxBeginingFirstBlocks)
            {
                if (blockCount == 2 && sampleLengthOneBlock == 24)  // ABI 96 and LJS96 default headers
                {
                    for (int j = 0; j < sampleLengthOneBlock; j++)
                    {
                        int index = offset + j;
                        combinedBlockInfoArray[0].ReagentToChamberMapping[index] = tempBlockInfoArray[0].ReagentToChamberMapping[j];
                    }
                }
                else
                {

                    for (int i = 0; i < blockCount; i++)
                    {
                        for (int j = 0; j < sampleLengthOneBlock; j++)
                        {
                            int index = offset + i * sampleLengthOneBlock + j;
                            combinedBlockInfoArray[0].ReagentToChamberMapping[index] = tempBlockInfoArray[i].ReagentToChamberMapping[j];
                        }
                    }
                }
                offset += sampleLength;
            }

            // Each later run's slice begins at offset and its values are raised by offset.
            // Example: wellSizes {96, 96} with single 96-entry blocks puts run 1's local value 0
            // at position 96 with value 96.
            for (int i = 1; i < inputChipRunsLength; i++)
            {

                ChipDefinition.ChamberInfo.BlockInfo[] blockInfoArray = chipRuns[i].chipDefinition.CamberInformation.BlockInfoArray;
                int tempLength = blockInfoArray.Length;
                int tempSampleLength = blockInfoArray[0].ReagentToChamberMapping.Length;

                int end = 0;
                int sliceSize = wellSizes[i];
                while (end < sliceSize)
                {
                    // The shortcut again combines the template's block count with this run's block
                    // length, matching the sample-side rule.
                    if (blockCount == 2 && tempSampleLength == 24) // ABI 96 and LJS96 default headers
                    {
                        for (int j = 0; j < tempSampleLength; j++)
                        {
                            int index = offset + end + j;
                            combinedBlockInfoArray[0].ReagentToChamberMapping[index] = blockInfoArray[0].ReagentToChamberMapping[j] + offset;
                        }
                        end += tempSampleLength;
                    }
                    else
                    {
                        for (int j = 0; j < tempLength; j++)
                        {
                            for (int k = 0; k < tempSampleLength; k++)
                            {
                                int index = offset + end + j * tempSampleLength + k;
                                combinedBlockInfoArray[0].ReagentToChamberMapping[index] = blockInfoArray[j].ReagentToChamberMapping[k] + offset;
                            }
                        }
                        end += tempSampleLength * tempLength;
                    }
                }
                // Moving offset by wellSizes[i] keeps the next run's slice start and value offset
                // equal.
                offset += wellSizes[i];
            }
        }

        /// <summary>
        /// Produces the per-run chamber-to-chamber table in two steps.
        /// InitializeCombinedChamberToChamberMapping allocates it filled with identity indices, and
        /// SetChamberToChamberMappingByMatchingInletIndex then overwrites the matched side of each
        /// run other than the reference run. Entries that are not overwritten keep their identity
        /// value.
        /// </summary>
        private static void CreateCombinedChamberToChamberMapping(ChipRun combinedChipRun, ChipRun[] chipRuns, int[] wellSizes, Combined2DConfiguration combined2DConfiguration, AnnotationMatchType annotationMatchType, int numberOfOriginalChipRuns, out int[][][] combinedChamberToChamberMapping)
        {
            int inputChipRunsLength = chipRuns.Length;

            InitializeCombinedChamberToChamberMapping(combinedChipRun, combined2DConfiguration, annotationMatchType, inputChipRunsLength, out combinedChamberToChamberMapping);

            SetChamberToChamberMappingByMatchingInletIndex(combinedChipRun, chipRuns, combined2DConfiguration, annotationMatchType, combinedChamberToChamberMapping);
        }

        /// <summary>
        /// Allocates the table as [run][side][chamber] with two sides per run. Side 0 gets Point.X
        /// chambers and side 1 gets Point.Y chambers from GetSizesOfMatchingSideChambers. Each side
        /// starts as 0, 1, 2, …, so a run that is never matched maps each chamber to itself.
        /// </summary>
        private static void InitializeCombinedChamberToChamberMapping(ChipRun combinedChipRun, Combined2DConfiguration combined2DConfiguration, AnnotationMatchType annotationMatchType, int numberOfChipRuns, out int[][][] combinedChamberToChamberMapping)
        {
            Point sizesOfMatchingSides = GetSizesOfMatchingSideChambers(combinedChipRun, combined2DConfiguration, numberOfChipRuns, annotationMatchType);
            int numberOfSides = 2;  // chip run combine only supports 2 sided systems
            combinedChamberToChamberMapping = new int[numberOfChipRuns][][];
            for (int chipRunIndex = 0; chipRunIndex < numberOfChipRuns; chipRunIndex++)
            {
                combinedChamberToChamberMapping[chipRunIndex] = new int[numberOfSides][];
                for (int sideIndex = 0; sideIndex < numberOfSides; sideIndex++)
                {
                    int matchingSideChambersLength = sideIndex == 0 ? sizesOfMatchingSides.X : sizesOfMatchingSides.Y;
                    combinedChamberToChamberMapping[chipRunIndex][sideIndex] = new int[matchingSideChambersLength];
                    // The counter restarts for every side, so each sub-array is an identity list
                    // rather than a running index across runs or sides.
                    int cumulativeIndexOfCombinedChipRun = 0;
                    for (int chamberIndex = 0; chamberIndex < matchingSideChambersLength; chamberIndex++)
                    {
                        combinedChamberToChamberMapping[chipRunIndex][sideIndex][chamberIndex] = cumulativeIndexOfCombinedChipRun++;
                    }
                }
            }
        }

        /// <summary>
        /// Counts the chambers on each side of one input run and returns X as the sample side and Y
        /// as the reagent side. For ReagentAndSample the combined well count is split evenly over
        /// the runs on that axis. For a single match type only the matched side gets the combined
        /// well count and the other side stays 1. With matrix-column reagent mapping the counts are
        /// swapped, which matches the side index GetChipRunChamberMappingInfo picks for each match
        /// type.
        /// </summary>
        private static Point GetSizesOfMatchingSideChambers(ChipRun combinedChipRun, Combined2DConfiguration combined2DConfiguration, int numberOfChipRuns, AnnotationMatchType annotationMatchType)
        {
            int numberOfSampleSideChambers = 1;
            int numberOfReagentSideChambers = 1; // initializing to 1 is a better design

            if (annotationMatchType == AnnotationMatchType.ReagentAndSample)
            {
                int numberOfReagentAxisChipRuns = combined2DConfiguration.NumberOfReagentAxisChipRuns;
                int numberOfSampleAxisChipRuns = combined2DConfiguration.NumberOfSampleAxisChipRuns;
                // Integer division gives the per-run share; for example, 192 reagent wells over 2
                // reagent-axis runs gives 96, and 100 wells over 3 runs gives 33.
                numberOfReagentSideChambers = combinedChipRun.chipDefinition.reagentContainer.iNumberOfWells / numberOfReagentAxisChipRuns;
                numberOfSampleSideChambers = combinedChipRun.chipDefinition.sampleContainer.iNumberOfWells / numberOfSampleAxisChipRuns;
            }
            else if (annotationMatchType == AnnotationMatchType.Reagent)
            {
                numberOfReagentSideChambers = combinedChipRun.chipDefinition.reagentContainer.iNumberOfWells;
                // numberOfSampleSideChambers is initialized to 1
            }
            else if (annotationMatchType == AnnotationMatchType.Sample)
            {
                numberOfSampleSideChambers = combinedChipRun.chipDefinition.sampleContainer.iNumberOfWells;
                // numberOfReagentSideChambers is initialized to 1
            }

            bool reagentsAreArrayedInMatrixColumns = combinedChipRun.GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;
            if (reagentsAreArrayedInMatrixColumns)
            {
                int temp = numberOfSampleSideChambers;
                numberOfSampleSideChambers = numberOfReagentSideChambers;
                numberOfReagentSideChambers = temp;
            }
            return new Point(numberOfSampleSideChambers, numberOfReagentSideChambers);
        }

        /// <summary>
        /// Fills the matched side of each run's entry in the table. The 2D case lets the lattice
        /// drive the pairing. Otherwise every run from index 1 on is matched against block 0 of the
        /// combined run, so entry 0 keeps its identity mapping.
        /// </summary>
        private static void SetChamberToChamberMappingByMatchingInletIndex(ChipRun combinedChipRun, ChipRun[] chipRuns, Combined2DConfiguration combined2DConfiguration, AnnotationMatchType annotationMatchType, int[][][] currentChipRunChabmerToChabmerMapping)
        {
            int inputChipRunsLength = chipRuns.Length;

            if (annotationMatchType == AnnotationMatchType.ReagentAndSample)
            {
                Set2DChipRunChamberMapping(chipRuns, combined2DConfiguration, currentChipRunChabmerToChabmerMapping);
            }
            else
            {
                // In the 1D case the reagent mapping method comes from the combined run, while the
                // camera rotation is read from chipRuns[0].
                ChipDefinition.ChamberInfo.eMappingMethod reagentMappingMethod = combinedChipRun.GetReagentMappingMethod();
                bool cameraRotated = chipRuns[0].IsCameraRotated90or270Degrees();
                for (int currentChipRunIndex = 1; currentChipRunIndex < inputChipRunsLength; currentChipRunIndex++)
                {
                    ChipRun currentChipRun = chipRuns[currentChipRunIndex];
                    // The reference block is read from the combined run, so the input runs are
                    // matched against whatever mapping it holds when this runs.
                    ChipDefinition.ChamberInfo.BlockInfo axialChipRunBlockInfo = combinedChipRun.chipDefinition.CamberInformation.BlockInfoArray[0]; // First Chip Run always has index zero - Great design area
                    ChipDefinition.ChamberInfo.BlockInfo currentChipRunBlockInfo = currentChipRun.chipDefinition.CamberInformation.BlockInfoArray[0]; // Not knowing there is only 1 block is great design

                    // Set the chamber to chamber mapping
                    Set1DChipRunChamberMappings(annotationMatchType, axialChipRunBlockInfo, currentChipRunBlockInfo, currentChipRunIndex, combined2DConfiguration, reagentMappingMethod, cameraRotated, currentChipRunChabmerToChabmerMapping[currentChipRunIndex]);
                }
            }
        }

        /// <summary>
        /// Walks every lattice point except the origin and matches each run against its axis
        /// neighbours. A run with a nonzero sample index is matched on one side against the run at
        /// (0, reagentIndex). A run with a nonzero reagent index is matched on the other side
        /// against the run at (sampleIndex, 0). A run off both axes gets both sides set, and the
        /// match type for each direction flips when reagents are in X.
        /// </summary>
        private static void Set2DChipRunChamberMapping(ChipRun[] chipRuns, Combined2DConfiguration combined2DConfiguration, int[][][] currentChipRunChabmerToChabmerMapping)
        {
            int numberOfSampleAxisChipRuns = combined2DConfiguration.NumberOfSampleAxisChipRuns;
            int numberOfReagantAxisChipRuns = combined2DConfiguration.NumberOfReagentAxisChipRuns;

            // Swapping the counts when reagents are in X makes the loop bounds follow the lattice
            // coordinates, so the first coordinate then runs over the reagent-axis runs.
            if (combined2DConfiguration.ReagentsInX)
            {
                int temp = numberOfSampleAxisChipRuns;
                numberOfSampleAxisChipRuns = numberOfReagantAxisChipRuns;
                numberOfReagantAxisChipRuns = temp;
            }
            // The mapping method and camera rotation of chipRuns[0] are applied to every pairing
            // in the lattice.
            ChipDefinition.ChamberInfo.eMappingMethod reagentMappingMethod = chipRuns[0].GetReagentMappingMethod();
            bool cameraRotated = chipRuns[0].IsCameraRotated90or270Degrees();
            // The code below is written defensively because the ChipRun at index (0, 0) is not the first
            // element in the ChipRun array - except in the 2x1 & 1x2 cases.
            for (int sampleIndex = 0; sampleIndex < numberOfSampleAxisChipRuns; sampleIndex++)
            {
                for (int reagentIndex = 0; reagentIndex < numberOfReagantAxisChipRuns; reagentIndex++)
                {
                    if (sampleIndex == 0 && reagentIndex == 0)
                    {
                        continue;   // we don't need to set the matching inlet indices the chip run at (0, 0)
                    }
                    Point currentChipRunPointInLattice = new Point(sampleIndex, reagentIndex);

                    if (sampleIndex != 0)
                    {
                        Point firstSampleIndexAxialChipRunMatchingPointInLattice = new Point(0, reagentIndex); // since only the reagent side chip run configs can vary, we only need to match the chamber to chambers with the same index on the other side
                        ChipDefinition.ChamberInfo.BlockInfo axialChipRunMatchingChipRunBlockInfo;
                        ChipDefinition.ChamberInfo.BlockInfo currentChipRunBlockInfo;
                        int axialChipRunIndexInInternalArray = -1;
                        // axialChipRunIndexInInternalArray comes back as the chipRuns index of the
                        // current lattice point, not of the axial one, so the result is written
                        // into the current run's entry of the table.
                        GetAxialAndCurrentChipRunBlockInfoArrays(chipRuns, firstSampleIndexAxialChipRunMatchingPointInLattice, currentChipRunPointInLattice, combined2DConfiguration, out axialChipRunMatchingChipRunBlockInfo, out currentChipRunBlockInfo, ref axialChipRunIndexInInternalArray);
                        AnnotationMatchType annotationMatchType = AnnotationMatchType.Reagent;
                        if (combined2DConfiguration.ReagentsInX)
                        {
                            annotationMatchType = AnnotationMatchType.Sample;
                        }
                        Set1DChipRunChamberMappings(annotationMatchType, axialChipRunMatchingChipRunBlockInfo, currentChipRunBlockInfo, axialChipRunIndexInInternalArray, combined2DConfiguration, reagentMappingMethod, cameraRotated, currentChipRunChabmerToChabmerMapping[axialChipRunIndexInInternalArray]);
                    }
                    // This check is separate from the one above, so a point off both axes falls
                    // through and is matched a second time for the other side.
                    if (reagentIndex != 0)
                    {
                        Point firstReagentIndexAxialChipRunMatchingPointInLattice = new Point(sampleIndex, 0); // since only the sample side chip run configs can vary, we only need to match the chamber to chambers with the same index on the other side
                        ChipDefinition.ChamberInfo.BlockInfo axialChipRunMatchingChipRunBlockInfo;
                        ChipDefinition.ChamberInfo.BlockInfo currentChipRunBlockInfo;
                        int axialChipRunIndexInInternalArray = -1;
                        GetAxialAndCurrentChipRunBlockInfoArrays(chipRuns, firstReagentIndexAxialChipRunMatchingPointInLattice, currentChipRunPointInLattice, combined2DConfiguration, out axialChipRunMatchingChipRunBlockInfo, out currentChipRunBlockInfo, ref axialChipRunIndexInInternalArray);
                        AnnotationMatchType annotationMatchType = AnnotationMatchType.Sample;
                        if (combined2DConfiguration.ReagentsInX)
                        {
                            annotationMatchType = AnnotationMatchType.Reagent;
                        }
                        Set1DChipRunChamberMappings(annotationMatchType, axialChipRunMatchingChipRunBlockInfo, currentChipRunBlockInfo, axialChipRunIndexInInternalArray, combined2DConfiguration, reagentMappingMethod, cameraRotated, currentChipRunChabmerToChabmerMapping[axialChipRunIndexInInternalArray]);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves two lattice points to chipRuns indices through the configuration and returns
        /// block 0 of each run. The current run's index is also returned through
        /// current1DChipRunIndex, so the caller knows which table entry to fill. Only block 0 is
        /// returned, so runs with more blocks are matched on their first block alone.
        /// </summary>
        private static void GetAxialAndCurrentChipRunBlockInfoArrays(ChipRun[] chipRuns, Point axialChipRunLatticePoint, Point currentChipRunLatticePoint, Combined2DConfiguration combined2DConfiguration, out ChipDefinition.ChamberInfo.BlockInfo axialChipRunChipRunBlockInfo, out ChipDefinition.ChamberInfo.BlockInfo currentChipRunBlockInfo, ref int current1DChipRunIndex)
        {
            int axialChipRunIndex = combined2DConfiguration.GetInputChipRunIndexFromLatticePoint(axialChipRunLatticePoint);
            ChipRun axialChipRun = chipRuns[axialChipRunIndex];
            axialChipRunChipRunBlockInfo = axialChipRun.chipDefinition.CamberInformation.BlockInfoArray[0];

            current1DChipRunIndex = combined2DConfiguration.GetInputChipRunIndexFromLatticePoint(currentChipRunLatticePoint);
            ChipRun currentChipRun = chipRuns[current1DChipRunIndex];
            currentChipRunBlockInfo = currentChipRun.chipDefinition.CamberInformation.BlockInfoArray[0];
        }

        /// <summary>
        /// Picks the inlet arrays and the table side for this match type, then records, for each
        /// chamber of the current run, the axial chamber fed by the same inlet.
        /// </summary>
        private static void Set1DChipRunChamberMappings(AnnotationMatchType annotationMatchType, ChipDefinition.ChamberInfo.BlockInfo axialChipRunBlockInfo, ChipDefinition.ChamberInfo.BlockInfo currentBlockInfo, int chipRunIndex, Combined2DConfiguration combined2DConfiguration, ChipDefinition.ChamberInfo.eMappingMethod reagentMappingMethod, bool cameraRotated, int[][] currentChipRunChabmerToChabmerMapping)
        {
            int[] axialChipRunChamberToInletMapping = null;
            int[] currentChipRunChamberToInletMapping = null;
            int subArrayIndex = 0;
            // The result goes to the side that holds this run's matched chambers: side 1 for
            // reagents in matrix rows or samples with reagents in matrix columns, else side 0.
            GetChipRunChamberMappingInfo(axialChipRunBlockInfo, currentBlockInfo, annotationMatchType, reagentMappingMethod, cameraRotated, ref axialChipRunChamberToInletMapping, ref currentChipRunChamberToInletMapping, ref subArrayIndex);
            SetChipRunChamberMappings(axialChipRunChamberToInletMapping, currentChipRunChamberToInletMapping, currentChipRunChabmerToChabmerMapping[subArrayIndex]);
        }

        /// <summary>
        /// Reagent compares the two reagent-to-chamber arrays, and Sample compares the two
        /// sample-to-chamber arrays. The returned arrays are the blocks' own array references, not
        /// copies. Any other match type leaves the three ref values as the caller set them.
        /// </summary>
        private static void GetChipRunChamberMappingInfo(ChipDefinition.ChamberInfo.BlockInfo axialChipRunBlockInfo, ChipDefinition.ChamberInfo.BlockInfo currentBlockInfo, AnnotationMatchType annotationMatchType, ChipDefinition.ChamberInfo.eMappingMethod reagentMappingMethod, bool cameraRotated, ref int[] axialChipRunChamberToInletMapping, ref int[] currentChipRunChamberToInletMapping, ref int subArrayIndex)
        {
            if (annotationMatchType == AnnotationMatchType.Reagent)
            {
                axialChipRunChamberToInletMapping = axialChipRunBlockInfo.ReagentToChamberMapping;
                currentChipRunChamberToInletMapping = currentBlockInfo.ReagentToChamberMapping;
                if (reagentMappingMethod != ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
                {
                    subArrayIndex = 1; // For reagents in matrix rows, the first block is the sample and the second is the reagent.
                }
            }
            else if (annotationMatchType == AnnotationMatchType.Sample)
            {
                axialChipRunChamberToInletMapping = axialChipRunBlockInfo.SampeToChamberMapping;
                currentChipRunChamberToInletMapping = currentBlockInfo.SampeToChamberMapping;
                if (reagentMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
                {
                    subArrayIndex = 1; // For samples, the second block is the sample and the first is the reagent.
                }
            }
        }

        /// <summary>
        /// For each chamber a of the axial run, finds the first chamber c of the current run with
        /// the same inlet value and stores a at position c. Example: axial {2, 0, 1} and current
        /// {0, 1, 2} give {1, 2, 0}. The search is quadratic in the chamber count. An axial inlet
        /// with no counterpart throws InvalidOperationException. With duplicate inlet values in the
        /// current run only the first matching chamber is written, and it keeps the last axial
        /// chamber that matched.
        /// </summary>
        private static void SetChipRunChamberMappings(int[] axialChipRunChamberToInletMapping, int[] currentChipRunChamberToInletMapping, int[] currentChipRunChabmerToChabmerMapping)
        {
            // The current run's length bounds both loops, so the axial array and the output
            // sub-array must be at least that long or an IndexOutOfRangeException follows.
            int numberOfChambersInEachChipRun = currentChipRunChamberToInletMapping.Length;
            for (int axialChipRunChamberIndex = 0; axialChipRunChamberIndex < numberOfChambersInEachChipRun; axialChipRunChamberIndex++)
            {
                int axialInletIndex = axialChipRunChamberToInletMapping[axialChipRunChamberIndex];
                bool matchingIndexFound = false;
                for (int firstSampleIndexChipRunarrayIdx = 0; firstSampleIndexChipRunarrayIdx < numberOfChambersInEachChipRun; firstSampleIndexChipRunarrayIdx++)
                {
                    int inlet1DIndex = currentChipRunChamberToInletMapping[firstSampleIndexChipRunarrayIdx];
                    if (axialInletIndex == inlet1DIndex)
                    {
                        currentChipRunChabmerToChabmerMapping[firstSampleIndexChipRunarrayIdx] = axialChipRunChamberIndex;
                        matchingIndexFound = true;
                        break;
                    }
                }
                if (matchingIndexFound == false)
                {
                    throw new InvalidOperationException("Matching inlet not found.");
                }
            }
        }

        /// <summary>
        /// Rewrites the container annotations for the side that grew. Reagent matching rewrites
        /// samples, Sample matching rewrites reagents, and ReagentAndSample rewrites both with a
        /// fixed inlet count per run.
        /// </summary>
        private static void SetContainerAnnotations(ChipRun combinedChipRun, ChipRun[] chipRuns, Combined2DConfiguration combined2DConfiguration, AnnotationMatchType annotationMatchType, int[] wellSizes)
        {
            if (annotationMatchType == AnnotationMatchType.Reagent)
            {
                SetSampleContainerAnnotations(combinedChipRun, chipRuns, wellSizes);
            }
            else if (annotationMatchType == AnnotationMatchType.Sample)
            {
                SetReagentContainerAnnotations(combinedChipRun, chipRuns, wellSizes);
            }
            else if (annotationMatchType == AnnotationMatchType.ReagentAndSample)
            {
                SetFixedLengthsCombinedChipRunReagentAndSampleAnnotations(combinedChipRun, chipRuns, combined2DConfiguration);
            }
        }

        /// <summary>
        /// Replaces the combined run's sample container with a new FICC/SBS384 container and fills
        /// it inlet by inlet. The first wellSizes[0] inlets come from the old container, and each
        /// later run's inlets follow the running total. Example: wellSizes {48, 48} puts run 1's
        /// inlet 1 at combined inlet 49. Name, relative concentration, type name and CompareRefToID
        /// are copied for each sample.
        /// </summary>
        private static void SetSampleContainerAnnotations(ChipRun combinedChipRun, ChipRun[] chipRuns, int[] wellSizes)
        {
            int inputChipRunsLength = chipRuns.Length;

            // 1) RE-DIMENSION SAMPLE ANNOTATIONS
            SampleContainer saveSampleContainer = combinedChipRun.sampleContainer;
            // Inlet lookups here start at 1, hence the i + 1 in every call below.
            int firstChipRunSampleCount = wellSizes[0];
            // Ugly that you have to take specific action to initialize the CombinedChipRun.  Good design area here.
            combinedChipRun.NewSampleContainer(eContainerType.FICC, eContainerFormat.SBS384);
            SampleContainer combinedSampleContainer = combinedChipRun.sampleContainer;
            // The target sample is fetched first. The swap then points the second lookup at the
            // saved container, and restoring the new one before the next iteration keeps the first
            // lookup, and the loop after this one, on the combined container.
            for (int i = 0; i < firstChipRunSampleCount; i++)
            {
                Sample newSample = combinedChipRun.GetSampleByInlet(i + 1);
                combinedChipRun.sampleContainer = saveSampleContainer;
                Sample oldSample = combinedChipRun.GetSampleByInlet(i + 1);
                combinedChipRun.sampleContainer = combinedSampleContainer;
                newSample.Name = oldSample.Name;
                newSample.SetRelativeConcentration(oldSample.GetRelativeConcentration());
                newSample.SetTypeByName(oldSample.GetTypeName());
                newSample.CompareRefToID = oldSample.CompareRefToID;
            }

            // Running start, in combined inlet numbers, for the next run's block of samples.
            int tempBeginingSample = wellSizes[0];
            // Sets the remaining inlet sample annotations
            for (int i = 1; i < inputChipRunsLength; i++)
            {
                ChipRun currentChipRun = chipRuns[i];
                for (int inletIndex = 0; inletIndex < wellSizes[i]; inletIndex++)
                {
                    Sample currentSample = currentChipRun.GetSampleByInlet(inletIndex + 1);
                    Sample newSample = combinedChipRun.GetSampleByInlet(inletIndex + 1 + tempBeginingSample);
                    newSample.Name = currentSample.Name;
                    newSample.SetRelativeConcentration(currentSample.GetRelativeConcentration());
                    newSample.SetTypeByName(currentSample.GetTypeName());
                    newSample.CompareRefToID = currentSample.CompareRefToID;
                }
                tempBeginingSample += wellSizes[i];
            }

            // Better Design - refreshing the components meassured against info not held in the component.  The component should have the NumberOfInlets in it.
            combinedSampleContainer.RefreshReferenceContents();  // Make sure all samples (old and new) remain linked to the right reference wells
        }

        /// <summary>
        /// Reagent counterpart of SetSampleContainerAnnotations. It builds a new FICC/SBS384
        /// reagent container, copies the first run's mixes from the old container with the same
        /// save-and-restore swap, and then places each later run's mixes after the running total of
        /// wellSizes.
        /// </summary>
        private static void SetReagentContainerAnnotations(ChipRun combinedChipRun, ChipRun[] chipRuns, int[] wellSizes)
        {
            int inputChipRunsLength = chipRuns.Length;

            // 1) RE-DIMENSION REAGENT ANNOTATIONS
            ReagentContainer saveReagentContainer = combinedChipRun.reagentContainer;
            int firstChipRunReagentCount = wellSizes[0];
            // Ugly that you have to take specific action to initialize the CombinedChipRun.  Good design area here.
            combinedChipRun.NewReagentContainer(eContainerType.FICC, eContainerFormat.SBS384);
            ReagentContainer combinedReagentContainer = combinedChipRun.reagentContainer;
            // Sets firstChipRunReagentCount annotations from the chip run at index 0
            for (int i = 0; i < firstChipRunReagentCount; i++)
            {
                ReagentMix newReagentMix = combinedChipRun.GetReagentMixByInlet(i + 1);
                combinedChipRun.reagentContainer = saveReagentContainer;
                ReagentMix oldReagentMix = combinedChipRun.GetReagentMixByInlet(i + 1);
                combinedChipRun.reagentContainer = combinedReagentContainer;
                newReagentMix.Name = oldReagentMix.Name;
                if (oldReagentMix.ReagentArray != null)
                {

                    // Each target mix gets its own array filled by element assignment, so
                    // replacing an entry of one array later does not change the other. When the
                    // source array is null, the target keeps the array the new container gave it.
                    newReagentMix.ReagentArray = new Reagent[oldReagentMix.ReagentArray.Length];
                    for (int ir = 0; ir < oldReagentMix.ReagentArray.Length; ir++)
                    {
                        newReagentMix.ReagentArray[ir] = oldReagentMix.ReagentArray[ir];
                    }
                }

            }

            int tempBeginingReagent = wellSizes[0];
            // Sets the remaining inlet reagent annotations
            for (int i = 1; i < inputChipRunsLength; i++)
            {
                ChipRun currentChipRun = chipRuns[i];
                for (int inletIndex = 0; inletIndex < wellSizes[i]; inletIndex++)
                {
                    ReagentMix oldReagentMix = currentChipRun.GetReagentMixByInlet(inletIndex + 1);
                    // Target inlet = local inlet + sum of earlier wellSizes + 1. For example, with
                    // wellSizes {24, 24, 24}, run 2's first mix goes to inlet 49.
                    ReagentMix newReagentMix = combinedChipRun.GetReagentMixByInlet(inletIndex + 1 + tempBeginingReagent);
                    newReagentMix.Name = oldReagentMix.Name;
                    if (oldReagentMix.ReagentArray != null)
                    {
                        newReagentMix.ReagentArray = new Reagent[oldReagentMix.ReagentArray.Length];
                        for (int ir = 0; ir < oldReagentMix.ReagentArray.Length; ir++)
                        {
                            newReagentMix.ReagentArray[ir] = oldReagentMix.ReagentArray[ir];
                        }
                    }
                }
                tempBeginingReagent += wellSizes[i];
            }
            // Better Design - refreshing the components meassured against info not held in the component.  The component should have the NumberOfInlets in it.
            combinedReagentContainer.RefreshReferenceContents();  // Make sure all reagents (old and new) remain linked to the right reference wells
        }

        /// <summary>
        /// Both sides are rewritten for the 2D case, samples first and then reagents, each with a
        /// fixed inlet count per run.
        /// </summary>
        private static void SetFixedLengthsCombinedChipRunReagentAndSampleAnnotations(ChipRun combinedChipRun, ChipRun[] chipRuns, Combined2DConfiguration combined2DConfiguration)
        {
            SetFixedLengthSampleAnnotations(combinedChipRun, chipRuns, combined2DConfiguration);
            SetFixedLengthReagentAnnotations(combinedChipRun, chipRuns, combined2DConfiguration);
        }

        /// <summary>
        /// Rebuilds the sample container for a lattice where every sample-axis run contributes the
        /// same number of inlets. The first block of inlets comes from the old container. The block
        /// for sample-axis position i comes from the run at that axis point and starts at inlet i ×
        /// perRun + 1.
        /// </summary>
        private static void SetFixedLengthSampleAnnotations(ChipRun combinedChipRun, ChipRun[] chipRuns, Combined2DConfiguration combined2DConfiguration)
        {
            // The per-run count uses the chip definition's sample well count. For example, 96
            // wells over 2 sample-axis runs gives 48, so run 1's samples go to inlets 49–96.
            int firstChipRunNumberOfInlets = combinedChipRun.chipDefinition.sampleContainer.iNumberOfWells / combined2DConfiguration.NumberOfSampleAxisChipRuns;

            RedimensionAndReplaceFirstChipRunSampleAnnotations(combinedChipRun, firstChipRunNumberOfInlets);
            // Sets the remaining inlet sample annotations
            for (int sampleIndex = 1; sampleIndex < combined2DConfiguration.NumberOfSampleAxisChipRuns; sampleIndex++)
            {
                bool ReagentsInX = combined2DConfiguration.ReagentsInX;
                // The run is fetched with lattice arguments (i, 0) normally and (0, i) when
                // reagents are in X, the same points SetSampleSideMapping uses for the sample
                // axis.
                int reagentIndex = ReagentsInX ? 0 : sampleIndex;
                int sampeIndex = ReagentsInX ? sampleIndex : 0;
                ChipRun otherChipRun = GetChipRunByLatticeLocation(chipRuns, combined2DConfiguration, reagentIndex, sampeIndex);
                for (int inletIndex = 0; inletIndex < firstChipRunNumberOfInlets; inletIndex++)
                {
                    Sample otherSample = otherChipRun.GetSampleByInlet(inletIndex + 1);
                    // Combined inlet = local inlet + i × per-run count, so each axis position owns
                    // one contiguous block of inlets.
                    int combinedSampleInletIndex = inletIndex + sampleIndex * firstChipRunNumberOfInlets;
                    Sample combinedChipRunSample = combinedChipRun.GetSampleByInlet(combinedSampleInletIndex + 1);
                    combinedChipRunSample.Name = otherSample.Name;
                    combinedChipRunSample.SetRelativeConcentration(otherSample.GetRelativeConcentration());
                    combinedChipRunSample.SetTypeByName(otherSample.GetTypeName());
                    combinedChipRunSample.CompareRefToID = otherSample.CompareRefToID;
                }
            }
            // The refresh runs on the container assigned by the redimension step, which is the new
            // one.
            combinedChipRun.sampleContainer.RefreshReferenceContents();
        }

        /// <summary>
        /// Swaps in a new FICC/SBS384 sample container and copies the first
        /// firstChipRunNumberOfInlets samples from the old one. The new container is left assigned
        /// on return, and the caller fills the remaining inlets afterwards.
        /// </summary>
        private static void RedimensionAndReplaceFirstChipRunSampleAnnotations(ChipRun combinedChipRun, int firstChipRunNumberOfInlets)
        {
            SampleContainer saveSampleContainer = combinedChipRun.sampleContainer;
            combinedChipRun.NewSampleContainer(eContainerType.FICC, eContainerFormat.SBS384);
            SampleContainer combinedSampleContainer = combinedChipRun.sampleContainer;
            for (int inletIndex = 0; inletIndex < firstChipRunNumberOfInlets; inletIndex++)
            {
                Sample sample = combinedChipRun.GetSampleByInlet(inletIndex + 1);
                combinedChipRun.sampleContainer = saveSampleContainer;
                Sample savedSample = combinedChipRun.GetSampleByInlet(inletIndex + 1);
                combinedChipRun.sampleContainer = combinedSampleContainer;
                sample.Name = savedSample.Name;
                sample.SetRelativeConcentration(savedSample.GetRelativeConcentration());
                sample.SetTypeByName(savedSample.GetTypeName());
                sample.CompareRefToID = savedSample.CompareRefToID;
            }
        }

        /// <summary>
        /// Reagent counterpart of SetFixedLengthSampleAnnotations, using the reagent well count and
        /// the reagent-axis run count.
        /// </summary>
        private static void SetFixedLengthReagentAnnotations(ChipRun combinedChipRun, ChipRun[] chipRuns, Combined2DConfiguration combined2DConfiguration)
        {
            int firstChipRunNumberOfInlets = combinedChipRun.chipDefinition.reagentContainer.iNumberOfWells / combined2DConfiguration.NumberOfReagentAxisChipRuns;

            RedimensionAndReplaceFirstChipRunReagentAnnotations(combinedChipRun, firstChipRunNumberOfInlets);
            // Sets the remaining inlet reagent annotations
            for (int reagentIndex = 1; reagentIndex < combined2DConfiguration.NumberOfReagentAxisChipRuns; reagentIndex++)
            {
                bool ReagentsInX = combined2DConfiguration.ReagentsInX;
                // Lattice arguments are (0, i) normally and (i, 0) when reagents are in X, the
                // reverse of the sample side.
                int sampleIndex = ReagentsInX ? reagentIndex : 0;
                int reagentInletIndex = ReagentsInX ? 0 : reagentIndex;
                ChipRun otherChipRun = GetChipRunByLatticeLocation(chipRuns, combined2DConfiguration, sampleIndex, reagentInletIndex);
                for (int inletIndex = 0; inletIndex < firstChipRunNumberOfInlets; inletIndex++)
                {
                    ReagentMix otherReagentMix = otherChipRun.GetReagentMixByInlet(inletIndex + 1);
                    // With 48 inlets per run, axis position 2's local inlet 1 lands at combined
                    // inlet 97.
                    int combinedInletIndex = inletIndex + reagentIndex * firstChipRunNumberOfInlets;
                    ReagentMix combinedChipRunReagentMix = combinedChipRun.GetReagentMixByInlet(combinedInletIndex + 1);
                    combinedChipRunReagentMix.Name = otherReagentMix.Name;
                    if (otherReagentMix.ReagentArray != null)
                    {
                        combinedChipRunReagentMix.ReagentArray = new Reagent[otherReagentMix.ReagentArray.Length];
                        for (int reagentMixIndex = 0; reagentMixIndex < otherReagentMix.ReagentArray.Length; reagentMixIndex++)
                        {
                            combinedChipRunReagentMix.ReagentArray[reagentMixIndex] = otherReagentMix.ReagentArray[reagentMixIndex];
                        }
                    }
                }
            }
            combinedChipRun.reagentContainer.RefreshReferenceContents();
        }

        /// <summary>
        /// Same save, replace and restore pattern as the sample version. The new reagent container
        /// stays assigned, and only the first firstChipRunNumberOfInlets mixes are copied from the
        /// old one.
        /// </summary>
        private static void RedimensionAndReplaceFirstChipRunReagentAnnotations(ChipRun combinedChipRun, int firstChipRunNumberOfInlets)
        {
            ReagentContainer saveReagentContainer = combinedChipRun.reagentContainer;
            combinedChipRun.NewReagentContainer(eContainerType.FICC, eContainerFormat.SBS384);
            ReagentContainer combinedReagentContainer = combinedChipRun.reagentContainer;
            for (int inletIndex = 0; inletIndex < firstChipRunNumberOfInlets; inletIndex++)
            {
                ReagentMix reagentMix = combinedChipRun.GetReagentMixByInlet(inletIndex + 1);
                combinedChipRun.reagentContainer = saveReagentContainer;
                ReagentMix savedReagentMix = combinedChipRun.GetReagentMixByInlet(inletIndex + 1);
                combinedChipRun.reagentContainer = combinedReagentContainer;
                reagentMix.Name = savedReagentMix.Name;
                if (savedReagentMix.ReagentArray != null)
                {
                    reagentMix.ReagentArray = new Reagent[savedReagentMix.ReagentArray.Length];
                    for (int reagentMixIndex = 0; reagentMixIndex < savedReagentMix.ReagentArray.Length; reagentMixIndex++)
                    {
                        reagentMix.ReagentArray[reagentMixIndex] = savedReagentMix.ReagentArray[reagentMixIndex];
                    }
                }
            }
        }

        /// <summary>
        /// Final step of the combine. It builds the composite record listing the input runs and the
        /// mapping data, stores it on the combined run, and then sets the top-level fields from it.
        /// Genotyping-specific data is added only when the combined run's ApplicationData is a
        /// GenoTypeAppData, which is checked after SetCombinedChipAppData has run.
        /// </summary>
        private static void SetCombinedChipRunFields(ChipRun combinedChipRun, String[] inputFileNames, ChipRun[] chipRuns, Combined2DConfiguration combined2DConfiguration, AnnotationMatchType annotationMatchType, int numberOfOriginalChipRuns, int[][][] combinedChamberToChamberMapping)
        {
            // Combine all multiple chip runs composite data into a single composite data object
            CompositeChipRunData compositeChipRunData = CreateCompositeChipRunData(inputFileNames, chipRuns, combined2DConfiguration, annotationMatchType, numberOfOriginalChipRuns, combinedChamberToChamberMapping);

            // Set the composite data object
            SetCombinedChipAppData(combinedChipRun, compositeChipRunData);

            int inputChipRunsLength = chipRuns.Length;

            SetCombinedChipRunTopLevelFields(combinedChipRun, compositeChipRunData, inputChipRunsLength);

            GenoTypeAppData genoTypingData = combinedChipRun.ApplicationData as GenoTypeAppData;
            if(genoTypingData != null)
            {
                SetGenoTypingSpecificData(combinedChipRun, chipRuns);
            }
        }

        /// <summary>
        /// Creates the composite record sized for numberOfOriginalChipRuns entries and fills it
        /// input by input. An input with no composite data goes through
        /// SetOriginalCompositeChipRunData, and one that has it goes through
        /// SetMultipleCompositeChipRunData. tempCounter is passed by ref to both, so each call
        /// continues from the position the previous call reached.
        /// </summary>
        private static CompositeChipRunData CreateCompositeChipRunData(String[] inputFileNames, ChipRun[] chipRuns, Combined2DConfiguration combined2DConfiguration, AnnotationMatchType annotationMatchType, int numberOfOriginalChipRuns, int[][][] combinedChamberToChamberMapping)
        {
            int inputChipRunsLength = chipRuns.Length;
            // Only chipRuns[0]'s reagent mapping method is used for the whole composite record.
            ChipDefinition.ChamberInfo.eMappingMethod reagentMappingMethod = chipRuns[0].GetReagentMappingMethod();

            CompositeChipRunData compositeChipRunData = InitializeCompositeChipRunData(numberOfOriginalChipRuns, combined2DConfiguration, annotationMatchType, reagentMappingMethod, combinedChamberToChamberMapping);

            // Shared position in the per-run arrays, advanced by the helper calls below through
            // ref.
            int tempCounter = 0;
            for (int inputChipRunIndex = 0; inputChipRunIndex < inputChipRunsLength; inputChipRunIndex++)
            {
                CompositeChipRunData intermediateCompositeData = GetCompositeChipRunData(chipRuns[inputChipRunIndex]);
                if (intermediateCompositeData == null)
                {
                    SetOriginalCompositeChipRunData(inputFileNames, chipRuns, inputChipRunIndex, compositeChipRunData, ref tempCounter);
                }
                else
                {
                    SetMultipleCompositeChipRunData(compositeChipRunData, intermediateCompositeData, ref tempCounter);
                }
            }
            return compositeChipRunData;
        }

        /// <summary>
        /// Allocates one slot per original run in each per-run array. DoseMeterReadings is jagged,
        /// and its inner arrays stay null until they are filled. The match type is stored before
        /// the sub-array mapping data is set from the chamber-to-chamber table.
        /// </summary>
        private static CompositeChipRunData InitializeCompositeChipRunData(int numberOfOriginalChipRuns, Combined2DConfiguration combined2DConfiguration, AnnotationMatchType annotationMatchType, ChipDefinition.ChamberInfo.eMappingMethod reagentMappingMethod, int[][][] combinedChamberToChamberMapping)
        {
            CompositeChipRunData compositeChipRunData = new CompositeChipRunData();
            compositeChipRunData.ChipRunFileNames = new String[numberOfOriginalChipRuns];
            compositeChipRunData.ChipRunNames = new String[numberOfOriginalChipRuns];
            compositeChipRunData.ChipRunBarcodes = new String[numberOfOriginalChipRuns];
            compositeChipRunData.SelectedCycles = new Int32[numberOfOriginalChipRuns];
            compositeChipRunData.DoseMeterReadings = new double[numberOfOriginalChipRuns][];

            compositeChipRunData.AnnotationMatchType = annotationMatchType;
            SetSubArrayChamberMappingData(compositeChipRunData, numberOfOriginalChipRuns, combined2DConfiguration, annotationMatchType, reagentMappingMethod, combinedChamberToChamberMapping);
            return compositeChipRunData;
        }
    }
}
