using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace Pelmemex.C1.ProtocolGen
{

    public static class ControllerChipInlet
    {
        public class NeutralizeException : System.Exception
        {
            public NeutralizeException(string msg)
                : base(msg)
            {
            }
        }

        // <summary>
        // Given a script, this function will remove the assigned reagent chip inlets (and neutralize inlets) for unused reagents.
        // </summary>
        public static void ClearUnusedReagentsChipInletAssignments(this C1ProtocolScript script)
        {
            // Only capture and co-capture reagents are looked at, so the neutralize exception
            // further down never fires inside this loop.
            foreach (C1ProtocolReagent reagent in script.Reagents.Where(x => x.StepType == C1ProtocolStepType.CAPTURE || x.StepType == C1ProtocolStepType.COCAPTURE))
            {
                int numSteps = script.Steps.Count(x => x.Reagent.GUID == reagent.GUID);
                if ((numSteps == 0) && (C1ProtocolChipDefinition.GetChipWellInletTypeByStepType(reagent.StepType) == ChipWellType.REAGENT_INLET))
                {
                    // Read-only inlet lists are kept, apart from neutralize reagents, which are
                    // cleared even when read-only.
                    if (!reagent.ChipInlets.ReadOnly || (reagent.StepType == C1ProtocolStepType.NEUTRALIZE))
                    {
                        reagent.ChipInletAssigments = null;
                    }
                }
            }
        }

        // <summary>
        // Given a step, use its reagent source as the start of clearing any subsequent chip inlet assignments.
        // </summary>
        public static void ClearAllInletsAfterStep(this C1ProtocolScript script, C1ProtocolScriptStep startStep)
        {
            C1ProtocolScriptStep nextStep = script.GetNextStep(startStep);

            while (nextStep != null)
            {
                ChipWellType nextInletType = C1ProtocolChipDefinition.GetChipWellInletTypeByStepType(nextStep.StepType);

                if (nextInletType == ChipWellType.REAGENT_INLET)
                {
                    // A reagent already used before this step keeps its inlets, because that
                    // earlier step still depends on them.
                    if (!script.IsReagentUsedBeforeStep(nextStep.Reagent, nextStep))
                    {
                        if (!nextStep.Reagent.ChipInlets.ReadOnly || (nextStep.Reagent.StepType == C1ProtocolStepType.NEUTRALIZE))
                        {
                            nextStep.Reagent.ChipInletAssigments = null;
                        }
                    }
                }
                // The walk covers every step after startStep to the end of the script, not only
                // the step immediately after.
                nextStep = script.GetNextStep(nextStep);
            }
        }

        // <summary>
        // The very core function called by the UI when the user clicks a virtual inlet button on the user interface.
        // </summary>
        public static void AssignChipInlet(this C1ProtocolScriptStep step, string inletID)
        {
            if (step.Script == null)
            {
                Debug.WriteLine("ControllerChipInlet.AssignChipInlet() - bad step.Script");
                return;
            }

            // An inlet that is already assigned returns before anything is cleared, so clicking it
            // again leaves later steps untouched.
            if (step.Reagent.ChipInletAssigments.Contains(inletID))
            {
                // Already assigned, return.
                Debug.WriteLine("ControllerChipInlet.AssignChipInlet() - already assigned [" + inletID + "]");
                return;
            }

            // clear subsequent steads chip inlet assignments
            ClearAllInletsAfterStep(step.Script, step);

            // step - current step being assigns
            // pretend the step is not within the script yet, we want to know how many inlets the step will need at the point of assignment.
            VolumeCalculator v = new VolumeCalculator(step.Script.Version.ChipDefinition, step.Script, true);
            // The calculator is built with the step treated as not yet in the script, so the count
            // is what the step needs at the moment of assignment. Math.Max keeps the floor at one
            // inlet, so a zero result still lets the clicked inlet be added.
            int numRequired = Math.Max(1, v.ReagentRequiredInlets(step.Reagent));

            List<string> assignments = new List<string>();

            // When fewer inlets are held than required, every existing one is kept and the click
            // adds one more. Otherwise all but the last existing inlet are kept, so the click
            // replaces it: with a required count of 2 and holdings {X, Y}, a click on Z gives {X,
            // Z}.
            if (numRequired > step.Reagent.ChipInletAssigments.Length)
            {
                // add all existent assignments
                assignments = step.Reagent.ChipInletAssigments.ToList();
            }
            else
            {
                if (step.Reagent.ChipInletAssigments.Length > 0)
                {
                    // add only num required
                    for (int i = 0; i < step.Reagent.ChipInletAssigments.Length - 1; ++i)
                    {
                        assignments.Add(step.Reagent.ChipInletAssigments[i]);
                    }
                }
            }

            ChipInletMapping mapping = new ChipInletMapping(step.Script);

            // An inlet already used by an earlier step is not added to this reagent. The kept
            // assignments are still written back, so a replaced inlet is dropped even when the
            // clicked one is refused.
            bool assigned = mapping.IsChipInletAssignedPreviousStep(step.Script, inletID, step, false);
            if (assigned == false)
            {
                assignments.Add(inletID);
            }

            step.Reagent.ChipInletAssigments = assignments.ToArray();

            // inlet assignment logic should always be based on the neutralization inlets
            if (step.Neutralize == true)
            {
                ControllerScript.UpdateNeutralizationInlets(step.Script, step);
            }
        }

        // <summary>
        // The very core function called by the UI when the user clicks a virtual inlet button on the user interface that is already assigned.
        // </summary>
        public static void RemoveChipInlet(this C1ProtocolScriptStep step, string inletID)
        {
            if (step.Script == null)
            {
                Debug.WriteLine("ControllerChipInlet.RemoveChipInlet() - bad step.Script");
                return;
            }

            // clear subsequent steps chip inlet assignments
            ClearAllInletsAfterStep(step.Script, step);

            List<string> assignments = step.Reagent.ChipInletAssigments.ToList();
            if (assignments.Contains(inletID))
            {
                assignments.Remove(inletID);
            }

            step.Reagent.ChipInletAssigments = assignments.ToArray();

            if (step.Neutralize == true)
            {
                ControllerScript.UpdateNeutralizationInlets(step.Script, step);
            }
        }

        // <summary>
        // This function can be used to determine if the inlet drop down UI for the given step should be enabled or disabled.
        // </summary>
        public static bool CanAssignInlets(this C1ProtocolScriptStep step)
        {
            // With no script or no previous step, assignment is allowed; only an ERROR state on
            // the previous step blocks it.
            bool ret = true;

            if (step.Script != null)
            {
                C1ProtocolScriptStep prevStep = step.Script.GetPrevStep(step);
                if (prevStep != null)
                {
                    // if the previous step is in an error state, all subsequent steps are blocked.
                    if (prevStep.StepState == ScriptStepState.ERROR)
                    {
                        ret = false;
                    }
                }
            }

            return ret;
        }


        // <summary>
        // Returns a list of chamber names that are valid names for the chip definition.
        // </summary>
        public static List<string> GetValidChipInletChambers(this C1ProtocolChipDefinition chipDef)
        {
            List<string> lines = new List<string>();

            // Names come out in capture, reagent, harvest order, with any duplicates kept.
            lines.AddRange(chipDef.CaptureInlets.Select(x => x.Name).ToList());
            lines.AddRange(chipDef.ReagentInlets.Select(x => x.Name).ToList());
            lines.AddRange(chipDef.HarvestOutlets.Select(x => x.Name).ToList());

            return lines;
        }

        // <summary>
        // Returns a list of chamber names that are valid names for the given step type (Capture, Reagent, Hareveset).
        // </summary>
        public static List<string> GetValidInletChambers(this C1ProtocolChipDefinition chipDef, C1ProtocolScriptStep step)
        {
            List<string> lines = new List<string>();

           // Step types outside load, harvest, capture and co-capture get an empty list.
           if (step.StepType == C1ProtocolStepType.LOAD)
            {
                lines.AddRange(chipDef.CaptureInlets.Select(x => x.Name).ToList());
            }
            else if (step.StepType == C1ProtocolStepType.HARVEST)
            {
                lines.AddRange(chipDef.HarvestOutlets.Select(x => x.Name).ToList());
            }
            else if ((step.StepType == C1ProtocolStepType.COCAPTURE) || (step.StepType == C1ProtocolStepType.CAPTURE))
            {
                lines.AddRange(chipDef.ReagentInlets.Select(x => x.Name).ToList());
            }

            return lines;
        }


    }
}
