/*
 * Builds a lookup of which chip inlets each reagent uses across one or more protocol scripts, and
 * answers questions about inlet sharing and reuse from it. A constructor fills the private list
 * once through LoadMap, and every query after that only reads the list. Inlet and reagent names
 * are stored in upper case, and each query upper-cases its argument, so matching ignores case.
 * GetNeutralizerInlets also uses the static hazardInletMatch table to pick candidate neutralizer
 * inlets for a source inlet. It checks those candidates against this instance and against a second
 * mapping built from the whole protocol version.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelmemex.C1.ProtocolGen
{
    public class ChipInletMapping
    {
        /// <summary>
        /// One row per inlet use. A reagent or step that lists several inlets produces several
        /// rows, and the same inlet can appear in many rows.
        /// </summary>
        private class ChipInletMap
        {
            public int ScriptOrder;
            /// <summary>
            /// Index of the step within its script. It is -1 for rows that come from
            /// NeutralizeHazardous reagents, so those rows sort before every step when ordered by
            /// StepOrder.
            /// </summary>
            public int StepOrder;
            public string InletName;
            public string ReagentName;
            public C1ProtocolStepType ReagentType;
            public C1ProtocolScript Script;
            public C1ProtocolReagent Reagent;
            public C1ProtocolScriptStep Step;
        }
        /// <summary>
        /// Each row holds two candidate neutralizer inlets for a source inlet from 1 to 8, read as
        /// row sourceInlet-1. For example, source "3" reads row 2 and gives candidates "5" and "8".
        /// </summary>
        public static int[,] hazardInletMatch = new int[,] { { 6, 7 }, { 5, 8 }, { 5, 8 }, { 6, 7 }, { 2, 3 }, { 1, 4 }, { 1, 4 }, { 2, 3 } };

        /// <summary>
        /// Holds the rows built by LoadMap. It stays empty when the parameterless constructor is
        /// used or a null argument is passed.
        /// </summary>
        private List<ChipInletMap> inletMappings = new List<ChipInletMap>();
        
        public ChipInletMapping()
        {

        }

        public ChipInletMapping(C1ProtocolScript script)
        {
            if (script != null)
            {
                LoadMap(new C1ProtocolScript[] { script });
            }
        }

        public ChipInletMapping(C1ProtocolVersion version) 
        {
            if (version != null)
            {
                LoadMap(version.Scripts);
            }
        }

        /// <summary>
        /// Scripts are numbered in array order through ScriptOrder. Within each script,
        /// NeutralizeHazardous reagents are added first, with no step. Then each step adds one row
        /// per inlet assigned to its reagent.
        /// </summary>
        private void LoadMap(C1ProtocolScript[] scripts)
        {
            inletMappings = new List<ChipInletMap>();
            int scriptOrder = -1;
            foreach (C1ProtocolScript script in scripts)
            {
                scriptOrder++;
                foreach (C1ProtocolReagent reagent in script.Reagents.Where(x => x.StepType == C1ProtocolStepType.NeutralizeHazardous))
                {
                    foreach (string inlet in reagent.ChipInletAssigments)
                    {
                        ChipInletMap map = new ChipInletMap();
                        map.ScriptOrder = scriptOrder;
                        map.InletName = inlet.ToUpper();
                        map.Reagent = reagent;
                        map.ReagentName = reagent.Name.ToUpper();
                        map.ReagentType = reagent.StepType;
                        map.StepOrder = -1;
                        map.Step = null;
                        map.Script = script;
                        inletMappings.Add(map);
                    }
                }
                int stepIndex = -1;
                foreach (C1ProtocolScriptStep step in script.Steps)
                {
                    stepIndex++;
                    foreach (string inlet in step.Reagent.ChipInletAssigments)
                    {
                        ChipInletMap currentMap = new ChipInletMap();
                        currentMap.StepOrder = stepIndex;
                        currentMap.ScriptOrder = scriptOrder;
                        currentMap.InletName = inlet.ToUpper();
                        currentMap.Reagent = step.Reagent;
                        currentMap.ReagentName = step.Reagent.Name.ToUpper();
                        currentMap.ReagentType = step.Reagent.StepType;
                        currentMap.Step = step;
                        currentMap.Script = script;
                        inletMappings.Add(currentMap);
                    }
                }
            }

        }

        /// <summary>
        /// Counts the rows on this inlet whose reagent needs more than 0.1 of volume, or whose
        /// volume cannot be computed (null). It counts rows, not distinct reagents, so one reagent
        /// used at two steps counts twice. The result is true when the count is two or more. A new
        /// VolumeCalculator is built for every matching row.
        /// </summary>
        public bool ChipInletAspirationRequiredNonUniqueWithVolumeCalculation(string inlet)
        {
            var matchingInletAssignments = inletMappings.Where(x => x.InletName == inlet.ToUpper());
            int aspirationRequiredCount = 0;
            foreach (ChipInletMap map in matchingInletAssignments)
            {
                if (map.Reagent != null && map.Script != null)
                {
                    var volumeCalculation = new VolumeCalculator(map.Script.ChipDef, map.Script, true);
                    float? volume = volumeCalculation.TotalReagentRequiredVolume(map.Reagent);
                    if (volume.HasValue)
                    {
                        if (volume.Value > 0.1f && volume.HasValue)
                        {
                            aspirationRequiredCount++;
                        }
                    }
                    else if (!volume.HasValue)
                    {
                        aspirationRequiredCount++;
                    }
                }
            }
            return aspirationRequiredCount > 1;
        }

        /// <summary>
        /// Returns true when two or more distinct reagent names are mapped to the inlet. The same
        /// reagent at several steps still counts as one.
        /// </summary>
        public bool ChipInletAspirationRequired(string inlet)
        {
            var matchingInletAssignments = inletMappings.Where(x => x.InletName == inlet.ToUpper());
            var distinctReagentsAssigned = matchingInletAssignments.Select(x => x.ReagentName).Distinct();
            return distinctReagentsAssigned.Count() > 1;
        }

        public bool ChipInletAspirationMessageRequired(C1ProtocolScript script, string inlet)
        {
            bool currentMessageRequired = false;
            //find first occurance of this inlet in the inletMappings (looking at all scripts not just selected one); the message is required when it belongs to another script
            var matchingInletAssignments = inletMappings.Where(x => x.InletName == inlet.ToUpper()).OrderBy(x=>x.ScriptOrder);
            ChipInletMap[] matchingInletArr = matchingInletAssignments.ToArray();
            if (matchingInletArr.Length > 0)
            {
                if (matchingInletArr[0].Script.GUID != script.GUID)
                {
                    currentMessageRequired = true;
                }
            }
            return currentMessageRequired;
        }

        /// <summary>
        /// Returns true when any script other than the given one, compared by GUID, uses the inlet.
        /// </summary>
        public bool ChipInletAssignedInOtherScript(string inlet, C1ProtocolScript script)
        {
            var matchingInletAssignments = GetScriptsAssignedToChipInlet(inlet);
            return matchingInletAssignments.Count(x => x.GUID != script.GUID) > 0;
        }

        /// <summary>
        /// The result can be empty. Each inlet name appears once, however many other scripts use
        /// it.
        /// </summary>
        public IEnumerable<string> GetChipInletsAssignedInOtherScripts(C1ProtocolScript thisScript)
        {
            List<string> inletAssignments = new List<string>();
            foreach (ChipInletMap map in inletMappings)
            {
                if (map.Script.GUID != thisScript.GUID)
                {
                    inletAssignments.Add(map.InletName.ToUpper());
                }
            }
            return inletAssignments.Distinct();
        }

        public List<C1ProtocolScript> GetScriptsAssignedToChipInlet(string inlet)
        {
            var matchingInletAssignments = inletMappings.Where(x => x.InletName == inlet.ToUpper());
            var matchingScripts = matchingInletAssignments.Select(x => x.Script).Distinct();
            return matchingScripts.ToList();
        }

        public List<C1ProtocolReagent> GetReagentsAssignedToChipInlet(string inlet)
        {
            var matchingInletAssignments = inletMappings.Where(x => x.InletName == inlet.ToUpper());
            var matchingReagents = matchingInletAssignments.Select(x => x.Reagent).Distinct();
            return matchingReagents.ToList();
        }

        /// <summary>
        /// Walks this script's rows in StepOrder, so neutralizer rows (-1) are seen first. When
        /// includeThisStep is false, the walk stops at the first row of thisStep. When it is true,
        /// the walk checks all of thisStep's rows and stops at the first row after them. For
        /// example, if step 0 uses inlet 1 and thisStep (step 1) uses inlet 2, asking for "2" gives
        /// true inclusive and false exclusive. If thisStep is not in the script, every row is
        /// checked.
        /// </summary>
        public bool IsChipInletAssignedPreviousStep(C1ProtocolScript script, string inletID, C1ProtocolScriptStep thisStep, bool includeThisStep)
        {
            bool currentlyAssigned = false;
            bool scannedThisStep = false;
            var matchingInletAssignments = inletMappings.Where(x => x.Script.GUID == script.GUID).OrderBy(x=>x.StepOrder);
            foreach(ChipInletMap map in matchingInletAssignments)
            {
                if (map.Step != null)
                {
                    if (map.Step.GUID == thisStep.GUID && !includeThisStep)
                    {
                        //no point in continuing once we are at this step and we are not inclusive
                        break;
                    }
                }
                if (scannedThisStep && (map.Step == null || map.Step.GUID != thisStep.GUID))
                {
                    break;
                }
                if(map.InletName == inletID.ToUpper())
                {
                    currentlyAssigned = true;
                    //found inlet step, no point in continuing
                    break;
                }

                // In inclusive mode the walk stops once every entry for thisStep has been
                // checked, so all of that step's inlets are examined.
                if (map.Step != null)
                {
                    if (map.Step.GUID == thisStep.GUID)
                    {
                        //if we are being inclusive, this was the scan step
                        if (includeThisStep)
                        {
                            scannedThisStep = true;
                        }
                    }
                }
            }
            return currentlyAssigned;           
        }

        /// <summary>
        /// Throws if sourceInlet is not numeric. A source outside 1 to 8 skips the checks and
        /// returns an empty array.
        /// </summary>
        public string[] GetNeutralizerInlets(C1ProtocolScript script, C1ProtocolScriptStep step, string sourceInlet, int required)
        {
            List<string> availableInlets = new List<string>();
            List<string> availableUniqueInlets = new List<string>();
            // Built from the whole version so that use in other scripts is checked. The
            // previous-step check uses this instance's rows instead.
            ChipInletMapping map = new ChipInletMapping(script.Version);

            int intInlet = Convert.ToInt32(sourceInlet);
            if (intInlet >= 1 && intInlet <= 8)
            {
                int index = 0;
                // A candidate not yet used in this script (including the current step) is always
                // added to availableInlets. It is also added to availableUniqueInlets when no
                // other script uses it.
                string inlet1 = hazardInletMatch[intInlet - 1, index].ToString();
                //find neutralizer inlet that is not assigned to any other step in the script
                if (!IsChipInletAssignedPreviousStep(script, inlet1, step, true))
                {
                    if (!map.ChipInletAssignedInOtherScript(inlet1, script))
                    {
                        availableUniqueInlets.Add(inlet1);
                    }
                    availableInlets.Add(inlet1);
                }

                index = 1;
                string inlet2 = hazardInletMatch[intInlet - 1, index].ToString();
                //find neutralizer inlet that is not assigned to any other step in the script
                if (!IsChipInletAssignedPreviousStep(script, inlet2, step, true))
                {
                    if (!map.ChipInletAssignedInOtherScript(inlet2, script))
                    {
                        availableUniqueInlets.Add(inlet2);
                    }
                    availableInlets.Add(inlet2);
                }

                // For example, with required = 2 and one candidate already used earlier in the
                // script, only one inlet is available, so NeutralizeException is thrown.
                if (availableInlets.Count < required)
                {
                    string message = string.Format(Pelmemex.C1.ProtocolGen.MessageStrings.NEUTRALIZE_ASSIGNMENT_ERROR, sourceInlet, inlet1, inlet2);
                    throw new ControllerChipInlet.NeutralizeException(message);
                }
            }

            // Inlets not used in other scripts are preferred. The result falls back to inlets
            // shared with other scripts only when there are too few unique ones.
            if (availableUniqueInlets.Count >= required)
            {
                return availableUniqueInlets.ToArray();
            }
            else
            {
                //could not find unused so accept re-use
                return availableInlets.ToArray();
            }
        }
    }
}
