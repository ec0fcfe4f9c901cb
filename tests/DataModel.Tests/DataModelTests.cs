/*
 * Tests the chip-run data model through files. Runs are built from chip definitions in the test
 * Data folder, annotated, then saved to temporary folders and reopened or combined, and the checks
 * read the results back. The static constructor points both file-path roots at that Data folder
 * before any test runs, so definitions, chemistry and plate files are found there. NewRun and
 * Annotate build the runs most tests share, and SaveAndCombine writes two runs to disk before
 * merging them. Other tests cover plate CSV import and export, chemistry lookups, calibration
 * databases, and failed template saves and end-point conversions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AcquisitionDataType;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using Pelmemex.VelnoRia.DataModel.SystemCalibrations;
using Pelmemex.VelnoRia.GeneralOperation;
using Xunit;

namespace DataModel.Tests
{
    public class DataModelTests
    {
        /// <summary>
        /// The Data folder beside the test assembly. Every input path in these tests starts here,
        /// and every output path starts in a temporary folder.
        /// </summary>
        static readonly string DataDir = Path.Combine(Path.GetDirectoryName(typeof(DataModelTests).Assembly.Location), "Data");

        /// <summary>
        /// Runs once, before the first test touches the type. That is why RetrieveChipDefinitions
        /// and RetrievePreDefinedAppData can be called later without a path.
        /// </summary>
        static DataModelTests()
        {
            XML_FILE_PATH.ApplicationFolderPath = DataDir;
            DATA_FILE_PATH.ApplicationFolderPath = DataDir;
        }

        /// <summary>
        /// Each call makes a new folder under the system temp path, named by a GUID in its 32-digit
        /// N form, so tests running side by side do not share files. Nothing here deletes these
        /// folders.
        /// </summary>
        static string NewTempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "DataModelTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Builds a gene-expression run on the named chip definition, with system SYS1, ROX as
        /// passive reference and the single probe type FAM-MGB, then adds empty sample and reagent
        /// containers. The barcode is the name with a BC- prefix. The definition load is asserted,
        /// so a missing chip file fails the test here.
        /// </summary>
        static ChipRun NewRun(string chipFile, string name)
        {
            ChipDefinition def = null;
            Assert.True(VelnoRiaChip.LoadChipDefinition(Path.Combine(DataDir, "ApplicationData", "ChipDefinitions", chipFile), ref def));
            ChipRun run = new ChipRun(VelnoRiaApplications.GeneExpression);
            run.chipDefinition = def;
            run.Name = name;
            run.Barcode = "BC-" + name;
            run.SystemID = "SYS1";
            run.CCDCamera = new CameraBase();
            run.CreatePassiveReferenceDye("ROX");
            run.CreateProbeTypes(new string[] { "FAM-MGB" });
            run.NewSampleContainer();
            run.NewReagentContainer();
            return run;
        }

        /// <summary>
        /// Numbers inlets from 1 up to the definition's well counts. Each sample gets
        /// samplePrefix+i, and the first reagent of each mix gets assayPrefix+i. On Test4x4 with
        /// prefix A, the samples become A1 to A4.
        /// </summary>
        static void Annotate(ChipRun run, string samplePrefix, string assayPrefix)
        {
            for (int i = 1; i <= run.chipDefinition.sampleContainer.iNumberOfWells; i++)
                run.GetSampleByInlet(i).Name = samplePrefix + i;
            for (int i = 1; i <= run.chipDefinition.reagentContainer.iNumberOfWells; i++)
                run.GetReagentMixByInlet(i).ReagentArray[0].Name = assayPrefix + i;
        }

        [Fact]
        public void ChipRunSavedAndOpenedKeepsSamplesReagentsAndProtocol()
        {
            ChipRun run = NewRun("Test4x4.xml", "Run A");
            Annotate(run, "Sample ", "Assay ");
            // Inlet 2 becomes a standard at relative concentration 0.25, and reagent 3 becomes a
            // reference. The reopened run must keep these types and the concentration, not only
            // the names.
            run.GetSampleByInlet(2).SetTypeByName("Standard");
            run.GetSampleByInlet(2).SetRelativeConcentration(0.25);
            run.GetReagentMixByInlet(3).ReagentArray[0].SetTypeByName("Reference");
            run.ModelProtocol = new ProtocolModelTemplate();
            run.ModelProtocol.Name = "Fast PCR";
            string file = Path.Combine(NewTempDir(), "ChipRun.bml");

            Assert.True(ChipRun.SaveAs(run, file));
            ChipRun back = ChipRun.Open(file);

            Assert.NotNull(back);
            Assert.Equal("Run A", back.Name);
            // The chip type read back is the definition's Type, Test 4x4, not the file name.
            Assert.Equal("Test 4x4", back.chipDefinition.Type);
            Assert.Equal("Sample 4", back.GetSampleByInlet(4).Name);
            Assert.Equal("Standard", back.GetSampleByInlet(2).GetTypeName());
            Assert.Equal(0.25, back.GetSampleByInlet(2).GetRelativeConcentration());
            Assert.Equal("Assay 3", back.GetReagentMixByInlet(3).ReagentArray[0].Name);
            Assert.Equal("Reference", back.GetReagentMixByInlet(3).ReagentArray[0].GetTypeName());
            Assert.Equal("ROX", back.PassiveReferenceDye.Name);
            Assert.Equal("Fast PCR", back.ModelProtocol.Name);
        }

        /// <summary>Runs A and B on the chip, with the same assays, saved and combined.</summary>
        static ChipRun SaveAndCombineTwoRuns(string chipFile)
        {
            ChipRun a = NewRun(chipFile, "A");
            ChipRun b = NewRun(chipFile, "B");
            // Same assay names but different sample prefixes, so the combined run keeps one set of
            // assays and appends B's samples after A's.
            Annotate(a, "A", "Assay ");
            Annotate(b, "B", "Assay ");
            string err;
            ChipRun combined = SaveAndCombine(a, b, out err);
            // err is used only as the assertion message when combining returns null.
            Assert.True(combined != null, err);
            return combined;
        }

        /// <summary>
        /// Combining reads runs from files, so both runs are first saved into one fresh folder. The
        /// result is null, with a message in err, when the runs cannot be combined.
        /// </summary>
        static ChipRun SaveAndCombine(ChipRun a, ChipRun b, out string err)
        {
            string dir = NewTempDir();
            string fa = Path.Combine(dir, "a.bml"), fb = Path.Combine(dir, "b.bml");
            ChipRun.SaveAs(a, fa);
            ChipRun.SaveAs(b, fb);
            return ChipRun.CreateCombinedChipRun(new string[] { fa, fb }, out err);
        }

        [Fact]
        public void TwoRunsWithTheSameAssaysCombineIntoOneRunWithAllSamples()
        {
            // Each Test4x4 run has four sample inlets. The combined run therefore has 8: A1 to A4
            // on inlets 1-4 and B1 to B4 on inlets 5-8. Block 0 maps sample i to chamber i.
            ChipRun combined = SaveAndCombineTwoRuns("Test4x4.xml");
            Assert.True(combined.IsCombinedChipRun());
            Assert.Equal(8, combined.chipDefinition.sampleContainer.iNumberOfWells);
            Assert.Equal("A1", combined.GetSampleByInlet(1).Name);
            Assert.Equal("B1", combined.GetSampleByInlet(5).Name);
            Assert.Equal(new int[] { 1, 2, 3, 4, 5, 6, 7, 8 }, combined.chipDefinition.CamberInformation.BlockInfoArray[0].SampeToChamberMapping);
            Assert.Equal("Assay 4", combined.GetReagentMixByInlet(4).ReagentArray[0].Name);
        }

        [Fact]
        public void CombiningTwoBlockRunsPlacesTheSecondRunsSamplesAfterTheFirst()
        {
            // Each run here contributes 24 samples, so the mapping has 48 entries. Run B's first
            // sample, map[24], goes to chamber 25.
            ChipRun combined = SaveAndCombineTwoRuns("Test24x4TwoBlocks.xml");
            int[] map = combined.chipDefinition.CamberInformation.BlockInfoArray[0].SampeToChamberMapping;
            Assert.Equal(48, map.Length);
            Assert.Equal(1, map[0]);
            Assert.Equal(24, map[23]);
            Assert.Equal(25, map[24]);
            Assert.Equal(48, map[47]);
        }

        [Fact]
        public void CombiningRunsOfTwoBlocksOfFortyEightWellsMapsEveryWellOfTheLaterRun()
        {
            // The same assays: the second run's samples follow the first's.
            int[] samples = SaveAndCombineTwoRuns("Test48x48TwoBlocks.xml").chipDefinition.CamberInformation.BlockInfoArray[0].SampeToChamberMapping;
            // 96 entries for two runs of 48 samples. Index 72 lies in run B's half and maps to
            // chamber 49. No entry left at 0 means every sample of the later run got a chamber.
            Assert.Equal(96, samples.Length);
            Assert.Equal(49, samples[72]);
            Assert.DoesNotContain(0, samples);

            // The same samples: the second run's assays follow the first's.
            ChipRun a = NewRun("Test48x48TwoBlocks.xml", "A");
            ChipRun b = NewRun("Test48x48TwoBlocks.xml", "B");
            // Sample names S1 to S48 match while the assay prefixes differ, so this time the
            // assays of B are appended after those of A.
            Annotate(a, "S", "A");
            Annotate(b, "S", "B");
            string err;
            ChipRun combined = SaveAndCombine(a, b, out err);
            Assert.True(combined != null, err);
            int[] assays = combined.chipDefinition.CamberInformation.BlockInfoArray[0].ReagentToChamberMapping;
            Assert.Equal(96, assays.Length);
            Assert.Equal(49, assays[72]);
            Assert.DoesNotContain(0, assays);
        }

        [Fact]
        public void RunsWithFewerProbeTypesAreRefusedWithAMessage()
        {
            ChipRun a = NewRun("Test4x4.xml", "A");
            ChipRun b = NewRun("Test4x4.xml", "B");
            // Only run A gets a second probe type, so the runs disagree and combining must return
            // null with the message asserted below.
            a.CreateProbeTypes(new string[] { "FAM-MGB", "VIC-MGB" });
            Annotate(a, "S", "Assay ");
            Annotate(b, "S", "Assay ");
            string err;
            Assert.Null(SaveAndCombine(a, b, out err));
            Assert.Equal("Inconsistant probe types.", err);
        }

        [Fact]
        public void PlateCsvAndDispenseMapsFillTheContainersWhichExportToCsv()
        {
            ChipRun run = NewRun("Test4x4.xml", "Plates");
            // The plate CSVs fill the containers, and the .dsp files then assign plate wells to
            // inlets. The assertions show well B2 arriving at inlet 1 and A1 at inlet 4.
            Assert.True(run.LoadSampleContainerFromCSV(Path.Combine(DataDir, "SamplePlate.csv")));
            Assert.True(run.LoadSampleDispenseMapping(Path.Combine(DataDir, "SampleMap.dsp")));
            Assert.True(run.LoadReagentContainerFromCSV(Path.Combine(DataDir, "DetectorPlate.csv")));
            Assert.True(run.LoadReagentDispenseMapping(Path.Combine(DataDir, "AssayMap.dsp")));

            Assert.Equal("Samples 1", run.GetSampleContainter().Name);
            Assert.Equal("Blank", run.GetSampleByInlet(1).Name);          // B2 -> inlet 1
            Assert.Equal("Liver", run.GetSampleByInlet(4).Name);          // A1 -> inlet 4
            Assert.Equal("TP53", run.GetReagentMixByInlet(4).ReagentArray[0].Name);

            CSVReaderWriter writer = new CSVReaderWriter();
            Assert.True(run.ExportDAPlateToCSVWriter(writer, true, true));
            string file = Path.Combine(NewTempDir(), "plate.csv");
            Assert.True(writer.WriteFile(file));
            string[] lines = File.ReadAllLines(file);

            Assert.Equal("File Format,VelnoRia Digital Array Format V1.0", lines[0]);
            Assert.Equal("Plate Type,SBS96", lines[4]);
            Assert.Equal("Well Location,Sample Name,Sample Concentration,Sample Type,FAM-MGB,FAM-MGB Type", lines[6]);
            Assert.Equal("1,Blank,1,NTC,GAPDH,Reference", lines[7]);
            Assert.Equal("3,Kidney,0.5,Unknown,MYC,Unknown", lines[9]);
        }

        [Fact]
        public void ChipDefinitionsAndChemistryLoadFromXml()
        {
            // Reads every chip definition, then searches those offered for new gene-expression
            // runs for Test 4x4. def stays null if that definition is not among them.
            VelnoRiaChip chips = new VelnoRiaChip();
            Assert.True(chips.RetrieveChipDefinitions());
            ArrayList geChips = chips.GetCompatibleChipDefinitionsForNewChipRuns(VelnoRiaApplications.GeneExpression);
            ChipDefinition def = null;
            foreach (ChipDefinition d in geChips)
                if (d.Type == "Test 4x4")
                    def = d;
            Assert.NotNull(def);
            Assert.Equal(4, def.reagentContainer.iNumberOfWells);
            Assert.Equal(new int[] { 1, 2, 3, 4 }, def.CamberInformation.BlockInfoArray[0].ReagentToChamberMapping);

            // ChemistryData is static, so the lookups that follow see what this load stored there.
            // The probe's reporter dye must be the very object held in DyeArray[1], not an equal
            // copy.
            Assert.True(AppDataCollection.GetSingleton().RetrievePreDefinedAppData(false));
            Assert.Equal(2, ChemistryData.DyeArray.Length);
            ProbeType probe = ChemistryData.FindProbeType("FAM-MGB");
            Assert.Same(ChemistryData.DyeArray[1], probe.ReporterDye);
            Assert.Equal("NFQ-MGB", probe.quencher.Name);
            Assert.Equal(1.5, ChemistryData.DyeArray[0].d60To20ExposureRatio);
            Assert.Equal(2.0, ChemistryData.DyeArray[1].dPassiveReferenceDefaultExposureTime);
        }

        /// <summary>
        /// Builds a 4 by 3 grid of gains for one dye on chip CHIP1 of SYS1. Points sit at x = 10 +
        /// 25*i and y = 20 + 30*j, running from (10,20) to (85,80) inside the 100 by 100 rectangle
        /// used below. gain(i, j) supplies each value.
        /// </summary>
        static GainAtColor Calibration(Dye dye, Func<int, int, double> gain)
        {
            GainAtColor gac = new GainAtColor(4, 3, dye);
            gac.Barcode = "CHIP1";
            gac.SystemID = "SYS1";
            gac.x_loc = new double[4, 3];
            gac.y_loc = new double[4, 3];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 3; j++)
                {
                    gac.gains[i, j] = gain(i, j);
                    gac.x_loc[i, j] = 10 + 25 * i;
                    gac.y_loc[i, j] = 20 + 30 * j;
                }
            return gac;
        }

        [Fact]
        public void SystemCalibrationDatabaseOpensFitsAndExportsRatios()
        {
            Dye rox = new Dye { Name = "ROX", dExcitationFilterWaveLength = 580, dEmissionFilterWaveLength = 610 };
            Dye fam = new Dye { Name = "FAM", dExcitationFilterWaveLength = 485, dEmissionFilterWaveLength = 520 };
            // ROX is flat at 1, so the FAM/ROX ratio equals FAM's gain. That gain rises by 0.1 per
            // step in i and 0.05 per step in j.
            GainAtColor gRox = Calibration(rox, (i, j) => 1.0);
            GainAtColor gFam = Calibration(fam, (i, j) => 1.0 + 0.1 * i + 0.05 * j);
            SystemCalibrationDB db = new SystemCalibrationDB("SYS1", new Rectangle(0, 0, 100, 100));
            db.Add(new List<GainAtColor> { gRox, gFam });
            string runDir = NewTempDir();
            Directory.CreateDirectory(Path.Combine(runDir, "Data"));
            // Saved under the run folder's Data subfolder with the system ID as file name.
            // GetMySystemDB then finds it from the run folder and the ID.
            Assert.True(OpticalUniformityCorrection.SaveCals(Path.Combine(runDir, "Data", "SYS1.scfdb"), db));

            SystemCalibrationDB opened = OpticalUniformityCorrection.GetMySystemDB(runDir, "SYS1");

            Assert.NotNull(opened);
            Assert.Equal(new List<string> { "CHIP1" }, opened.GetChipBarcodes());
            // The ratio FAM/ROX is linear in the position, so the cubic surface reproduces it:
            // gain 1 + 0.1*i + 0.05*j at x = 10 + 25*i, y = 20 + 30*j, over its mean 1.2.
            SurfaceModel sm = opened.GetSurfModel("CHIP1", fam, rox);
            // x = 60 and y = 50 are grid point i = 2, j = 1, where the gain is 1.25. The mean over
            // the 12 points is 1 + 0.1*1.5 + 0.05*1 = 1.2, so the fitted value must match
            // 1.25/1.2, about 1.0417, to six places.
            Assert.Equal((1.0 + 0.1 * 2 + 0.05 * 1) / 1.2, sm.Calc(60, 50), 6);
            string csv = Path.Combine(runDir, "ratios.csv");
            Assert.True(opened.ExportRatios("CHIP1", gRox.Name, "ALL", csv));
            string[] lines = File.ReadAllLines(csv);
            Assert.Equal("CHIP1,Ratios,FAM(485-520),ROX(580-610)", lines[0]);
            Assert.Equal("CHIP1,Fitted Ratios,FAM(485-520),ROX(580-610)", lines[5]);

            // A database with no calibrations exports no chip and writes no file.
            string none = Path.Combine(runDir, "none.csv");
            Assert.False(new SystemCalibrationDB("SYS2", new Rectangle(0, 0, 100, 100)).ExportRatios("ALL", gRox.Name, gFam.Name, none));
            Assert.False(File.Exists(none));
        }

        [Fact]
        public void TemplateThatCannotBeWrittenLeavesTheRunsImagesAndSystem()
        {
            ChipRun run = NewRun("Test4x4.xml", "Acquired");
            ArrayList images = new ArrayList { new Pelmemex.VelnoRia.DataModel.Images.BMImage() };
            run.ImageDataArrayList = images;
            // The Missing folder is never created, so writing the template throws. The run must
            // still hold the same image list and its system ID afterwards.
            string file = Path.Combine(NewTempDir(), "Missing", "Template.bml");

            Assert.ThrowsAny<Exception>(() => ChipRun.SaveAsNewTemplate(run, file));

            // Same instance, not just equal contents.
            Assert.Same(images, run.ImageDataArrayList);
            Assert.Equal("SYS1", run.SystemID);
        }

        [Fact]
        public void EndPointConversionThatRefusesLeavesTheExistingRunInPlace()
        {
            ChipRun run = NewRun("Test4x4.xml", "Single");
            // With two images the conversion refuses, and its message mentions a single cycle. The
            // ChipRun.bml already in the output folder must keep its text.
            run.ImageDataArrayList = new ArrayList { new Pelmemex.VelnoRia.DataModel.Images.BMImage(), new Pelmemex.VelnoRia.DataModel.Images.BMImage() };
            string outDir = NewTempDir();
            string existing = Path.Combine(outDir, "ChipRun.bml");
            File.WriteAllText(existing, "existing run");
            string err = "";

            Assert.False(run.ConvertToEndPoint(outDir, ref err));

            Assert.Contains("single cycle", err);
            Assert.Equal("existing run", File.ReadAllText(existing));
        }
    }
}
