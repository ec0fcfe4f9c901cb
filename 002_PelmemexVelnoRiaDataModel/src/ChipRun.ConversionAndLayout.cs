/*
 * Derives views of a chip run and rewrites it into other forms. After deserialization it fills
 * defaults and initialises application data, normalizes dose meter readings per dye, and maps chip
 * X/Y positions through camera rotation to sample and reagent IDs and replicate numbers. It also
 * works out melting temperatures and how many decimals to show for concentrations. It rewrites a
 * run in place: renaming SNP detectors for gene expression, trimming the image list to one set and
 * saving it to a new folder as an end point run, and rebuilding the chip definition and containers
 * for a tagged layout. GetMoreSampleLayout produces the assay layout that
 * FormatMoreSampleAndReagentContainer consumes together with the run it came from. Image counts
 * throughout assume consecutive sets of probeTypeArray.Length + 1 images.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;
using System.Drawing;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

namespace Pelmemex.VelnoRia.DataModel
{
    public partial class ChipRun : Element, IParameterStore
    {
        #region Public Properties / Methods
        /// <summary>
        /// To calculate the dose meter values of dyes normaized by the average value
        /// The reason of moving here is correct implementation of persistent files and memory overhead
        /// Please note that this is no-UI dependent method
        /// </summary>
        /// <param name="dyeName"></param>
        private void CalculateNormalizedDoseMeterValuesPerDye(string dyeName)
        {
            // Makes two passes over the image list. The first sums the readings of BMImage entries
            // whose dye name matches and takes their mean. The second divides each matching
            // reading by that mean, so the normalized values of one dye average 1. Example:
            // readings 2, 4 and 6 give a mean of 4 and normalized values 0.5, 1 and 1.5. Entries
            // that are not BMImage are skipped in both passes.
            double ave = 0.0;
            double normalized;

            int count = 0;

            for (int i = 0; i < ImageDataArrayList.Count; i++)
            {
                BMImage image = ImageDataArrayList[i] as BMImage;
                if (image != null && image.DyeUsed.Name == dyeName)
                {
                    ave += image.DoseMeterReading;
                    count++;
                }
            }
            // With no matching image the count stays 0, and this guard avoids dividing by zero by
            // leaving the mean at 0.
            if (count > 0)
            {
                normalized = ave / count;
            }
            else
            {
                normalized = 0.0;
            }

            // When the mean is 0 or below, the second pass is skipped entirely. This happens with
            // no matching image or with readings that sum to zero or less, and
            // NormalizedDoseMeterReading on those images keeps the value it already had.
            if (normalized > 0)
            {
                for (int i = 0; i < ImageDataArrayList.Count; i++)
                {
                    BMImage image = ImageDataArrayList[i] as BMImage;
                    if (image != null && image.DyeUsed.Name == dyeName)
                    {
                        image.NormalizedDoseMeterReading = image.DoseMeterReading / normalized;

                    }
                }
            }


        }

        /// <summary>
        /// Modify Values to come up with the reasonable default values for the version tolerance on 2008/01/21
        /// </summary>
        /// <param name="sc"></param>
        [OnDeserialized()]
        private void SetOptionalDataToDefault(StreamingContext sc)
        {
            // The OnDeserialized attribute makes this run once the object has been read back.
            // Members missing from the stored data arrive null or at their default and are filled
            // here before anything else uses the run. A missing acquisition version or build gets
            // a fixed fallback string.
            if (AcqVersion == null)
                AcqVersion = "1.0";
            if (AcqBuild == null)
                AcqBuild = "2006"; // always use 2006 as default build no

            // A stored ApplicationType that is not a defined enum member, or is Unknown, becomes
            // GeneExpression. This must come first, because every later step in this method
            // branches on ApplicationType.
            if (!Enum.IsDefined(typeof(VelnoRiaApplications), this.ApplicationType) || ApplicationType == VelnoRiaApplications.Unknown)
                ApplicationType = VelnoRiaApplications.GeneExpression;
            // Ensuring the Melting Curve AppData only exists when there is an MC application
            if (ApplicationType != VelnoRiaApplications.MeltingCurve && ApplicationData is MeltingCurveAppData)
                ApplicationData = null;

            // assign data index offset, used new BML (since 2006)
            if (this.ImageDataArrayList != null && this.ImageDataArrayList.Count >= 1)
            {
                BMImage image = this.ImageDataArrayList[0] as BMImage;
                // startingIndex ends as the smallest non-negative DataIndex among the BMImage
                // entries, or -1 when none is non-negative. The first match seeds it and later
                // smaller ones replace it. Example: DataIndex values 5, -1, 3 and 7 give 3.
                int startingIndex = -1;

                for (int i = 0; i < this.ImageDataArrayList.Count; i++)
                {
                    image = this.ImageDataArrayList[i] as BMImage;
                    if (image != null)
                    {
                        if (image.DataIndex >= 0 && startingIndex == -1)
                            startingIndex = image.DataIndex;
                        if (startingIndex >= 0 && image.DataIndex >= 0 && image.DataIndex < startingIndex)
                            startingIndex = image.DataIndex;
                    }
                }
                // The offset is written to every BMImage only when the smallest index is above 0.
                // When it is 0, or no index was found, DataIndexOffset keeps its deserialized
                // value. With indices starting at 3, each image gets offset 3.
                if (startingIndex > 0)
                {
                    for (int i = 0; i < this.ImageDataArrayList.Count; i++)
                    {
                        image = this.ImageDataArrayList[i] as BMImage;
                        if (image != null)
                            image.DataIndexOffset = startingIndex;
                    }
                }
            }
            if (ApplicationType == VelnoRiaApplications.SNP)	// Backwards compatibility kludge for pre-v1.2 chip runs -- SNP chip runs had no control wells
            {
                // Only DNA sample containers are patched. The type contents are scanned for a
                // Control entry, and when none exists an included Control entry is appended, so a
                // run read without one ends up with the same entry set as newer runs.
                DNASampleContainer dsContainer = this.sampleContainer as DNASampleContainer;
                if (dsContainer != null)
                {
                    DNASampleContents.DNASampleTypeContent sampleContent;
                    bool bSampleTypeConentMissing = true;
                    for (int i = 0; i < dsContainer.dnaSampleContents.TypeContents.Count; i++)
                    {
                        sampleContent = dsContainer.dnaSampleContents.TypeContents[i] as DNASampleContents.DNASampleTypeContent;
                        if (sampleContent.SampleType == eDNASampleType.Control)
                            bSampleTypeConentMissing = false;
                    }
                    if (bSampleTypeConentMissing)
                    {
                        sampleContent = new DataModel.DNASampleContents.DNASampleTypeContent();
                        sampleContent.SampleType = eDNASampleType.Control;
                        sampleContent.bIncluded = true;
                        dsContainer.dnaSampleContents.TypeContents.Add(sampleContent);
                    }
                }
            }
            // A missing parameter collection is replaced by an empty one, so parameters is
            // non-null after loading.
            if (parameters == null)
            {
                parameters = new ParameterCollection();
            }

            // Ensuring the GT Chip run data has been initialized.
            if (ApplicationData != null && ApplicationData is GenoTypeAppData)
            {
                // For genotyping, real-time and melting curve data, the composite chip run, when
                // present, gets its locations initialised with the reagent mapping method. Each
                // block tests the type separately, so exactly one branch can match a given
                // ApplicationData.
                CompositeChipRunData ccr = (ApplicationData as GenoTypeAppData).CompositeChipRun;
                if (ccr != null)
                    ccr.InitChipRunLocs(GetReagentMappingMethod());
            }

            // Ensuring the AmpPert1 Chip run data has been initialized.
            if (ApplicationData != null && ApplicationData is RealTimeAppData)
            {
                CompositeChipRunData ccr = (ApplicationData as RealTimeAppData).CompositeChipRun;
                if (ccr != null)
                    ccr.InitChipRunLocs(GetReagentMappingMethod());
            }

            // Ensuring the Melting Curve AppData has been initialized
            if (ApplicationData != null && ApplicationData is MeltingCurveAppData)
            {
                // This branch can only match a MeltingCurve run, because melting curve data on any
                // other application type was cleared to null earlier in this method.
                CompositeChipRunData ccr = (ApplicationData as MeltingCurveAppData).CompositeChipRun;
                if (ccr != null)
                    ccr.InitChipRunLocs(GetReagentMappingMethod());
            }
        } // SetOptionalDataToDefault

         

        /// <summary>
        /// Is the specified chip run an end point run
        /// </summary>
        public bool IsEndPointRun
        {
            get
            {
                // A run counts as end point when it holds exactly one image set of
                // probeTypeArray.Length + 1 images. DID runs also count when they hold exactly two
                // sets. Example: with 2 probe types the set size is 3, so 3 images is end point,
                // and for DID 6 images is as well.
                if (ApplicationType == VelnoRiaApplications.DID)
                    return (iNumOfImageData == this.probeTypeArray.Length + 1) || (iNumOfImageData == 2 * (this.probeTypeArray.Length + 1));
                else
                    return (iNumOfImageData == this.probeTypeArray.Length + 1);
            }
        }

        /// <summary>
        /// Get the Number of Image sets in this chip run
        /// </summary>
        /// <returns></returns>
        public int GetNumOfImageSets()
        {
            // Integer division drops a partial trailing set. Example: 2 probe types and 10 images
            // give 10 / 3 = 3 sets.
            return iNumOfImageData/(probeTypeArray.Length+1);
        }

        /// <summary>
        /// Get Image set to Passive, Probe and Blank, a great pain, but some analysis algorithm need them together
        /// Return Null if data is not available
        /// </summary>
        /// <param name="set_index"></param>
        /// <returns></returns>
        public string[] GetImageSet(int set_index)
        {
            // Sanity
            if (set_index < 0 || set_index >= GetNumOfImageSets())
            return null;

            // Each set occupies step consecutive entries of ImageDataArrayList, so set_index 2
            // with step 3 reads entries 6, 7 and 8. For each image the Data folder beside the run
            // file is searched for the image's base name with .tif first, then .j2k. The first
            // image with neither file makes the whole call return null rather than a partial set.
            int step = probeTypeArray.Length + 1;
            string[] image_set = new string[step];
            // Assume there are Tiff or J2k only, no Jpg is not supported here
            for (int i = 0; i < step; i++)
            {
                BMImage image = ImageDataArrayList[i + set_index * step] as BMImage;
                string hit1 = Path.Combine(Path.Combine(Path.GetDirectoryName(this.Filename), "Data"), Path.GetFileNameWithoutExtension(image.FileName)) + ".tif";
                string hit2 = Path.Combine(Path.Combine(Path.GetDirectoryName(this.Filename), "Data"), Path.GetFileNameWithoutExtension(image.FileName)) + ".j2k";
                if (File.Exists(hit1))
                    image_set[i] = hit1;
                else if (File.Exists(hit2))
                    image_set[i] = hit2;
                else
                    return null;
            }
            return image_set;
        }

        /// <summary>
        /// This flag is the indicator to save current chip run without any question
        /// </summary>
        public bool IsModified
        {
            get { return m_bModified; }
            set { m_bModified = value; }
        }
        /// <summary>
        /// Chip run content changed and analysis needs to updated
        /// </summary>
        public bool IsAnalysisUpdateRequired
        {
            get
            {
                // If no image data, there cannot be an analysis to update
                if (iNumOfImageData == 0) return false;
                // Any one of the three content flags is enough to require an update, but a run
                // with no image data never requires one.
                return IsReagentContentModifiedForAnalysis || IsSampleContentModifiedForAnalysis || IsQualityCallContentModifiedForAnalysis;
            }
            set
            {
                // Assigning true has no effect. Assigning false clears all three content flags in
                // one chained assignment.
                if (value == false)
                    IsSampleContentModifiedForAnalysis 
                        = IsReagentContentModifiedForAnalysis 
                        = IsQualityCallContentModifiedForAnalysis = false;
            } 
        }
        /// <summary>
        /// <para>Get the sample ID for a specified X,Y location of the chip</para>
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public string GetChipBasedSampleID(int x, int y)
        {
            string ID = "";
            // The position becomes a zero-based index through TranslateUnRotatedIndex using the
            // sample mapping method. That index is then shown one-based after "S", with three
            // digits when the sample container has 100 or more wells and two otherwise. Example:
            // index 4 gives "S05", or "S005" with 100 or more wells.
            int index = TranslateUnRotatedIndex(x, y, GetSampleMappingMethod());
            if (chipDefinition.sampleContainer.iNumberOfWells >= 100)
                ID = "S" + (index + 1).ToString("000");
            else
                ID = "S" + (index + 1).ToString("00");
            return ID;

        }//GetSampleID

        /// <summary>
        /// <para>Get the Reagent ID for a specified X,Y location of the chip</para>
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public string GetChipBasedReagentID(int x, int y)
        {
            string ID = "";
            // Works the same way as the sample ID, but uses the reagent mapping method, the
            // reagent container's well count and the "R" prefix. Example: index 11 in a 48-well
            // container gives "R12".
            int index = TranslateUnRotatedIndex(x, y, GetReagentMappingMethod());
            if (chipDefinition.reagentContainer.iNumberOfWells >= 100)
                ID = "R" + (index + 1).ToString("000");
            else
                ID = "R" + (index + 1).ToString("00");
            return ID;

        }//GetReagentID

        /// <summary>
        /// <para>Given X,Y location of the rotated image, convert to unrotated chip position</para>
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="mapping_method"></param>
        /// <returns></returns>
        private int TranslateUnRotatedIndex(int x, int y, ChipDefinition.ChamberInfo.eMappingMethod mapping_method)
        {
            int refinedIndex = -1;

            // The camera rotation is rounded to a whole degree by adding .5 before truncating,
            // which rounds correctly for non-negative angles. The result is then wrapped into
            // 0..359. Example: 89.6 becomes 90, and 359.7 becomes 360 % 360 = 0.
            int rotation = (int)(CCDCamera.ImageRotationRelatedToChipDefinition + .5) % 360;

            // v1.1
            // the following will be equivalent with simple paradigm change from X (0..xmax) and Y index (0..ymax) to counter based rot0_x, rot0_y, rot90_x, rot90_y,
            // rot180_x and rot180_y, as intensity image will be now treated separately in rot(NN)_(x|y) domain instead of merging to normal XY domain
            // as direction is already reliably determined by the north edge detection dev. Same happens for barcode in the SI view.
            int xmax;
            int ymax;
            // xmax and ymax are the chamber counts along the image axes, each being blocks times
            // chambers per block. X and Y are swapped when the camera direction is rotated by 90
            // degrees.
            if (this.CCDCamera.IsDirectionRotatedBy90Degrees)
            {
                xmax = this.chipDefinition.CamberInformation.NumOfBlocks.Y * this.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
                ymax = this.chipDefinition.CamberInformation.NumOfBlocks.X * this.chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
            }
            else
            {
                xmax = this.chipDefinition.CamberInformation.NumOfBlocks.X * this.chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
                ymax = this.chipDefinition.CamberInformation.NumOfBlocks.Y * this.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
            }
            // Only one coordinate decides the zero-based index. Column mapping uses x at 0
            // degrees, y at 90, the mirrored x at 180, and the mirrored y for any other rotation.
            // Row mapping uses y, mirrored x, mirrored y and then x for the same cases. Rotations
            // that are not a multiple of 90 fall to the last case. Example: column mapping with
            // xmax 48, rotation 180 and x 5 gives 48 - 5 - 1 = 42.
            if (mapping_method == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                // counting vertically, staring from botom_left
                if (rotation == 0)
                    refinedIndex = x + 0;
                else if (rotation == 90)
                    refinedIndex = y;
                else if (rotation == 180)
                    refinedIndex = xmax - x - 1;
                else
                    refinedIndex = ymax - y - 1;
            }
            else
            {
                // counting horizontally, staring from top_left
                if (rotation == 0)
                    refinedIndex = y;
                else if (rotation == 90)
                    refinedIndex = xmax - x - 1;
                else if (rotation == 180)
                    refinedIndex = ymax - y - 1;
                else
                    refinedIndex = x;
            }

            return refinedIndex;
        }

        /// <summary>
        /// Get n-th replicate index of sample such as SNP genotyping assay
        /// </summary>
        /// <param name="si_index"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int GetSampleReplicateIndex(int si_index, int x, int y)
        {
            // Walks the blocks in array order, and within each block the sample-to-chamber mapping
            // in order, counting entries equal to si_index. When an entry's position matches the
            // translated (x, y), the count so far is returned, so the first occurrence is
            // replicate 0. Example: a sample mapped at index 2 of block 0 and index 2 of block 1
            // returns 1 for a location matching the second entry.
            int replicateCount = 0;
            // Actually, we do not have to perform this linear search, 
            // but this is sufficiently fast, since the total chamber count is no more then 10000, 
            // and this result is not calculated so many times. 
            // But be careful when your inner loop is something like 1000 in you anlalysis code.
            for (int b = 0; b < chipDefinition.CamberInformation.BlockInfoArray.Length; b++)
            {
                for (int i = 0; i < chipDefinition.CamberInformation.BlockInfoArray[b].SampeToChamberMapping.Length; i++)
                {
                    if (chipDefinition.CamberInformation.BlockInfoArray[b].SampeToChamberMapping[i] == si_index)
                    {
                        if (IsSameSampleLocation(b, i, x, y))
                            return replicateCount;
                        replicateCount++;
                    }
                }
            }//for

            // A location that matches no entry also yields 0, the same value as the first
            // replicate.
            return 0; // Should not happen
        }

        private bool IsSameSampleLocation(int blockIndex, int mappingIndex, int x, int y)
        {
            // Builds a chamber index from the block's one-based position and the index within its
            // mapping, then compares it with the rotation-corrected index for (x, y). Column
            // mapping uses BlockXIndex and chambers per block in X; other methods use BlockYIndex
            // and Y. Example: BlockXIndex 2, 24 chambers per block and mapping index 3 give 27.
            // The mapping method is read from block 0 for every block.
            int xrot = -1;
            if (chipDefinition.CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                xrot = (chipDefinition.CamberInformation.BlockInfoArray[blockIndex].BlockXIndex - 1) * chipDefinition.CamberInformation.NumOfChambersPerBlock.X + mappingIndex;
            }
            else
            {
                xrot = (chipDefinition.CamberInformation.BlockInfoArray[blockIndex].BlockYIndex - 1) * chipDefinition.CamberInformation.NumOfChambersPerBlock.Y + mappingIndex;
            }
            return xrot == TranslateUnRotatedIndex(x, y, chipDefinition.CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod);

        }

        /// <summary>
        /// Get n-th replicate index of reagent such as SNP genotyping assay
        /// </summary>
        /// <param name="ri_index"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int GetReagentReplicateIndex(int ri_index, int x, int y)
        {
            // Same walk as GetSampleReplicateIndex, but over each block's reagent-to-chamber
            // mapping. An unmatched location likewise returns 0.
            int replicateCount = 0;
            for (int b = 0; b < chipDefinition.CamberInformation.BlockInfoArray.Length; b++)
            {
                for (int i = 0; i < chipDefinition.CamberInformation.BlockInfoArray[b].ReagentToChamberMapping.Length; i++)
                {
                    if (chipDefinition.CamberInformation.BlockInfoArray[b].ReagentToChamberMapping[i] == ri_index)
                    {
                        if (IsSameReagentLocation(b, i, x, y))
                            return replicateCount;
                        replicateCount++;
                    }
                }
            }//for

            return 0; // Should not happen
        }

        private bool IsSameReagentLocation(int blockIndex, int mappingIndex, int x, int y)
        {
            // Mirrors IsSameSampleLocation, taking the reagent mapping method from block 0 both
            // for building the index and for translating (x, y).
            int xrot = -1;
            if (chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                xrot = (chipDefinition.CamberInformation.BlockInfoArray[blockIndex].BlockXIndex - 1) * chipDefinition.CamberInformation.NumOfChambersPerBlock.X + mappingIndex;
            }
            else
            {
                xrot = (chipDefinition.CamberInformation.BlockInfoArray[blockIndex].BlockYIndex - 1) * chipDefinition.CamberInformation.NumOfChambersPerBlock.Y + mappingIndex;
            }
            return xrot == TranslateUnRotatedIndex(x, y, chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod);

        }

        /// <summary>
        /// Get an appropriate melting temperatures 
        /// Since 2006
        /// </summary>
        /// <param name="dMax"></param>
        /// <param name="dMin"></param>
        /// <param name="dInc"></param>
        /// <returns></returns>
        public bool GetMeltingTemperatureRange(ref double dMax, ref double dMin, ref double dInc)
        {
            // When the protocol supplies a range, the maximum is capped at the temperature of the
            // last complete image set, min + inc × (sets − 1). Example: one probe type and 80
            // images give 40 sets, so min 60 and inc 0.5 cap a protocol maximum of 95 at 60 + 0.5
            // × 39 = 79.5.
            if (ModelProtocol.GetMeltingTemperatureRange(ref dMax, ref dMin, ref dInc))
            {
                double dMaxByImageCount = dMin + dInc * ((iNumOfImageData / (1 + probeTypeArray.Length)) - 1);
                dMax = Math.Min(dMaxByImageCount, dMax);
                return true;
            }
            else
            {
                // Without a protocol range the start is fixed at 45 and the step at 1, and the
                // maximum follows from the set count, so 40 sets give 84. Both paths return true.
                dInc = 1;
                dMin = 45;
                dMax = dMin + dInc * ((iNumOfImageData / (1 + probeTypeArray.Length)) - 1);
                return true;
            }
        }

        /// <summary>
        /// Get absolute temoperature
        /// </summary>
        /// <param name="dShortIndex"></param>
        /// <returns></returns>
        public double GetMeltingTemperature(double dShortIndex)
        {
            double dMax = 0;
            double dMin = 0;
            double dInc = 1;

            // dShortIndex is a set index that may be fractional, and the temperature is index ×
            // inc + min. Example: index 2.5 with the default start 45 and step 1 gives 47.5.
            GetMeltingTemperatureRange(ref dMax, ref dMin, ref dInc);

            return (dShortIndex * dInc + dMin);
        }

        /// <summary>
        /// Determine the decimals of concentration display from lowest concentration
        /// Since v1.0
        /// </summary>
        /// <returns></returns>
        public int GetSampleConcDecimals()
        {
            // Finds the smallest nonzero relative concentration below 1 among used wells holding a
            // DNASample, using one-based column and row coordinates. The decimal count is then the
            // ceiling of its negative base-10 logarithm, but never below 2. Example: a smallest
            // value of 0.0004 gives ceil(3.40) = 4 decimals, and 0.05 gives ceil(1.30) = 2.
            // Without a DNA container, or with no value below 1, the result is 2.
            DNASampleContainer dsContainer = this.sampleContainer as DNASampleContainer;
            int sampleConcDecimals = 2;
            double concValue = 1.0;
            if (dsContainer != null)
            {
                for (int iColumn = 0; iColumn < dsContainer.iNumberOfColumns; iColumn++)
                {
                    for (int iRow = 0; iRow < dsContainer.iNumberOfRows; iRow++)
                    {
                        DNASample smp = dsContainer.GetSample(iColumn + 1, iRow + 1) as DNASample;
                        if (dsContainer.IsWellUsed(iColumn + 1, iRow + 1) && smp != null)
                        {
                            double con = smp.GetRelativeConcentration();
                            if (con != 0 && con < concValue)
                                concValue = con;
                        }
                    }
                }
                // Ceiling already yields a whole number, so adding .5 and truncating keeps that
                // same value.
                sampleConcDecimals = Math.Max(2, (int)(Math.Ceiling(-Math.Log10(concValue)) + 0.5));
            }
            return sampleConcDecimals;
        }

        /// <summary>
        /// Convert a GT Chip Run file into a GE Chip Run file.
        /// </summary>
        public void ConvertSNPToGeneExpression()
        {
            // Visits every reagent well by one-based column and row. Each of the first two
            // detector names of the well's mix gets the mix name and " : " put in front, or
            // becomes the mix name when it is empty. Example: mix "A1" with detectors "FAM" and ""
            // becomes "A1 : FAM" and "A1". Each mix must hold at least two entries that are
            // Detector objects.
            if (this.reagentContainer != null)
            {
                for (int y = 0; y < this.reagentContainer.iNumberOfRows; y++)
                {
                    for (int x = 0; x < this.reagentContainer.iNumberOfColumns; x++)
                    {
                        ReagentMix rm = this.reagentContainer.GetReagentMix(x + 1, y + 1);
                        Detector det1 = rm.ReagentArray[0] as Detector;
                        Detector det2 = rm.ReagentArray[1] as Detector;

                        if (string.IsNullOrEmpty(det1.Name))
                        {
                            det1.Name = rm.Name;
                        }
                        else
                        {
                            det1.Name = rm.Name + " : " + det1.Name;
                        }
                        if (string.IsNullOrEmpty(det2.Name))
                        {
                            det2.Name = rm.Name;
                        }
                        else
                        {
                            det2.Name = rm.Name + " : " + det2.Name;
                        }
                    } // for - loop
                } // for - loop
            } // if
        } // ConvertSNPToGeneExpression

        /// <summary>
        /// Process the chip run into an end point run
        /// </summary>
        /// <param name="szOutputDirectory"></param>
        /// <param name="szError"></param>
        /// <returns></returns>
        public bool ConvertToEndPoint( string szOutputDirectory, ref string szError )
        {
            bool bRet = true;

            // Keeps only the last image set by removing entries from the front. Example: 2 probe
            // types give a set of 3, so with 12 images the first 9 are removed. Each kept image
            // gets DataIndex 0, and iNumOfImageData becomes the set size.
            int newnum = probeTypeArray.Length + 1;
            if( ImageDataArrayList.Count > newnum )
            {
                int num2remove = ImageDataArrayList.Count - newnum;

                // Remove a bunch of images from the start
                for( int i = 0; i < num2remove; i++ )
                {
                    ImageDataArrayList.RemoveAt( 0 );
                }

                // Set data index on each image
                for( int i = 0; i < newnum; i++ )
                {
                    BMImage img = (BMImage)ImageDataArrayList[i];
                    img.DataIndex = 0;
                }

                // Set number of image data
                iNumOfImageData = newnum;
            }
            else
            {
                // A run holding no more images than one set is refused with this message. No
                // folder or file is created on this path.
                szError = "Error: The source ChipRun.bml file already contains single cycle data.\n";
                bRet = false;
            }

            // The output is always named ChipRun.bml inside the output folder. This check runs
            // after the in-memory trimming, so a refusal here leaves this object already reduced
            // to one set.
            string newBmlPath = szOutputDirectory + "\\ChipRun.bml";
            if( bRet && File.Exists( newBmlPath ) )
            {
                szError = "Error: " + newBmlPath + " already exists.\n";
                bRet = false;
            }

            string newDataDirPath = szOutputDirectory + "\\Data";

            // Holds true only when both checks above passed, which is exactly when the output
            // folders below are about to be created. The cleanup at the end is gated on it.
            bool bOutputCreated = bRet;
            if( bRet )
            {
                if( !Directory.Exists( szOutputDirectory ) )
                {
                    Directory.CreateDirectory( szOutputDirectory );
                }
                if( !Directory.Exists( newDataDirPath ) )
                {
                    Directory.CreateDirectory( newDataDirPath );
                }
            }

            if( bRet )
            {
                // Copy required image files to new output\Data folder
                string curDataDirPath = Path.GetDirectoryName( Filename ) + "\\Data";
                // Copies each kept image by file name from the source run's Data folder into the
                // new Data folder. File.Copy without the overwrite argument throws when the
                // destination exists or the source is missing, and such an exception leaves the
                // method without reaching the cleanup below.
                for( int i = 0; i < newnum; i++ )
                {
                    BMImage img = (BMImage)ImageDataArrayList[i];
                    string srcPath = curDataDirPath + "\\" + img.FileName;
                    string dstPath = newDataDirPath + "\\" + img.FileName;
                    File.Copy( srcPath, dstPath );
                }
                
                // Null Applic specific info just to be sure
                this.secondaryAnalysisChipRun = null;
            }

            // Remove parameters.
            this.parameters = null;

            // Save result bml file
            if( bRet )
            {
                // SaveAs writes this trimmed object to the new path, and its result decides
                // success. The secondary analysis data was cleared above, and the parameter
                // collection is set to null on every path, failing ones included.
                bRet = SaveAs( this, newBmlPath );
            }

            // Try to clean up output folder on failure
            if( !bRet && bOutputCreated )
            {
                // Cleanup runs only when this call got as far as writing the output, so an
                // existing ChipRun.bml that made the call refuse is left alone. It deletes only the
                // files it knows about and removes the output folder only when no files are left in it.
                CleanOutputDirectory( szOutputDirectory, newDataDirPath );
            }

            return bRet;
        }

        /// <summary>
        /// Identify if it is a converted more sample chip run
        /// </summary>
        /// <returns></returns>
        public bool IsConvertedMoreSampleChipRun()
        {
            // Looks for the "-CMS" marker that FormatMoreSampleAndReagentContainer appends to the
            // chip definition type. Returns false when there is no chip definition.
            bool bIsConvertedMoreSample = false;
            if (this.chipDefinition != null)
            {
                bIsConvertedMoreSample = this.chipDefinition.Type.Contains("-CMS");
            }
            return bIsConvertedMoreSample;
        }

        /// <summary>
        /// Identify whether it is an Optical Chip Calibration Chip Run
        /// </summary>
        /// <returns></returns>
        public bool IsOpticalChipCalibrationChipRun()
        {
            // Both calibration checks require the barcode to contain "510". Chip calibration
            // additionally requires "4.4" in the chip type, while system calibration requires it
            // to be absent, so for a given chip definition at most one of the two is true.
            bool bIsOpticalCalibration = false;
            if (this.chipDefinition != null)
            {
                bIsOpticalCalibration = this.Barcode.Contains("510") && this.chipDefinition.Type.Contains("4.4");
            }
            return bIsOpticalCalibration;
        }

        /// <summary>
        /// Identify whether it is an Optical System Calibration Chip Run
        /// </summary>
        /// <returns></returns>
        public bool IsOpticalSystemCalibrationChipRun()
        {
            // The same barcode test as IsOpticalChipCalibrationChipRun with the chip type test
            // negated. Returns false without a chip definition.
            bool bIsOpticalCalibration = false;
            if (this.chipDefinition != null)
            {
                bIsOpticalCalibration = this.Barcode.Contains("510") && !this.chipDefinition.Type.Contains("4.4");
            }
            return bIsOpticalCalibration;
        }

        /// <summary>
        /// Identify whether it is an SNP type assay
        /// </summary>
        /// <returns></returns>
        public bool IsSNPtypeAssay()
        {
            // True only with exactly two probe types whose names both start with "SNPtype". Any
            // other count, or a null array, gives false.
            bool bSNPtype = false;
            if (this.probeTypeArray != null && this.probeTypeArray.Length == 2)
            {
                bSNPtype = this.probeTypeArray[0].Name.StartsWith("SNPtype")
                    && this.probeTypeArray[1].Name.StartsWith("SNPtype");
            }
            return bSNPtype;
        }

        /// <summary>
        /// Identify whether it is a Genotyping performance run
        /// </summary>
        /// <returns></returns>
        public bool IsGTPerformanceRun()
        {
            // Every sample needs a name equal, ignoring case, to XX, XY, YY or NTC. A null sample,
            // an empty name or any other name gives false. An empty sample array passes the loop
            // and gives true.
            if (this.sampleContainer == null || this.sampleContainer.SampleArray == null)
            {
                return false;
            }

            foreach (Sample smp in this.sampleContainer.SampleArray)
            {
                if (smp == null || string.IsNullOrEmpty(smp.Name))
                {
                    return false;
                }
                string smpName = smp.Name.ToUpper();
                if (smpName != "XX" && smpName != "XY" && smpName != "YY" && smpName != "NTC")
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Identify a valid chip run with more sample tagging rule
        /// </summary>
        /// <returns></returns>
        public bool GetMoreSampleLayout(ref int numTags, ref int[] AssayLayout, ref string[] AssayTagLayout, ref string[] TagIDs)
        {
            // Fails when the chamber grid size cannot be read. The row and column counts are used
            // later to fold sample positions. This early return leaves the ref outputs untouched,
            // while later failures leave them null.
            int chamberRow = 0;
            int chamberColumn = 0;
            if (!GetImageChamberNumberRowsAndColumns(out chamberRow, out chamberColumn))
            {
                return false;
            }
            bool bAssayAsColumn = this.IsAssayAsColumn();

            // From here on, every failing return leaves AssayLayout, AssayTagLayout and TagIDs
            // null. numTags may already have been set when the layout checks fail.
            AssayLayout = null;
            AssayTagLayout = null;
            TagIDs = null;
            // Only SNP runs, or runs with a single probe type, qualify. For runs other than SNP,
            // names come from the reagent of the first probe type.
            if (this.ApplicationType != VelnoRiaApplications.SNP && this.probeTypeArray.Length > 1)
            {
                return false;
            }

            bool bSNP = this.ApplicationType == VelnoRiaApplications.SNP;
            string targetReagent = this.probeTypeArray[0].Name;
            int assayCount = this.ChipAssaysIterator.NumberOfAssays;
            string[] TagIDByAssay = new string[assayCount];
            bool bOK = true;
            List<string> AllTags = new List<string>();
            // First pass: each assay's name is read along the first column or the first row,
            // depending on assay orientation. SNP uses the mix name and other runs use the reagent
            // name, and the tag ID is then extracted from it. An assay without a tag ID fails the
            // whole call. AllTags collects the distinct tags in order of first appearance.
            for (int i = 0; i < assayCount; i++)
            {
                string temp = string.Empty;
                if (bSNP)
                {
                    temp = bAssayAsColumn ? this.GetReagentMixName(i, 0) : this.GetReagentMixName(0, i);
                }
                else
                {
                    temp = bAssayAsColumn ? this.GetReagentName(i, 0, targetReagent) : this.GetReagentName(0, i, targetReagent);
                }
                string tagID = Pelmemex.VelnoRia.Common.Utilities.ExtractTagIDFromSingleTaggedName(temp);
                TagIDByAssay[i] = tagID;

                if (string.IsNullOrEmpty(tagID))
                {
                    bOK = false;
                }
                else
                {
                    if (!AllTags.Contains(tagID))
                    {
                        AllTags.Add(tagID);
                    }
                }
            }
            if (!bOK)
            {
                return false;
            }
            numTags = AllTags.Count;

            // Every tag must be used by the same number of assays. Example: tags T1 on 4 assays
            // and T2 on 3 fail, while 4 and 4 pass.
            int tagCount = 0;
            for (int i = 0; i < AllTags.Count; i++)
            {
                string curTag = AllTags[i];
                int curCount = 0;
                for (int j = 0; j < assayCount; j++)
                {
                    if (curTag == TagIDByAssay[j])
                    {
                        curCount++;
                    }
                }
                if (i == 0)
                {
                    tagCount = curCount;
                }
                else if (tagCount != curCount)
                {
                    bOK = false;
                }
            }
            if (!bOK)
            {
                return false;
            }

            // we have to initialize it first, since the rule does not silently assume the Map index start from 0
            AssayLayout = new int[assayCount];
            // -1 marks an assay that has not been placed in a group yet.
            for (int i = 0; i < assayCount; i++)
            {
                AssayLayout[i] = -1;
            }
            // evaulate Assays and determine the order of each assay in the different tag IDs, and check continuous check
            int nextNewIndex = 0;
            // Groups assays that share a name once the tag is removed. The first ungrouped assay
            // opens a group with the next group number. Each later assay with the same plain name
            // and a tag different from the opening assay's tag joins it. Example: plain names A,
            // B, A, B with tags T1, T1, T2, T2 give AssayLayout 0, 1, 0, 1.
            for (int i = 0; i < assayCount; i++)
            {
                int candidateIndex = -1;
                // Every assay before i is already grouped at this point, so starting the search at
                // i finds the first ungrouped one.
                for (int j = i; j < assayCount; j++)
                {
                    if (AssayLayout[j] == -1)
                    {
                        candidateIndex = j;
                        break;
                    }
                }
                // Once every assay has a group, later outer iterations find no candidate and do
                // nothing.
                if (candidateIndex >= 0)
                {
                    int curAssayTagCount = 0;
                    string assayName = string.Empty;
                    if (bSNP)
                    {
                        assayName = bAssayAsColumn ? this.GetReagentMixName(candidateIndex, 0) : this.GetReagentMixName(0, candidateIndex);
                    }
                    else
                    {
                        assayName = bAssayAsColumn ? this.GetReagentName(candidateIndex, 0, targetReagent) : this.GetReagentName(0, candidateIndex, targetReagent);
                    }
                    string pureName = Pelmemex.VelnoRia.Common.Utilities.ExtractNameFromSingleTaggedName(assayName);
                    List<string> SameNameTagIDs = new List<string>();
                    curAssayTagCount = 1;
                    AssayLayout[candidateIndex] = nextNewIndex;
                    SameNameTagIDs.Add(TagIDByAssay[candidateIndex]);
                    for (int j = candidateIndex + 1; j < assayCount; j++)
                    {
                        if (bSNP)
                        {
                            assayName = bAssayAsColumn ? this.GetReagentMixName(j, 0) : this.GetReagentMixName(0, j);
                        }
                        else
                        {
                            assayName = bAssayAsColumn ? this.GetReagentName(j, 0, targetReagent) : this.GetReagentName(0, j, targetReagent);
                        }
                        string curPureName = Pelmemex.VelnoRia.Common.Utilities.ExtractNameFromSingleTaggedName(assayName);
                        if (curPureName == pureName && SameNameTagIDs.Contains(TagIDByAssay[j]) == false)
                        {
                            curAssayTagCount++;
                            AssayLayout[j] = nextNewIndex;
                        }
                    }
                    // Each group must have exactly one member per tag, as in the example above
                    // where every group has two members and there are two tags.
                    if (curAssayTagCount != numTags)
                    {
                        bOK = false;
                    }
                    nextNewIndex += 1;
                }
            }
            if (!bOK)
            {
                AssayLayout = null;
                return false;
            }

            // Holds each assay's tag ID in assay order, for example T1, T1, T2, T2 in the grouping
            // example above.
            AssayTagLayout = new string[assayCount];
            for (int assayIndex = 0; assayIndex < assayCount; assayIndex++)
            {
                string assayName = string.Empty;
                if (bSNP)
                {
                    assayName = bAssayAsColumn ? this.GetReagentMixName(assayIndex, 0) : this.GetReagentMixName(0, assayIndex);
                }
                else
                {
                    assayName = bAssayAsColumn ? this.GetReagentName(assayIndex, 0, targetReagent) : this.GetReagentName(0, assayIndex, targetReagent);
                }
                string curmpureName = Pelmemex.VelnoRia.Common.Utilities.ExtractTagIDFromSingleTaggedName(assayName);
                AssayTagLayout[assayIndex] = curmpureName;
            }

            // finally evaulate Samples and determine the order of each sample in the different tag IDs, and check continuous check
            // currently, we use the library name concept.
            int sampleCount = this.ChipAssaysIterator.NumberOfSamplesPerAssay;
            // Third pass over the samples along the first row or column. Indices past the chamber
            // row (or column) count wrap back by that count, so with 8 chamber rows sample 10
            // reads position 2. An entry that is not a DNASample fails the call. NTC samples are
            // not checked.
            for (int i = 0; i < sampleCount; i++)
            {
                Sample sampleObj = null;
                if (bAssayAsColumn)
                {
                    int sampleIndex = i;
                    if (i > chamberRow - 1)
                    {
                        sampleIndex = i - chamberRow;
                    }
                    sampleObj = this.GetSample(0, sampleIndex);
                }
                else
                {
                    int sampleIndex = i;
                    if (i > chamberColumn - 1)
                    {
                        sampleIndex = i - chamberColumn;
                    }
                    sampleObj = this.GetSample(sampleIndex, 0);
                }
                DNASample dnaSample = sampleObj as DNASample;
                if (dnaSample == null)
                {
                    bOK = false;
                    break;
                }

                if (dnaSample.SampleType != eDNASampleType.NTC)
                {
                    List<string> oneSampleNames = null;
                    List<string> oneSampleTagIDs = null;
                    Pelmemex.VelnoRia.Common.Utilities.ExtractNamesAndTagIDs(dnaSample.Name, ref oneSampleNames, ref oneSampleTagIDs);
                    // A sample name must yield exactly as many tag IDs as AllTags. Within the loop
                    // each index checks membership both ways, so with equal counts the two lists
                    // must hold the same tags.
                    if (oneSampleTagIDs != null && oneSampleTagIDs.Count == AllTags.Count)
                    {
                        for (int j = 0; j < oneSampleTagIDs.Count; j++)
                        {
                            if (AllTags.Contains(oneSampleTagIDs[j]) == false)
                            {
                                bOK = false;
                                break;
                            }
                            if (oneSampleTagIDs.Contains(AllTags[j]) == false)
                            {
                                bOK = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        bOK = false;
                        break;
                    }
                }
            }

            if (!bOK)
            {
                AssayLayout = null;
                AssayTagLayout = null;
                return false;
            }

            // TagIDs copies AllTags in order of first appearance and is filled only when every
            // check passed.
            TagIDs = new string[numTags];
            for (int i = 0; i < numTags; ++i)
            {
                TagIDs[i] = AllTags[i];
            }

            return true;
        }

        /// <summary>
        /// Format more sample and reagent container from an existing chip run
        /// </summary>
        /// <param name="numTags"></param>
        /// <param name="AssayLayout"></param>
        /// <param name="TagIds"></param>
        /// <param name="orgChipRun"></param>
        /// <returns></returns>
        public bool FormatMoreSampleAndReagentContainer(int numTags, int[] AssayLayout, string[] TagIds, ChipRun orgChipRun)
        {
            // Rewrites this run's chip definition, sample container and reagent container into the
            // tagged layout given by numTags and AssayLayout. Original samples, sample mappings
            // and reagent mixes are read from orgChipRun. Only the grid size check can make it
            // return false.
            int chamberRow = 0;
            int chamberColumn = 0;
            if (!GetImageChamberNumberRowsAndColumns(out chamberRow, out chamberColumn))
            {
                return false;
            }
            bool bAssayAsColumn = this.IsAssayAsColumn();
            bool bSNP = this.ApplicationType == VelnoRiaApplications.SNP;
            string targetReagent = this.probeTypeArray[0].Name;

            // handle the chip definition
            this.chipDefinition.Type = this.chipDefinition.Type + "-CMS";
            // The chip type gets the "-CMS" marker, and the grid is resized. Along the sample
            // axis, chambers per block become samples per assay × tags, and the block count on the
            // other axis becomes 1. Example: 12 samples per assay and 4 tags give 48 chambers.
            int numOfSamplesPerAssay = this.ChipAssaysIterator.NumberOfSamplesPerAssay;
            int samplePerChamber = numOfSamplesPerAssay * numTags;
            if (bAssayAsColumn)
            {
                this.chipDefinition.CamberInformation.NumOfChambersPerBlock.X = samplePerChamber;
                this.chipDefinition.CamberInformation.NumOfBlocks.Y = 1;
            }
            else
            {
                this.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y = samplePerChamber;
                this.chipDefinition.CamberInformation.NumOfBlocks.X = 1;
            }
            // for safe, we are just mapping to the first block mapping info, since in any ways, in non-converted chiprun we can
            // only have sample pre-arranged in one block if necessary.
            if (orgChipRun.chipDefinition.CamberInformation.NumOfBlocks.X > 1 || orgChipRun.chipDefinition.CamberInformation.NumOfBlocks.Y > 1)
            {
                // When the source has more than one block, the definition collapses to a single
                // block that copies the first block's indices and mapping methods. Its mapping
                // arrays are rebuilt below.
                ChipDefinition.ChamberInfo.BlockInfo bi = this.chipDefinition.CamberInformation.BlockInfoArray[0];
                this.chipDefinition.CamberInformation.BlockInfoArray = new ChipDefinition.ChamberInfo.BlockInfo[1];
                this.chipDefinition.CamberInformation.BlockInfoArray[0] = new ChipDefinition.ChamberInfo.BlockInfo();
                this.chipDefinition.CamberInformation.BlockInfoArray[0].BlockXIndex = bi.BlockXIndex; // always 1
                this.chipDefinition.CamberInformation.BlockInfoArray[0].BlockYIndex = bi.BlockYIndex; // always 1 
                this.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod = bi.ReagentToChamberMappingMethod;
                this.chipDefinition.CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod = bi.SampleToChamberMappingMethod;
            }
            // For sample s, the tags take consecutive slots s × numTags + i, each set to (original
            // mapping − 1) × numTags + i + 1. Example: with numTags 2, an original value of 3
            // gives 5 and 6. Samples past the chamber row (or column) count read original block 1
            // at the wrapped position, so the source must have a second block for them.
            this.chipDefinition.CamberInformation.BlockInfoArray[0].SampeToChamberMapping = new int[samplePerChamber];
            for (int sampleIndex = 0; sampleIndex < numOfSamplesPerAssay; sampleIndex++)
            {
                int posOfSample = sampleIndex;
                int correspondingIndex = 0;
                if (bAssayAsColumn)
                {
                    if (sampleIndex > chamberRow - 1)
                    {
                        posOfSample = sampleIndex - chamberRow;
                        correspondingIndex = 1;
                    }
                }
                else
                {
                    if (sampleIndex > chamberColumn - 1)
                    {
                        posOfSample = sampleIndex - chamberColumn;
                        correspondingIndex = 1;
                    }
                }

                int[] ItemInOrg = orgChipRun.chipDefinition.CamberInformation.BlockInfoArray[correspondingIndex].SampeToChamberMapping;
                int[] ItemInTarget = this.chipDefinition.CamberInformation.BlockInfoArray[0].SampeToChamberMapping;

                for (int i = 0; i < numTags; ++i)
                {
                    ItemInTarget[sampleIndex * numTags + i]
                        = (ItemInOrg[posOfSample] - 1) * numTags + (i + 1);
                }
            }

            // The sample container's columns and wells are multiplied by the tag count before the
            // new container is created from the definition.
            this.chipDefinition.sampleContainer.iNumberOfColumns *= numTags;
            this.chipDefinition.sampleContainer.iNumberOfWells *= numTags;
            this.NewSampleContainer(eContainerType.FICC, eContainerFormat.SBS384);

            // assign sample name and types
            for (int sampleIndex = 0; sampleIndex < numOfSamplesPerAssay; sampleIndex++)
            {
                Sample templateSample = null;
                if (bAssayAsColumn)
                {
                    int posOfSample = sampleIndex;
                    if (sampleIndex > chamberRow - 1)
                    {
                        posOfSample = sampleIndex - chamberRow;
                    }
                    templateSample = orgChipRun.GetSample(0, posOfSample);
                }
                else
                {
                    int posOfSample = sampleIndex;
                    if (sampleIndex > chamberColumn - 1)
                    {
                        posOfSample = sampleIndex - chamberColumn;
                    }
                    templateSample = orgChipRun.GetSample(posOfSample, 0);
                }
                // An NTC template copies its name and type into every tag slot. Otherwise slot i
                // takes the template's names in reverse, templateNames[numTags − 1 − i], so names
                // [a, b] put b in slot 0 and a in slot 1. A name equal to NTC in any case also
                // sets the NTC type.
                DNASample templateDNASample = templateSample as DNASample;
                List<string> templateNames = null;
                List<string> templateTagIDs = null;
                Pelmemex.VelnoRia.Common.Utilities.ExtractNamesAndTagIDs(templateDNASample.Name, ref templateNames, ref templateTagIDs);

                for (int i = 0; i < numTags; ++i)
                {
                    Sample curSample = bAssayAsColumn ? this.GetSample(0, sampleIndex * numTags + i)
                        : this.GetSample(sampleIndex * numTags + i, 0);
                    DNASample curDNASample = curSample as DNASample;
                    if (templateDNASample.SampleType == eDNASampleType.NTC)
                    {
                        curDNASample.SampleType = eDNASampleType.NTC;
                        curDNASample.Name = templateDNASample.Name;
                    }
                    else
                    {
                        curDNASample.Name = templateNames[numTags - 1 - i];
                        // correct NTC sample name with its sample type; sometimes missing NTC flag
                        if (curDNASample.Name.ToUpper() == "NTC")
                        {
                            curDNASample.SampleType = eDNASampleType.NTC;
                        }
                    }
                }
            }

            // handle the reagent mix
            int[] OrgAssayMapping = this.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMapping;
            // Integer division gives the assays per tag, so 48 assays and 4 tags give 12. The
            // reagent axis gets that many chambers, with a one-based mapping of 1 to n.
            int numOfAssayPerTag = this.ChipAssaysIterator.NumberOfAssays / numTags;
            if (bAssayAsColumn)
            {
                this.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y = numOfAssayPerTag;
            }
            else
            {
                this.chipDefinition.CamberInformation.NumOfChambersPerBlock.X = numOfAssayPerTag;
            }
            this.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMapping = new int[numOfAssayPerTag];
            // we are just using the order of Tags as a mapping for reagent Layout
            for (int i = 0; i < numOfAssayPerTag; ++i)
            {
                this.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMapping[i]
                    = i + 1;
            }

            // Reagent wells are divided by the tag count. If the columns no longer divide the
            // wells evenly, the column count becomes the largest divisor of the wells from 8 down
            // to 1. Example: 24 wells over 4 tags leave 6, 6 % 12 ≠ 0 for 12 columns, so the
            // columns become 6. Since 1 always divides, a value is always found.
            this.chipDefinition.reagentContainer.iNumberOfWells /= numTags;
            if (this.chipDefinition.reagentContainer.iNumberOfWells % this.chipDefinition.reagentContainer.iNumberOfColumns != 0)
            {
                int greatestAlternative = -1;
                for (int i = 8; i > 0; --i)
                {
                    if (this.chipDefinition.reagentContainer.iNumberOfWells % i == 0)
                    {
                        greatestAlternative = i;
                        break;
                    }
                }
                this.chipDefinition.reagentContainer.iNumberOfColumns = greatestAlternative;
            }
            this.NewReagentContainer(eContainerType.FICC, eContainerFormat.SBS384);

            // Each new mix copies from the first original assay in group assayIndex, found through
            // FindFirstIndex. For SNP, the mix name is stored without its tag and both reagent
            // names are copied. Otherwise the first reagent's name is stored without its tag, and
            // its type is set to NRC when the name equals that enum text, or copied from the
            // reference reagent otherwise.
            for (int assayIndex = 0; assayIndex < numOfAssayPerTag; ++assayIndex)
            {
                ReagentMix curMix = bAssayAsColumn ? this.GetReagentMix(assayIndex, 0) : this.GetReagentMix(0, assayIndex);
                int indexInRef = FindFirstIndex(AssayLayout, assayIndex);
                ReagentMix refMix = bAssayAsColumn ? orgChipRun.GetReagentMix(indexInRef, 0) : orgChipRun.GetReagentMix(0, indexInRef);
                if (bSNP)
                {
                    curMix.Name = Pelmemex.VelnoRia.Common.Utilities.ExtractNameFromSingleTaggedName(refMix.Name);
                    curMix.ReagentArray[0].Name = refMix.ReagentArray[0].Name;
                    curMix.ReagentArray[1].Name = refMix.ReagentArray[1].Name;
                }
                else
                {
                    curMix.ReagentArray[0].Name = Pelmemex.VelnoRia.Common.Utilities.ExtractNameFromSingleTaggedName(refMix.ReagentArray[0].Name);
                    // misc for dye_Ref
                    if (curMix.ReagentArray[0].Name == eDetectorType.NRC.ToString())
                    {
                        curMix.ReagentArray[0].SetTypeByName(eDetectorType.NRC.ToString());
                    }
                    else
                    {
                        curMix.ReagentArray[0].SetTypeByName(refMix.ReagentArray[0].GetTypeName());
                    }
                }
            }

            return true;
        }

        private int FindFirstIndex(int[] AssayLayout, int newIndex)
        {
            // Returns the lowest position holding newIndex, or -1 when no position does.
            for (int i = 0; i < AssayLayout.Length; i++)
            {
                if (AssayLayout[i] == newIndex)
                {
                    return i;
                }
            }
            return -1;
        }

        private void CleanOutputDirectory(string szOutputDirectory, string outputDataDirectory)
        {
            // Deletes every file in the Data folder and then the folder itself, followed by
            // ChipRun.bml and ChipRun.Processed.bin. The output folder is removed only when
            // Directory.GetFiles finds no files left in it. Directory.Delete without the recursive
            // flag throws if a folder still holds subfolders.
            if (Directory.Exists(szOutputDirectory))
            {
                if (Directory.Exists(outputDataDirectory))
                {
                    string[] inFiles = Directory.GetFiles(outputDataDirectory);
                    foreach (string inFile in inFiles)
                    {
                        File.Delete(inFile);
                    }

                    Directory.Delete(outputDataDirectory);
                }

                string newBmlPath = szOutputDirectory + "\\ChipRun.bml";
                if (File.Exists(newBmlPath))
                {
                    File.Delete(newBmlPath);
                }

                string newBinPath = szOutputDirectory + "\\ChipRun.Processed.bin";
                if (File.Exists(newBinPath))
                {
                    File.Delete(newBinPath);
                }

                string[] outFiles = Directory.GetFiles(szOutputDirectory);
                if (outFiles.GetLength(0) == 0)
                {
                    Directory.Delete(szOutputDirectory);
                }
            }
        }

        /// <summary>
        /// Return the Application Type in human-readable form
        /// </summary>
        /// <param name="app_type"></param>
        public static string GetApplicationTypeName(VelnoRiaApplications app_type)
        {          
            // Six application types map to their name constants. Any other value, Unknown
            // included, gives the literal "Unknown".
            if (app_type == VelnoRiaApplications.GeneExpression)
                return GeneExpressionAppName;
            else if (app_type == VelnoRiaApplications.SNP)
                return SNPAppName;
            else if (app_type == VelnoRiaApplications.DID)
                return DIDAppName;
            else if (app_type == VelnoRiaApplications.ImmunoMatrix)
                return ImmunoAssayAppName;
            else if (app_type == VelnoRiaApplications.MeltingCurve)
                return MeltingCurveAppName;
            else if (app_type == VelnoRiaApplications.ThermalOnly)
                return ThermalOnlyName;
            else
                return "Unknown";
        }
        #endregion Public Properties / Methods
    }
}
