/*
 * Turns a protocol script into a run-ready copy, estimates its run time, and keeps reagent steps
 * linked to the neutralizing steps paired with them. GetExplodedScript splits reagent and sample
 * steps into one step per breakout run, so that each run draws from an inlet that still has room
 * for it. The neutralization methods link a parent step and its neutralizing step both ways: the
 * parent's NeutralizerStepGUID and reagent NeutralizerReagentGUID point at the neutralizing step
 * and its reagent. Turning neutralization on or off clears later chamber and inlet assignments
 * before the inlets are assigned again.
 */
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

namespace Pelmemex.C1.ProtocolGen {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using Newtonsoft.Json;

    public static class ControllerScript {

        /// <summary>
        /// Builds a new script from the same version and rebuilds its step list from the source
        /// steps, skipping template steps. A reagent or sample step is split only if it has several
        /// breakout chambers or its total volume exceeds the inlet maximum. Each split step covers
        /// one group of chambers and is given its own inlet.
        /// </summary>
        public static C1ProtocolScript GetExplodedScript(this C1ProtocolScript script) {
            var exScript = new C1ProtocolScript(script);
            exScript.Version = script.Version;
            exScript.RemoveAllSteps();

            // Minimums are not enforced here, so the volumes are the plain amounts the chambers
            // require.
            var calc = new VolumeCalculator(script.Version.ChipDefinition, script, false);

            foreach (var step in script.Steps) {
                if (step.IsTemplate()) {
                    continue;
                }
                C1ProtocolChipDefinition chip = step.Script.Version.ChipDefinition;
                ChipWellType chipWellType = C1ProtocolChipDefinition.GetChipWellInletTypeByStepType(step.StepType);
                C1ProtocolChipDefinition.ChipInletVolume chipInletVolume = chip.ChipInletVolumes.FirstOrDefault(x => x.Type == chipWellType);
                // Used when the chip definition lists no inlet volume for this step's well type.
                float maxReagentVolume = 999;   // Default
                if (chipInletVolume != null) {
                    maxReagentVolume = chipInletVolume.MaxVolume;
                }
                // Steps other than reagent, sample and wash are copied unchanged, and wash steps
                // are copied unchanged just below.
                if (step.StepType != C1ProtocolStepType.Reagent &&
                    step.StepType != C1ProtocolStepType.Sample &&
                    step.StepType != C1ProtocolStepType.Wash) {
                    exScript.AddStep(new C1ProtocolScriptStep(step));
                    continue;
                }
                if (step.StepType == C1ProtocolStepType.Wash) {
                    exScript.AddStep(new C1ProtocolScriptStep(step));
                    continue;
                }
                // Both lists are sorted the same way, so each breakout marks the end of a run of
                // consecutive chambers.
                var chambers = step.ExperimentChamberAssigments.OrderBy(x => x).ToList();
                var breakouts = ControllerExperimentChamber.GetBreakoutExperimentChamberIDs(step).OrderBy(x => x).ToList();
                var totalVolume = calc.TotalReagentRequiredVolume(step.Reagent);
                // Without a known total volume the step cannot be split, so it is copied as it
                // stands.
                if (totalVolume == null) {
                    exScript.AddStep(new C1ProtocolScriptStep(step));
                    continue;
                }
                // A single run that fits in one inlet needs no split.
                if ((breakouts.Count == 1) && (totalVolume <= maxReagentVolume)) {
                    exScript.AddStep(new C1ProtocolScriptStep(step));
                    continue;
                }
                // Every assigned inlet starts with the full maximum volume. The first inlet keeps
                // the reagent's own GUID and each other inlet gets a new GUID, so the split steps
                // can use separate reagent identities.
                var inlets = new List<Tuple<string, float>>();
                var guidHash = new Hashtable();
                foreach (var reagentInlet in step.Reagent.ChipInletAssigments) {
                    if (guidHash.Keys.Count == 0) {
                        guidHash[reagentInlet] = step.Reagent.GUID;
                    } else {
                        guidHash[reagentInlet] = Guid.NewGuid();
                    }
                    inlets.Add(new Tuple<string, float>(reagentInlet, maxReagentVolume));
                }
                // Each breakout takes every remaining chamber up to and including itself. With
                // chambers [c1,c2,c3,c4] and breakouts [c2,c4], the first run gets c1,c2 and the
                // second gets c3,c4, because c4 is then at index 1. A breakout missing from the
                // list gives an empty run.
                for (var experimentNum = 0; experimentNum < breakouts.Count; experimentNum++) {
                    var chamberID = breakouts[experimentNum];
                    var chambersThisRun = new List<ExperimentChamberID>();
                    int chamberIndex = chambers.IndexOf(chamberID);
                    if (chamberIndex == 0) {
                        // Remove from list
                        chambers.RemoveAt(0);
                        chambersThisRun.Add(chamberID);
                    } else if (chamberIndex > 0) {
                        // Remove all chambers up to and include this one
                        for (int i = 0; i <= chamberIndex; i++) {
                            chambersThisRun.Add(chambers[i]);
                        }

                        for (int i = 0; i <= chamberIndex; i++) {
                            chambers.RemoveAt(0);
                        }
                    }
                    float? experimentVolume = calc.TotalReagentRequiredVolumeForChambers(chambersThisRun.ToArray(), step);
                    // Once a step is split, a run whose volume cannot be computed stops the whole
                    // expansion.
                    if (experimentVolume == null) {
                        throw new Exception("Experiment chamber required volume not set in chip definition");
                    }
                    var exStep = new C1ProtocolScriptStep(step);
                    // The suffix is 1-based and follows two spaces, e.g. "Lysis" becomes "Lysis
                    // [2]".
                    exStep.Name = String.Format("{0}  [{1}]", exStep.Name, experimentNum + 1);
                    // Find the first inlet, by name, with enough available volume for the experiment chambers
                    Tuple<string, float> largestInletVolumeTp = inlets.OrderBy(x => x.Item1).FirstOrDefault(x => x.Item2 >= experimentVolume);
                    if (largestInletVolumeTp != null) {
                        exStep.Reagent.GUID = (Guid)guidHash[largestInletVolumeTp.Item1];
                        exStep.Reagent.ChipInletAssigments = new string[] { largestInletVolumeTp.Item1 };
                    } else {
                        // When no inlet has enough room left, the split step is left with no inlet
                        // assignments.
                        exStep.Reagent.ChipInletAssigments = null;
                    }
                    exStep.ExperimentChamberAssigments = chambersThisRun.ToArray();
                    // Every run except the last waits and holds before the next one; the last
                    // keeps the source step's incubation.
                    if (experimentNum < breakouts.Count - 1) {
                        // Append wait between experiments
                        exStep.Incubation.IncubationType = C1ProtocolIncubationType.WaitAndHold;
                    }
                    exScript.AddStep(exStep);
                    // Called only after the step has been added to the script.
                    exStep.UpdateReagentLoadTime();

                    // update the inlet list for available volumes
                    if (largestInletVolumeTp != null) {
                        // The tuple is replaced with one holding the reduced capacity; selection
                        // re-sorts by name, so list order does not matter. With a maximum of 100
                        // and runs of 60, 60 and 30: A goes to 40, then B goes to 40, then A goes
                        // to 10.
                        inlets.Remove(largestInletVolumeTp);
                        inlets.Add(new Tuple<string, float>(largestInletVolumeTp.Item1, largestInletVolumeTp.Item2 - (float)experimentVolume));
                    }
                }
            }

            return exScript;
        }

        /// <summary>
        /// Sums slice durations per segment and multiplies by the segment's repeat count; slices of
        /// 10 and 20 repeated 3 times add 90. The result comes from the display template for the
        /// given barcode.
        /// </summary>
        public static int GetNonSimulatedEstimatedRunTime(this C1ProtocolScript script, C1ProtocolChipDefinition.BarcodeDefinition barcode) {
            int runTime = 0;
            var tpCreator = new ThermalProtocolCreator(script);
            ProtocolModelTemplate template = tpCreator.GetDisplayProtocolModelTemplate(barcode);
            foreach(ProtocolSegmentTemplate segment in template.Segments) {
                int segDuration = 0;
                foreach(ProtocolSliceTemplate slice in segment.Slices) 
                    segDuration += slice.Duration;

                runTime+=(segDuration*segment.Repeat);
            }
            return runTime;
        }


        /// <summary>
        /// Update, if there is, the companion neutralizing step of the passed in step
        /// </summary>
        /// <param name="script"></param>
        /// <param name="step"></param>
        public static void UpdateNeutralizationStepChipInlets(this C1ProtocolScript script, C1ProtocolScriptStep step) {

            // Finds the step whose NeutralizerStepGUID names the passed step, i.e. its parent, and
            // asks that parent for as many neutralizing inlets as the passed step's reagent
            // requires.
            C1ProtocolScriptStep neutralizingStep = script.Steps.FirstOrDefault(x => x.NeutralizerStepGUID == step.GUID);
            if (neutralizingStep == null) {
                return;
            }
            // The calculator enforces the inlet minimum volumes; chamber and inlet assignments may
            // just have changed.
            var calc = new VolumeCalculator(step.Script.Version.ChipDefinition, step.Script, enforceMinimums: true);
            // The result is used as a count of inlets, not as a volume.
            int neutralizerVolume = calc.ReagentRequiredInlets(step.Reagent);
            try {
                List<string> inletsToNeutralize = neutralizingStep.GetReagentNeutralizingInlets(neutralizerVolume);
                step.Reagent.ChipInletAssigments = inletsToNeutralize.ToArray();
            } catch (ControllerChipInlet.NeutralizeException) {
                // could not assign inlets. Ignore.
                // cant really do anything here
            }
        }

        public static void UpdateNeutralizationInlets(this C1ProtocolScript script, C1ProtocolScriptStep step) {
            if (!step.Neutralize) {
                return;
            }
            // Refreshes the inlets of this step's neutralizing step, found through the
            // parent-to-child link.
            C1ProtocolScriptStep neutralizingStep = script.Steps.FirstOrDefault(x => x.GUID == step.NeutralizerStepGUID);
            if (neutralizingStep != null) {
                UpdateNeutralizationStepChipInlets(script, neutralizingStep);
            }
        }

        /// <summary>
        /// Requires exactly one assigned inlet and no assignment to chamber PH1S0, and the inlet
        /// mapping must be able to supply one neutralizer inlet. The first failing check sets
        /// errorMsg and returns false.
        /// </summary>
        public static bool CanStepBeNeutralized(this C1ProtocolScript script, C1ProtocolScriptStep step, out string errorMsg) {
            errorMsg = string.Empty;
            if (step.Reagent.ChipInletAssigments.Length == 0) {
                errorMsg = String.Format(MessageStrings.NEUTRALIZE_ERROR_NOINLET);
                return false;
            }
            if (step.Reagent.ChipInletAssigments.Length > 1) {
                errorMsg = String.Format(MessageStrings.NEUTRALIZE_ERROR_SINGLECINLET);
                return false;
            }
            if (step.ExperimentChamberAssigments.Contains(ExperimentChamberID.PH1S0)) {
                errorMsg = String.Format(MessageStrings.NEUTRALIZE_ERROR_NOCHAMBER);
                return false;
            }
            ChipInletMapping inletMap = new ChipInletMapping(script);
            foreach (var chipInlet in step.Reagent.ChipInletAssigments) {
                try {
                    inletMap.GetNeutralizerInlets(script, step, chipInlet, 1);
                } catch (ControllerChipInlet.NeutralizeException ex) {
                    errorMsg = ex.Message;
                    return false;
                }
            }
            return true;
        }

        public static void SetStepNeutralization(this C1ProtocolScript script, C1ProtocolScriptStep step, bool neutralize) {
            // Returns early when the requested state matches the current state.
            if (neutralize == step.Neutralize) {
                return;
            }
            if (!neutralize) {
                script.RemoveNeutralizingReagentStep(step);
            } else {
                // The step is created with no inlets; UpdateNeutralizationStepChipInlets fills
                // them in after later assignments are cleared.
                var inlets = new string[0];
                // Create neutralizing reagent and step
                C1ProtocolScriptStep neutStep = script.CreateNeutralizingReagentStep(step, inlets);
                if (neutStep != null) {
                    // Clear out all experiment chambers and neutralization info after step
                    script.ClearAllChamberAssignmentsAfterStep(neutStep);
                    // Chambers and inlets after the new step are cleared first, so the inlet
                    // assignment below does not clash with steps further down.
                    ControllerChipInlet.ClearAllInletsAfterStep(script, neutStep);

                    // try to put neutralized inlets in new step
                    script.UpdateNeutralizationStepChipInlets(neutStep);
                }
            }
        }

        public static void RemoveNeutralizingReagentStep(this C1ProtocolScript script, C1ProtocolScriptStep parentStep) {
            // An empty GUID means the step has no neutralizing step.
            if (parentStep.NeutralizerStepGUID == Guid.Empty) {
                return;
            }
            C1ProtocolScriptStep neutralizingStep = script.Steps.FirstOrDefault(x => x.GUID == parentStep.NeutralizerStepGUID);
            if (neutralizingStep != null) {
                // Clear out all experiment chambers and neutralization info after step
                script.ClearAllChamberAssignmentsAfterStep(parentStep);
                ControllerChipInlet.ClearAllInletsAfterStep(script, parentStep);

                // Remove neutralizing step
                script.RemoveStep(neutralizingStep.GUID);
                // Both links are reset only after the neutralizing step was found and removed.
                parentStep.Reagent.NeutralizerReagentGUID = Guid.Empty;
                parentStep.NeutralizerStepGUID = Guid.Empty;
            }
        }

        public static C1ProtocolScriptStep CreateNeutralizingReagentStep(this C1ProtocolScript script, C1ProtocolScriptStep parentStep, string[] chipInlets) {
            // Links the parent to the new step and its reagent, registers the reagent with the
            // script, and places the step right after the parent. If the parent returns null,
            // nothing is changed.
            C1ProtocolScriptStep neutStep = parentStep.CreateNeutralizingReagentStep(chipInlets, Color.Gold);
            if (neutStep != null) {
                parentStep.NeutralizerStepGUID = neutStep.GUID;
                parentStep.Reagent.NeutralizerReagentGUID = neutStep.Reagent.GUID;
                script.AddReagent(neutStep.Reagent);
                script.InsertStepAfter(neutStep, parentStep);
            }
            return neutStep;
        }
    }
}
