/*
 * Tests for the protocol project model: reagent volumes and inlet counts, how chambers and chip
 * inlets are handed out across steps, step completeness and the design-rule check, neutralizer
 * steps, saving and loading projects, and the reagent library XML. Each test builds a fresh
 * controller and project through ScriptBuilder, so no state carries over between tests. Several
 * tests rely on the shipped V01.1 template and chip definition, whose "Load Cells", "Wash" and
 * "Stain Cells" steps they find by name.
 */
using System;
using System.IO;
using System.Linq;
using Pelmemex.C1.ProtocolGen;
using Xunit;

namespace ProtocolGen.Tests
{
    public class ProtocolModelTests
    {
        [Fact]
        public void VolumeCalculatorAddsChamberAndOffsetVolumesAndCountsInletsByChambers()
        {
            var ctrl = ScriptBuilder.LoadController();
            var version = ScriptBuilder.NewProject(ctrl);
            var stain = ScriptBuilder.Step(version, "Stain Cells");
            stain.SelectExperimentChamber(ExperimentChamberID.c_A3);   // E1, E2

            var calc = new VolumeCalculator(version.ChipDefinition, stain.Script, true);
            // script offset 2 + chambers 6 + 6 + step offset 1 + mix offset 2
            Assert.Equal(17f, calc.TotalReagentRequiredVolume(stain.Reagent));
            // Two chambers, E1 and E2, still fit on a single inlet.
            Assert.Equal(1, calc.ReagentRequiredInlets(stain.Reagent));

            stain.SelectExperimentChamber(ExperimentChamberID.c_A6);   // E1-E5: three inlets
            // The same calculator object gives the new count, so it reads the step's chamber
            // selection at call time, not when it is built.
            Assert.Equal(3, calc.ReagentRequiredInlets(stain.Reagent));
        }

        [Fact]
        public void ChamberSelectionRunsDownToTheFirstChamberNotHeldByAnEarlierStep()
        {
            var ctrl = ScriptBuilder.LoadController();
            var version = ScriptBuilder.NewProject(ctrl);
            var stain = ScriptBuilder.Step(version, "Stain Cells");
            // The second step is built from stain and then given new GUIDs, so the two are told
            // apart when chambers are handed out.
            var second = new C1ProtocolScriptStep(stain);
            second.NewGUIDs();
            second.Name = "Second Stain";
            stain.Script.InsertStepAfter(second, stain);

            stain.SelectExperimentChamber(ExperimentChamberID.c_A3);
            second.SelectExperimentChamber(ExperimentChamberID.c_A5);

            Assert.Equal(new[] { ExperimentChamberID.E1, ExperimentChamberID.E2 }, stain.ExperimentChamberAssigments);
            // E1 and E2 are held by the earlier step, so picking c_A5 gives the second step only
            // E3 and E4, not four chambers.
            Assert.Equal(new[] { ExperimentChamberID.E3, ExperimentChamberID.E4 }, second.ExperimentChamberAssigments);

            // Choosing again for the first step clears the chambers of the steps after it.
            stain.SelectExperimentChamber(ExperimentChamberID.c_A2);
            Assert.Empty(second.ExperimentChamberAssigments);
        }

        [Fact]
        public void ChipInletClickReplacesTheInletAndRefusesOneAnEarlierStepUses()
        {
            var ctrl = ScriptBuilder.LoadController();
            var version = ScriptBuilder.NewProject(ctrl);
            ScriptBuilder.AssignAll(version);
            var wash = ScriptBuilder.Step(version, "Wash");
            var stain = ScriptBuilder.Step(version, "Stain Cells");

            // AssignAll already put stain on inlet 3, so this shows that a click replaces the
            // inlet instead of adding a second one.
            stain.AssignChipInlet("4");
            Assert.Equal(new[] { "4" }, stain.Reagent.ChipInletAssigments);

            var cellScript = wash.Script;
            var laterWash = new C1ProtocolScriptStep(wash);
            laterWash.NewGUIDs();
            // The copy's inlets are cleared first, so the check below sees the effect of the
            // refused click and not the wash's inlet carried over.
            laterWash.Reagent.ChipInletAssigments = null;
            cellScript.AddStep(laterWash);
            laterWash.AssignChipInlet("1");   // used by the wash before it
            // Assert.Empty also fails on null, so a refused click leaves an empty list, not null.
            Assert.Empty(laterWash.Reagent.ChipInletAssigments);
        }

        [Fact]
        public void StepCompletenessNeedsChambersAndInletsAndTheRuleCheckReportsIt()
        {
            var ctrl = ScriptBuilder.LoadController();
            var version = ScriptBuilder.NewProject(ctrl);
            var stain = ScriptBuilder.Step(version, "Stain Cells");

            var incomplete = new StepCompleteness(stain);
            Assert.Equal(ScriptStepState.Incomplete, incomplete.StepState);
            // MessageText reads the same resource the code uses, so the test does not depend on
            // the wording of the message.
            Assert.Equal(MessageText("COMPLETENESS_EXPERIMENT_CHAMBERS"), incomplete.ChamberError);

            var checker = new DesignRulesChecker(version.ChipDefinition, true);
            checker.DesignRuleCheck(version);
            // Before anything is assigned, the checker reports the incomplete step by its name.
            Assert.Contains(checker.Errors, e => e.Contains("Stain Cells"));

            ScriptBuilder.AssignAll(version);
            Assert.Equal(ScriptStepState.Complete, new StepCompleteness(stain).StepState);
            checker.DesignRuleCheck(version);
            // The same checker is reused here, so DesignRuleCheck must replace its Errors list on
            // each call rather than add to it.
            Assert.Empty(checker.Errors);
        }

        [Fact]
        public void AMixStepWithFewerInletsThanItsChambersNeedIsIncomplete()
        {
            var ctrl = ScriptBuilder.LoadController();
            var version = ScriptBuilder.NewProject(ctrl);
            ScriptBuilder.AssignAll(version);
            var stain = ScriptBuilder.Step(version, "Stain Cells");

            stain.SelectExperimentChamber(ExperimentChamberID.c_A6);   // E1-E5: three inlets
            Assert.Equal(new[] { "3" }, stain.Reagent.ChipInletAssigments);
            // Choosing five chambers keeps the single inlet 3 from AssignAll, and since E1-E5 need
            // three inlets, the step is incomplete.
            Assert.Equal(ScriptStepState.Incomplete, new StepCompleteness(stain).StepState);
        }

        [Fact]
        public void NeutralizingAStepAddsAStepOnThePairedInletAndRemovingItTakesItAway()
        {
            var ctrl = ScriptBuilder.LoadController();
            var version = ScriptBuilder.NewProject(ctrl);
            ScriptBuilder.AssignAll(version);
            var stain = ScriptBuilder.Step(version, "Stain Cells");
            var script = stain.Script;

            string error;
            // On failure, the error text is passed as the assertion message.
            Assert.True(script.CanStepBeNeutralized(stain, out error), error);
            script.SetStepNeutralization(stain, true);

            Assert.True(stain.Neutralize);
            var neutralizer = script.GetNextStep(stain);
            Assert.Equal(C1ProtocolStepType.Neutralize, neutralizer.StepType);
            // The neutralizer is inserted directly after stain and linked to it through
            // NeutralizerStepGUID.
            Assert.Equal(stain.NeutralizerStepGUID, neutralizer.GUID);
            // Inlet 3 is neutralized through inlet 5 or 8; 5 is free.
            Assert.Equal(new[] { "5" }, neutralizer.Reagent.ChipInletAssigments);
            // The neutralizer treats the same chambers as the step it neutralizes.
            Assert.Equal(stain.ExperimentChamberAssigments, neutralizer.ExperimentChamberAssigments);

            script.SetStepNeutralization(stain, false);
            Assert.False(stain.Neutralize);
            // Only stain is left in its script, so turning neutralization off deletes the step it
            // added.
            Assert.Single(script.Steps);
        }

        [Fact]
        public void ANeutralizerInletUsedEarlierInTheScriptIsSkipped()
        {
            var ctrl = ScriptBuilder.LoadController();
            var version = ScriptBuilder.NewProject(ctrl);
            ScriptBuilder.AssignAll(version);
            var stain = ScriptBuilder.Step(version, "Stain Cells");
            var first = new C1ProtocolScriptStep(stain);
            first.NewGUIDs();
            first.Name = "Pre-stain";
            stain.Script.InsertStepBefore(first, stain);
            first.AssignChipInlet("5");
            stain.AssignChipInlet("3");   // the click on the earlier step cleared the later inlets

            stain.Script.SetStepNeutralization(stain, true);

            // Pre-stain, earlier in the script, already holds inlet 5, so the pairing falls
            // through to inlet 8.
            Assert.Equal(new[] { "8" }, stain.Script.GetNextStep(stain).Reagent.ChipInletAssigments);
        }

        [Fact]
        public void ProjectSavesAndLoadsWithItsChipDefinitionAttached()
        {
            var ctrl = ScriptBuilder.LoadController();
            var version = ScriptBuilder.NewProject(ctrl);
            ScriptBuilder.AssignAll(version);
            version.Name = "Saved protocol";
            // The value 120 is set so that the 60 read back below shows the load time is taken
            // from the chip definition and not from the file.
            ScriptBuilder.Step(version, "Stain Cells").GetParameterByName("ReagentLoadTime").Value = 120;
            // The incubation gets a segment holding a slice, so the round trip also covers the
            // nested thermal template.
            var heat = new Pelmemex.VelnoRia.DataModel.Protocol.Templates.ProtocolSegmentTemplate { Name = "Heat" };
            heat.Slices.Add(new Pelmemex.VelnoRia.DataModel.Protocol.Templates.ProtocolSliceTemplate { Name = "Hold", Temperature = 37, Duration = 60 });
            ScriptBuilder.Step(version, "Stain Cells").Incubation.ThermalProtocolTemplate = new Pelmemex.VelnoRia.DataModel.Protocol.Templates.ProtocolModelTemplate { Name = "Stain heat" };
            ScriptBuilder.Step(version, "Stain Cells").Incubation.ThermalProtocolTemplate.Segments.Add(heat);
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".c1p");
            try
            {
                ctrl.SaveProject(file);
                // Saving clears the modified flag.
                Assert.False(ctrl.IsProjectModified());

                // A separate controller loads the file, so nothing loaded can come from ctrl's
                // objects in memory.
                var other = ScriptBuilder.LoadController();
                // Another program reading the file meanwhile lets it be read, not written.
                using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                    other.LoadProject(file);

                var loaded = other.ActiveVersion;
                Assert.Equal("Saved protocol", loaded.Name);
                // Loading attaches the controller's own chip definition object to the version.
                Assert.Same(other.GetChipDefinition(loaded), loaded.ChipDefinition);
                Assert.NotNull(loaded.ChipDefinition);
                var stain = ScriptBuilder.Step(loaded, "Stain Cells");
                // The step's Script points into the loaded version's script list, so parent links
                // are rebuilt on load.
                Assert.Same(stain.Script, loaded.Scripts[1]);
                Assert.Equal(new[] { "3" }, stain.Reagent.ChipInletAssigments);
                Assert.Equal("Heat", stain.Incubation.ThermalProtocolTemplate.Segments[0].Name);
                // Load time comes back from the chip definition (ReagentLoadTime 60).
                Assert.Equal(60, stain.Param_ReagentLoadTime);
                Assert.Equal(ScriptStepState.Complete, new StepCompleteness(stain).StepState);
                // Loading alone does not mark the project as modified.
                Assert.False(other.IsProjectModified());
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void AFailedOpenKeepsTheFileNameOfTheProjectStillOpen()
        {
            var ctrl = ScriptBuilder.LoadController();
            ScriptBuilder.NewProject(ctrl);
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".c1p");
            string bad = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".c1p");
            try
            {
                ctrl.SaveProject(file);
                File.WriteAllText(bad, "not a project");
                Assert.ThrowsAny<Exception>(() => ctrl.LoadProject(bad));
                // The project that was open before the failed load keeps its file name.
                Assert.Equal(file, ctrl.ProjectFilename);

                // A file holding another kind of object is refused before that object is made.
                using (var stream = File.Create(bad))
                    new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(stream, new Version(1, 2));
                // The stream holds a valid binary payload of another type, so the failure comes
                // from a type check and not from a parse error.
                Assert.Throws<System.Runtime.Serialization.SerializationException>(() => ctrl.LoadProject(bad));
            }
            finally
            {
                File.Delete(file);
                File.Delete(bad);
            }
        }

        [Fact]
        public void ReagentLibraryReadsAndWritesWithoutLosingKitData()
        {
            var ctrl = ScriptBuilder.LoadController();
            var library = ctrl.SystemReagentLibrary;
            Assert.Equal(3, library.ReagentMixes.Count);
            // Components of the MIX-STAIN mix keep the order they have in the shipped library.
            Assert.Equal(new[] { "Live Stain", "Dead Stain", "Wash Buffer" }, library.ReagentMixes.First(m => m.LibraryID == "MIX-STAIN").ReagentComponents.Select(c => c.Name));

            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                library.WriteXmlFile(file);
                var reread = ReagentLibrary.ReadXmlFile(file);
                // Mixes are compared one by one through GetFootprint, in the order they were read.
                Assert.Equal(library.ReagentMixes.Select(m => m.GetFootprint()), reread.ReagentMixes.Select(m => m.GetFootprint()));
                Assert.Equal(35f, reread.ReagentMixes[0].ReagentComponents[2].MixVolume);
                var kit = reread.ReagentKits.Single();
                Assert.Equal(1, kit.Priority);
                // Kit priority and kit volumes must survive the XML round trip along with the
                // mixes.
                Assert.Equal(1500, kit.ReagentComponents[0].KitTotalVolumeuL);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void AMixSavedWithoutSpecialInstructionsIsRead()
        {
            var mix = ReagentMix.ReadXMLTemplate(System.Xml.Linq.XElement.Parse("<ReagentMix><Name>Old Mix</Name></ReagentMix>"), ReagentMix.ReagentMixType.Primary);

            Assert.Equal("Old Mix", mix.Name);
            // A missing SpecialInstructions element reads as null, without an exception.
            Assert.Null(mix.SpecialInstructions);
        }

        /// <summary>
        /// The resource is loaded from the assembly that holds ControllerProject, so tests compare
        /// against the exact string the code reports.
        /// </summary>
        internal static string MessageText(string key)
        {
            return new System.Resources.ResourceManager("Pelmemex.C1.ProtocolGen.MessageStrings", typeof(ControllerProject).Assembly).GetString(key);
        }
    }
}
