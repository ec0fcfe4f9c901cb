/*
 * Turns a script's steps into thermal protocol models for reporting and for display. The report
 * model takes only each step's incubation segments, plus the first ramp rates found. The display
 * model adds rough operation segments for mix-type, capture, flowthrough and harvest steps ahead
 * of each step's incubation segments. For each step, the incubation is built starting from the
 * last temperature of the previous incubation in the script. Every segment added is labelled with
 * its step's name, so segments from one step are grouped together.
 */
using System;
using System.Linq;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.Protocol;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.C1.ProtocolGen
{
    public class ThermalProtocolCreator
    {
        C1ProtocolScript script;
        C1ProtocolChipDefinition chipDef;

        public ThermalProtocolCreator(C1ProtocolScript script)
        {
            this.script = script;
            // The chip definition is taken once, at construction, and used by the display model to
            // decide whether a mix segment is added.
            this.chipDef = script.ChipDef;
        }

        /// <summary>
        /// Builds a segment that runs exactly once and holds a single unnamed slice, so each
        /// operation appears as one flat block.
        /// </summary>
        ProtocolSegmentTemplate CreateStepOperationSegment(string stepName, string operation,  int? duration, double? temp)
        {
            ProtocolSegmentTemplate segment = new ProtocolSegmentTemplate();
            segment.SegmentGroupName = stepName;
            segment.Name = operation;
            segment.MinRepeats = 1;
            segment.MaxRepeats = 1;
            segment.Repeat = 1;

            ProtocolSliceTemplate slice = new ProtocolSliceTemplate();
            // A missing duration becomes 0, and a missing temperature becomes
            // SystemDefaults.RoomTemperature.
            slice.Duration = (duration != null) ? duration.Value : 0;
            slice.Temperature = (temp != null) ? temp.Value : SystemDefaults.RoomTemperature;
            slice.Name = "";
            segment.AddSlice(null, ProtocolSegmentTemplate.AddSliceType.Append, slice);

            return segment;
        }

         public ProtocolModelTemplate GetReportProtocolModelTemplate(C1ProtocolChipDefinition.BarcodeDefinition barcode)
         {
            ProtocolModelTemplate model = new ProtocolModelTemplate();
            // Only incubation segments go into the report model; step operations such as loading
            // or capture are not represented.
            foreach (var step in script.Steps)
            {
                //incubations are easy since we have the info in the protocol model
                var previousIncubation = step.Script.GetPreviousIncubation(step);
                // With no earlier incubation the start temperature is null, and GetThermalProtocol
                // decides what to start from.
                double? previousTemp = (previousIncubation != null) ? previousIncubation.LastIncubationTemperature() : null;

                ProtocolModelTemplate incubation = step.Incubation.GetThermalProtocol(previousTemp);
                if (incubation != null)
                {
                    // Ramp rates are copied only from the first incubation that has them; later
                    // incubations' rates are ignored.
                    if (incubation.RampRates != null && model.RampRates == null)
                    {
                        model.CopyRampRates(incubation.RampRates);
                    }

                    foreach (var segment in incubation.Segments)
                    {
                        // Each segment is copied before it is relabelled, so the incubation
                        // model's own segments keep their group names.
                        ProtocolSegmentTemplate newSegment = new ProtocolSegmentTemplate(segment);
                        newSegment.SegmentGroupName = step.Name;
                        model.AddSegment(null, ProtocolModelTemplate.AddSegmentType.Append, newSegment);
                    }
                }
            }
            return model;
         }

        /// <summary>
        /// Not going to bother putting in all of the optional steps.  Probably need to add nested
        /// segments later if this actually becomes important
        /// </summary>
         public ProtocolModelTemplate GetDisplayProtocolModelTemplate(C1ProtocolChipDefinition.BarcodeDefinition barcode)
         {
             // Builds a rough display timeline in which each step contributes its operation
             // segments first and its incubation segments after them.
             ProtocolModelTemplate model = new ProtocolModelTemplate();

             //this is going to be very rough for most of the steps.
             //attempt to only display steps with setup/mix and harvest steps.  you could craft other steps in here as well.

             foreach (var step in script.Steps)
             {
                 // Step types listed in SystemDefaults.StepMixTypes get a "Load Reagent" segment
                 // whose duration is the load time plus its offset.
                 if (SystemDefaults.StepMixTypes.Contains(step.StepType)) //system mix
                 {
                     var stepSegment = CreateStepOperationSegment(step.Name, "Load Reagent", step.Param_ReagentLoadTime + step.Param_ReagentLoadTimeOffset, step.Param_ReagentLoadTemperature);
                     model.AddSegment(null, ProtocolModelTemplate.AddSegmentType.Append, stepSegment);   // Load Reagent

                     // The mix segment is added only when the chip definition reports that the
                     // step's experiment chambers can mix.
                     if (chipDef.ExperimentChambersCanMix(step))
                     {
                         var mixSegment = CreateStepOperationSegment(step.Name, "Mix", step.CalculateMixTime(true), step.Param_OperationTemperature);
                         model.AddSegment(null, ProtocolModelTemplate.AddSegmentType.Append, mixSegment);   // Mix
                     }

                 }
                 else if(step.StepType == C1ProtocolStepType.Capture)
                 {

                     // Capture and flowthrough durations come from variables on the barcode, so
                     // this method needs a non-null barcode whenever the script contains such a
                     // step.
                     var stepSegment = CreateStepOperationSegment(step.Name, "Capture Cells", 
                                                                  step.CalculateCaptureTime(barcode.Variable_CaptureTime.Int32Value),
                                                                  step.Param_OperationTemperature);

                     model.AddSegment(null, ProtocolModelTemplate.AddSegmentType.Append, stepSegment); 
                 }
                 else if (step.StepType == C1ProtocolStepType.FlowThrough)
                 {
                     var stepSegment = CreateStepOperationSegment(step.Name, "Flowthrough", 
                                                                  step.CalculateFlowthroughTime(barcode.Variable_FlowthroughTime.Int32Value), 
                                                                  step.Param_OperationTemperature);
                     model.AddSegment(null, ProtocolModelTemplate.AddSegmentType.Append, stepSegment);
                 }
                 else if (step.StepType == C1ProtocolStepType.Harvest)
                 {
                     var preharvestTemp = step.GetParameterByName("PreharvestTemp");

                     if (preharvestTemp != null)
                     {
                         // A "PreharvestTemp" parameter adds a zero-length segment that shows only
                         // the change to that temperature before harvest.
                         var stepSegment = CreateStepOperationSegment(step.Name, "Pre-harvest", 0, preharvestTemp.DoubleValue);
                         model.AddSegment(null, ProtocolModelTemplate.AddSegmentType.Append, stepSegment);   // Pre-harvest
                     }

                     // The harvest segment always has the fixed duration 3600, regardless of the
                     // step's parameters.
                     var harvstSegment = CreateStepOperationSegment(step.Name, "Harvest", 3600, step.Param_OperationTemperature);
                     model.AddSegment(null, ProtocolModelTemplate.AddSegmentType.Append, harvstSegment);   // Harvest
                 }

                 //add the incubation times
                 var previousIncubation = step.Script.GetPreviousIncubation(step);
                 // Incubations are added for every step type, including those that got no
                 // operation segment above, but unlike the report model no ramp rates are copied.
                 double? previousTemp = (previousIncubation != null) ? previousIncubation.LastIncubationTemperature() : null;

                 ProtocolModelTemplate incubation = step.Incubation.GetThermalProtocol(previousTemp);
                 if (incubation != null)
                 {
                     foreach (var segment in incubation.Segments)
                     {
                         ProtocolSegmentTemplate newSegment = new ProtocolSegmentTemplate(segment);
                         newSegment.SegmentGroupName = step.Name;
                         model.AddSegment(null, ProtocolModelTemplate.AddSegmentType.Append, newSegment);   // Standard step
                     }
                 }
             }
             return model;
         }
    }
}
