/*
 * Resolves names, types, concentrations and reference names for the samples and reagents behind a
 * chamber image position (x, y) or an inlet, and builds padded default names such as "S07" or
 * "A005" from the inlet position when nothing is attached. On top of those lookups it searches the
 * chamber grid for chambers with matching reagent, sample and concentration, finds reference and
 * replicate chambers, maps an immuno-column well to its partner well, and exports or imports inlet
 * definitions as CSV blocks. Several methods switch the shared ChipAssaysIterator or
 * ChipSamplesIterator to ChamberOrder and put the previous ordering back before returning.
 * Reference lookups are cached in ht_srii and ht_rrii, which stay filled until
 * InitReferenceImageIndexHashTables sets them to null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

using Pelmemex.VelnoRia.DataModel.Dispensing;
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.Common;
using static Pelmemex.VelnoRia.GeneralOperation.CSVReaderWriter;

namespace Pelmemex.VelnoRia.DataModel
{
    public partial class ChipRun : Element, Pelmemex.VelnoRia.Common.IParameterStore
    {
        /// <summary>
        /// Gets the immuno column of the other well.
        /// THe well is on the same image, located in another column
        /// </summary>
        /// <param name="nCurrentWellIndex">Index of the current well.</param>
        /// <param name="nColumnIndex">Index of the column.</param>
        /// <param name="nRowIndex">Index of the row.</param>
        /// <returns>If false, then the container is not of ICEAF format, or incorrectly mapped</returns>
        public bool GetImmunoColumnOtherWellLocation(int nCurrentWellIndex, out int nColumnIndex, out int nRowIndex)
        {
            // The partner well's 1-based linear index comes from GetImmunoColumnOtherWellIndex.
            // This method only turns that index into a 1-based column and row, using the
            // container's indexing order.
            int nOtherWellIndex = this.GetImmunoColumnOtherWellIndex(nCurrentWellIndex);
            nColumnIndex = nRowIndex = -1;
            bool result = false;
            // Any index below 1, including the -1 failure value, leaves both outputs at -1 and
            // returns false.
            if (nOtherWellIndex >= 1)
            {
                if (this.ImmunoColumnsContainer.IndexedMethod == ContainerBase.eIndexedMethod.ColumnByColumn)
                {
                    // Column-by-column numbering fills each column down its rows first. With 8
                    // rows, index 11 gives column (10 / 8) + 1 = 2 and row (10 % 8) + 1 = 3.
                    nColumnIndex = (nOtherWellIndex - 1)/this.ImmunoColumnsContainer.iNumberOfRows + 1;
                    nRowIndex = (nOtherWellIndex - 1) % this.ImmunoColumnsContainer.iNumberOfRows + 1;
                }
                else
                {
                    // Row-by-row numbering fills each row across its columns first. With 12
                    // columns, index 11 gives column (10 % 12) + 1 = 11 and row (10 / 12) + 1 = 1.
                    nColumnIndex = (nOtherWellIndex - 1)%this.ImmunoColumnsContainer.iNumberOfColumns + 1;
                    nRowIndex = (nOtherWellIndex - 1)/this.ImmunoColumnsContainer.iNumberOfColumns + 1;
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Tries to get the index of the other well, if the container contains ICEAF.
        /// If the container is not iceac format, return -1
        /// </summary>
        /// <param name="nCurrentWellIndex">Index of the current well.</param>
        /// <returns>-1, if the container is not iceac format, or incorrectly mapped</returns>
        public int GetImmunoColumnOtherWellIndex(int nCurrentWellIndex)
        {
            // A missing container or an index below 1 returns -1 at once, before either branch is
            // tried.
            if (this.ImmunoColumnsContainer == null || nCurrentWellIndex < 1) return -1;
            // For FICC containers the well index is used directly as an inlet index, so no well
            // mapping is needed.
            if (this.ImmunoColumnsContainer.ContainerType == eContainerType.FICC)
            {
                return this.GetImmumoColumnOtherInletIndex(nCurrentWellIndex);
            }
            if (this.ImmunoColumnsContainer.ToChipContainerMapping != null)
            {
                int otherImageWellIndex = -1;
                // The image well is first mapped to its chip well through the container mapping.
                // That chip well's index is then treated as the inlet whose partner is looked up.
                ContainerWell otherWell = this.ImmunoColumnsContainer.ToChipContainerMapping.GetTargetWell(nCurrentWellIndex);
                otherImageWellIndex = otherWell.Index;
                int otherInletIndex = this.GetImmumoColumnOtherInletIndex(otherImageWellIndex);
                int otherWellIndex = -1;
                // The partner inlet is mapped back to a well index through the same mapping. When
                // the lookup fails the method falls through and returns -1.
                if (this.ImmunoColumnsContainer.ToChipContainerMapping.WellMapLookup(otherInletIndex, ref otherWellIndex))
                {
                    if (this.ImmunoColumnsContainer.IndexedMethod == ContainerBase.eIndexedMethod.ColumnByColumn)
                    {
                        otherWell = this.ImmunoColumnsContainer.ToChipContainerMapping.GetSourceWell(otherWellIndex);
                        // For column-by-column containers the index is rebuilt from the source
                        // well's column and row. For example, column 3, row 5 with 8 rows gives (3
                        // - 1) * 8 + 5 = 21.
                        otherWellIndex = (otherWell.ColumnIndex - 1)*this.ImmunoColumnsContainer.iNumberOfRows + otherWell.RowNumericIndex;
                    }
                    return otherWellIndex;
                }
            }
            return -1;
        }

        /// <summary>
        /// Gets the index of the other inlet.
        /// A a given inlet index, return the types of antibodies, and the index
        /// of same type of inlet in another column of wells
        /// </summary>
        /// <param name="nCurrentInletIndex">Index of the current well.</param>
        /// <returns>-1, if does not find other inlet index</returns>
        private int GetImmumoColumnOtherInletIndex(int nCurrentInletIndex)
        {
            // The inlet index is 1-based, so its type is read at position nCurrentInletIndex - 1.
            // The first loop then finds the inlet's rank among all inlets of the same type. The
            // rank counts inlets of that type up to and including the one whose block-0 chamber
            // mapping equals nCurrentInletIndex. If no such mapping exists, the rank ends at the
            // number of same-type inlets minus one.
            string antibodyType = this.chipDefinition.reagentContainer.ActualInletTypes[nCurrentInletIndex - 1];
            int inletRank = -1;
            int count;
            for (count = 0; count < this.chipDefinition.reagentContainer.ActualInletTypes.Length; count++)
            {
                if (this.chipDefinition.reagentContainer.ActualInletTypes[count] == antibodyType)
                {
                    inletRank++;
                    if (this.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMapping[count] == nCurrentInletIndex)
                    {
                        // we find it, so we know the inlet rank, and the type of antibody
                        break;
                    }
                }
            }
            // find the other inlet, same antibody, different column
            int otherInletRank = -1;
            // The second loop counts only inlets of a different type, whatever that type is, and
            // returns the chamber mapping of the one holding the same rank. For example, with
            // types [A, A, B, B], mapping [1, 2, 3, 4] and current inlet 2, the rank is 1 and the
            // result is mapping[3] = 4.
            for (int i = 0; i < this.chipDefinition.reagentContainer.ActualInletTypes.Length; i++)
            {
                if (this.chipDefinition.reagentContainer.ActualInletTypes[i] != antibodyType)
                {
                    otherInletRank++;
                    if (otherInletRank == inletRank)
                    {
                        // this is the inlet that we want
                        return this.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMapping[i];
                    }
                }
            }
            // Reached when there are fewer differing inlets than the rank needs.
            return -1;
        }

        /// <summary>
        /// Gets the sample name for the well (x, y).
        /// If one chamber is not attached with samples, return default names "S01" through "S48" att 48dy or
        /// "S001 through "S192" at 192dy.
        /// </summary>
        /// <param name="x">The x for the well</param>
        /// <param name="y">The y for the well</param>
        /// <returns>The sample name for the well (x, y)</returns>
        public string GetSampleName(int x, int y)
        {
            string sname;
            // An attached sample's name always wins. Otherwise a default name is built from the
            // chamber's inlet position.
            Sample s = this.GetSample(x, y);
            if (s != null)
            {
                sname = s.Name;
            }
            else
            {
                // check if this is a blank well
                int inlet_index;
                int inlet_number;
                // The sample default uses inlet_index, while the reagent defaults in
                // GetReagentName and GetReagentMixName use inlet_number.
                if (ChamberImageIndexToInletIndex(x, y, null, out inlet_index, out inlet_number))
                {
                    // we construct the default sample name base on the well position
                    if (this.chipDefinition.sampleContainer.iNumberOfWells >= 100)
                    {
                        // Sample containers with 100 or more wells get three digits, so inlet 7
                        // becomes "S007" rather than "S07".
                        sname = "S" + inlet_index.ToString("000");
                    }
                    else
                    {
                        sname = "S" + inlet_index.ToString("00");
                    }
                }
                else
                {
                    // it can not be, but
                    if (this.chipDefinition.sampleContainer.iNumberOfWells >= 100)
                    {
                        // When the chamber has no inlet, the name falls back to "R" plus the
                        // 1-based image row. For example, y = 4 gives "R05" below 100 wells.
                        sname = "R" + (y + 1).ToString("000");
                    }
                    else
                    {
                        sname = "R" + (y + 1).ToString("00");
                    }
                }
            }
            return sname;
        }

        /// <summary>
        /// Gets the sample name for the inlet.
        /// If one chamber is not attached with samples, return default names "S01" through "S48" att 48dy or
        /// "S001 through "S192" at 192dy.
        /// </summary>
        /// <param name="inlet_Index"></param>
        /// <returns></returns>
        public string GetSampleName(int inlet_Index)
        {
            string sname;
            // The inlet-based overload has no row fallback. Without a sample it always pads the
            // given inlet index, so inlet 12 gives "S12" or "S012".
            Sample s = this.GetSampleByInlet(inlet_Index);
            if (s != null)
            {
                sname = s.Name;
            }
            else
            {
                if (this.chipDefinition.sampleContainer.iNumberOfWells >= 100)
                {
                    sname = "S" + inlet_Index.ToString("000");
                }
                else
                {
                    sname = "S" + inlet_Index.ToString("00");
                }
            }
            return sname;
        }

        /// <summary>
        /// Gets the type of the sample name for the well (x, y).
        /// </summary>
        /// <param name="x">The x for the well</param>
        /// <param name="y">The y for the well</param>
        /// <returns></returns>
        public string GetSampleTypeName(int x, int y)
        {
            Sample s = this.GetSample(x, y);
            // Chambers without a sample report the type name "Unknown".
            return s == null ? "Unknown" : s.GetTypeName();
        }

        /// <summary>
        /// Gets the type of the sample name for the inlet.
        /// </summary>
        /// <param name="inlet_Index"></param>
        /// <returns></returns>
        public string GetSampleTypeName(int inlet_Index)
        {
            Sample s = this.GetSampleByInlet(inlet_Index);
            return s == null ? "Unknown" : s.GetTypeName();
        }

        /// <summary>
        /// Gets the relative concentration of the sample for the well (x, y).
        /// </summary>
        /// <param name="x">The x for the well.</param>
        /// <param name="y">The y for the well.</param>
        /// <returns></returns>
        public double GetSampleRelativeConc(int x, int y)
        {
            Sample s = this.GetSample(x, y);
            // Chambers without a sample report a relative concentration of 1.0.
            // GetMatchedChamberLocations compares against this value, so a request for
            // concentration 1.0 can match empty chambers.
            return s == null ? 1.0 : s.GetRelativeConcentration();
        }

        /// <summary>
        /// Gets the name of the sample reference for the well (x, y).
        /// </summary>
        /// <param name="x">The x for the well.</param>
        /// <param name="y">The y for the well.</param>
        /// <returns></returns>
        public string GetSampleReferenceName(int x, int y)
        {
            Sample s = this.GetSample(x, y);
            // The result is never null. A missing sample or a missing CompareRefToID both give an
            // empty string.
            return s != null ? (s.CompareRefToID != null ? s.CompareRefToID : string.Empty) : string.Empty;
        }

        /// <summary>
        /// Samples the contain reference.
        /// </summary>
        /// <returns></returns>
        public bool SampleContainReference()
        {
            // The scan runs over every row and column of this.sampleContainer. The loops are
            // 0-based, but the container is queried with 1-based (column, row) pairs.
            if (this.sampleContainer == null)
            {
                return false;
            }
            for (int i = 0; i < this.sampleContainer.iNumberOfRows; i++)
                for (int j = 0; j < this.sampleContainer.iNumberOfColumns; j++)
                {
                    // if the well was used.
                    if (this.sampleContainer.IsWellUsed(j + 1, i + 1))
                    {
                        Sample s = this.sampleContainer.GetSample(j + 1, i + 1);
                        // A used well whose sample has a non-empty CompareRefToID ends the scan
                        // with true.
                        if (s != null && s.CompareRefToID != null && s.CompareRefToID.Length >= 1)
                        {
                            // find one
                            return true;
                        }
                    }
                }
            // nothing is found
            return false;
        }

        /// <summary>
        /// Samples the contain control.
        /// </summary>
        /// <returns></returns>
        public bool SampleContainControl()
        {
            if (this.sampleContainer == null)
            {
                return false;
            }
            for (int i = 0; i < this.sampleContainer.iNumberOfRows; i++)
                for (int j = 0; j < this.sampleContainer.iNumberOfColumns; j++)
                {
                    // if the well was used.
                    if (this.sampleContainer.IsWellUsed(j + 1, i + 1))
                    {
                        // Samples that are not DNASample become null through the "as" cast and are
                        // skipped.
                        DNASample s = this.sampleContainer.GetSample(j + 1, i + 1) as DNASample;
                        if (s != null && s.SampleType == eDNASampleType.Control)
                        {
                            // find one
                            return true;
                        }
                    }
                }
            // nothing is found
            return false;
        }

        /// <summary>
        /// Samples the contain standards.
        /// </summary>
        /// <returns></returns>
        public bool SampleContainStandards()
        {
            if (this.sampleContainer == null)
            {
                return false;
            }
            for (int i = 0; i < this.sampleContainer.iNumberOfRows; i++)
                for (int j = 0; j < this.sampleContainer.iNumberOfColumns; j++)
                {
                    // if the well was used.
                    if (this.sampleContainer.IsWellUsed(j + 1, i + 1))
                    {
                        DNASample s = this.sampleContainer.GetSample(j + 1, i + 1) as DNASample;
                        // Only DNASample entries typed Standard count; the loop is otherwise the
                        // same as the control scan.
                        if (s != null && s.SampleType == eDNASampleType.Standard)
                        {
                            // find one
                            return true;
                        }
                    }
                }
            // nothing is found
            return false;
        }

        public ChipDefinition.ChamberInfo.eMappingMethod GetReagentMappingMethod()
        {
            // MatrixRow is returned when the chip definition or the camera is missing. Otherwise
            // block 0's reagent mapping method is used.
            ChipDefinition.ChamberInfo.eMappingMethod mm = ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow;
            if (this.chipDefinition != null && this.CCDCamera != null)
            {
                mm = this.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod;
                // if a given image camera are rotated by 90 degress, we need to rotate the method as well
                if (this.CCDCamera.IsDirectionRotatedBy90Degrees)
                {
                    // Only the MatrixColumn and MatrixRow values are swapped for a rotated camera;
                    // any other method is returned unchanged.
                    if (mm == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
                        mm = ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow;
                    else if (mm == ChipDefinition.ChamberInfo.eMappingMethod.MatrixRow)
                        mm = ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn;
                }
            }
            return mm;
        }

        /// <summary>
        /// The index is printed as passed, with prefix "A" when requested. Unlike
        /// GetReagentImageIndexName, no 1 is added, so ri_index 5 becomes "A05", or "A005" at 100
        /// or more reagent wells.
        /// </summary>
        public string GetReagentInletIndexName(int ri_index, bool withPreFix)
        {
            // ri_index is 0-bassed
            string s_mm = "";
            if (withPreFix)
                s_mm = "A";

            string szImageName = "";
            // detect 48dy or 192dy displays
            if (this.chipDefinition.reagentContainer.iNumberOfWells >= 100)
            {
                szImageName = s_mm + (ri_index).ToString("000");
            }
            else
            {
                szImageName = s_mm + (ri_index).ToString("00");
            }

            return szImageName;
        }

        public string GetReagentImageIndexName(int ri_index, bool withPreFix)
        {
            // ri_index is 0-bassed
            // we need 1-bassed in the name, however
            string s_mm = "";
            if (withPreFix)
            {
                // The prefix follows the camera-adjusted mapping method: "C" when reagents run
                // along image columns and "R" otherwise.
                if (this.GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
                    s_mm = "C";
                else // camera space, does not need to be changed
                    s_mm = "R";
            }

            // The index is first passed through GetRotatedReagentImageIndex, and one is added only
            // afterwards. For example, a rotated index of 0 prints as "C01" or "R01", or with
            // three digits at 100 or more reagent wells.
            ri_index = GetRotatedReagentImageIndex(ri_index);

            string szWellName = "";
            // detect 48dy or 192dy displays
            if (this.chipDefinition.reagentContainer.iNumberOfWells >= 100)
            {
                szWellName = s_mm + (ri_index + 1).ToString("000"); // 1-bassed
            }
            else
            {
                szWellName = s_mm + (ri_index + 1).ToString("00"); // 1-bassed
            }

            return szWellName;
        }

        public List<Point> GetMatchedChamberLocations(string probeTypeName, string reagentName, string sampleName, double sampleConcentration)
        {
            // Returns null, not an empty list, when the chip definition lacks reagent or sample
            // wells. An empty list means the containers exist but nothing matched.
            int num_reagents = 0;
            if ((this.chipDefinition != null) && (this.chipDefinition.reagentContainer != null))
                num_reagents = this.chipDefinition.reagentContainer.iNumberOfWells;
            if (num_reagents < 1)
                return null;

            int num_samples = 0;
            if ((this.chipDefinition != null) && (this.chipDefinition.sampleContainer != null))
                num_samples = this.chipDefinition.sampleContainer.iNumberOfWells;
            if (num_samples < 1)
                return null;

            // Concentrations are compared within 1e-12 instead of with ==, so values that differ
            // only by rounding still match.
            double epsilon = 1.0E-12;
            
            List<Point> matchedLocations = new List<Point>();
            // The shared assay iterator is walked in chamber order. Its previous ordering is saved
            // here and put back after the loop.
            ChipIteratorOrdering last_ordering = this.ChipAssaysIterator.Ordering;
            this.ChipAssaysIterator.Ordering = ChipIteratorOrdering.ChamberOrder;
            foreach (AssayChambersIterator ai in this.ChipAssaysIterator)
            {
                foreach (Point p in ai)
                {
                    int x = p.X;
                    int y = p.Y;
                    string r = this.GetReagentName(x, y, probeTypeName);
                    string s = this.GetSampleName(x, y);
                    double c = this.GetSampleRelativeConc(x, y);
                    // The names compared include the generated default names. For example, a
                    // request for sample "S07" also matches chambers whose inlet 7 has no sample
                    // attached.
                    if ((reagentName == r) && (sampleName == s) && (Math.Abs(sampleConcentration - c) < epsilon))
                        matchedLocations.Add(p);
                }
            }
            this.ChipAssaysIterator.Ordering = last_ordering;
            return matchedLocations;
        }

        public List<int> GetIndicesOfReagent(string GivenReagentName, string probeTypeName)
        {
            int num_reagents = 0;
            if ((this.chipDefinition != null) && (this.chipDefinition.reagentContainer != null))
                num_reagents = this.chipDefinition.reagentContainer.iNumberOfWells;
            if (num_reagents < 1)
                return null;

            List<int> indices = new List<int>();
            // With column mapping, reagent i is read from the top image row at (i, 0); otherwise
            // it is read down the first column at (0, i). The returned indices are 0-based
            // positions along that edge.
            if (GetReagentMappingMethod() == ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn)
            {
                for (int i = 0; i < num_reagents; ++i)
                {
                    string ReagentName = this.GetReagentName(i, 0, probeTypeName);
                    if (ReagentName == GivenReagentName)
                        indices.Add(i);
                }
            }
            else
            {
                for (int i = 0; i < num_reagents; ++i)
                {
                    string ReagentName = this.GetReagentName(0, i, probeTypeName);
                    if (ReagentName == GivenReagentName)
                        indices.Add(i);
                }
            }
            
            return indices;
        }

        public List<string> GetReagentNames(string probeTypeName)
        {
            int num_reagents = 0;
            if ((this.chipDefinition != null) && (this.chipDefinition.reagentContainer != null))
                num_reagents = this.chipDefinition.reagentContainer.iNumberOfWells;
            if (num_reagents < 1)
                return null;

            List<string> AllReagentNames = new List<string>();
            ChipIteratorOrdering last_ordering = this.ChipAssaysIterator.Ordering;
            // Each assay is represented by its first chamber's reagent name. Names are kept once,
            // in the order they are first met in chamber order.
            this.ChipAssaysIterator.Ordering = ChipIteratorOrdering.ChamberOrder;
            foreach (AssayChambersIterator ai in this.ChipAssaysIterator)
            {
                string s = this.GetReagentName(ai[0].X, ai[0].Y, probeTypeName);
                if (AllReagentNames.Contains(s) == false)
                    AllReagentNames.Add(s);
            }
            this.ChipAssaysIterator.Ordering = last_ordering;
            return AllReagentNames;
        }

        public bool GetNextReagentChamberPosition(int x0, int y0, string szReagentName, string szProbeTypeName, out int next_x, out int next_y)
        {
            // The 48 values are placeholders; the output call overwrites them. If the grid size
            // cannot be read, both outputs stay -1 and the method returns false.
            int numRows = 48, numColumns = 48;
            next_x = next_y = -1;
            if (GetImageChamberNumberRowsAndColumns(out numRows, out numColumns) == false)
                return false;

            // A negative start coordinate means start at (0, 0). Otherwise the search begins one
            // chamber past (x0, y0), wrapping to the next row. For example, (47, 2) on a 48-column
            // grid resumes at (0, 3).
            if ((x0 < 0) || (y0 < 0))
            {
                x0 = y0 = 0;
            }
            else
            {
                x0 += 1;
                if (x0 >= numColumns)
                {
                    x0 = 0;
                    y0 += 1;
                }
            }

            // The scan is row-major, and only the starting row begins part way along.
            for (int y = y0; y < numRows; ++y)
            {
                int x_start = 0;
                if (y == y0)
                    x_start = x0;

                for (int x = x_start; x < numColumns; ++x)
                {
                    string s = this.GetReagentName(x, y, szProbeTypeName);
                    // Two names match when they are equal or when both are null or empty, so a
                    // request for an empty name finds chambers without a reagent name.
                    if ((s == szReagentName) || (string.IsNullOrEmpty(s) && string.IsNullOrEmpty(szReagentName)))
                    {
                        next_x = x;
                        next_y = y;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the name of the reagent for the well (x, y).
        /// If one chamber is not attached with samples, return default names "A01" through "A48" att 48dy or
        /// "A001 through "A192" at 192dy.
        /// </summary>
        /// <param name="x">The x for the well.</param>
        /// <param name="y">The y for the well.</param>
        /// <param name="probeTypeName">The probe type name.</param>
        /// <returns></returns>
        public string GetReagentName(int x, int y, string probeTypeName)
        {
            string rname;
            // An attached reagent for the probe type wins. Otherwise the default "A" name uses the
            // inlet_number from the chamber mapping.
            Reagent r = this.GetReagent(x, y, probeTypeName);
            if (r != null)
            {
                rname = r.Name;
            }
            else
            {
                // check if this is a blank well
                int inlet_index;
                int inlet_number;
                if (ChamberImageIndexToInletIndex(x, y, null, out inlet_index, out inlet_number))
                {
                    // we construct the default sample name base on the well position
                    if (this.chipDefinition.reagentContainer.iNumberOfWells >= 100)
                    {
                        // At 100 or more reagent wells, inlet number 9 gives "A009"; below that it
                        // gives "A09".
                        rname = "A" + inlet_number.ToString("000");
                    }
                    else
                    {
                        rname = "A" + inlet_number.ToString("00");
                    }

                }
                else
                {
                    // it can not be, but
                    if (this.chipDefinition.reagentContainer.iNumberOfWells >= 100)
                    {
                        // Chambers without an inlet fall back to "C" plus the 1-based image row,
                        // for example "C05" for y = 4.
                        rname = "C" + (y + 1).ToString("000");
                    }
                    else
                    {
                        rname = "C" + (y + 1).ToString("00");
                    }
                }

            }
            return rname;
        }

        public string GetReagentMixName(int x, int y)
        {
            string rname;
            // Uses the same naming rules as GetReagentName, but looks up the reagent mix, so no
            // probe type is needed.
            ReagentMix r = this.GetReagentMix(x, y);
            if (r != null)
            {
                rname = r.Name;
            }
            else
            {
                // check if this is a blank well
                int inlet_index;
                int inlet_number;
                if (ChamberImageIndexToInletIndex(x, y, null, out inlet_index, out inlet_number))
                {
                    // we construct the default sample name base on the well position
                    if (this.chipDefinition.reagentContainer.iNumberOfWells >= 100)
                    {
                        rname = "A" + inlet_number.ToString("000");
                    }
                    else
                    {
                        rname = "A" + inlet_number.ToString("00");
                    }
                }
                else
                {
                    // it can not be, but
                    if (this.chipDefinition.reagentContainer.iNumberOfWells >= 100)
                    {
                        rname = "C" + (y + 1).ToString("000");
                    }
                    else
                    {
                        rname = "C" + (y + 1).ToString("00");
                    }
                }

            }
            return rname;
        }

        /// <summary>
        /// Gets the name of the reagent reference for the well (x, y).
        /// </summary>
        /// <param name="x">The x for the well.</param>
        /// <param name="y">The y for the well.</param>
        /// <returns></returns>
        public string GetReagentReferenceName(int x, int y, string probeTypeName)
        {
            Reagent r = this.GetReagent(x, y, probeTypeName);
            // The result is never null; a missing reagent or reference ID gives "".
            return r != null ? (r.CompareRefToID != null ? r.CompareRefToID : "") : "";
        }

        public string GetReagentNameByInletIndex(int inlet_index, string probeTypeName)
        {
            // The iterator is used in whatever ordering it currently has. The first assay with a
            // matching inlet index supplies its first chamber's reagent name, and "" is returned
            // when none matches.
            foreach (AssayChambersIterator ai in this.ChipAssaysIterator)
            {
                if (ai.AssayInletIndex == inlet_index)
                {
                    return this.GetReagentName(ai[0].X, ai[0].Y, probeTypeName);
                }
            }
            return "";
        }

        // get the reference image chamber index which shares the same reagent and referenced sample name
        public void InitReferenceImageIndexHashTables()
        {
            // Both reference caches are dropped. The next reference lookup creates an empty table
            // and fills it again as calls find results.
            this.ht_srii = null;
            this.ht_rrii = null;
        }

        public bool GetSampleReferenceImageIndexes(int x, int y, string probeTypeName, bool allReagentImageIndex, ref List<Point> referenceLocations)
        {
            // The reference sample name normally comes from the chamber's CompareRefToID. A
            // chamber that is itself a Reference DNASample uses its own name, so a reference finds
            // its own group.
            bool found = false;
            string curSampleReferenceName = this.GetSampleReferenceName(x, y);
            string curReagentName = this.GetReagentName(x, y, probeTypeName);
            DNASample s = this.GetSample(x, y) as DNASample;
            if ((s != null) && (s.SampleType == eDNASampleType.Reference))
                curSampleReferenceName = s.Name;
            string curReagentReferenceString = "";
            if ((curSampleReferenceName != null) && (curSampleReferenceName.Length > 0))
            {
                // The cache key joins probe type, reagent name, reference name and the assay scope
                // with "$:$". For example, "P$:$A01$:$S03$:$all".
                curReagentReferenceString = probeTypeName + "$:$" + curReagentName + "$:$" + curSampleReferenceName + "$:$" +
                    (allReagentImageIndex ? "all" : this.GetAssayIndexByChamberOrder(x, y).ToString());
                // Cached lists are stored and handed back by reference. A caller that adds to a
                // returned list therefore changes the cached entry.
                if (this.ht_srii == null)
                    this.ht_srii = new Hashtable();
                if (this.ht_srii[curReagentReferenceString] != null)
                {
                    // On a cache hit the caller's list is replaced, not appended to, and no search
                    // is done.
                    referenceLocations = (this.ht_srii[curReagentReferenceString] as List<Point>);
                    return true;
                }

                // all the assays, not the chambers
                int cur_assay_image_index = this.GetAssayIndexByChamberOrder(x, y);

                // all the samples, with the given name
                List<SampleChambersIterator> referenceSiteIterators = this.GetReferenceSampleChambersIterators(curSampleReferenceName);
                foreach (SampleChambersIterator si in referenceSiteIterators)
                {
                    foreach (Point p in si)
                    {
                        int nx = p.X;
                        int ny = p.Y;

                        // are we allowed to worry about this index?
                        if (allReagentImageIndex == false)
                        {
                            int assay_image_index = this.GetAssayIndexByChamberOrder(nx, ny);
                            if (assay_image_index != cur_assay_image_index)
                                continue;
                        }

                        // and is the target reagent
                        string nReagentName = this.GetReagentName(nx, ny, probeTypeName);
                        // Both reagent names must be non-empty and equal. Chambers without a
                        // reagent name never match, even against each other.
                        if ((String.IsNullOrEmpty(curReagentName) == false) &&
                            (String.IsNullOrEmpty(nReagentName) == false) &&
                            (curReagentName == nReagentName))
                        {
                            // Found chambers are appended to the caller's list. Anything already
                            // in it is stored in the cache as well.
                            referenceLocations.Add(p);
                            found = true;
                        }
                    }
                }
            }
            // Only successful searches are cached, so a miss is searched again on every call.
            if (found == true)
                this.ht_srii[curReagentReferenceString] = referenceLocations;
            return found;
        }

        private int GetAssayIndexByChamberOrder(int x, int y)
        {
            // Returns the 0-based position, in chamber order, of the first assay that contains (x,
            // y), or -1 when none does. The iterator's previous ordering is restored before
            // returning.
            int assay_image_index = -1;
            ChipIteratorOrdering last_ordering = this.ChipAssaysIterator.Ordering;
            this.ChipAssaysIterator.Ordering = ChipIteratorOrdering.ChamberOrder;
            int assayIndex = 0;
            foreach (AssayChambersIterator ai in this.ChipAssaysIterator)
            {
                foreach (Point p in ai)
                {
                    if ((p.X == x) && (p.Y == y))
                    {
                        assay_image_index = assayIndex;
                        break;
                    }
                }
                if (assay_image_index != -1)
                    break;
                ++assayIndex;
            }
            this.ChipAssaysIterator.Ordering = last_ordering;
            return assay_image_index;
        }

        private List<SampleChambersIterator> GetReferenceSampleChambersIterators(string sampleReferenceName)
        {
            List<SampleChambersIterator> iterators = new List<SampleChambersIterator>();
            // Iterates in the iterator's current ordering and compares the name of each sample's
            // first chamber only. Duplicate iterators are added once.
            foreach (SampleChambersIterator si in ChipSamplesIterator)
            {
                Point p = si[0];
                int nx = p.X;
                int ny = p.Y;
                string curSampleReferenceName = this.GetSampleName(nx, ny);
                if ((sampleReferenceName == curSampleReferenceName) && (iterators.Contains(si) == false))
                    iterators.Add(si);
            }
            return iterators;
        }

        public bool GetReagentReferenceImageIndexes(int x, int y, string probeTypeName, ref List<Point> referenceLocations)
        {
            bool found = false;
            // This mirrors the sample reference search with roles swapped. The reference reagent
            // comes from CompareRefToID, or a Reference detector uses its own name, and matches
            // must share the sample name.
            string curReagentReferenceName = this.GetReagentReferenceName(x, y, probeTypeName);
            string curSampleName = this.GetSampleName(x, y);
            Detector d = this.GetReagent(x, y, probeTypeName) as Detector;
            if ((d != null) && (d.detectorType == eDetectorType.Reference))
                curReagentReferenceName = d.Name;
            string curReagentReferenceString = "";
            if ((curReagentReferenceName != null) && (curReagentReferenceName.Length > 0))
            {
                // This key has no assay scope, so one entry covers the whole chip for a probe
                // type, sample and reference reagent.
                curReagentReferenceString = probeTypeName + "$:$" + curSampleName + "$:$" + curReagentReferenceName;
                if (this.ht_rrii == null)
                    this.ht_rrii = new Hashtable();
                if (this.ht_rrii[curReagentReferenceString] != null)
                {
                    referenceLocations = (this.ht_rrii[curReagentReferenceString] as List<Point>);
                    return true;
                }

                // Candidate assays are those whose first chamber's reagent name, default names
                // included, equals the reference reagent name.
                List<AssayChambersIterator> referenceAssayIterators = this.GetReferenceAssayChambersIterators(curReagentReferenceName, probeTypeName);
                foreach (AssayChambersIterator ri in referenceAssayIterators)
                {
                    foreach (Point p in ri)
                    {
                        int nx = p.X;
                        int ny = p.Y;

                        string nSampleName = this.GetSampleName(nx, ny);
                        // Both sample names must be non-empty and equal. Because GetSampleName
                        // returns defaults, chambers without a sample can still match by their
                        // default name.
                        if ((String.IsNullOrEmpty(curSampleName) == false) &&
                            (String.IsNullOrEmpty(nSampleName) == false) &&
                            (curSampleName == nSampleName))
                        {
                            referenceLocations.Add(p);
                            found = true;
                        }
                    }
                }
            }
            if (found == true)
                this.ht_rrii[curReagentReferenceString] = referenceLocations;
            return found;
        }

        private List<AssayChambersIterator> GetReferenceAssayChambersIterators(string assayReferenceName, string probeTypeName)
        {
            List<AssayChambersIterator> iterators = new List<AssayChambersIterator>();
            foreach (AssayChambersIterator ai in ChipAssaysIterator)
            {
                Point p = ai[0];
                int nx = p.X;
                int ny = p.Y;
                string curReagentReferenceName = this.GetReagentName(nx, ny, probeTypeName);
                if ((assayReferenceName == curReagentReferenceName) && (iterators.Contains(ai) == false))
                    iterators.Add(ai);
            }
            return iterators;
        }

        public void GetRegentReplicateImageIndexes(int x, int y, string probeTypeName, List<Point> replicateLocations)
        {
            // A chamber without a reagent name is its own only replicate.
            string curReagentName = this.GetReagentName(x, y, probeTypeName);
            if (String.IsNullOrEmpty(curReagentName) == true) // add itself only
            {
                replicateLocations.Add(new Point(x, y));
                return;
            }

            // Replicates are found by taking the chamber at the same sample position in every
            // assay. The sample position therefore has to resolve, or an exception is thrown.
            int sample_index = this.GetSampleIndexByChamberOrder(x, y);
            if (sample_index == -1)
                throw new Exception("Sample chamber order not found.");

            foreach (AssayChambersIterator ai in ChipAssaysIterator)
            {
                // The chamber at sample_index in each assay is compared by reagent name. The
                // starting chamber is included again when its own assay is visited, and results
                // are appended to the caller's list.
                Point sp = GetSampleLocation(ai, sample_index);
                int nx = sp.X;
                int ny = sp.Y;

                string nReagentName = this.GetReagentName(nx, ny, probeTypeName);
                if (nReagentName == curReagentName)
                    replicateLocations.Add(sp);
            }
        }

        private int GetSampleIndexByChamberOrder(int x, int y)
        {
            // Returns the 0-based position, in chamber order, of the sample iterator that holds
            // (x, y), or -1. Null iterators still advance the count, so positions stay aligned
            // with the iteration.
            int sample_index = -1;
            ChipIteratorOrdering last_ordering = this.ChipSamplesIterator.Ordering;
            this.ChipSamplesIterator.Ordering = ChipIteratorOrdering.ChamberOrder;
            int si = 0;
            foreach (SampleChambersIterator sci in this.ChipSamplesIterator)
            {
                if (sci != null)
                {
                    Point p = sci[0];
                    // An iterator is scanned in full only when its first chamber shares the x or
                    // the y with the target. Otherwise it is counted and skipped.
                    if ((p.X != x) && (p.Y != y))
                    {
                        ++si;
                        continue;
                    }
                }
                else
                {
                    ++si;
                    continue;
                }
                foreach (Point p in sci)
                {
                    if ((p.X == x) && (p.Y == y))
                    {
                        sample_index = si;
                        break;
                    }
                }
                if (sample_index != -1)
                    break;
                ++si;
            }
            this.ChipSamplesIterator.Ordering = last_ordering;
            return sample_index;
        }

        private Point GetSampleLocation(AssayChambersIterator assayChambersIterator, int sampleIndex)
        {
            // The assay iterator's indexer is read in chamber order so that sampleIndex lines up
            // with GetSampleIndexByChamberOrder. The old ordering is then restored.
            ChipIteratorOrdering last_ordering = assayChambersIterator.Ordering;
            assayChambersIterator.Ordering = ChipIteratorOrdering.ChamberOrder;
            Point rv = assayChambersIterator[sampleIndex];
            assayChambersIterator.Ordering = last_ordering;
            return rv;
        }

        public void GetImageMatrixSize(out int numCols, out int numRows)
        {
            // Both sizes stay 0 when the camera or chip definition is missing.
            numCols = numRows = 0;
            if ((this.CCDCamera == null) || (this.chipDefinition == null))
                return;
            // A rotated camera swaps the block dimensions. For example, blocks of 12 by 8 chambers
            // are reported as 8 columns and 12 rows.
            if (this.CCDCamera.IsDirectionRotatedBy90Degrees)
            {
                numCols = this.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
                numRows = this.chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
            }
            else
            {
                numCols = this.chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
                numRows = this.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
            }
        }

        /// <summary>
        /// Reagents contain reference.
        /// </summary>
        /// <returns></returns>
        public bool ReagentContainReference(string probeTypeName)
        {
            // Same scan as SampleContainReference, but over the reagent container and for one
            // probe type. It returns true at the first used well whose reagent has a non-empty
            // CompareRefToID.
            if (this.reagentContainer == null)
            {
                return false;
            }
            for (int i = 0; i < this.reagentContainer.iNumberOfRows; i++)
                for (int j = 0; j < this.reagentContainer.iNumberOfColumns; j++)
                {
                    // if the well was used.
                    if (this.reagentContainer.IsWellUsed(j + 1, i + 1))
                    {
                        Reagent r = this.reagentContainer.GetReagent(j + 1, i + 1, probeTypeName);

                        if (r != null && r.CompareRefToID != null && r.CompareRefToID.Length >= 1)
                        {
                            // find one
                            return true;
                        }
                    }
                }
            // nothing is found
            return false;
        }

        public string GetReagentTypeName(int x, int y, string probeTypeName)
        {
            Reagent r = this.GetReagent(x, y, probeTypeName);
            // Chambers without a reagent for the probe type report the type name "Test".
            return r != null ? r.GetTypeName() : "Test";
        }

        public void ClearSampleContainer()
        {
            // The modification flag is raised only when a container was actually removed, so
            // clearing an empty slot leaves the flag alone.
            if (this.sampleContainer != null)
            {
                this.sampleContainer = null;
                this.IsSampleContentModifiedForAnalysis = true;
            }
        }

        public void ClearReagentContainer()
        {
            if (this.reagentContainer != null)
            {
                this.reagentContainer = null;
                this.IsReagentContentModifiedForAnalysis = true;
            }
        }

        private CSVReaderBlock CreateDAInletDefinition(bool exportSamples, bool exportDetectors)
        {
            // Builds a row-per-inlet table with one header row. It returns null when there is no
            // sample container or when the reagent container is not a DetectorContainer.
            CSVReaderBlock block = new CSVReaderBlock();

            // check the containers
            if (this.sampleContainer == null)
            {
                return null;
            }
            DetectorContainer dc = this.GetReagentContainter() as DetectorContainer;
            if (dc == null)
            {
                return null;
            }

            // buid the block
            block.DataLayout = Layout.RowDominate;
            // 1 header
            block.NumberOfHeaders = 1;
            // The columns are well location, plus three sample columns when samples are exported,
            // plus a name and a type column for each probe type when detectors are exported. For
            // example, two probe types with both options give 1 + 3 + 4 = 8 columns.
            int ndata_columns = 1;
            if (exportSamples)
                ndata_columns += 3;
            if (exportDetectors)
                ndata_columns += dc.detectorMixContents.ProbeTypeNames.Count * 2; // for each text reagent, add a type reagent

            block.NumberDataColumns = ndata_columns;
            // number of wells
            block.NumberDataRows = chipDefinition.sampleContainer.iNumberOfWells;

            // head items
            int ndx = 0;
            block.SetHeaderItem(0, ndx++, "Well Location");
            if (exportSamples)
            {
                block.SetHeaderItem(0, ndx++, "Sample Name");
                block.SetHeaderItem(0, ndx++, "Sample Concentration");
                block.SetHeaderItem(0, ndx++, "Sample Type");
            }
            if (exportDetectors)
            {
                for (int i = 0; i < dc.detectorMixContents.ProbeTypeNames.Count; i++)
                {
                    string text_name_i = (string)dc.detectorMixContents.ProbeTypeNames[i];
                    block.SetHeaderItem(0, ndx++, text_name_i);
                    block.SetHeaderItem(0, ndx++, text_name_i + " Type");
                }
            }
            // and data items
            for (int dy = 0; dy < chipDefinition.sampleContainer.iNumberOfWells; dy++)
            {
                // Rows are 0-based, and the well location written is the 1-based inlet index that
                // the import later parses back.
                int inlet_index = dy + 1;
                block.SetDataItem("Well Location", dy, inlet_index.ToString());

                Sample s = this.GetSampleByInlet(inlet_index);
                ReagentMix rm = this.GetReagentMixByInlet(inlet_index);
                if (s != null)
                {
                    if (exportSamples)
                    {
                        block.SetDataItem("Sample Name", dy, s.Name);
                        block.SetDataItem("Sample Concentration", dy, s.GetRelativeConcentration().ToString());
                        block.SetDataItem("Sample Type", dy, s.GetTypeName());
                    }
                }
                // The loop runs even when detectors are not exported, but it writes cells only
                // when a mix and a detector exist for that probe type. Missing entries get no
                // value written.
                for (int i = 0; i < dc.detectorMixContents.ProbeTypeNames.Count; i++)
                {
                    string text_name_i = (string)dc.detectorMixContents.ProbeTypeNames[i];
                    if (rm != null)
                    {
                        if (exportDetectors)
                        {
                            // The cast to Detector throws if the mix returns another reagent type
                            // for that probe name.
                            Detector det = (Detector)rm.GetReagent(text_name_i);
                            if (det != null)
                            {
                                block.SetDataItem(text_name_i, dy, det.Name);
                                block.SetDataItem(text_name_i + " Type", dy, det.detectorType.ToString());
                            }
                        }
                    }
                }
            }
            return block;
        }

        private void ProcessDAInletDefinition(CSVReaderBlock block, bool importSamples, bool importDetectors)
        {
            // The import needs the block and both containers, and throws otherwise. It only
            // updates samples and detectors that already exist.
            if (block == null)
                throw new Exception("CSV block data null");
            if (this.sampleContainer == null)
                throw new Exception("Sample container is not defined");
            if (this.reagentContainer == null)
                throw new Exception("Detector container is not defined");

            block.DataLayout = Layout.RowDominate;
            // 1 header
            block.NumberOfHeaders = 1;
            // Detector columns start after the well location column and, when samples are
            // imported, after the three sample columns. Every later header is tried as a probe
            // type name, the " Type" columns included. A header is applied only when the mix
            // returns a reagent for it.
            int begin_column_index = 1;
            if (importSamples)
                begin_column_index += 3;
            int end_column_index = block.NumberDataColumns;

            // and data items
            for (int dy = 0; dy < block.NumberDataRows; dy++)
            {
                string s_well_lication = "", s_sample_name = "", s_sample_conc = "", s_sample_type = "";
                // Rows without a well location cell, or with a non-integer value, are skipped
                // entirely.
                if (block.GetDataItem("Well Location", dy, ref s_well_lication))
                {
                    // test if right
                    int inlet_index = 0;
                    try
                    {
                        inlet_index = Convert.ToInt32(s_well_lication);
                    }
                    catch
                    {
                        continue;
                    }

                    if (importSamples)
                    {
                        block.GetDataItem("Sample Name", dy, ref s_sample_name);
                        block.GetDataItem("Sample Concentration", dy, ref s_sample_conc);
                        block.GetDataItem("Sample Type", dy, ref s_sample_type);

                        double sample_conc = 0.0;
                        try
                        {
                            // An unparsable concentration leaves 0.0, and that value is still
                            // applied to the sample.
                            sample_conc = Convert.ToDouble(s_sample_conc);
                        }
                        catch
                        {
                        }

                        // Name, concentration and type are overwritten only for an inlet that
                        // already has a sample.
                        Sample s = this.GetSampleByInlet(inlet_index);
                        if (s != null)
                        {
                            s.Name = s_sample_name;
                            s.SetRelativeConcentration(sample_conc);
                            s.SetTypeByName(s_sample_type);
                        }
                    }
                    if (importDetectors)
                    {
                        for (int i = begin_column_index; i < end_column_index; i++)
                        {
                            // get the name
                            string h_text_name = "";
                            if (block.GetHeaderItem(0, i, ref h_text_name))
                            {
                                string s_detector_name = "";
                                if (block.GetDataItem(h_text_name, dy, ref s_detector_name))
                                {
                                    // find the reagent
                                    ReagentMix rm = this.GetReagentMixByInlet(inlet_index);
                                    if (rm != null)
                                    {
                                        // The detector is renamed from the cell. Its type changes
                                        // only when a matching "<probe> Type" column holds a value
                                        // for this row.
                                        Detector det = (Detector)rm.GetReagent(h_text_name);
                                        if (det != null)
                                        {
                                            det.Name = s_detector_name;
                                            // get the type
                                            string det_type = "";
                                            if (block.GetDataItem(h_text_name + " Type", dy, ref det_type))
                                            {
                                                det.SetTypeByName(det_type);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
