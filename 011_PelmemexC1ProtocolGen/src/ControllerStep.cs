/*
 * Picks neutralizer inlets for a step's reagent by asking the chip inlet mapping for each assigned
 * inlet of reagent type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Pelmemex.C1.ProtocolGen {
    public static class ControllerStep {
        /// <summary>
        /// Get a list of inlets to be used to Neutralize this step's reagent
        /// </summary>
        /// <param name="step"></param>
        /// <param name="inletsRequired"></param>
        /// <returns></returns>
        public static List<string> GetReagentNeutralizingInlets(this C1ProtocolScriptStep step, int inletsRequired) {
            var inletsToAssign = new List<string>();
            // Template steps get an empty list.
            if (step.IsTemplate()) {
                return inletsToAssign;
            }
            var mapping = new ChipInletMapping(step.Script);
            try {
                foreach (var reagentInlet in step.Reagent.ChipInletAssigments) {

                    // Inlets whose type is not Reagent are skipped.
                    if (step.Script.Version.ChipDefinition.GetInletType(reagentInlet) == ChipWellType.Reagent) {
                        var inlets = mapping.GetNeutralizerInlets(step.Script, step, reagentInlet, inletsRequired);

                        // Only the first inletsRequired mapped inlets are taken per source inlet,
                        // and any inlet already chosen is not added again.
                        for (int i = 0; i < inletsRequired; i++) {
                            var inlet = inlets[i];
                            if (!inletsToAssign.Contains(inlet)) {
                                inletsToAssign.Add(inlet);
                            }
                        }
                    }
                }
            } catch (ControllerChipInlet.NeutralizeException ex) {
                // A NeutralizeException passes to the caller.
                throw ex;
            }
            return inletsToAssign;
        }
    }
}
