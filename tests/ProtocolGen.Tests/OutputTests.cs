/*
 * Builds a sample project through the ScriptBuilder helpers and checks two things derived from it:
 * the files the script generator writes and the report data set. Both tests follow the same setup,
 * LoadController, NewProject, a name for the version and AssignAll, before handing the version to
 * the code under test. The generator test explodes and generates every script of the version for
 * the chip's first barcode, then writes everything with SaveOutputFiles and decodes one output
 * script to inspect its text.
 */
using System;
using System.IO;
using System.Linq;
using Pelmemex.C1.ProtocolGen;
using Pelmemex.C1.ProtocolGen.ScriptGenerator;
using Pelmemex.VelnoRia.Common;
using Xunit;

namespace ProtocolGen.Tests
{
    public class OutputTests
    {
        [Fact]
        public void GeneratorWritesScriptsProjectThermalProtocolsAndCommonLibrary()
        {
            var ctrl = ScriptBuilder.LoadController();
            var version = ScriptBuilder.NewProject(ctrl);
            version.Name = "Staining";
            ScriptBuilder.AssignAll(version);
            var chip = version.ChipDefinition;
            // Output goes to a new GUID-named temp folder that the finally block removes even when
            // an assertion fails.
            string output = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            try
            {
                var generator = new C1ScriptGenerator(ControllerLicensing.GetSystemSecurity(string.Empty), chip, version, @"C:\Data\Scripts");
                foreach (var script in version.Scripts)
                {
                    // Every script is generated for the first barcode only, and SaveOutputFiles
                    // runs after the loop so it sees all of them.
                    generator.GenerateScriptForBarcode(ControllerScript.GetExplodedScript(script), chip.Barcodes[0]);
                }
                generator.SaveOutputFiles(version, output);

                string scripts = Path.Combine(output, "Scripts");
                // Three scripts give three .pyc files, and the project file must list exactly
                // those file names, one per line; both sides are sorted because the order in the
                // project file is not checked.
                Assert.Equal(3, Directory.GetFiles(scripts, "*.pyc").Length);
                string[] project = File.ReadAllLines(Path.Combine(scripts, "Staining v1.prj"));
                Assert.Equal(Directory.GetFiles(scripts, "*.pyc").Select(Path.GetFileName).OrderBy(x => x), project.OrderBy(x => x));
                Assert.Single(Directory.GetFiles(Path.Combine(scripts, "ThermalProtocols"), "*.pclc"));
                Assert.True(File.Exists(Path.Combine(scripts, "Common", "C1Library_1772.py")));

                // The stain script is found by a name-and-barcode wildcard that must match exactly
                // one file, then decoded with the TopazScheme to plain text.
                string stain = Cipher.ReadEncodedFile(Directory.GetFiles(scripts, "Staining* Stain v1 (1772x).pyc").Single(), Cipher.Scheme.TopazScheme);
                Assert.Contains("mix(name=\"Stain Cells\", config=\"Step0\", inlet=\"3\", reused=False, neutralizer=\"-1\"", stain);
                Assert.Contains("chamber=\"2\", mix_time=120, load_time=60", stain);
                Assert.Contains("thermal_protocol=\"ThermalProtocols", stain);
                // Line endings are normalised first so the barcode list check holds whether the
                // generator wrote CRLF or LF.
                Assert.Contains("SUPPORTED_BARCODES = [\n    \"1772\",", stain.Replace("\r\n", "\n"));
                Assert.DoesNotContain("#####", stain);
                Assert.DoesNotContain("<!", stain);
            }
            finally
            {
                if (Directory.Exists(output)) Directory.Delete(output, true);
            }
        }

        [Fact]
        public void WorksheetDataSetHoldsTheVersionScriptsReagentsAndKits()
        {
            var ctrl = ScriptBuilder.LoadController();
            var version = ScriptBuilder.NewProject(ctrl);
            version.Name = "Staining";
            ScriptBuilder.AssignAll(version);

            var factory = new ReportDataSetFactory("1.0", version, ctrl);
            var ds = factory.CreateDataSet("note", false);

            Assert.Equal("Staining", ds.Version[0].VersionName);
            Assert.Equal(new[] { "Cell Load", "Stain", "Harvest" }, ds.Script.Select(r => r.ScriptName));
            var stainRow = ds.Reagent.Single(r => r.ReagentName == "Staining Mix");
            // Seventeen matches the total VolumeCalculator gives for this reagent in the model
            // tests: 2 + 6 + 6 + 1 + 2.
            Assert.Equal("17", stainRow.DispenseVolume);
            Assert.Equal("3", stainRow.ChipInlets);
            // The cells reagent reports its inlet as the text "Cell inlet" rather than an inlet
            // number.
            Assert.Equal("Cell inlet", ds.Reagent.Single(r => r.ReagentName == "Cells").ChipInlets);
            var live = ds.ReagentMixComponents.First(r => r.ComponentName.StartsWith("Live Stain"));
            Assert.Equal("0.1", live.PrepConcentration);      // 4 mM x 1 µl / 40 µl
            Assert.Equal("0.05", live.ChamberConcentration);  // a 2X mix
            Assert.Equal("PMX-100", factory.ReportLookupHash["KPN1"]);
            Assert.Contains(ds.FLDMUtilization, r => r.PartNumber == "PMX-101" && r.InKit11);
            Assert.Contains(ds.ReagentShoppingList, r => r.PartNumber == "LS-400");
            // The step table flattens the steps of all three scripts in script order, so four
            // names come from three scripts.
            Assert.Equal(new[] { "Load Cells", "Wash", "Stain Cells", "Harvest" }, ds.Step.Select(r => r.StepName));
        }
    }
}
