/*
 * Works out whether a protocol script step is complete enough to generate, and records the reasons
 * when it is not. The static UpdateStepCompleteness overloads fan out from version to scripts to
 * steps; each step gets a new StepCompleteness whose constructor runs the whole check, and the
 * resulting StepState is written back onto the step. The check compares the step's chip inlet
 * assignments with the inlet counts a VolumeCalculator derives for its reagent. It also applies
 * rules per step type, then a reuse rule across the whole script.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Pelmemex.C1.ProtocolGen
{
    public class StepCompleteness
    {
        /// <summary>
        /// Collects every human-readable reason found during one calculation; IncompleteMessage
        /// exposes it as a single string.
        /// </summary>
        private StringBuilder incompleteMessage = new StringBuilder();
        protected C1ProtocolScriptStep step;

        /// <summary>
        /// Run the state calculator over the entire script.
        /// </summary>
        public static void UpdateStepCompleteness(C1ProtocolScript script)
        {
            foreach (C1ProtocolScriptStep step in script.Steps)
            {
                StepCompleteness.UpdateStepCompleteness(step);
            }
        }

        /// <summary>
        /// For a single step, update the step for the new state.
        /// </summary>
        public static void UpdateStepCompleteness(C1ProtocolScriptStep step)
        {
            if (step == null)
            {
                return;
            }

            // The constructor already does all the work, so building the object is enough to get
            // the state.
            StepCompleteness stepCompleteness = new StepCompleteness(step);
            step.StepState = stepCompleteness.StepState;
        }

        public static void UpdateStepCompleteness(C1ProtocolVersion version)
        {
            foreach (C1ProtocolScript script in version.Scripts)
            {
                StepCompleteness.UpdateStepCompleteness(script);
            }
        }

        #region ctor and properties

        public StepCompleteness(C1ProtocolScriptStep step)
        {
            this.step = step;
            // Starts at None so the field has a value before the calculation below sets it.
            this.StepState = ScriptStepState.None;

            // Everything is computed once, here; changing the step later does not update this
            // object's state or messages.
            CalculateScriptStepState();
        }

        public string IncompleteMessage
        {
            get { return incompleteMessage.ToString(); }
        }
        public string ChipInletError { get; set; }
        public string ReagentMixError { get; set; }
        public string ChamberError { get; set; }
        public string ProtocolError { get; set; }
        public ScriptStepState StepState { get; set; }

        #endregion ctor and properties

        /// <summary>
        /// Determine whether a script step is complete.
        /// </summary>
        private void CalculateScriptStepState()
        {
            // Clears the message and the inlet, chamber and protocol errors; ReagentMixError is
            // not cleared here.
            incompleteMessage = new StringBuilder();
            ChipInletError = string.Empty;
            ChamberError = string.Empty;
            ProtocolError = string.Empty;
            VolumeCalculator outputCalc = new VolumeCalculator(step.Script.Version.ChipDefinition, step.Script, false);
            // Two inlet counts come from the calculator: one from its own required-inlets method
            // and one from volume. The rules below compare the assigned inlets against the first
            // and the volume figure against the first.
            int numberOfReqInlets = outputCalc.ReagentRequiredInlets(step.Reagent);
            int numberOfReqInletsByVol = outputCalc.ReagentRequiredInletsByVolume(step.Reagent);
            // The state starts as Complete, and each failed rule below only ever moves it to
            // Incomplete.
            this.StepState = ScriptStepState.Complete;

            //  Nothing to make sure is complete for Filler Steps.  Nothing sets these at this time.
            if (step.StepType == C1ProtocolStepType.RegeneratePassivationAgent || step.StepType == C1ProtocolStepType.Harvest || step.StepType == C1ProtocolStepType.Filler)
            {
                // These step types get None instead of a verdict. The reagent reuse rule at the
                // end can still mark them Incomplete.
                this.StepState = ScriptStepState.None;
            }
            else if (step.StepType == C1ProtocolStepType.Capture)
            {
                // Capture step is like other steps, but needs a chip inlet 
                // assigned (for pressure control), even though it probably
                // does not have required volume.
                if (step.Reagent.ChipInletAssigments.Count() == 0)
                {
                    // Capture needs at least one inlet and no fewer than required; extra inlets
                    // are accepted and no chamber is required.
                    this.StepState = ScriptStepState.Incomplete;
                }
                else if (step.Reagent.ChipInletAssigments.Count() < numberOfReqInlets)
                {
                    this.StepState = ScriptStepState.Incomplete;
                }
            }
            else if (step.StepType == C1ProtocolStepType.Mix)
            {
                // Unlike Capture, Mix steps also need at least one experiment chamber assigned.
                if (step.ExperimentChamberAssigments.Count() == 0)
                {
                    this.StepState = ScriptStepState.Incomplete;
                    this.ChamberError = MessageStrings.COMPLETENESS_EXPERIMENT_CHAMBERS;
                    this.incompleteMessage.AppendLine(MessageStrings.COMPLETENESS_EXPERIMENT_CHAMBERS);
                }

                // Mix steps, like Capture, accept extra inlets; an empty assignment or too few
                // inlets marks them incomplete.
                if (step.Reagent.ChipInletAssigments.Count() == 0)
                {
                    this.StepState = ScriptStepState.Incomplete;
                }
                else if (step.Reagent.ChipInletAssigments.Count() < numberOfReqInlets)
                {
                    this.StepState = ScriptStepState.Incomplete;
                }
            }
            else
            {
                if (step.ExperimentChamberAssigments.Count() == 0)
                {
                    this.StepState = ScriptStepState.Incomplete;
                    this.ChamberError =  MessageStrings.COMPLETENESS_EXPERIMENT_CHAMBERS;
                    this.incompleteMessage.AppendLine(MessageStrings.COMPLETENESS_EXPERIMENT_CHAMBERS);
                }

                if (step.Reagent.ChipInletAssigments.Count() == 0)
                {
                    this.StepState = ScriptStepState.Incomplete;
                }
                else
                {
                    // For all other step types the inlet count must match exactly, so both too few
                    // and too many make the step Incomplete.
                    if (step.Reagent.ChipInletAssigments.Count() != numberOfReqInlets)
                    {
                        this.StepState = ScriptStepState.Incomplete;
                    }
                }

                // A thermal-profile incubation without a chosen thermal protocol template is
                // incomplete and records its own message and ProtocolError.
                if (step.Incubation.IncubationType == C1ProtocolIncubationType.ThermalProfile &&
                    step.Incubation.ThermalProtocolTemplate == null)
                {
                    this.StepState = ScriptStepState.Incomplete;
                    incompleteMessage.AppendLine(MessageStrings.COMPLETENESS_THERMAL_PROTOCOL);
                    ProtocolError = MessageStrings.COMPLETENESS_THERMAL_PROTOCOL;
                }

                // Only these other step types become Incomplete because the volume needs more
                // inlets than the required count; Capture and Mix are not checked for this.
                if (numberOfReqInletsByVol > numberOfReqInlets)
                {
                    this.StepState = ScriptStepState.Incomplete;
                }

            }


            //these will be same messages so do not want to show twice
            if (this.StepState == ScriptStepState.Incomplete && numberOfReqInlets != 0)
            {
                // Only one inlet message is chosen, in this order: volume, then too few, then too
                // many. For example, a step that needs 2 inlets by count and 3 by volume gets the
                // volume message with 3 and 2, whatever its assignments are.
                if (numberOfReqInletsByVol > numberOfReqInlets)
                {
                    this.ChipInletError = string.Format(MessageStrings.COMPLETENESS_CHIP_INLETS_VOLUME, numberOfReqInletsByVol, numberOfReqInlets);
                    incompleteMessage.AppendFormat(MessageStrings.COMPLETENESS_CHIP_INLETS_VOLUME, numberOfReqInletsByVol, numberOfReqInlets);
                }
                else if(step.Reagent.ChipInletAssigments.Count() < numberOfReqInlets)
                {
                    if (step.StepType == C1ProtocolStepType.Neutralize)
                    {
                        // Neutralize steps with too few inlets get a fixed message without the
                        // counts.
                        this.ChipInletError = string.Format(MessageStrings.COMPLETENESS_CHIP_INLETS_NEUTRALIZE);
                        incompleteMessage.AppendFormat(MessageStrings.COMPLETENESS_CHIP_INLETS_NEUTRALIZE);
                    }
                    else
                    {
                        this.ChipInletError = string.Format(MessageStrings.COMPLETENESS_CHIP_INLETS, step.Reagent.ChipInletAssigments.Length, numberOfReqInlets);
                        incompleteMessage.AppendFormat(MessageStrings.COMPLETENESS_CHIP_INLETS, step.Reagent.ChipInletAssigments.Length, numberOfReqInlets);
                    }
                }
                else if (step.Reagent.ChipInletAssigments.Count() > numberOfReqInlets 
                    && step.StepType != C1ProtocolStepType.Mix && step.StepType != C1ProtocolStepType.Capture)
                {
                    // Too many inlets is reported only for types that require an exact count,
                    // because Mix and Capture accept extra inlets.
                    this.ChipInletError = string.Format(MessageStrings.COMPLETENESS_TOO_MANY_CHIP_INLETS, step.Reagent.ChipInletAssigments.Length, numberOfReqInlets);
                    incompleteMessage.AppendFormat(MessageStrings.COMPLETENESS_TOO_MANY_CHIP_INLETS, step.Reagent.ChipInletAssigments.Length, numberOfReqInlets);
                }

            }

            // The count includes the step itself, so a reagent used by one step gives 1 and a
            // reagent shared with one other step gives 2.
            int reagentUsageCount = step.Script.Steps.Count(x => x.Reagent.GUID == step.Reagent.GUID);

            // A shared reagent must fit in one inlet. For example, with a usage count of 2 and 2
            // required inlets the step becomes Incomplete whatever its type, and this message
            // replaces any earlier ChipInletError.
            if (reagentUsageCount > 1 && numberOfReqInlets > 1)
            {
                this.StepState = ScriptStepState.Incomplete;
                this.ChipInletError = string.Format("The required volume exceeds a single inlet required for reagent reuse");
                incompleteMessage.AppendFormat(string.Format("The required volume exceeds a single inlet required for reagent reuse"));
            }
        }
    }
}
