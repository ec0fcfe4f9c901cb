/*
 * Reads and writes a chip run's plate setups as CSV for three kinds of analysis: digital array
 * plates, genotyping assay plates, and immuno and sample plates loaded through PlateReader. The
 * reader-based imports first require exactly one row-layout plate header block and one
 * column-layout well block. They then walk the blocks, taking plate name, barcode and type from
 * the header block and per-well data from the well block. The filename-based loaders clear
 * PlateReader, load the file, build a fresh container and fill it well by well, restoring the
 * container held before when a step fails. Successful imports carry an earlier
 * ToChipContainerMapping over to the new container when the container type, and in most paths the
 * format, match.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

using System.Windows.Forms;

using Pelmemex;
using Pelmemex.VelnoRia;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.GeneralOperation;

namespace Pelmemex.VelnoRia.DataModel
{
    public partial class ChipRun : Element, IParameterStore
    {
        #region public API for DA chip analysis

        /// <summary>
        /// import the DA inlet plate setup from a csv reader
        /// </summary>
        /// <param name="csvReader"></param>
        /// <param name="importSamples"></param>
        /// <param name="importDetectors"></param>
        public void ImportDAPlateFromCSVReader(CSVReaderWriter csvReader, bool importSamples, bool importDetectors)
        {
            // A missing reader is reported by throwing, unlike the export and genotyping paths,
            // which return false; every failure in this method surfaces as an exception for the
            // caller to show.
            if (csvReader == null)
            {
                throw (new ArgumentException("Csv reader is not initialized"));
            }

            // tell the csv data block what block it contains

            string[] daPlateHeaders = new string[] {
                "File Format",
                "DA Plate Name",
                "Barcode ID",
                "Description",
                "Plate Type"
            };

            // The well block is recognised by its single "Well Location" column header alone; the
            // whole block is then handed to ProcessDAInletDefinition, which decides which other
            // columns to read.
            string[] assayPlateHeaders = new string[] {
                "Well Location"
            };

            // The "File Format" cell must equal this text, compared case-insensitively below;
            // ExportDAPlateToCSVWriter writes the same text, so an exported plate can be read back
            // here.
            string TEXT_CURRENT_DAPLATE_FILE_FORMAT = "VelnoRia Digital Array Format V1.0";

            // header for DA plate : must be one
            if (csvReader.GetBlockHeaderCount(0, CSVReaderWriter.Layout.Row, daPlateHeaders) != 1)
            {
                // Zero matches means there is no plate header, and two or more would leave the
                // name and barcode ambiguous, so both cases reject the file before any container
                // is touched.
                throw (new Exception("Invalid file format"));
            }

            // header of DA VPlate : must be one
            if (csvReader.GetBlockHeaderCount(0, CSVReaderWriter.Layout.Column, assayPlateHeaders) != 1)
            {
                // The same exactly-one rule applies to the column-layout well block, so a file
                // without it fails before the run is changed.
                throw (new Exception("Invalid file format"));
            }

            // parse each block
            for (int i = 0; i < csvReader.Blocks.Length; ++i)
            {
                // Each block is classified by its headers; a block that matches neither header set
                // is passed over without error.
                CSVReaderWriter.CSVReaderBlock block = csvReader.Blocks[i];
                if (block == null)
                {
                    // Empty slots in Blocks are skipped rather than treated as a format error.
                    continue;
                }

                // check for daplate layout
                if (block.TestBlockHeaders(0, CSVReaderWriter.Layout.Row, daPlateHeaders) == CSVReaderWriter.Confidence.Match)
                {
                    // The block is set to row layout with one header, so that GetDataItem can look
                    // up a field by name and read index 0 as its value, the same shape that the
                    // export writes.
                    block.DataLayout = CSVReaderWriter.Layout.Row;
                    block.NumberOfHeaders = 1;

                    // Each required field that cannot be read throws an error naming that field;
                    // "Description" is part of the header set used for matching but is not read
                    // here.
                    string fileFormat = string.Empty;
                    if (!block.GetDataItem("File Format", 0, ref fileFormat))
                    {
                        throw (new Exception("File format field is missing"));
                    }

                    string name = string.Empty;
                    if (!block.GetDataItem("DA Plate Name", 0, ref name))
                    {
                        throw (new Exception("DA Plate Name field is missing"));
                    }

                    string barcode = string.Empty;
                    if (!block.GetDataItem("Barcode ID", 0, ref barcode))
                    {
                        throw (new Exception("Barcode ID field is missing"));
                    }

                    string plateType = string.Empty;
                    if (!block.GetDataItem("Plate Type", 0, ref plateType))
                    {
                        throw new Exception("Plate Type field is missing");
                    }

                    // The format check is case-insensitive, so "velnoria digital array format v1.0"
                    // is accepted. It runs after all four fields are read, so a file missing a
                    // field reports that field rather than the format.
                    if (fileFormat.ToUpper() != TEXT_CURRENT_DAPLATE_FILE_FORMAT.ToUpper())
                    {
                        // Nothing in the run has been modified yet, so rejecting on format here
                        // leaves the containers as they were.
                        throw (new Exception("Incorrect file format"));
                    }

                    // These starting values are overwritten by every branch below; they only give
                    // the variables a definite value.
                    eContainerType containerType = eContainerType.FICC;
                    eContainerFormat containerFormat = eContainerFormat.SBS384;

                    // The file value is upper-cased and compared with the enum names, which are
                    // already upper case, so "sbs96" and "SbsPlate" both select a 96-well SBS
                    // plate.
                    if (plateType.ToUpper() == eContainerFormat.SBS96.ToString() || plateType.ToUpper() == "SBSPLATE")
                    {
                        containerType = eContainerType.SBSPlate;
                        containerFormat = eContainerFormat.SBS96;
                    }
                    else if (plateType.ToUpper() == eContainerFormat.SBS384.ToString())
                    {
                        // "SBS384" in any case selects a 384-well SBS plate; "Inlets", which the
                        // export writes for FICC setups, reaches the else branch.
                        containerType = eContainerType.SBSPlate;
                        containerFormat = eContainerFormat.SBS384;
                    }
                    else
                    {
                        // default to FICC if not known
                        containerType = eContainerType.FICC;
                        containerFormat = eContainerFormat.SBS384;
                    }

                    // Containers are created only when absent; an existing container is kept and
                    // checked for compatibility below instead of being replaced.
                    if (this.sampleContainer == null)
                    {
                        // A new container takes the type and format decided from Plate Type, so
                        // the type check that follows always passes for it.
                        this.NewSampleContainer(containerType, containerFormat);
                    }

                    if (this.reagentContainer == null)
                    {
                        // The reagent container is created with the same type and format as the
                        // sample container, because both are named from the same plate header.
                        this.NewReagentContainer(containerType, containerFormat);
                    }

                    // Only the sample container's type is compared with the file; a mismatch
                    // throws with a message saying which dispensing setup the user must create.
                    if (this.sampleContainer.ContainerType != containerType)
                    {
                        string msg = string.Empty;
                        if (this.sampleContainer.ContainerType == eContainerType.FICC)
                        {
                            // The message wording follows the run's current type, so a FICC run
                            // points the user toward creating an SBS Plate setup.
                            msg = string.Format("The chip run is currently setup for Sample Inlet" +
                                                " dispensing which does not match the dispensing type of the import file.\n"+
                                                "To import this file you will need to create a new SBS Plate dispensing setup." );
                        }
                        else
                        {
                            msg = string.Format("The chip run is currently setup for SBS Plate" +
                                                " dispensing which does not match the dispensing type of the import file.\n" +
                                                "To import this file you will need to create a new Sample Inlet dispensing setup.");
                        }
                        
                        throw (new Exception(msg));
                    }

                    // For SBS plates the format must also match, and both containers must already
                    // have a plate mapping; FICC setups skip these checks. For example, an SBS384
                    // run importing an SBS96 file throws with "SBS384" and "SBS96" in the message.
                    if (this.sampleContainer.ContainerType == eContainerType.SBSPlate)
                    {
                        if (this.sampleContainer.ContainerFormat != containerFormat)
                        {
                            string msg = string.Format("The dispensing setup plate format {0} does not match " +
                                                       "the format in the import file {1}.\n" +
                                                       "To import this file you will need to create a new dispensing setup.",
                                                       this.sampleContainer.ContainerFormat.ToString(), containerFormat.ToString());
                             // The message lists the current format first and the file's format
                             // second, so the user can see which setup to recreate.
                             throw (new Exception(msg));
                        }

                        if (this.sampleContainer.ToChipContainerMapping == null)
                        {
                            // A null sample mapping stops the import before the reagent mapping is
                            // checked, and the same text is used for both cases.
                            throw new Exception("Importing a .csv file for SBS Plate dispensing requires that a plate mapping is first selected.");
                        }

                        if (this.reagentContainer.ToChipContainerMapping == null)
                        {
                            throw new Exception("Importing a .csv file for SBS Plate dispensing requires that a plate mapping is first selected.");
                        }
                    }

                    // success, set the data
                    this.sampleContainer.Name = this.reagentContainer.Name = name;
                    // Sample and reagent containers share the barcode, as they share the name;
                    // both are set only after every check for this header block has passed.
                    this.sampleContainer.Barcode = this.reagentContainer.Barcode = barcode;
                }                   
                // check for da reagent layout
                else if (block.TestBlockHeaders(0, CSVReaderWriter.Layout.Column, assayPlateHeaders) == CSVReaderWriter.Confidence.Match)
                {
                    // Both import flags are passed through unchanged; whether samples, detectors
                    // or both are taken from the well block is decided by
                    // ProcessDAInletDefinition.
                    ProcessDAInletDefinition(block, importSamples, importDetectors);
                }
            }
        }

        /// <summary>
        /// Checks the run's Description for the phrase below.
        /// </summary>
        public bool IsDoseMeterDisabled()
        {
            // The check is a case-insensitive substring match, so "Test - disable dosemeter"
            // counts as disabled; a null or empty Description returns false.
            return !string.IsNullOrEmpty(this.Description) && this.Description.ToUpper().Contains("DISABLE DOSEMETER");
        }

        /// <summary>
        /// Returns false without writing anything when the writer or sample container is missing.
        /// Otherwise it adds a five-field row-layout header block and, when CreateDAInletDefinition
        /// returns one, a column-layout well block, which is the shape ImportDAPlateFromCSVReader
        /// reads.
        /// </summary>
        public bool ExportDAPlateToCSVWriter(CSVReaderWriter csvWriter, bool exportSamples, bool exportDetectors)
        {
            if (csvWriter == null)
            {
                return false;
            }

            if (this.sampleContainer == null)
            {
                return false;
            }

            // This is the same format text the import checks against, so the two must be changed
            // together.
            string TEXT_CURRENT_DAPLATE_FILE_FORMAT = "VelnoRia Digital Array Format V1.0";

            //--------------------
            //
            //   Header 1, layout row
            //     5 rows x 1 col
            //
            //--------------------

            CSVReaderWriter.CSVReaderBlock dataBlock1 = new CSVReaderWriter.CSVReaderBlock();
            // The header block has one header column and one value column, with five rows: field
            // names go in column 0 and each value is set by name at data index 0.
            dataBlock1.DataLayout = CSVReaderWriter.Layout.Row;
            dataBlock1.NumberOfHeaders = 1;
            dataBlock1.HeaderIndex = 0;
            dataBlock1.NumberDataRows = 5;
            dataBlock1.NumberDataColumns = 1;

            // Header rows are written in the order of the import's header set, so TestBlockHeaders
            // can match the block when the file is read back.
            dataBlock1.SetHeaderItem(0, 0, "File Format");     // row 0
            dataBlock1.SetHeaderItem(1, 0, "DA Plate Name");   // row 1
            dataBlock1.SetHeaderItem(2, 0, "Barcode ID");      // row 2
            dataBlock1.SetHeaderItem(3, 0, "Description");     // row 3
            dataBlock1.SetHeaderItem(4, 0, "Plate Type");      // row 4

            dataBlock1.SetDataItem("File Format", 0, TEXT_CURRENT_DAPLATE_FILE_FORMAT);
            dataBlock1.SetDataItem("DA Plate Name", 0, sampleContainer.Name);   // row 1
            dataBlock1.SetDataItem("barcode id", 0, sampleContainer.Barcode);            // row 2
            dataBlock1.SetDataItem("Description", 0, sampleContainer.Description);       // row 3
            // FICC containers are written as "Inlets" and SBS plates as their format name, such as
            // "SBS96"; on import, "Inlets" falls to the default branch and maps back to FICC with
            // SBS384.
            dataBlock1.SetDataItem("Plate Type", 0, sampleContainer.ContainerType == eContainerType.FICC ? "Inlets" : sampleContainer.ContainerFormat.ToString());      // row 4

            // The header block is added first, so it comes before the well block in the written
            // file.
            csvWriter.AddBlock(dataBlock1);

            //--------------------
            //
            //   Data block layout Column loaded directly from ChipInfo
            //
            //--------------------

            CSVReaderWriter.CSVReaderBlock dataBlock2 = CreateDAInletDefinition(exportSamples, exportDetectors);

            // When no well block is produced, only the header block is written; the DA import
            // requires exactly one "Well Location" block and would reject that file.
            if (dataBlock2 != null)
            {            
                csvWriter.AddBlock(dataBlock2);
            }

            // True means the blocks were added to the writer; actually saving the writer's
            // contents is left to the caller.
            return true;
        }

        /// <summary>
        /// For each row of a column-layout well block, this method finds the reagent mix for that
        /// well and sets its assay name and the names of its first two reagents. It returns false
        /// only when the block, the reagent container or the genotyping application data is
        /// missing; rows it cannot place are skipped, and it still returns true.
        /// </summary>
        private bool ProcessSNPAssayDefinition(CSVReaderWriter.CSVReaderBlock block, bool bIsInletType)
        {
            if (block == null)
            {
                return false;
            }

            // check to make sure the proper chip info is setup (should be)
            if (reagentContainer == null)
            {
                return false;
            }

            // The block's layout is fixed here so that lookups by column header and row index
            // work, whatever layout was set before.
            block.DataLayout = CSVReaderWriter.Layout.Column;
            block.NumberOfHeaders = 1;

            GenoTypeAppData daData = this.ApplicationData as GenoTypeAppData;
            if (daData == null)
            {
                return false;
            }

            // Allele column headers are built from the label setup for the first two probe types
            // plus " Name"; for example, a label "Allele X" gives the column "Allele X Name".
            string alelle1AssayCol = daData.LabelSetup.GetAlleleLabelFromProbeType(probeTypeArray[0].Name) + " Name";
            string alelle2AssayCol = daData.LabelSetup.GetAlleleLabelFromProbeType(probeTypeArray[1].Name) + " Name";

            // put block into datamember
            for (int i = 0; i < block.NumberDataRows; ++i)
            {
                string strPlatePos = "";
                string assayname = "";
                string allele1assayname = "";
                string allele2assayname = "";

                // Rows with no Well Location value are skipped without touching any mix.
                if (block.GetDataItem("Well Location", i, ref strPlatePos))
                {
                    int samIdx = 0;
                    int plateRow = 0, plateCol = 0;

                    // Inlet setups give a 1-based inlet number; plate setups give a position
                    // string that ParsePlatePosition splits into row and column. A row whose value
                    // fails either conversion is skipped.
                    if (bIsInletType)
                    {
                        try
                        {
                            samIdx = System.Convert.ToInt32(strPlatePos);
                        }
                        catch
                        {
                            continue; //Ignore for now
                        }
                    }
                    else
                    {
                        if (!Utilities.ParsePlatePosition(strPlatePos, out plateRow, out plateCol))
                        {
                            continue; //Ignore for now
                        }
                    }
                
                    // The results of these reads are not checked; each string starts empty, so
                    // what a mix receives for a column the row lacks depends on GetDataItem.
                    block.GetDataItem("Assay Name", i, ref assayname);
                    block.GetDataItem(alelle1AssayCol, i, ref allele1assayname);
                    block.GetDataItem(alelle2AssayCol, i, ref allele2assayname);

                    ReagentMix mix = null;
                    try
                    {
                        // Inlet n maps to index n - 1, so "12" selects ReagentMixArray[11]; an
                        // index out of range throws, and the catch skips that row.
                        if (bIsInletType)
                        {
                            mix = this.reagentContainer.ReagentMixArray[samIdx - 1];
                        }
                        else
                        {
                            // GetReagentMix takes the column before the row, the reverse of the
                            // order ParsePlatePosition returns them in.
                            mix = this.reagentContainer.GetReagentMix(plateCol, plateRow);                
                        }
                    }
                    catch
                    {
                        continue; //Ignore for now
                    }
                    // Each allele column writes to the reagent at the same position in the mix:
                    // the first column to reagent 0 and the second to reagent 1.
                    if (mix != null)
                    {
                        mix.Name = assayname;
                        mix.ReagentArray[0].Name = allele1assayname;
                        mix.ReagentArray[1].Name = allele2assayname;

                    }
                }
            }

            return true;
        }
        #endregion

        #region public API for 3 color chip analysis

        /// <summary>
        /// Wraps importGenoTypingAssayPlate so a failed import leaves the run unchanged. It shows a
        /// message box on failure, so it is meant to be called from the UI.
        /// </summary>
        public bool ImportGenoTypingAssayPlateFromCSVReader(CSVReaderWriter csvReader)
        {
            bool retVal = true;

            // Save off current plate mapping settings
            ReagentContainer origReagentContainer = this.reagentContainer;
            // The current reagent container is set aside and cleared because the inner import only
            // creates a container when none exists, so it always builds a fresh one from the file.
            this.reagentContainer = null;

            retVal = importGenoTypingAssayPlate(csvReader);
                       
            // Restore the plate mapping settings if success else the old mapping
            if (retVal)
            {
                // On success, the previous plate mapping is reused only when the new container has
                // the same type and format; otherwise the new container keeps the mapping it was
                // created with.
                if (origReagentContainer != null && this.reagentContainer.ContainerType == origReagentContainer.ContainerType && this.reagentContainer.ContainerFormat == origReagentContainer.ContainerFormat)
                {
                    this.reagentContainer.ToChipContainerMapping = origReagentContainer.ToChipContainerMapping;
                }
            }
            else
            {
                MessageBox.Show("Error in reading the selected file.", "File Import");
                // On failure the original container, with its own mapping and contents, is put
                // back in place of anything partly built.
                this.reagentContainer = origReagentContainer;
            }

            return retVal;
        }

        /// <summary>
        /// import the genotyping assay plate setup from a csv reader
        /// </summary>
        /// <param name="csvReader"></param>
        /// <returns></returns>
        private bool importGenoTypingAssayPlate(CSVReaderWriter csvReader)
        {
            // Every failure in this method, including exceptions raised while parsing, results in
            // false rather than a thrown exception; the wrapper above decides what the user sees.
            if (csvReader == null)
            {
                return false;
            }

            // Genotyping application data is required because the allele column names come from
            // its label setup.
            GenoTypeAppData daData = this.ApplicationData as GenoTypeAppData;
            if (daData == null)
            {
                return false;
            }

            string alelle1AssayCol = daData.LabelSetup.GetAlleleLabelFromProbeType(probeTypeArray[0].Name) + " Name";
            string alelle2AssayCol = daData.LabelSetup.GetAlleleLabelFromProbeType(probeTypeArray[1].Name) + " Name";

            // tell the csv data block what block it contains
            string[] daPlateHeaders = new string[] {
                "File Format",
                "Assay Plate Name",
                "Barcode ID",
                "Description",
                "Plate Type"
            };

            // Unlike the DA import, the well block must carry all four headers, including the two
            // allele columns built from the current label setup, so a file written under other
            // labels is not recognised and the header count check returns false.
            string[] genotypeHeaders = new string[] {
                "Well Location",
                "Assay Name",
                alelle1AssayCol,
                alelle2AssayCol
            };

            // The genotyping format text differs from the DA one, so a DA plate file is rejected
            // here at the format check.
            string TEXT_CURRENT_DAPLATE_FILE_FORMAT = "VelnoRia GenoType Format V1.0";
            string plateName = "";
            string barcodeID = "";

            // Any exception from the header checks or block parsing is caught below and turned
            // into false.
            try
            {
                // header for assay plate : must be one
                if (csvReader.GetBlockHeaderCount(0, CSVReaderWriter.Layout.Row, daPlateHeaders) != 1)
                {
                    return false;
                }

                // header of genotype assays : must be one
                if (csvReader.GetBlockHeaderCount(0, CSVReaderWriter.Layout.Column, genotypeHeaders) != 1)
                {
                    return false;
                }

                // Plate type and the inlet flag are set by the header block and read by the well
                // block, so the header block must come first in Blocks for the right container to
                // be created.
                bool bIsInletType = false;
                string plateType = "";

                // parse each block
                for (int i = 0; i < csvReader.Blocks.Length; i++)
                {
                    CSVReaderWriter.CSVReaderBlock block = csvReader.Blocks[i];
                    if (block == null)
                    {
                        continue;
                    }

                    // check for daplate layout
                    if (block.TestBlockHeaders(0, CSVReaderWriter.Layout.Row, daPlateHeaders) == CSVReaderWriter.Confidence.Match)
                    {
                        block.DataLayout = CSVReaderWriter.Layout.Row;
                        block.NumberOfHeaders = 1;

                        string fileFormat = "";
                        if (!block.GetDataItem("File Format", 0, ref fileFormat))
                        {
                            return false;
                        }

                        // Here the format is checked before Plate Type is read, so a wrong format
                        // is reported even when other fields are missing.
                        if (fileFormat.ToUpper() != TEXT_CURRENT_DAPLATE_FILE_FORMAT.ToUpper())
                        {
                            return false;
                        }

                        if (!block.GetDataItem("Plate Type", 0, ref plateType))
                        {
                            return false;
                        }

                        // The inlet test is exact and case-sensitive: "Inlets" selects the inlet
                        // numbering, and any other text uses plate positions.
                        if (plateType == "Inlets")
                        {
                            bIsInletType = true;
                        }

                        // Name and barcode are optional; if a read fails, the strings set above
                        // keep their earlier value.
                        block.GetDataItem("Assay Plate Name", 0, ref plateName);
                        block.GetDataItem("Barcode ID", 0, ref barcodeID);
                    }
                    // check for assay layout
                    else if (block.TestBlockHeaders(0, CSVReaderWriter.Layout.Column, genotypeHeaders) == CSVReaderWriter.Confidence.Match)
                    {
                        // The wrapper has cleared the container, so one is created here from the
                        // plate type, for example "SBS96" gives an SBSPlate with SBS96 format. If
                        // the type matches none of the branches, no container is created and
                        // ProcessSNPAssayDefinition returns false.
                        if (this.reagentContainer == null)
                        {                            
                            if (bIsInletType)
                            {
                                this.NewReagentContainer(eContainerType.FICC, eContainerFormat.SBS384);
                            }
                            else if (string.Compare(plateType, "SBS96") == 0)
                            {
                                this.NewReagentContainer(eContainerType.SBSPlate, eContainerFormat.SBS96);
                            }
                            else if (string.Compare(plateType, "SBS384") == 0)
                            {
                                this.NewReagentContainer(eContainerType.SBSPlate, eContainerFormat.SBS384);
                            }
                        }

                        // A single well block that cannot be processed aborts the whole import.
                        if (!this.ProcessSNPAssayDefinition(block, bIsInletType))
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            // excel csv set the barcode id pos
            this.reagentContainer.Barcode = barcodeID;
            // Name and barcode are applied only after every block has been parsed without error.
            this.reagentContainer.Name = plateName;

            return true;
        }
        #endregion

        #region public API for real time chip analysis

        /// <summary>
        /// Loads an immuno plate file through PlateReader into a fresh ImmunoColumnsContainer,
        /// setting each listed well's name and comment. The first bad well shows a message, stops
        /// the loop and restores the original container. The method returns true only when every
        /// listed well was placed.
        /// </summary>
        public bool LoadImmunoReagentContainerFromCSV(string FileName)
        {
            bool retVal = false;

            try
            {
                // The reader is cleared first so data left from an earlier file does not mix with
                // this one.
                PlateReader.ClearPlateReader();
                try
                {
                    // A load failure is shown to the user and returns false before any container
                    // has been replaced.
                    PlateReader.SetCSV(FileName, PlateReader.ePlateType.ePlate_Immuno);
                }
                catch (Exception Ex)
                {
                    MessageBox.Show(Ex.Message, "Failed importing immuno plate from CSV", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    return false;
                }

                List<ImmunoWellInfo> ImmunoWells = PlateReader.GetImmunoWells();
                PlateInfo CurPlateInfo = PlateReader.GetPlateInfo();

                retVal = true;
                // The current container is kept so it can be restored on failure, or have its
                // mapping copied on success.
                ImmunoColumnsContainer origImmunoColumnsContainer = ImmunoColumnsContainer;
                // The plate type comparison is exact and case-sensitive: only "SBS96" takes the
                // plate branch, and every other value, including "SBS384", is read as inlet
                // numbers.
                if (CurPlateInfo.PlateType == "SBS96")
                {
                    NewImmunoColumnsContainer(eContainerType.SBSPlate, eContainerFormat.SBS96);

                    foreach (ImmunoWellInfo curImmunoWell in ImmunoWells)
                    {
                        int PlateRow = 0;
                        int PlateCol = 0;
                        // GetImmunoComponentSolutionMix takes the column before the row; a null
                        // result means the parsed position lies outside the new plate.
                        if (Pelmemex.VelnoRia.Common.Utilities.ParsePlatePosition(curImmunoWell.Location, out PlateRow, out PlateCol))
                        {
                            ImmunoComponentSolutionMix ImmunoComponent = ImmunoColumnsContainer.GetImmunoComponentSolutionMix(PlateCol, PlateRow);

                            if (ImmunoComponent == null)
                            {
                                MessageBox.Show("Incorrect well position : " + curImmunoWell.Location + ".", "Import Immuno Plate from CSV");
                                retVal = false;
                                break;
                            }
                            // Empty name or comment cells leave the value the new container was
                            // created with; string.Copy gives the component its own string
                            // instance.
                            if (!string.IsNullOrEmpty(curImmunoWell.Name))
                            {
                                ImmunoComponent.Name = string.Copy(curImmunoWell.Name);
                            }
                            if (!string.IsNullOrEmpty(curImmunoWell.Comment))
                            {
                                ImmunoComponent.Comment = string.Copy(curImmunoWell.Comment);
                            }
                        }
                        else
                        {
                            MessageBox.Show("Incorrect well position : " + curImmunoWell.Location + ".", "Import Immuno Plate from CSV");
                            retVal = false;
                            break;
                        }
                    }
                }
                else
                {
                    NewImmunoColumnsContainer(eContainerType.FICC, eContainerFormat.SBS384);
                    foreach (ImmunoWellInfo curImmunoWell in ImmunoWells)
                    {
                        int nWellPos = -1;
                        try
                        {
                            // Inlet locations must be 1-based integers; text that cannot be
                            // converted becomes -1 and falls into the error branch below.
                            nWellPos = Convert.ToInt32(curImmunoWell.Location);
                        }
                        catch (Exception)
                        {
                            nWellPos = -1;
                        }
                        // The upper bound is the well count of the chip definition's sample
                        // container; for example, "5" passes and selects index 4.
                        if ((nWellPos >= 1) && (nWellPos <= chipDefinition.sampleContainer.iNumberOfWells))
                        {
                            ImmunoComponentSolutionMix ImmunoComponent = ImmunoColumnsContainer[nWellPos - 1];
                            if (ImmunoComponent == null)
                            {
                                MessageBox.Show("Incorrect well position : " + curImmunoWell.Location + ".", "Import Immuno Plate from CSV");
                                retVal = false;
                                break;
                            }
                            if (!string.IsNullOrEmpty(curImmunoWell.Name))
                            {
                                ImmunoComponent.Name = string.Copy(curImmunoWell.Name);
                            }
                            if (!string.IsNullOrEmpty(curImmunoWell.Comment))
                            {
                                ImmunoComponent.Comment = string.Copy(curImmunoWell.Comment);
                            }
                        }
                        else
                        {
                            MessageBox.Show("Incorrect well position : " + curImmunoWell.Location + ".", "Import Immuno Plate from CSV");
                            retVal = false;
                            break;
                        }
                    }
                }

                // On success, the plate's name and barcode are set and the old mapping is reused
                // when the container type matches; the format is not compared here.
                if (retVal)
                {
                    ImmunoColumnsContainer.Name = CurPlateInfo.Name;
                    ImmunoColumnsContainer.Barcode = CurPlateInfo.Barcode;
                    if (origImmunoColumnsContainer != null && ImmunoColumnsContainer.ContainerType == origImmunoColumnsContainer.ContainerType)
                    {
                        ImmunoColumnsContainer.ToChipContainerMapping = origImmunoColumnsContainer.ToChipContainerMapping;
                    }
                }
                else
                {
                    // On failure the new, partly filled container is dropped and the original is
                    // put back.
                    ImmunoColumnsContainer = origImmunoColumnsContainer;
                }
            }
            catch (Exception ex)
            {
                // Exceptions raised while filling, for example from the indexer, end here with a
                // message and false.
                MessageBox.Show("Error in reading the selected file: " + ex.Message, "Import CSV File");
                retVal = false;
            }

            return retVal;
        }
        /// <summary>
        /// Follows the same steps as LoadImmunoReagentContainerFromCSV, but builds and fills an
        /// ImmunoRowsContainer instead of the columns container.
        /// </summary>
        public bool LoadImmunoSampleContainerFromCSV(string FileName)
        {
            bool retVal = false;
            try
            {
                // Clearing the shared reader here keeps rows data from picking up wells left by an
                // earlier columns or sample load.
                PlateReader.ClearPlateReader();
                try
                {
                    PlateReader.SetCSV(FileName, PlateReader.ePlateType.ePlate_Immuno);
                }
                catch (Exception Ex)
                {
                    MessageBox.Show(Ex.Message, "Failed importing immuno plate from CSV", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    return false;
                }
                List<ImmunoWellInfo> ImmunoWells = PlateReader.GetImmunoWells();
                PlateInfo CurPlateInfo = PlateReader.GetPlateInfo();

                retVal = true;
                // The earlier rows container is kept for restoring on failure and as the source of
                // the mapping on success.
                ImmunoRowsContainer origImmunoRowsContainer = ImmunoRowsContainer;
                // As in the columns loader, only the exact text "SBS96" selects plate positions;
                // other values are read as inlet numbers.
                if (CurPlateInfo.PlateType == "SBS96")
                {
                    NewImmunoRowsContainer(eContainerType.SBSPlate, eContainerFormat.SBS96);

                    foreach (ImmunoWellInfo curImmunoWell in ImmunoWells)
                    {
                        int PlateRow = 0;
                        int PlateCol = 0;
                        if (Pelmemex.VelnoRia.Common.Utilities.ParsePlatePosition(curImmunoWell.Location, out PlateRow, out PlateCol))
                        {
                            ImmunoComponentSolutionMix ImmunoComponent = ImmunoRowsContainer.GetImmunoComponentSolutionMix(PlateCol, PlateRow);

                            if (ImmunoComponent == null)
                            {
                                MessageBox.Show("Incorrect well position : " + curImmunoWell.Location + ".", "Import Immuno Plate from CSV");
                                retVal = false;
                                break;
                            }
                            if (!string.IsNullOrEmpty(curImmunoWell.Name))
                            {
                                ImmunoComponent.Name = string.Copy(curImmunoWell.Name);
                            }
                            if (!string.IsNullOrEmpty(curImmunoWell.Comment))
                            {
                                ImmunoComponent.Comment = string.Copy(curImmunoWell.Comment);
                            }
                        }
                        else
                        {
                            MessageBox.Show("Incorrect well position : " + curImmunoWell.Location + ".", "Import Immuno Plate from CSV");
                            retVal = false;
                            break;
                        }
                    }
                }
                else
                {
                    NewImmunoRowsContainer(eContainerType.FICC, eContainerFormat.SBS384);
                    foreach (ImmunoWellInfo curImmunoWell in ImmunoWells)
                    {
                        int nWellPos = -1;
                        try
                        {
                            nWellPos = Convert.ToInt32(curImmunoWell.Location);
                        }
                        catch (Exception)
                        {
                            nWellPos = -1;
                        }
                        // Valid inlet numbers run from 1 to the chip definition's sample well
                        // count and map to index n - 1.
                        if ((nWellPos >= 1) && (nWellPos <= chipDefinition.sampleContainer.iNumberOfWells))
                        {
                            ImmunoComponentSolutionMix ImmunoComponent = ImmunoRowsContainer[nWellPos - 1];
                            if (ImmunoComponent == null)
                            {
                                MessageBox.Show("Incorrect well position : " + curImmunoWell.Location + ".", "Import Immuno Plate from CSV");
                                retVal = false;
                                break;
                            }
                            if (!string.IsNullOrEmpty(curImmunoWell.Name))
                            {
                                ImmunoComponent.Name = string.Copy(curImmunoWell.Name);
                            }
                            if (!string.IsNullOrEmpty(curImmunoWell.Comment))
                            {
                                ImmunoComponent.Comment = string.Copy(curImmunoWell.Comment);
                            }
                        }
                        else
                        {
                            MessageBox.Show("Incorrect well position : " + curImmunoWell.Location + ".", "Import Immuno Plate from CSV");
                            retVal = false;
                            break;
                        }
                    }
                }

                if (retVal)
                {
                    ImmunoRowsContainer.Name = CurPlateInfo.Name;
                    ImmunoRowsContainer.Barcode = CurPlateInfo.Barcode;
                    // The mapping is carried over on a type match alone, as in the columns loader.
                    if (origImmunoRowsContainer != null && ImmunoRowsContainer.ContainerType == origImmunoRowsContainer.ContainerType)
                    {
                        ImmunoRowsContainer.ToChipContainerMapping = origImmunoRowsContainer.ToChipContainerMapping;
                    }
                }
                else
                {
                    ImmunoRowsContainer = origImmunoRowsContainer;
                }
            }
            catch (Exception ex)
            {
                // Errors from the reader or the container end here; the method then reports false.
                MessageBox.Show("Error in reading the selected file: " + ex.Message, "Import CSV File");
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Load sample container from file
        /// </summary>
        /// <param name="FileName">csv file holding the sample plate definition</param>
        /// <returns>
        /// true  - success loading
        /// false - fail to load
        /// </returns>
        public bool LoadSampleContainerFromCSV(string FileName)
        {
            // False is returned unless loading and every well assignment succeed.
            bool retVal = false;
            // The original container is captured before the try so that both the failure branch
            // and the outer catch can restore it.
            SampleContainer origSampleContainer = sampleContainer;
            try
            {
                PlateReader.ClearPlateReader();
                try
                {
                    PlateReader.SetCSV(FileName, PlateReader.ePlateType.ePlate_Sample);
                }
                catch (Exception Ex)
                {
                    MessageBox.Show(Ex.Message, "Import Sample Plate from CSV", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    return false;
                }

                // PlateCount is the number of plates found in the file, which must equal the
                // number of source plates the new SBS container has.
                int PlateCount = PlateReader.GetPlateCount();
                List<WellInfo> Wells = PlateReader.GetPlateWells();
                PlateInfo CurPlateInfo = PlateReader.GetPlateInfo();

                retVal = true;
                origSampleContainer = sampleContainer;
                // Plate type matching here ignores case, so "sbs96" is accepted, unlike in the
                // immuno loaders.
                if (string.Compare(CurPlateInfo.PlateType, "SBS96", true) == 0 || string.Compare(CurPlateInfo.PlateType, "SBS384", true) == 0)
                {
                    if (string.Compare(CurPlateInfo.PlateType, "SBS96", true) == 0)
                    {
                        NewSampleContainer(eContainerType.SBSPlate, eContainerFormat.SBS96);
                    }
                    else
                    {
                        NewSampleContainer(eContainerType.SBSPlate, eContainerFormat.SBS384);
                    }
                    // For example, a new container with two source plates and a file holding one
                    // plate gives a message and false, and the original container is restored at
                    // the end.
                    if (sampleContainer.NumberofSourcePlates != PlateCount)
                    {
                        MessageBox.Show("The number of imported plates does not match the number of source plates", "Import Sample Plate from CSV", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                        retVal = false;
                    }
                    else
                    {
                        for (int i = 0; i < PlateCount; i++)
                        {
                            // SetCSV has already loaded plate 0; each later plate i is loaded by
                            // clearing the reader and calling UpdateSampleDefinition with i, and
                            // its wells and info are read again.
                            if (i > 0)
                            {
                                PlateReader.ClearPlateReader();
                                PlateReader.UpdateSampleDefinition(FileName, i);
                                Wells = PlateReader.GetPlateWells();
                                CurPlateInfo = PlateReader.GetPlateInfo();
                            }
                            // Each plate index has its own sub-container, which takes that plate's
                            // name, barcode and description.
                            SampleContainer Sp = sampleContainer.GetSampleContainerByIndex(i);
                            Sp.Name = CurPlateInfo.Name;
                            Sp.Barcode = CurPlateInfo.Barcode;
                            Sp.Description = CurPlateInfo.Description;

                            foreach (WellInfo curWell in Wells)
                            {
                                int PlateRow = 0;
                                int PlateCol = 0;
                                if (Pelmemex.VelnoRia.Common.Utilities.ParsePlatePosition(curWell.Location, out PlateRow, out PlateCol))
                                {
                                    Sample CurSample = Sp.GetSample(PlateCol, PlateRow);
                                    if (CurSample == null)
                                    {
                                        MessageBox.Show("Incorrect well position : " + curWell.Location + ".", "Import Sample Plate from CSV");
                                        retVal = false;
                                        // This break leaves only the well loop, and later plates
                                        // are still processed, but retVal stays false, so the
                                        // whole import is rolled back at the end.
                                        break;
                                    }
                                    if (!string.IsNullOrEmpty(curWell.Name))
                                    {
                                        CurSample.Name = curWell.Name;
                                    }
                                    if (!string.IsNullOrEmpty(curWell.Concentration))
                                    {
                                        bool conversionError = false;
                                        try
                                        {
                                            CurSample.SetRelativeConcentration(Convert.ToDouble(curWell.Concentration));
                                        }
                                        catch (FormatException)
                                        {
                                            conversionError = true;
                                        }
                                        catch (OverflowException)
                                        {
                                            conversionError = true;
                                        }
                                        if (conversionError)
                                        {
                                            MessageBox.Show("Incorrect concentration value : " + curWell.Concentration + ".", "Import Sample Plate from CSV");
                                            retVal = false;
                                            break;
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(curWell.Type))
                                    {
                                        // The type is applied by name only when the cell is
                                        // non-empty, so blank cells keep the sample's default
                                        // type.
                                        CurSample.SetTypeByName(curWell.Type);
                                    }
                                }
                                else
                                {
                                    MessageBox.Show("Incorrect well position : " + curWell.Location + ".", "Import Sample Plate from CSV");
                                    retVal = false;
                                    break;
                                }
                            }
                        }
                    }
                }
                else if (string.Compare(CurPlateInfo.PlateType, "Inlets", true) == 0)
                {
                    // Inlet plates form a single container that takes its name, barcode and
                    // description directly from the plate info; PlateCount is not used here.
                    NewSampleContainer(eContainerType.FICC, eContainerFormat.SBS384);
                    sampleContainer.Name = CurPlateInfo.Name;
                    sampleContainer.Barcode = CurPlateInfo.Barcode;
                    sampleContainer.Description = CurPlateInfo.Description;

                    foreach (WellInfo curWell in Wells)
                    {
                        int nWellPos = -1;
                        try
                        {
                            nWellPos = Convert.ToInt32(curWell.Location);
                        }
                        catch (Exception)
                        {
                            nWellPos = -1;
                        }
                        // The well number must lie between 1 and the chip definition's sample well
                        // count; for example, "1" selects SampleArray[0].
                        if ((nWellPos >= 1) && (nWellPos <= chipDefinition.sampleContainer.iNumberOfWells))
                        {
                            Sample CurSample = sampleContainer.SampleArray[nWellPos - 1];
                            if (CurSample == null)
                            {
                                MessageBox.Show("Incorrect well position : " + curWell.Location + ".", "Import Sample Plate from CSV");
                                retVal = false;
                                break;
                            }
                            if (!string.IsNullOrEmpty(curWell.Name))
                            {
                                CurSample.Name = curWell.Name;
                            }
                            if (!string.IsNullOrEmpty(curWell.Concentration))
                            {
                                bool conversionError = false;
                                try
                                {
                                    CurSample.SetRelativeConcentration(Convert.ToDouble(curWell.Concentration));
                                }
                                catch (FormatException)
                                {
                                    conversionError = true;
                                }
                                catch (OverflowException)
                                {
                                    conversionError = true;
                                }
                                if (conversionError)
                                {
                                    MessageBox.Show("Incorrect concentration value : " + curWell.Concentration + ".", "Import Sample Plate from CSV");
                                    retVal = false;
                                    break;
                                }
                            }
                            if (!string.IsNullOrEmpty(curWell.Type))
                            {
                                CurSample.SetTypeByName(curWell.Type);
                            }
                        }
                        else
                        {
                            MessageBox.Show("Incorrect well position : " + curWell.Location + ".", "Import Sample Plate from CSV");
                            retVal = false;
                            break;
                        }
                    }
                }
                else
                {
                    // Any plate type other than the SBS types or "Inlets" is rejected, and the
                    // original container is restored below.
                    MessageBox.Show("Error reading the selected file.  The plate type is not valid.  Select either 'SBS96/384' or 'Inlets'.", "Import CSV File");
                    retVal = false;
                }

                if (retVal)
                {
                    // Successful imports refresh the container's reference contents before
                    // mappings are copied and the container is updated.
                    sampleContainer.RefreshReferenceContents();

                    // Mappings are copied plate by plate only when the old and new containers have
                    // the same number of source plates and each pair matches in type and format.
                    if (origSampleContainer != null && origSampleContainer.NumberofSourcePlates == sampleContainer.NumberofSourcePlates)
                    {
                        for (int i = 0; i < sampleContainer.NumberofSourcePlates; i++)
                        {
                            SampleContainer origsp = origSampleContainer.GetSampleContainerByIndex(i);
                            SampleContainer sp = sampleContainer.GetSampleContainerByIndex(i);
                            if (origsp.ContainerType == sp.ContainerType && origsp.ContainerFormat == sp.ContainerFormat)
                            {
                                sp.ToChipContainerMapping = origsp.ToChipContainerMapping;
                            }
                        }
                    }

                    // UpdateContainer runs last, after the names, the samples and any copied
                    // mappings are in place.
                    sampleContainer.UpdateContainer();
                }
                else
                {
                    // On failure the new container is dropped and the one held before the call is
                    // restored.
                    sampleContainer = origSampleContainer;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error in reading the selected file: " + ex.Message, "Import CSV File");
                // Exceptions after a new container has been created also restore the original, so
                // a failed load leaves the previous setup in place.
                sampleContainer = origSampleContainer;
                retVal = false;
            }

            return retVal;
        }

        #endregion
    }
}
