/*
 * Builds, from a chip run's chamber layout and camera rotation, a two-level walk over chamber grid
 * positions: an outer list with one entry per assay and, inside each entry, the chamber Point for
 * every sample. ChipIteratorBase holds the shared chip run and the rotation-adjusted grid size. It
 * converts image indices into unrotated indices and then, through the per-block mapping tables,
 * into zero-based inlet indices. ChipAssaysIterator fills each assay entry twice, once in chamber
 * order and once re-sorted by inlet index, and both classes choose which list to expose from their
 * Ordering property at the moment of access. The grid size must be set before any unrotated-index
 * conversion, so the constructor computes dimensions first and builds the lists second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Holds one assay's chamber positions as two parallel lists with the same Points in different
    /// orders; the indexer and the enumerator read whichever list Ordering selects, so changing
    /// Ordering between reads changes what later reads return.
    /// </summary>
    public class AssayChambersIterator : IEnumerable
    {
        private ChipIteratorOrdering ordering;

        /// <summary>
        /// Zero-based inlet index of this assay; ChipAssaysIterator uses it to place this entry at
        /// that position in its inlet-ordered list.
        /// </summary>
        public int AssayInletIndex { get; set; }
        public List<Point> ChamberLocations { get; set; }
        /// <summary>
        /// Same Points as ChamberLocations, re-sorted so that position k holds the chamber whose
        /// sample inlet index is k.
        /// </summary>
        public List<Point> ChamberLocationsByInletOrder { get; set; }

        public ChipIteratorOrdering Ordering
        {
            get { return ordering; }
            set { ordering = value; }
        }

        public Point this[int i]
        {
            get
            {
                List<Point> listLocations = null;

                if (Ordering == ChipIteratorOrdering.ChamberOrder)
                {
                    listLocations = ChamberLocations;
                }
                else
                {
                    listLocations = ChamberLocationsByInletOrder;
                }

                // Valid indices run from 0 to Count-1; anything else raises a plain Exception
                // rather than ArgumentOutOfRangeException.
                if (i < 0 || i > listLocations.Count - 1)
                {
                    throw new Exception(
                        "Index out of bound in ChipAssaysIterator indexer.");
                }

                return listLocations[i];
            }
        }

        /// <summary>
        /// Because this is an iterator block, the list is chosen when enumeration first advances,
        /// not when GetEnumerator is called.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            List<Point> locations;

            if (Ordering == ChipIteratorOrdering.ChamberOrder)
            {
                locations = ChamberLocations;
            }
            else
            {
                locations = ChamberLocationsByInletOrder;
            }

            foreach (Point location in locations)
            {
                yield return location;
            }
        }

        public void ResetOrdering()
        {
            Ordering = ChipIteratorOrdering.ChamberOrder;
        }
    }

    /// <summary>
    /// Shared state and index arithmetic for the chip iterators; GetEnumerator returns null here,
    /// and subclasses supply the real enumerator.
    /// </summary>
    public class ChipIteratorBase : IEnumerable
    {
        protected ChipRun chipRun;
        /// <summary>
        /// Grid size in chambers as seen in the image (X is width, Y is height); it stays (0,0)
        /// until SetChamberDimensions runs, and the unrotated-index conversions mirror indices
        /// against it.
        /// </summary>
        protected Point chamberDimensions = Point.Empty;
        protected ChipIteratorOrdering ordering;

        public ChipIteratorOrdering Ordering
        {
            get { return ordering; }
            set { ordering = value; }
        }

        public void ResetOrdering()
        {
            Ordering = ChipIteratorOrdering.ChamberOrder;
        }

        public virtual IEnumerator GetEnumerator()
        {
            return null;
        }

        /// <summary>
        /// Multiplies chambers per block by blocks on each axis, then swaps the axes for a
        /// quarter-turn camera; for example, 12 chambers per block across 2 blocks wide and 8 down
        /// 1 block gives (24, 8), or (8, 24) at 90 or 270 degrees.
        /// </summary>
        protected void SetChamberDimensions()
        {
            ChipDefinition.ChamberInfo chamberInfo = chipRun.chipDefinition.CamberInformation;
            int imageWidthInChambers =
                            chamberInfo.NumOfChambersPerBlock.X * chamberInfo.NumOfBlocks.X;
            int imageHeightInChambers =
                            chamberInfo.NumOfChambersPerBlock.Y * chamberInfo.NumOfBlocks.Y;
            bool iscameraRotated90Or270Degrees = IsCameraRotated90or270Degrees();
            chamberDimensions = iscameraRotated90Or270Degrees
                                ? new Point(imageHeightInChambers, imageWidthInChambers)
                                : new Point(imageWidthInChambers, imageHeightInChambers);
        }

        public bool IsCameraRotated90or270Degrees()
        {
            int rotation = GetCameraRotation();
            return rotation == 90 || rotation == 270;
        }

        /// <summary>
        /// Rounds the camera rotation to a whole degree by adding 0.5 and truncating, so 89.6
        /// becomes 90 and 270.4 becomes 270; it throws when the run has no camera.
        /// </summary>
        protected int GetCameraRotation()
        {
            if (chipRun.CCDCamera == null)
            {
                throw new Exception(
                    "Camera is null in ChipAssaysIterator.GetCameraRotation() method.");
            }

            int rotation = (int)(chipRun.CCDCamera.ImageRotationRelatedToChipDefinition + 0.5);

            return rotation;
        }

        /// <summary>
        /// Converts the image index to its unrotated position and then reads the block's reagent
        /// mapping, whose entries are one-based, so each result is reduced by 1.
        /// </summary>
        protected int GetAssayInletIndex(int assayImageIndex)
        {
            int indexAssayUnrotated = GetAssayUnrotatedIndex(assayImageIndex);

            int assayInletIndex = 1;
            ChipDefinition.ChamberInfo chamberInfo = chipRun.chipDefinition.CamberInformation;
            // With several blocks across, the block is chosen by dividing by the chambers per
            // block in X, and the index is reduced to its position inside that block; for example,
            // 12 per block and index 15 give block 1, position 3, result mapping[3] - 1.
            if (chamberInfo.NumOfBlocks.X > 1)
            {
                int blockIndex = indexAssayUnrotated / chamberInfo.NumOfChambersPerBlock.X;
                ChipDefinition.ChamberInfo.BlockInfo[] blockInfoArray = chipRun.chipDefinition.CamberInformation.BlockInfoArray;
                int[] reagentToChamberMapping = blockInfoArray[blockIndex].ReagentToChamberMapping;
                if (indexAssayUnrotated > chamberInfo.NumOfChambersPerBlock.X - 1)
                {
                    indexAssayUnrotated %= chamberInfo.NumOfChambersPerBlock.X;
                }
                assayInletIndex = reagentToChamberMapping[indexAssayUnrotated] - 1;
            }
            else
            {
                int[] reagentToChamberMapping =
                    chipRun.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMapping;
                assayInletIndex = reagentToChamberMapping[indexAssayUnrotated] - 1;
            }

            return assayInletIndex;
        }

        /// <summary>
        /// Undoes the camera rotation for an assay index: at 0 degrees the index is unchanged, and
        /// each other quarter turn either keeps it or mirrors it as size - index - 1. Any other
        /// rotation leaves -1.
        /// </summary>
        protected int GetAssayUnrotatedIndex(int assayImageIndex)
        {
            int indexAssayUnrotated = -1;
            int rotation = GetCameraRotation();
            ChipDefinition.ChamberInfo chamberInfo =
                chipRun.chipDefinition.CamberInformation;
            // The mapping method of block 0 decides the axis for the whole chip; for example,
            // MatrixColumn at 180 degrees with a width of 24 maps index 0 to 23.
            if (chamberInfo.BlockInfoArray[0].ReagentToChamberMappingMethod ==
                ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                if (rotation == 0)
                {
                    indexAssayUnrotated = assayImageIndex;
                }
                else if (rotation == 180)
                {
                    indexAssayUnrotated = chamberDimensions.X - assayImageIndex - 1;
                }
                else if (rotation == 90)
                {
                    indexAssayUnrotated = assayImageIndex;
                }
                else if (rotation == 270)
                {
                    indexAssayUnrotated = chamberDimensions.Y - assayImageIndex - 1;
                }
            }
            else
            {
                if (rotation == 0)
                {
                    indexAssayUnrotated = assayImageIndex;
                }
                else if (rotation == 180)
                {
                    indexAssayUnrotated = chamberDimensions.Y - assayImageIndex - 1;
                }
                else if (rotation == 90)
                {
                    indexAssayUnrotated = chamberDimensions.X - assayImageIndex - 1;
                }
                else if (rotation == 270)
                {
                    indexAssayUnrotated = assayImageIndex;
                }
            }

            return indexAssayUnrotated;
        }

        /// <summary>
        /// Sample counterpart of GetAssayInletIndex; here blocks are sized by chambers per block in
        /// Y, and mapping entries are also one-based.
        /// </summary>
        protected int GetSampleInletIndex(int sampleImageIndex)
        {
            int indexSampleUnrotated = GetSampleUnrotatedIndex(sampleImageIndex);

            ChipDefinition.ChamberInfo chamberInfo = chipRun.chipDefinition.CamberInformation;
            int sampleInletIndex = -1;

            if (chamberInfo.NumOfBlocks.X > 1)
            {
                int blockIndex = indexSampleUnrotated / chamberInfo.NumOfChambersPerBlock.Y;
                // When assays run as rows, block numbering is reversed; with 2 blocks a computed
                // block 0 becomes 1, and 1 becomes 0.
                if (!IsAssayAsColumn())
                {
                    blockIndex = chamberInfo.NumOfBlocks.X - blockIndex - 1;
                }
                ChipDefinition.ChamberInfo.BlockInfo[] blockInfoArray = chipRun.chipDefinition.CamberInformation.BlockInfoArray;
                int[] sampleToChamberMapping = blockInfoArray[blockIndex].SampeToChamberMapping;
                indexSampleUnrotated %= chamberInfo.NumOfChambersPerBlock.Y;
                sampleInletIndex = sampleToChamberMapping[indexSampleUnrotated] - 1;
            }
            else
            {
                int[] sampleToChamberMapping =
                    chipRun.chipDefinition.CamberInformation.BlockInfoArray[0].SampeToChamberMapping;
                sampleInletIndex = sampleToChamberMapping[indexSampleUnrotated] - 1;
            }

            return sampleInletIndex;
        }

        protected int GetSampleUnrotatedIndex(int sampleImageIndex)
        {
            int indexSampleUnrotated = -1;
            int rotation = GetCameraRotation();

            // The branch follows block 0's reagent mapping method, as in the assay conversion, but
            // the axis used for each rotation is swapped between the two branches.
            if (chipRun.chipDefinition.CamberInformation.BlockInfoArray[0].
                                ReagentToChamberMappingMethod ==
                ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                if (rotation == 0)
                {
                    indexSampleUnrotated = sampleImageIndex;
                }
                else if (rotation == 180)
                {
                    indexSampleUnrotated = chamberDimensions.Y - sampleImageIndex - 1;
                }
                else if (rotation == 90)
                {
                    indexSampleUnrotated = chamberDimensions.X - sampleImageIndex - 1;
                }
                else if (rotation == 270)
                {
                    indexSampleUnrotated = sampleImageIndex;
                }
            }
            else
            {
                if (rotation == 0)
                {
                    indexSampleUnrotated = sampleImageIndex;
                }
                else if (rotation == 180)
                {
                    indexSampleUnrotated = chamberDimensions.X - sampleImageIndex - 1;
                }
                else if (rotation == 90)
                {
                    indexSampleUnrotated = sampleImageIndex;
                }
                else if (rotation == 270)
                {
                    indexSampleUnrotated = chamberDimensions.Y - sampleImageIndex - 1;
                }
            }

            return indexSampleUnrotated;
        }

        /// <summary>
        /// Counts along Y when assays are columns and along X otherwise.
        /// </summary>
        protected int GetNumberOfAssayChambersPerBlock()
        {
            ChipDefinition.ChamberInfo chamberInfo = chipRun.chipDefinition.CamberInformation;

            int chambersPerBlock = chamberInfo.NumOfChambersPerBlock.Y;
            if (!IsAssayAsColumn())
            {
                chambersPerBlock = chamberInfo.NumOfChambersPerBlock.X;
            }

            return chambersPerBlock;
        }

        /// <summary>
        /// Same rule as GetNumberOfAssayChambersPerBlock, decided by the sample mapping method.
        /// </summary>
        protected int GetNumberOfSampleChambersPerBlock()
        {
            ChipDefinition.ChamberInfo chamberInfo = chipRun.chipDefinition.CamberInformation;

            int chambersPerBlock = chamberInfo.NumOfChambersPerBlock.Y;
            if (!IsSampleAsColumn())
            {
                chambersPerBlock = chamberInfo.NumOfChambersPerBlock.X;
            }

            return chambersPerBlock;
        }

        /// <summary>
        /// A missing chip run counts as column layout; otherwise the result is true only when the
        /// reagent mapping method is MatrixColumn.
        /// </summary>
        protected bool IsAssayAsColumn()
        {
            if (chipRun == null)
                return true;

            if (chipRun.GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same rule as IsAssayAsColumn, applied to the sample mapping method.
        /// </summary>
        protected bool IsSampleAsColumn()
        {
            if (chipRun == null)
                return true;

            if (chipRun.GetSampleMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Top-level iterator that yields one AssayChambersIterator per assay, in chamber order or in
    /// assay inlet order, depending on Ordering.
    /// </summary>
    public class ChipAssaysIterator : ChipIteratorBase
    {
        private List<AssayChambersIterator> assayChambersIterators = new List<AssayChambersIterator>();
        /// <summary>
        /// Holds the same objects as assayChambersIterators, re-sorted so that position k holds the
        /// assay whose AssayInletIndex is k.
        /// </summary>
        private List<AssayChambersIterator> assayChambersIteratorsByInletOrder = new List<AssayChambersIterator>();

        public int NumberOfAssays { get; set; }
        public int NumberOfSamplesPerAssay { get; set; }

        public AssayChambersIterator this[int i]
        {
            get
            {
                List<AssayChambersIterator> listIterators = null;

                if (Ordering == ChipIteratorOrdering.ChamberOrder)
                {
                    listIterators = assayChambersIterators;
                }
                else
                {
                    listIterators = assayChambersIteratorsByInletOrder;
                }

                if (i < 0 || i > listIterators.Count - 1)
                {
                    throw new Exception(
                        "Index out of bound in ChipAssaysIterator indexer.");
                }

                return listIterators[i];
            }
        }

        /// <summary>
        /// chipRun has to be assigned before Initialize, because every helper reads it.
        /// </summary>
        public ChipAssaysIterator(ChipRun chipRun)
        {
            this.chipRun = chipRun;
            Initialize();
        }

        public override IEnumerator GetEnumerator()
        {
            List<AssayChambersIterator> assayChambersIterators = GetIterators();

            foreach (AssayChambersIterator iterator in assayChambersIterators)
            {
                yield return iterator;
            }
        }

        private List<AssayChambersIterator> GetIterators()
        {
            List<AssayChambersIterator> assayChambersIterators = null;

            if (Ordering == ChipIteratorOrdering.ChamberOrder)
            {
                assayChambersIterators = this.assayChambersIterators;
            }
            else
            {
                assayChambersIterators = assayChambersIteratorsByInletOrder;
            }

            return assayChambersIterators;
        }

        public new void ResetOrdering()
        {
            Ordering = ChipIteratorOrdering.ChamberOrder;
        }

        private void Initialize()
        {
            // Without a chip run or a camera, both lists stay empty and the counts stay 0; without
            // this check, GetCameraRotation would throw during setup.
            if (chipRun == null || chipRun.CCDCamera == null) return;

            SetDimensions();
            SetupChamberLocationsHierarchy();
        }

        private void SetDimensions()
        {
            // Assay count comes from the reagent container's wells, and sample count from the
            // sample container's wells.
            NumberOfAssays = chipRun.chipDefinition.reagentContainer.iNumberOfWells;
            NumberOfSamplesPerAssay = chipRun.chipDefinition.sampleContainer.iNumberOfWells;
            SetChamberDimensions();
        }

        /// <summary>
        /// The chamber-order entries, each with its AssayInletIndex set, must exist before the
        /// inlet-order list is built, because that list is filled by searching them.
        /// </summary>
        private void SetupChamberLocationsHierarchy()
        {
            // Setup assayChambersIterators;

            assayChambersIterators = new List<AssayChambersIterator>();
            for (int i = 0; i < NumberOfAssays; i++)
            {
                AssayChambersIterator assayChambersIterator = new AssayChambersIterator();
                SetAssayInletIndex(assayChambersIterator, i);
                SetSampleChamberLocationsPerAssay(assayChambersIterator, i);

                assayChambersIterators.Add(assayChambersIterator);
            }

            // Setup assayChambersIteratorByInletOrder

            SetupAssayChambersIteratorByInletOrder();
        }

        private void SetAssayInletIndex(
                    AssayChambersIterator assayChambersIterator, int assayImageIndex)
        {
            int assayInletIndex = GetAssayInletIndex(assayImageIndex);

            assayChambersIterator.AssayInletIndex = assayInletIndex;
        }

        /// <summary>
        /// The first pass builds chamber order and records the sample inlet index at each position
        /// j; the second pass, for each inlet index i, copies the location of the first j whose
        /// recorded inlet is i.
        /// </summary>
        private void SetSampleChamberLocationsPerAssay(
                    AssayChambersIterator assayChambersIterator, int assayImageIndex)
        {
            List<int> sampleInletOrders = new List<int>();

            // Generate ChamberLocations with ChamberOrder.

            assayChambersIterator.ChamberLocations = new List<Point>();
            for (int j = 0; j < NumberOfSamplesPerAssay; j++)
            {
                Point location = GenerateChamberLocation(assayImageIndex, j);
                assayChambersIterator.ChamberLocations.Add(location);

                // The sample inlet index depends only on j, so every assay gets the same inlet
                // order for its samples.
                int inletIndex = GetSampleInletIndex(j);
                sampleInletOrders.Add(inletIndex);
            }

            // Generate ChamberLocations with inlet order.

            assayChambersIterator.ChamberLocationsByInletOrder = new List<Point>();
            for (int i = 0; i < NumberOfSamplesPerAssay; i++)
            {
                Point location = GetChamberLocationsBySampleInletIndex(
                                assayChambersIterator, sampleInletOrders, i);
                assayChambersIterator.ChamberLocationsByInletOrder.Add(location);
            }
        }

        /// <summary>
        /// Returns a Point whose X is the column and Y the row; with assays as columns X is the
        /// assay index, and with assays as rows X is the sample index.
        /// </summary>
        private Point GenerateChamberLocation(int assayImageIndex, int sampleImageIndex)
        {
            int indexAssayUnrotated = -1;
            int indexSampleUnrotated = -1;
            ChipDefinition.ChamberInfo chamberInfo = chipRun.chipDefinition.CamberInformation;

            // For asymmetrical chip without extended wells.

            bool extendedWells = chipRun.IsConvertedMoreSampleChipRun();

            if (IsAssayAsColumn())
            {
                // Assay is a column.

                indexAssayUnrotated = assayImageIndex;
                indexSampleUnrotated = sampleImageIndex;

                // When there are more samples than the grid has rows, samples past the last row
                // wrap into the next block; for example, height 48, 96 samples and sample 50 give
                // Y = 2, with X shifted by one block's width.
                if (!extendedWells &&
                    NumberOfSamplesPerAssay > chamberDimensions.Y &&
                    sampleImageIndex > chamberDimensions.Y - 1)
                {
                    indexSampleUnrotated = sampleImageIndex % chamberDimensions.Y;

                    indexAssayUnrotated += IsCameraRotated90or270Degrees()
                                    ? chamberInfo.NumOfChambersPerBlock.Y
                                    : chamberInfo.NumOfChambersPerBlock.X;
                }
            }
            else
            {
                // Assay is a row.

                indexAssayUnrotated = sampleImageIndex;
                indexSampleUnrotated = assayImageIndex;

                // Row-layout version of the wrap: samples past the grid width wrap to X = sample %
                // width, and the row moves down by one block's height.
                if (!extendedWells &&
                    NumberOfSamplesPerAssay > chamberDimensions.X &&
                    sampleImageIndex > chamberDimensions.X - 1)
                {
                    indexAssayUnrotated = sampleImageIndex % chamberDimensions.X;

                    indexSampleUnrotated += IsCameraRotated90or270Degrees()
                                    ? chamberInfo.NumOfChambersPerBlock.X
                                    : chamberInfo.NumOfChambersPerBlock.Y;
                }
            }

            return new Point(indexAssayUnrotated, indexSampleUnrotated);
        }

        // Functions for asymmetrical chip without extended wells.

        private int GetBlockIndexForAsymmetricalChip(int assayImageIndex)
        {
            // Divides the unrotated assay index by the assay chambers per block; for example,
            // index 30 with 12 per block gives block 2.
            int indexAssayUnrotated = GetAssayUnrotatedIndex(assayImageIndex);

            int numberOfAssayChambersPerBlock =
                                    GetNumberOfAssayChambersPerBlock();

            int blockIndex = indexAssayUnrotated / numberOfAssayChambersPerBlock;

            return blockIndex;
        }

        /// <summary>
        /// Linear search for the first position whose recorded inlet index matches; when none
        /// matches, the counter ends at the list length and the ChamberLocations lookup throws.
        /// </summary>
        private Point GetChamberLocationsBySampleInletIndex(
            AssayChambersIterator assayChambersIterator,
            List<int> sampleInletOrders, int sampleInletIndex)
        {
            int indexChamberOrder = 0;
            foreach (int inletIndex in sampleInletOrders)
            {
                if (sampleInletIndex == inletIndex)
                {
                    break;
                }
                indexChamberOrder++;
            }

            return assayChambersIterator.ChamberLocations[indexChamberOrder];
        }

        /// <summary>
        /// Each inlet index from 0 to NumberOfAssays-1 takes the first assay entry carrying it; a
        /// missing index throws, and a duplicate entry after the first is never reached.
        /// </summary>
        private void SetupAssayChambersIteratorByInletOrder()
        {
            assayChambersIteratorsByInletOrder = new List<AssayChambersIterator>();
            for (int i = 0; i < NumberOfAssays; i++)
            {
                AssayChambersIterator foundIterator = null;

                foreach (AssayChambersIterator iterator in assayChambersIterators)
                {
                    if (iterator.AssayInletIndex == i)
                    {
                        foundIterator = iterator;
                        break;
                    }
                }

                if (foundIterator == null)
                {
                    throw new Exception(
                        "Can't find matched assay inlet index in ChipAssaysIterator.SetupChamberLocationsHierarchy() method.");
                }

                assayChambersIteratorsByInletOrder.Add(foundIterator);
            }
        }
    }
}
