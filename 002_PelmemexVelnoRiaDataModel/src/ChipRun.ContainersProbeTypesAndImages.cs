/*
 * Loads plate containers and dispense mappings from files into a chip run, checking each against
 * the chip definition, the application type and the run's probe types. A new container or mapping
 * replaces the current one only after every check passes, and then the content-modified and
 * IsModified flags are set. Errors go to the user in message boxes, and the loaders return false.
 * The rest of the code maps probe types to reporter dyes, picks a default application type, and
 * finds images. Image lookups see this run's ImageDataArrayList followed by the secondary analysis
 * run's list, where each data index takes probeTypeArray.Length + 1 consecutive slots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using System.Xml.Serialization;
using System.Windows.Forms;

using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel.AcquisitionDataType;
using Pelmemex.VelnoRia.DataModel.Dispensing;
using Pelmemex.VelnoRia.DataModel.Images;

namespace Pelmemex.VelnoRia.DataModel
{
    public partial class ChipRun : Element, IParameterStore
    {
        /// <summary>
        /// Builds a new reagent container from a detector-plate CSV. PlateReader parses the file.
        /// The probe names in the CSV must overlap the run's probe types, and the user is asked
        /// before importing only part of them. A container is then created from the plate type, and
        /// the well names and types are filled in for each matching probe column. On success the
        /// previous ToChipContainerMapping is carried over when the container shape is the same. On
        /// an import failure the previous container is put back.
        /// </summary>
        public bool LoadReagentContainerFromCSV(string FileName)
        {
            bool fProvisioned = false;

            try
            {
                // Clears the reader first so that probe names and wells from an earlier import
                // cannot mix with this file's.
                PlateReader.ClearPlateReader();

                try
                {
                    // A parse failure here returns before any container is created, so
                    // reagentContainer is left as it was.
                    PlateReader.SetCSV(FileName, PlateReader.ePlateType.ptDetector);
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message, "Import Detector Plate from CSV", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                int probeCount = PlateReader.GetProbeCount();
                List<string> probeNames = PlateReader.GetProbeNames();
                List<WellInfo> probe1Wells = PlateReader.GetProbe1Wells();
                List<WellInfo> probe2Wells = PlateReader.GetProbe2Wells();

                PlateInfo plateInfo = PlateReader.GetPlateInfo();

                // First pass: joins the run probe types found in the CSV with " : ", with i
                // deciding whether a separator is needed. Example: run types A and B, CSV has only
                // A, gives strMatchedProbeTypes "A".
                bool bMatched = false;
                string strMatchedProbeTypes = "";
                int i = 0;
                foreach (ProbeType pt in probeTypeArray)
                {
                    if (Utilities.ContainString(probeNames, pt.Name))
                    {
                        bMatched = true;
                        if (i == 0)
                        {
                            strMatchedProbeTypes = pt.Name;
                        }
                        else
                        {
                            strMatchedProbeTypes += " : " + pt.Name;
                        }
                        i++;
                    }
                }

                // With no overlap at all the import is refused outright. A match also guarantees
                // probeNames has at least one entry, which makes the later probeNames[0] reads
                // valid.
                if (!bMatched)
                {
                    MessageBox.Show("The selected CSV file does not have any probe type defined for the current chip run.", "Import Detector Plate from CSV");
                    return false;
                }
                else
                {
                    // Second pass: collects the run probe types missing from the CSV so the user
                    // can cancel a partial import; answering Yes goes on with only the matched
                    // types.
                    bool bNotMatched = false;
                    string strNotMatchedProbeTypes = "";

                    i = 0;
                    foreach (ProbeType pt in probeTypeArray)
                    {
                        if (!Utilities.ContainString(probeNames, pt.Name))
                        {
                            bNotMatched = true;
                            if (i == 0)
                            {
                                strNotMatchedProbeTypes = pt.Name;
                            }
                            else
                            {
                                strNotMatchedProbeTypes += " : " + pt.Name;
                            }
                            i++;
                        }
                    }

                    if (bNotMatched)
                    {
                        if (MessageBox.Show("The probe type " + strMatchedProbeTypes +
                            " is defined in the selected CSV file, but probe type " +
                            strNotMatchedProbeTypes + " is not.\nDo you want to continue?",
                                "Import Detector Plate from CSV", MessageBoxButtons.YesNo) == DialogResult.No)
                        {
                            return false;
                        }
                    }

                    // The current container is kept so it can be restored if a well import fails,
                    // and so its chip mapping can be reused on success.
                    ReagentContainer prevReagentContainer = reagentContainer;

                    // give the new object a round of default setting
                    eContainerType containerType = eContainerType.SBSPlate;

                    // The plate type is compared case-insensitively. "SBS96" and "SBS384" give SBS
                    // plates of that format, and any other text gives an FICC container in SBS384
                    // format. containerType then decides how well locations are parsed.
                    if (String.Compare(plateInfo.PlateType, "SBS96", true) == 0)
                    {
                        NewReagentContainer(eContainerType.SBSPlate, eContainerFormat.SBS96);
                        containerType = eContainerType.SBSPlate;
                    }
                    else if (String.Compare(plateInfo.PlateType, "SBS384", true) == 0)
                    {
                        NewReagentContainer(eContainerType.SBSPlate, eContainerFormat.SBS384);
                        containerType = eContainerType.SBSPlate;
                    }
                    else
                    {
                        NewReagentContainer(eContainerType.FICC, eContainerFormat.SBS384);
                        containerType = eContainerType.FICC;
                    }

                    // probe1Wells belong to probeNames[0] and probe2Wells to probeNames[1]. Each
                    // of the first two run probe types is matched against both CSV names, so the
                    // columns may be in either order. Wells for the second run type are imported
                    // only if fProvisioned is still true after the first.
                    fProvisioned = true;
                    if (probeNames[0] == this.probeTypeArray[0].Name)
                    {
                        fProvisioned = ImportReagentPlateForProbeType(probe1Wells, probeNames[0], containerType);
                    }
                    // A CSV may define a single probe, so the second name is read only when there
                    // are at least two.
                    if (probeNames.Count > 1 && probeNames[1] == this.probeTypeArray[0].Name)
                    {
                        fProvisioned = ImportReagentPlateForProbeType(probe2Wells, probeNames[1], containerType);
                    }
                    if (this.probeTypeArray.Length > 1)
                    {
                        if (fProvisioned)
                        {
                            if (probeNames[0] == this.probeTypeArray[1].Name)
                            {
                                fProvisioned = ImportReagentPlateForProbeType(probe1Wells, probeNames[0], containerType);
                            }
                            if (probeNames.Count > 1 && probeNames[1] == this.probeTypeArray[1].Name)
                            {
                                fProvisioned = ImportReagentPlateForProbeType(probe2Wells, probeNames[1], containerType);
                            }
                        }
                    }

                    // Name and barcode come from the plate header. The old mapping is reused only
                    // when both container type and format are unchanged, because a mapping is tied
                    // to the source plate's format.
                    if (fProvisioned)
                    {
                        reagentContainer.RefreshReferenceContents();
                        reagentContainer.Name = plateInfo.Name;
                        reagentContainer.Barcode = plateInfo.Barcode;
                        if (prevReagentContainer != null)
                        {
                            if (reagentContainer.ContainerType == prevReagentContainer.ContainerType && reagentContainer.ContainerFormat == prevReagentContainer.ContainerFormat)
                            {
                                reagentContainer.ToChipContainerMapping = prevReagentContainer.ToChipContainerMapping;
                            }
                        }
                    }
                    else
                    {
                        // On a failed well import the newly created container is dropped and the
                        // previous one is restored.
                        reagentContainer = prevReagentContainer;
                    }

                    return fProvisioned;
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Error in reading the selected file: " + e.Message, "File Import");
                fProvisioned = false;
            }
            return fProvisioned;
        }

        /// <summary>
        /// Writes the CSV well data into the current reagentContainer for one probe type and stops
        /// at the first bad well. SBS locations are parsed as plate positions and looked up by
        /// column then row. FICC locations are 1-based mix indices, so "5" selects
        /// ReagentMixArray[4]. Wells processed before a failure keep their new values.
        /// </summary>
        private bool ImportReagentPlateForProbeType(List<WellInfo> listProbeWellInfo, string ProbeTypeName, eContainerType plateType)
        {
            bool bRtn = true;

            int iRow, iCol;
            Reagent reagent;
            foreach (WellInfo w in listProbeWellInfo)
            {

                reagent = null;

                // A parse error, non-numeric location or out-of-range index is swallowed here and
                // leaves reagent null, which is then reported below as an incorrect well position.
                try
                {
                    if (plateType == eContainerType.SBSPlate)
                    {
                        if (Utilities.ParsePlatePosition(w.Location, out iRow, out iCol))
                        {
                            reagent = this.reagentContainer.GetReagent(iCol, iRow, ProbeTypeName);
                        }
                    }
                    else
                    {
                        int iIndex = Convert.ToInt32(w.Location);
                        reagent = this.reagentContainer.ReagentMixArray[iIndex - 1].GetReagent(ProbeTypeName);
                    }
                }
                catch (Exception)
                {
                }

                if (reagent != null)
                {
                    // Empty name or type fields in the CSV leave the reagent's existing values
                    // unchanged.
                    if (!String.IsNullOrEmpty(w.Name))
                        reagent.Name = w.Name;
                    if (!String.IsNullOrEmpty(w.Type))
                        reagent.SetTypeByName(w.Type);
                }
                else
                {
                    MessageBox.Show("Incorrect well position : " + w.Location + ".", "Import Detector Plate from CSV");
                    bRtn = false;
                    break;
                }
            }

            return bRtn;
        }

        /// <summary>
        /// Opens a sample plate file and accepts it only for gene expression, SNP and melting-curve
        /// runs. The file must be a DNASampleContainer whose passive reference name equals the
        /// run's passive reference dye. For other application types fIsValid stays false and the
        /// method returns false without a message.
        /// </summary>
        public bool LoadSampleContainer(string FileName)
        {
            SampleContainer _sampleContainer = DataModel.ContainerBase.Open(FileName) as SampleContainer;
            bool fIsValid = false;
            // Open gives no SampleContainer both for unreadable files and for files holding
            // another container kind.
            if (_sampleContainer == null)
            {
                MessageBox.Show("Invalid Sample Plate file.", "Open Sample Plate", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            if (this.ApplicationType == VelnoRiaApplications.GeneExpression ||
                this.ApplicationType == VelnoRiaApplications.SNP ||
                this.ApplicationType == VelnoRiaApplications.MeltingCurve)
            {
                DNASampleContainer sc = _sampleContainer as DNASampleContainer;
                fIsValid = true;
                if (sc == null || sc.dnaSampleContents.PassiveReferenceName != this.PassiveReferenceDye.Name)
                    fIsValid = false;

                // An FICC sample container must have exactly the chip's sample container row and
                // column counts.
                if (fIsValid && sc.ContainerType == eContainerType.FICC)
                {
                    if (sc.iNumberOfColumns != this.chipDefinition.sampleContainer.iNumberOfColumns ||
                        sc.iNumberOfRows != this.chipDefinition.sampleContainer.iNumberOfRows)
                    {
                        fIsValid = false;
                    }
                }

                // An SBS plate with no mapping yet is accepted. One that already has a mapping
                // must target the chip's well layout ID.
                if (fIsValid && sc.ContainerType == eContainerType.SBSPlate)
                {
                    if (sc.ToChipContainerMapping != null && sc.ToChipContainerMapping.TargetPlateDefinition.SampleReagentWellLayoutID != this.chipDefinition.SampleReagentWellLayoutID)
                    {
                        fIsValid = false;
                    }
                }

                if (!fIsValid)
                {
                    MessageBox.Show("Invalid Sample Plate file for the Chip Run.", "Open Sample Plate", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            if (fIsValid)
            {
                this.sampleContainer = _sampleContainer;
                this.IsSampleContentModifiedForAnalysis = true;
                this.IsModified = true;
            }

            return fIsValid;
        }

        /// <summary>
        /// Immuno-matrix counterpart of LoadSampleContainer. It checks the FICC dimensions against
        /// the chip's sample container and the SBS mapping against the chip layout, with no dye
        /// check. It replaces ImmunoRowsContainer only for ImmunoMatrix runs. Other application
        /// types return false without a message.
        /// </summary>
        public bool LoadImmunoSampleContainer(string FileName)
        {
            ImmunoRowsContainer _container = DataModel.ContainerBase.Open(FileName) as ImmunoRowsContainer;
            bool fIsValid = false;
            if (_container == null)
            {
                MessageBox.Show("Invalid Sample Plate file.", "Open Sample Plate", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }


            if (this.ApplicationType == VelnoRiaApplications.ImmunoMatrix)
            {


                fIsValid = true;

                if (fIsValid && _container.ContainerType == eContainerType.FICC)
                {
                    if (_container.iNumberOfColumns != this.chipDefinition.sampleContainer.iNumberOfColumns ||
                        _container.iNumberOfRows != this.chipDefinition.sampleContainer.iNumberOfRows)
                    {
                        fIsValid = false;
                    }
                }

                if (fIsValid && _container.ContainerType == eContainerType.SBSPlate)
                {
                    if (_container.ToChipContainerMapping != null && _container.ToChipContainerMapping.TargetPlateDefinition.SampleReagentWellLayoutID != this.chipDefinition.SampleReagentWellLayoutID)
                    {
                        fIsValid = false;
                    }
                }

                if (!fIsValid)
                {
                    MessageBox.Show("Invalid Sample Plate file for the Chip Run.", "Open Sample Plate", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            if (fIsValid)
            {
                ImmunoRowsContainer = _container;
                this.IsSampleContentModifiedForAnalysis = true;
                this.IsModified = true;
            }

            return fIsValid;

        }

        /// <summary>
        /// Same validation as LoadImmunoSampleContainer, but FICC dimensions are compared with the
        /// chip's reagent container. On success it replaces ImmunoColumnsContainer and sets the
        /// reagent-modified flag.
        /// </summary>
        public bool LoadImmunoReagentContainer(string FileName)
        {
            ImmunoColumnsContainer _container = DataModel.ContainerBase.Open(FileName) as ImmunoColumnsContainer;
            bool fIsValid = false;
            if (_container == null)
            {
                MessageBox.Show("Invalid Reagent Plate file.", "Open Reagent Plate", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }


            if (this.ApplicationType == VelnoRiaApplications.ImmunoMatrix)
            {
                fIsValid = true;

                if (fIsValid && _container.ContainerType == eContainerType.FICC)
                {
                    if (_container.iNumberOfColumns != this.chipDefinition.reagentContainer.iNumberOfColumns ||
                        _container.iNumberOfRows != this.chipDefinition.reagentContainer.iNumberOfRows)
                    {
                        fIsValid = false;
                    }
                }

                if (fIsValid && _container.ContainerType == eContainerType.SBSPlate)
                {
                    if (_container.ToChipContainerMapping != null && _container.ToChipContainerMapping.TargetPlateDefinition.SampleReagentWellLayoutID != this.chipDefinition.SampleReagentWellLayoutID)
                    {
                        fIsValid = false;
                    }
                }

                if (!fIsValid)
                {
                    MessageBox.Show("Invalid Reagent Plate file for the Chip Run.", "Open Sample Plate", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            if (fIsValid)
            {
                ImmunoColumnsContainer = _container;
                this.IsReagentContentModifiedForAnalysis = true;
                this.IsModified = true;
            }

            return fIsValid;

        }

        /// <summary>
        /// Opens a reagent plate file, which must be a DetectorContainer for gene expression, SNP
        /// and melting-curve runs. It must name the same probe types as the run, in any order. If
        /// the order differs, the container's names and every mix's reagents are permuted to the
        /// run's order before it replaces reagentContainer. Other application types return false
        /// without a message.
        /// </summary>
        public bool LoadReagentContainer(string FileName)
        {
            ReagentContainer _reagentContainer = DataModel.ContainerBase.Open(FileName) as ReagentContainer;
            bool fIsValid = false;
            if (_reagentContainer == null)
            {
                MessageBox.Show("Invalid Reagent Plate file.", "Open Reagent Plate", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            if (this.ApplicationType == VelnoRiaApplications.GeneExpression ||
                this.ApplicationType == VelnoRiaApplications.SNP ||
                this.ApplicationType == VelnoRiaApplications.MeltingCurve)
            {
                DetectorContainer dc = _reagentContainer as DetectorContainer;
                fIsValid = true;
                if (dc == null || dc.detectorMixContents == null)
                {
                    fIsValid = false;
                }

                // The short-circuit on !fIsValid keeps dc from being read when the cast or its
                // contents were null.
                if (!fIsValid || dc.detectorMixContents.ProbeTypeNames.Count != this.probeTypeArray.Length)
                {
                    fIsValid = false;
                }
                else
                {
                    int iNum = dc.detectorMixContents.ProbeTypeNames.Count;
                    // Each file probe name must appear among the run's names, and the outer loop
                    // stops at the first that does not. Together with the equal counts this
                    // accepts the same set of names in another order.
                    for (int i = 0; i < iNum && fIsValid != false; i++)
                    {
                        fIsValid = false;
                        for (int j = 0; j < iNum; j++)
                        {
                            if (this.probeTypeArray[j].Name == (string)(dc.detectorMixContents.ProbeTypeNames[i]))
                                fIsValid = true;
                        }
                    }
                }



                if (fIsValid && dc.ContainerType == eContainerType.FICC)
                {
                    if (dc.iNumberOfColumns != this.chipDefinition.reagentContainer.iNumberOfColumns ||
                        dc.iNumberOfRows != this.chipDefinition.reagentContainer.iNumberOfRows)
                    {
                        fIsValid = false;
                    }
                }

                if (fIsValid && dc.ContainerType == eContainerType.SBSPlate)
                {
                    if (dc.ToChipContainerMapping != null && dc.ToChipContainerMapping.TargetPlateDefinition.SampleReagentWellLayoutID != this.chipDefinition.SampleReagentWellLayoutID)
                    {
                        fIsValid = false;
                    }
                }

                if (!fIsValid)
                {
                    MessageBox.Show("Invalid Reagent Plate file for the Chip Run.", "Open Reagent Plate", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }


            }

            // fIsValid can only be true after the detector branch above, so the cast to
            // DetectorContainer succeeds here.
            if (fIsValid)
            {
                DetectorContainer dynew = _reagentContainer as DetectorContainer;
                int iNum = dynew.detectorMixContents.ProbeTypeNames.Count;

                bool bSameProbeTypeOrder = true;

                for (int i = 0; i < iNum; i++)
                {
                    if (this.probeTypeArray[i].Name != (string)(dynew.detectorMixContents.ProbeTypeNames[i]))
                        bSameProbeTypeOrder = false;
                }

                if (!bSameProbeTypeOrder)
                {
                    //reorder the reagent containers probe type names and reorder each mix

                    int j;
                    // mapOrder[i] holds the file position of the run's i-th probe type. Example:
                    // run [FAM, VIC] and file [VIC, FAM] give mapOrder [1, 0].
                    int[] mapOrder = new int[iNum];
                    for (int i = 0; i < iNum; i++)
                    {
                        for (j = 0; j < iNum; j++)
                        {
                            if (this.probeTypeArray[i].Name == (string)(dynew.detectorMixContents.ProbeTypeNames[j]))
                                mapOrder[i] = j;
                        }
                    }
                    for (int i = 0; i < iNum; i++)
                        dynew.detectorMixContents.ProbeTypeNames[i] = this.probeTypeArray[i].Name;

                    // Each mix's reagents are copied to a temporary list first, because permuting
                    // in place would overwrite entries still to be read. With mapOrder [1, 0],
                    // slot 0 receives the old slot 1 reagent and slot 1 the old slot 0.
                    ArrayList ar = new ArrayList();
                    //iterate through all reagent mixes
                    for (int i = 0; i < dynew.iNumberOfWells; i++)
                    {
                        ReagentMix rm = dynew.ReagentMixArray[i];

                        ar.Clear();
                        for (j = 0; j < rm.ReagentArray.Length; j++) //copy to a temp array
                        {
                            ar.Add(rm.ReagentArray[j]);
                        }

                        for (j = 0; j < rm.ReagentArray.Length; j++)
                        {
                            rm.ReagentArray[j] = (Reagent)(ar[mapOrder[j]]);
                        }
                    }

                }

                this.reagentContainer = _reagentContainer;
                this.IsReagentContentModifiedForAnalysis = true;
                this.IsModified = true;
            }

            return fIsValid;
        }

        /// <summary>
        /// Pushes the run's current passive reference dye into the sample container; does nothing
        /// when no sample container is loaded.
        /// </summary>
        public void UpdatePassiveReferenceInSampleContainer()
        {
            if (this.sampleContainer != null)
                this.sampleContainer.UpdatePassiveReference(this.PassiveReferenceDye);
        }

        /// <summary>
        /// Pushes the run's probe types into the reagent container; does nothing when none is
        /// loaded.
        /// </summary>
        public void UpdateProbeTypesInReagentContainer()
        {
            if (reagentContainer != null)
                reagentContainer.UpdateProbeTypes(this.probeTypeArray);
        }

        /// <summary>
        /// Returns the reporter dye name of the first probe type with this exact name, or "" when
        /// no probe types exist or none match.
        /// </summary>
        public string GetReporterDyeNameFromProbeTypeName(string probeTypeName)
        {
            if (probeTypeArray == null)
                return "";

            for (int i = 0; i < probeTypeArray.Length; i++)
            {
                if (probeTypeArray[i].Name == probeTypeName)
                    return probeTypeArray[i].ReporterDye.Name;
            }
            return "";
        }

        /// <summary>
        /// Detects the combined mapping format by a case-insensitive search for the format header
        /// in the first line only. An unreadable file, or an empty one where ReadLine gives null,
        /// ends in the catch and returns false.
        /// </summary>
        bool IsCombinedDspFile(string strFileName)
        {
            StreamReader sr = null;
            try
            {
                sr = new StreamReader(strFileName);
                string strLine = sr.ReadLine();
                if (strLine.ToUpper().Contains("Combined Dispense Mapping File Format v1".ToUpper()))
                    return true;
            }
            catch
            {
                return false;
            }

            return false;

        }

        /// <summary>
        /// Reads a combined mapping file and returns full paths of the per-plate mapping files,
        /// relative to the reference file's folder, or null on any read error. Only two-field lines
        /// whose first field, upper-cased, starts with the next expected "SBS96 PLATE #n" are
        /// taken. Example: lines "SBS96 Plate #1,a.dsp" and "SBS96 Plate #2,b.dsp" give dir\a.dsp
        /// then dir\b.dsp. A line for #3 before #2 is skipped.
        /// </summary>
        ArrayList GetDspFileNames(string strRefFileName)
        {
            ArrayList ar = new ArrayList();

            StreamReader sr = null;
            try
            {
                sr = new StreamReader(strRefFileName);

                int NthSrcPlate = 1;
                string[] delimiter = new string[] { Utilities.CSVDelimitor() };
                // Loop through each line, and then each file.
                while (!sr.EndOfStream)
                {
                    string[] items = sr.ReadLine().Split(delimiter, StringSplitOptions.None);
                    if (items.Length == 2)
                    {
                        string platestr = "SBS96 PLATE #" + NthSrcPlate.ToString();
                        if (items[0].ToUpper().StartsWith(platestr))
                        {
                            FileInfo fi = new FileInfo(strRefFileName);
                            ar.Add(Path.Combine(fi.DirectoryName, items[1]));
                            NthSrcPlate++;
                        }
                    }

                }
            }
            catch
            {
                ar = null;
            }
            return ar;
        }

        /// <summary>
        /// Loads one sample mapping onto the given source container. Reagent mappings, a different
        /// chip well layout ID, and a source plate format different from the container's are
        /// refused. Any type other than Reagents passes the type check.
        /// </summary>
        bool loadOneSampleDispenseMapping(string strFileName, SampleContainer src_container)
        {
            DispenseRecording _mapping = DispenseRecording.ReadFromFile(strFileName);
            if (_mapping == null)
            {
                MessageBox.Show("Invalid Mapping File", "Sample Mapping");
                return false;
            }

            if (_mapping.MappingType == DispenseRecording.DispensingType.Reagents ||
                   _mapping.TargetPlateDefinition.SampleReagentWellLayoutID != this.chipDefinition.SampleReagentWellLayoutID)
            {
                MessageBox.Show("Invalid Mapping File", "Sample Mapping");
                return false;
            }

            if (_mapping.SourcePlateContainerFormat != src_container.ContainerFormat)
            {
                MessageBox.Show("Invalid Mapping File", "Sample Mapping");
                return false;
            }



            src_container.ToChipContainerMapping = _mapping;
            this.IsSampleContentModifiedForAnalysis = true;
            this.IsModified = true;

            return true;
        }

        /// <summary>
        /// A combined file must list exactly as many mapping files as the sample container has
        /// source plates, and file i goes to source container i. Loading goes on after a failed
        /// plate, so some plates may hold new mappings even when false is returned. A plain file
        /// maps the single default source container.
        /// </summary>
        public bool LoadSampleDispenseMapping(string strFileName)
        {
            // Dispensing
            bool bRtn = true;

            if (IsCombinedDspFile(strFileName))
            {
                ArrayList ar = GetDspFileNames(strFileName);
                if (ar.Count == sampleContainer.NumberofSourcePlates)
                {
                    for (int i = 0; i < ar.Count; i++)
                    {
                        if (!this.loadOneSampleDispenseMapping(ar[i] as string, GetSourceSampleContainter(i)))
                            bRtn = false;
                    }
                }
                else
                {
                    MessageBox.Show("Invalid Combined Mapping File", "Sample Mapping");
                    bRtn = false;
                }
            }
            else
            {
                bRtn = this.loadOneSampleDispenseMapping(strFileName, GetSourceSampleContainter());
            }
            return bRtn;
        }

        /// <summary>
        /// Accepts only a Samples-type mapping for the chip's well layout and sets it on
        /// ImmunoRowsContainer. No source format check is made here.
        /// </summary>
        public bool LoadImmunoRowDispenseMapping(string strFileName)
        {

            DispenseRecording _mapping = DispenseRecording.ReadFromFile(strFileName);

            if (_mapping == null)
            {
                MessageBox.Show("Invalid Mapping File", "Immuno Rows Mapping");
                return false;
            }

            if (_mapping.MappingType != DispenseRecording.DispensingType.Samples ||
                   _mapping.TargetPlateDefinition.SampleReagentWellLayoutID != this.chipDefinition.SampleReagentWellLayoutID)
            {
                MessageBox.Show("Invalid Mapping File", "Immuno Rows Mapping");
                return false;
            }

            ImmunoRowsContainer.ToChipContainerMapping = _mapping;
            this.IsSampleContentModifiedForAnalysis = true;
            this.IsModified = true;

            return true;

        }

        /// <summary>
        /// Accepts only a Reagents-type mapping for the chip's well layout and sets it on
        /// ImmunoColumnsContainer, marking reagent content as modified.
        /// </summary>
        public bool LoadImmunoColumnDispenseMapping(string strFileName)
        {

            DispenseRecording _mapping = DispenseRecording.ReadFromFile(strFileName);

            if (_mapping == null)
            {
                MessageBox.Show("Invalid Mapping File", "Immuno Columns Mapping");
                return false;
            }

            if (_mapping.MappingType != DispenseRecording.DispensingType.Reagents ||
                   _mapping.TargetPlateDefinition.SampleReagentWellLayoutID != this.chipDefinition.SampleReagentWellLayoutID)
            {
                MessageBox.Show("Invalid Mapping File", "Immuno Columns Mapping");
                return false;
            }

            ImmunoColumnsContainer.ToChipContainerMapping = _mapping;
            this.IsReagentContentModifiedForAnalysis = true;
            this.IsModified = true;

            return true;

        }

        /// <summary>
        /// Rejects Samples-type mappings and layout mismatches, and requires the mapping's source
        /// plate format to equal the current reagent container's. It attaches to reagentContainer
        /// only after all three checks pass.
        /// </summary>
        public bool LoadReagentDispenseMapping(string strFileName)
        {
            // Dispensing
            DispenseRecording _mapping = DispenseRecording.ReadFromFile(strFileName);

            if (_mapping == null)
            {
                MessageBox.Show("Invalid Mapping File", "Reagent Mapping");
                return false;
            }

            if (_mapping.MappingType == DispenseRecording.DispensingType.Samples ||
                    _mapping.TargetPlateDefinition.SampleReagentWellLayoutID != this.chipDefinition.SampleReagentWellLayoutID)
            {
                MessageBox.Show("Invalid Mapping File", "Ragent Mapping");
                return false;
            }

            if (_mapping.SourcePlateContainerFormat != reagentContainer.ContainerFormat)
            {
                MessageBox.Show("Invalid Mapping File", "Ragent Mapping");
                return false;
            }



            reagentContainer.ToChipContainerMapping = _mapping;
            this.IsReagentContentModifiedForAnalysis = true;
            this.IsModified = true;

            return true;

        }


        /*----------
         * access property of the chip run
         * */
        public string[] GetProbeTypeNames()
        {
            // Returns null, not an empty array, when the run has no probe types.
            if (probeTypeArray == null || probeTypeArray.Length < 1)
                return null;

            string[] names = new string[probeTypeArray.Length];
            for (int i = 0; i < probeTypeArray.Length; i++)
            {
                names[i] = probeTypeArray[i].Name;
            }

            return names;
        }

        /// <summary>
        /// Reverse lookup: returns the name of the first probe type whose reporter dye has this
        /// name, or "" when none does.
        /// </summary>
        public string GetProbeTypeNameFromDyeName(string strDyeName)
        {
            if (probeTypeArray == null)
                return "";
            for (int i = 0; i < probeTypeArray.Length; i++)
            {
                if (probeTypeArray[i].ReporterDye.Name == strDyeName)
                    return probeTypeArray[i].Name;
            }
            return "";
        }

        /// <summary>
        /// Returns the reporter dye name for the first probe type with this name, or "" when not
        /// found or no probe types exist.
        /// </summary>
        public string GetProbeTypeDyeName(string strProbeTypeName)
        {
            if (probeTypeArray == null)
                return "";

            for (int i = 0; i < probeTypeArray.Length; i++)
            {
                if (probeTypeArray[i].Name == strProbeTypeName)
                    return probeTypeArray[i].ReporterDye.Name;
            }

            return "";
        }

        /// <summary>
        /// ApplicationType is checked as a bit against the chip definition's ApplicationTypes
        /// flags. When it is undefined or not allowed by the chip, the first allowed type is taken
        /// in the order gene expression, SNP, DID, melting curve, thermal only. Example: chip flags
        /// SNP | MeltingCurve with a GeneExpression run gives SNP. If none of those bits is set the
        /// type is left unchanged, and true is still returned whenever a chip definition exists.
        /// </summary>
        public bool InitChipRunApplicationType()
        {
            if (chipDefinition == null)
                return false;

            /* when the file is open, application type needs to be set to the first compatible application type*/
            if (ApplicationType == VelnoRiaApplications.Undefined || ((int)ApplicationType & chipDefinition.ApplicationTypes) == 0)
            {
                //if it is gene expression
                if ((chipDefinition.ApplicationTypes & (int)VelnoRiaApplications.GeneExpression) != 0)
                    ApplicationType = VelnoRiaApplications.GeneExpression;
                //else it is snp genotyping
                else if ((chipDefinition.ApplicationTypes & (int)VelnoRiaApplications.SNP) != 0)
                    ApplicationType = VelnoRiaApplications.SNP;
                else if ((chipDefinition.ApplicationTypes & (int)VelnoRiaApplications.DID) != 0)
                    ApplicationType = VelnoRiaApplications.DID;
                else if ((chipDefinition.ApplicationTypes & (int)VelnoRiaApplications.MeltingCurve) != 0)
                    ApplicationType = VelnoRiaApplications.MeltingCurve;
                else if ((chipDefinition.ApplicationTypes & (int)VelnoRiaApplications.ThermalOnly) != 0)
                    ApplicationType = VelnoRiaApplications.ThermalOnly;
            }

            return true;
        }

        /// <summary>
        /// Allowed when the requested type's bits overlap the chip definition's ApplicationTypes
        /// mask; false without a chip definition.
        /// </summary>
        public bool IsApplicationTypeAllowed(VelnoRiaApplications ApplicationType)
        {
            if (chipDefinition == null)
                return false;

            if ((chipDefinition.ApplicationTypes & (int)(ApplicationType)) != 0)
                return true;
            else
                return false;
        }
        // part of the implementation of IParameterStore Interface:

        public bool CreatePassiveReferenceDye(string szDyeName)
        {
            // Null or empty names are refused. Otherwise a new Dye object replaces any existing
            // passive reference.
            if (String.IsNullOrEmpty(szDyeName))
                return false;
            PassiveReferenceDye = new Dye();
            PassiveReferenceDye.Name = string.Copy(szDyeName);
            return true;
        }

        /// <summary>
        /// Replaces the whole probe type array. Each probe type gets a new reporter dye with the
        /// same name as the probe type, which is what the dye-name lookups above then match
        /// against.
        /// </summary>
        public bool CreateProbeTypes(string[] szProbeTypeNames)
        {
            if (szProbeTypeNames == null || szProbeTypeNames.Length < 1)
                return false;

            probeTypeArray = new ProbeType[szProbeTypeNames.Length];

            for (int i = 0; i < szProbeTypeNames.Length; i++)
            {
                ProbeType pt = new ProbeType();
                pt.Name = string.Copy(szProbeTypeNames[i]);
                pt.ReporterDye = new Dye();
                pt.ReporterDye.Name = string.Copy(szProbeTypeNames[i]);
                probeTypeArray[i] = pt;
            }

            return true;
        }

        /// <summary>
        /// Each call builds a new chip catalogue and loads its definitions before filtering by the
        /// current application type.
        /// </summary>
        public ArrayList GetCompatibleChipDefinitionsForNewChipRuns()
        {
            VelnoRiaChip bc = new VelnoRiaChip();
            bc.RetrieveChipDefinitions();

            return bc.GetCompatibleChipDefinitionsForNewChipRuns(this.ApplicationType);
        }

        /*
         * Compute the normalized dose meter value for each image set
         * this should be called after all images are added
         * also should be called after reference and probe types are changed
         * */

        public void CalculateNormalizedDoseMeterValues()
        {
            // The passive reference dye is processed first, then each non-null probe type's
            // reporter dye. When images exist, PassiveReferenceDye and probeTypeArray must be set.
            if (ImageDataArrayList == null || ImageDataArrayList.Count < 1)
                return;

            CalculateNormalizedDoseMeterValuesPerDye(PassiveReferenceDye.Name);

            for (int i = 0; i < probeTypeArray.Length; i++)
            {
                ProbeType mt = probeTypeArray[i];
                if (mt != null)
                {
                    CalculateNormalizedDoseMeterValuesPerDye(mt.ReporterDye.Name);
                }
            }
        }

        /// <summary>
        /// Treats the secondary run's images as continuing after this run's list. Example: with 12
        /// primary images, index 14 returns the secondary list's entry 2. Without a secondary run,
        /// an index past the end gives null.
        /// </summary>
        public BMImage GetImageFromImageKeyListIndex(int imageKeyIndex)
        {
            if (ImageDataArrayList != null)
            {
                if (secondaryAnalysisChipRun == null)
                {
                    if (imageKeyIndex < ImageDataArrayList.Count)
                        return ImageDataArrayList[imageKeyIndex] as BMImage;
                }
                else
                {
                    if (imageKeyIndex < ImageDataArrayList.Count)
                        return ImageDataArrayList[imageKeyIndex] as BMImage;

                    imageKeyIndex -= ImageDataArrayList.Count;
                    return secondaryAnalysisChipRun.ImageDataArrayList[imageKeyIndex] as BMImage;
                }
            }
            return null;
        }

        /// <summary>
        /// Each data index takes probeTypeArray.Length + 1 consecutive slots: slot 0 is used when
        /// the dye matches no reporter dye, and reporter i uses slot i + 1. Example: two probe
        /// types, index 3, the second reporter dye gives 3 * 3 + 2 = 11. Indices past the primary
        /// list go on into the secondary run's list.
        /// </summary>
        public BMImage GetBMImageFromImageIndex(int index, string dye)
        {
            if (ImageDataArrayList == null)
                return null;

            int dye_num = 0;
            for (int i = 0; i < probeTypeArray.Length; i++)
            {
                if (probeTypeArray[i].ReporterDye.Name == dye)
                    dye_num = i + 1;
            }
            int real_index = index * (probeTypeArray.Length + 1) + dye_num;

            if (real_index < ImageDataArrayList.Count)
                return ImageDataArrayList[real_index] as BMImage;

            if (secondaryAnalysisChipRun != null && secondaryAnalysisChipRun.ImageDataArrayList != null)
            {
                real_index -= ImageDataArrayList.Count;
                if (real_index < secondaryAnalysisChipRun.ImageDataArrayList.Count)
                    return secondaryAnalysisChipRun.ImageDataArrayList[real_index] as BMImage;
            }

            return null;
        }

        /// <summary>
        /// Primary images come first, then the secondary run's. Entries that are not BMImage become
        /// null through the as cast, so list positions still match the combined indices.
        /// </summary>
        public List<BMImage> GetFullBMImageList()
        {
            List<BMImage> list = new List<BMImage>();

            if (ImageDataArrayList != null)
            {
                for (int i = 0; i < ImageDataArrayList.Count; i++)
                {
                    list.Add(ImageDataArrayList[i] as BMImage);
                }
            }

            if (secondaryAnalysisChipRun != null && secondaryAnalysisChipRun.ImageDataArrayList != null)
            {
                for (int i = 0; i < secondaryAnalysisChipRun.ImageDataArrayList.Count; i++)
                {
                    list.Add(secondaryAnalysisChipRun.ImageDataArrayList[i] as BMImage);
                }
            }

            return list;
        }

        /// <summary>
        /// Same combined order as GetFullBMImageList but with the raw entries, so nothing is cast
        /// or turned into null.
        /// </summary>
        public List<object> GetFullBMImageObjectList()
        {
            List<object> list = new List<object>();

            if (ImageDataArrayList != null)
            {
                for (int i = 0; i < ImageDataArrayList.Count; i++)
                {
                    list.Add(ImageDataArrayList[i]);
                }
            }

            if (secondaryAnalysisChipRun != null && secondaryAnalysisChipRun.ImageDataArrayList != null)
            {
                for (int i = 0; i < secondaryAnalysisChipRun.ImageDataArrayList.Count; i++)
                {
                    list.Add(secondaryAnalysisChipRun.ImageDataArrayList[i]);
                }
            }

            return list;
        }

        /// <summary>
        /// Counts data indices, not images, by dividing each list by the slots per index. Example:
        /// 9 images with two probe types gives 3. Integer division drops an incomplete trailing
        /// group.
        /// </summary>
        public int GetFullImageCount()
        {
            int totalCount = 0;
            if (ImageDataArrayList != null)
                totalCount += ImageDataArrayList.Count / (probeTypeArray.Length + 1);

            if (secondaryAnalysisChipRun != null && secondaryAnalysisChipRun.ImageDataArrayList != null)
                totalCount += (secondaryAnalysisChipRun.ImageDataArrayList.Count / (probeTypeArray.Length + 1));

            return totalCount;
        }

        /// <summary>
        /// Searches only this run's list and compares file names case-insensitively; the first
        /// match wins.
        /// </summary>
        public BMImage FindBMImageFromFileName(string strImageFileName)
        {
            if (ImageDataArrayList == null || ImageDataArrayList.Count < 1)
                return null;

            for (int i = 0; i < ImageDataArrayList.Count; i++)
            {
                BMImage im = ImageDataArrayList[i] as BMImage;
                if (im != null && String.Compare(im.FileName, strImageFileName, true) == 0)
                {
                    return im;
                }
            }
            return null;
        }

        /// <summary>
        /// The foreach casts every element to BMImage, so the list must hold only BMImage entries
        /// or nulls. Only this run's images are searched, and the first one with this data index
        /// and dye name is returned.
        /// </summary>
        public BMImage FindBMImageFromDyeAndIndex(string dyeName, int data_index)
        {
            if (ImageDataArrayList == null)
                return null;

            foreach (BMImage im in ImageDataArrayList)
            {
                if (im != null && im.DataIndex == data_index && im.DyeUsed.Name == dyeName)
                {
                    return im;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the position in this run's ImageDataArrayList of the first image with this data
        /// index and dye name, or -1. Secondary run images are not searched.
        /// </summary>
        public int FindImageArrayIndexFromDyeAndIndex(string dyeName, int data_index)
        {
            if (ImageDataArrayList == null)
                return -1;

            for (int k = 0; k < ImageDataArrayList.Count; k++)
            {
                BMImage im = ImageDataArrayList[k] as BMImage;
                if (im != null && im.DataIndex == data_index && im.DyeUsed.Name == dyeName)
                {
                    return k;
                }
            }

            return -1;
        }


    }
}
