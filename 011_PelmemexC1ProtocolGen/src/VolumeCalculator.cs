/*
 * Estimates how much of a reagent a C1 protocol script needs, and from that how many chip inlets
 * it fills. The volume entry points route to ReagentRequiredVolume. That method either follows a
 * replenish schedule across the version's scripts, or sums chamber volumes plus per-inlet offsets
 * from the chip definition for each step using the reagent. Inlet counts divide that volume by the
 * inlet's maximum volume, except for Mix and Neutralize reagents, which are counted from their
 * distinct chambers. The script field is shared state: the per-chamber entry point swaps it for a
 * one-step copy during its call and restores it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelmemex.C1.ProtocolGen
{
    public class VolumeCalculator 
    {
        #region private

        private C1ProtocolChipDefinition chipDef;
        /// <summary>
        /// Read by every volume and inlet calculation. TotalReagentRequiredVolumeForChambers
        /// replaces it temporarily, so overlapping calls on one instance would read the temporary
        /// script.
        /// </summary>
        private C1ProtocolScript script;
        /// <summary>
        /// Built from the script's version in the constructor; decides which assigned inlets add a
        /// ReuseOffset.
        /// </summary>
        private ChipInletMapping chipInletMap;

        #endregion

        #region public

        /// <summary>
        /// When true, the computed volume is raised to the inlet type's MinVolume before rounding.
        /// </summary>
        public bool EnforceMinimums { get; set; }

        /// <summary>
        /// When true (the constructor default), volumes are rounded up to a whole number, e.g. 17.2
        /// becomes 18.
        /// </summary>
        public bool RoundResults { get; set; }

        /// <summary>
        /// When true, a base-time modifier below 1 shrinks the per-step volume; otherwise only
        /// modifiers above 1 change it. Defaults to false.
        /// </summary>
        public bool AllowLoweringByModification
        {
            get;
            set;
        }

        /// <summary>
        /// Reads script.Version immediately, so script must not be null.
        /// </summary>
        public VolumeCalculator(C1ProtocolChipDefinition chipDefinition, C1ProtocolScript script, bool enforceMinimums)
        {
            this.chipInletMap = new ChipInletMapping(script.Version);
            this.RoundResults = true;
            this.AllowLoweringByModification = false;
            this.script = script;
            this.EnforceMinimums = enforceMinimums;
			this.chipDef = chipDefinition;
        }

        /// <summary>
        /// Computes the volume the step's reagent would need if the step ran on the given chambers
        /// alone. Step and reagent are cloned so the assignments below change only the copies, and
        /// the cloned step is given the same cloned reagent that is then passed in. If the reagent
        /// has a replenish limit, the replenish branch runs and the chambers do not affect the
        /// result.
        /// </summary>
        public float? TotalReagentRequiredVolumeForChambers(ExperimentChamberID[] experimentChambers, C1ProtocolScriptStep step)
        {
			C1ProtocolScriptStep clonedStep = new C1ProtocolScriptStep(step);
			C1ProtocolReagent clonedStepReagent = new C1ProtocolReagent(clonedStep.Reagent);
			clonedStep.ExperimentChamberAssigments = experimentChambers;
			clonedStep.Reagent = clonedStepReagent;

			// The backup keeps the script's version and GUID but holds only the cloned step. The
			// original script is restored afterwards, even if the calculation throws.
			var clonedScript = this.script;
			var backup = new C1ProtocolScript(clonedScript);
			backup.RemoveAllSteps();
			backup.AddStep(clonedStep);
			script = backup;		
			try
			{
				return ReagentRequiredVolume(clonedStepReagent);
			}
			finally
			{
				script = clonedScript;
			}
		}

        /// <summary>
        /// A null reagent gives null instead of throwing; the inlet methods count a null result as
        /// zero inlets.
        /// </summary>
        public float? TotalReagentRequiredVolume(C1ProtocolReagent reagent)
        {
            if (reagent == null)
            {
                return null;
            }
            return ReagentRequiredVolume(reagent);
        }

        /// <summary>
        /// Wash, Incubate and Custom reagents get null, as does a reagent with no step in the
        /// current script.
        /// </summary>
        private float? ReagentRequiredVolume(C1ProtocolReagent reagent)
        {
            if (reagent.StepType == C1ProtocolStepType.Wash ||
                reagent.StepType == C1ProtocolStepType.Incubate ||
                reagent.StepType == C1ProtocolStepType.Custom)
            {
                return null;
            }

            // A non-negative ReplenishAfterSteps selects the replenish path, which returns either
            // the reagent's stated volume or 0 when an earlier load still covers this script.
            if (reagent.ReplenishAfterSteps >= 0 && script.Version != null)
            {
                int perInletVolume = 0;
                // Strips the unit suffix before parsing; a value that still fails to parse leaves
                // perInletVolume at 0.
                int.TryParse(reagent.Volume.Replace("µl", ""), out perInletVolume);

                int previousStepCount = 0;
                int previousWashCount = 0;
                int usingCount = 0;

                // Walks the version's scripts in order up to and including the current one,
                // counting steps run since the reagent was last loaded. Neutralize steps weigh
                // three: once in the step count plus twice via previousWashCount. Each check uses
                // that script's own ReplenishAfterSteps, with counts taken before its steps are
                // added.
                foreach (var targetScript in script.Version.Scripts)
                {
                    var foundReagent = targetScript.GetReagentByField(reagent.Field);
                    if (foundReagent != null)
                    {
                        usingCount++;
                        int reReq = previousStepCount + (previousWashCount * 2);

                        // Once the count passes the reagent's limit, it starts again from zero.
                        // The new count starts with the steps of the script that triggered the reset.
                        if (reReq > foundReagent.ReplenishAfterSteps)
                        {
                            previousStepCount = targetScript.Steps.Count();
                            previousWashCount = targetScript.Steps.Count(x => x.StepType == C1ProtocolStepType.Neutralize);
                        }
                        else
                        {
                            previousStepCount += targetScript.Steps.Count();
                            previousWashCount += targetScript.Steps.Count(x => x.StepType == C1ProtocolStepType.Neutralize);
                        }
                    }
                    if (targetScript.GUID == script.GUID)
                    {
                        break;
                    }
                }

                // Example: limit 10; script A uses the reagent with 4 steps, 1 Neutralize, giving
                // counts 4 and 1. Current script B uses it with 5 plain steps: reReq 6 ≤ 10, so
                // counts become 9 and 1, totalPrevReqd is 11 > 10, and the full volume is
                // returned. Had it been ≤ 10, the result would be 0.
                int totalPrevReqd = previousStepCount + (previousWashCount * 2);
                // When at most one script up to this one uses the reagent, the full volume is
                // returned.
                if (usingCount > 1)
                {
                    if (totalPrevReqd <= reagent.ReplenishAfterSteps)
                    {
                        return 0;
                    }
                }

                return perInletVolume;
            }
            else
            {
                // Only steps of the current script whose reagent GUID matches are counted; none
                // means null.
                var steps = from x in script.Steps where x.Reagent.GUID == reagent.GUID select x;

                if (steps.Count() == 0)
                {
                    return null;
                }

                var wellType = C1ProtocolChipDefinition.GetChipWellInletTypeByStepType(reagent.StepType);

                // Takes the first volume entry for the well type; if the chip definition has none,
                // chipInletVolume is null and the member accesses below throw.
                var chipInletVolume = (from x in chipDef.ChipInletVolumes where x.Type == wellType select x).FirstOrDefault();

                // ScriptOffset is added once per script. Each step then adds chamber volume,
                // StepOffset and an offset for Mix, FlowthroughWash or Neutralize reagents.
                float requiredVolume = chipInletVolume.ScriptOffset;

                foreach (var currStep in steps)
                {
                    float requiredStepVolume = 0.0f;
                    var expChamberVolume = RequiredExperimentChamberVolume(wellType, currStep.ExperimentChamberAssigments);
                    if (expChamberVolume != null)
                    {
                        requiredStepVolume += expChamberVolume.Value;
                    }

                    requiredStepVolume += chipInletVolume.StepOffset;


                    if (reagent.StepType == C1ProtocolStepType.Mix)
                    {
                        requiredStepVolume += chipInletVolume.MixOffset;
                    }

                    if (reagent.StepType == C1ProtocolStepType.FlowthroughWash)
                    {
                        requiredStepVolume += chipInletVolume.FlowthroughOffset;
                    }

                    if (reagent.StepType == C1ProtocolStepType.Neutralize)
                    {
                        requiredStepVolume += chipInletVolume.NeutralizerOffset;
                    }

                    // Example: step volume 12, ScriptOffset 5, modifier 2 gives 12*2 + 5*1 = 29.
                    // With lowering allowed, modifier 0.5 gives 6 - 2.5 = 3.5. A null modifier or
                    // exactly 1 leaves it unchanged.
                    var modifier = currStep.GetBaseTimeModifier();
                    if (modifier != null && modifier.Value > 1.0)
                    {
                        requiredStepVolume = requiredStepVolume * ((float)modifier.Value);
                        requiredStepVolume = requiredStepVolume + (chipInletVolume.ScriptOffset * ((float)modifier.Value - 1.0f));
                    }
                    else if (AllowLoweringByModification &&
                                modifier != null && modifier.Value < 1.0)
                    {
                        requiredStepVolume = requiredStepVolume * ((float)modifier.Value);
                        requiredStepVolume = requiredStepVolume - (chipInletVolume.ScriptOffset * (1.0f - (float)modifier.Value));
                    }

                    requiredVolume = requiredVolume + requiredStepVolume;
                }

                // Each assigned inlet that chipInletMap says needs aspiration adds one
                // ReuseOffset.
                foreach (var chipInlet in reagent.ChipInletAssigments)
                {
                    if (chipInletMap.ChipInletAspirationRequired(chipInlet))
                    {
                        requiredVolume = requiredVolume + chipInletVolume.ReuseOffset;
                    }
                }

                // The minimum is applied before rounding, so a fractional MinVolume is itself
                // rounded up.
                if (EnforceMinimums)
                {
                    requiredVolume = (float)Math.Max((double)chipInletVolume.MinVolume, (double)requiredVolume);
                }

                if (RoundResults)
                {
                    requiredVolume = (float)Math.Ceiling(requiredVolume);
                }

                return requiredVolume;
            }
        }

        /// <summary>
        /// Number of inlets needed to hold the reagent's volume, rounded up: 250 over a MaxVolume
        /// of 100 gives 3. A null volume, a missing inlet entry or any exception yields 0.
        /// </summary>
        public int ReagentRequiredInletsByVolume(C1ProtocolReagent reagent)
        {
            int numInletsRequired = 0;
            try
            {
                var requiredReagentVolume = TotalReagentRequiredVolume(reagent);
                if (requiredReagentVolume != null)
                {
                    var wellType = C1ProtocolChipDefinition.GetChipWellInletTypeByStepType(reagent.StepType);
                    var chipInletVolume = (from x in chipDef.ChipInletVolumes where x.Type == wellType select x).FirstOrDefault();

                    if (chipInletVolume != null)
                    {
                        numInletsRequired = (int)Math.Ceiling(requiredReagentVolume.Value / chipInletVolume.MaxVolume);
                    }
                }
            }
            catch
            {

            }

            return numInletsRequired;
        }

        /// <summary>
        /// Mix and Neutralize reagents are sized from the chambers of their steps in the current
        /// script via ControllerExperimentChamber.GetRequiredReagentInlets. Other types use the
        /// same volume division as ReagentRequiredInletsByVolume. Any exception gives 0.
        /// </summary>
        public int ReagentRequiredInlets(C1ProtocolReagent reagent)
        {
            int numInletsRequired = 0;
            try
            {
                if (reagent.StepType == C1ProtocolStepType.Mix ||
                    reagent.StepType == C1ProtocolStepType.Neutralize)
                {
                    var steps = from x in script.Steps where x.Reagent.GUID == reagent.GUID select x;
                    if (steps.Count() == 0)
                    {
                        return 0;
                    }

                    List<ExperimentChamberID> chambers = new List<ExperimentChamberID>();
                    foreach (var step in steps)
                    {
                        chambers.AddRange(step.ExperimentChamberAssigments);
                    }

                    // Distinct drops chambers shared by several steps, so each is passed once.
                    numInletsRequired = ControllerExperimentChamber.GetRequiredReagentInlets(chambers.Distinct().ToArray(), reagent.StepType);
                }
                else
                {
                    var requiredReagentVolume = TotalReagentRequiredVolume(reagent);
                    if (requiredReagentVolume != null)
                    {
                        var wellType = C1ProtocolChipDefinition.GetChipWellInletTypeByStepType(reagent.StepType);
                        var chipInletVolume = (from x in chipDef.ChipInletVolumes where x.Type == wellType select x).FirstOrDefault();

                        if (chipInletVolume != null)
                        {
                            numInletsRequired = (int)Math.Ceiling(requiredReagentVolume.Value / chipInletVolume.MaxVolume);
                        }
                    }
                }
            }
            catch
            {

            }

            return numInletsRequired;
        }

        /// <summary>
        /// Sums BackloadVolume over chambers whose Name equals the id's string. Unknown ids and
        /// chambers without a value are skipped, and null means no chamber contributed, as opposed
        /// to a real 0.
        /// </summary>
        private float? RequiredExperimentChamberBackloadVolume(ExperimentChamberID[] ids)
        {
            float? value = null;

            foreach (var id in ids)
            {
                var expChamber = (from x in chipDef.ExperimentChambers where x.Name == id.ToString() select x).FirstOrDefault();
                if (expChamber != null)
                {
                    if (expChamber.BackloadVolume != null)
                    {
                        if (value == null)
                        {
                            value = 0.0f;
                        }

                        value = value + expChamber.BackloadVolume.Value;
                    }
                }
            }

            return value;
        }

        private float? RequiredExperimentChamberBackloadVolume(ExperimentChamberID id)
        {
            float? value = null;

            var expChamber = (from x in chipDef.ExperimentChambers where x.Name == id.ToString() select x).FirstOrDefault();
            if (expChamber != null)
            {
                if (expChamber.BackloadVolume != null)
                {
                    value = expChamber.BackloadVolume.Value;
                }
            }

            return value;
        }

        /// <summary>
        /// Backload wells use backload volumes; other wells sum each matched chamber's Volume with
        /// the same null-if-none rule.
        /// </summary>
        private float? RequiredExperimentChamberVolume(ChipWellType inletwelltype, ExperimentChamberID[] ids)
        {
            if (inletwelltype == ChipWellType.Backload)
            {
                return RequiredExperimentChamberBackloadVolume(ids);
            }

            float? value = null;

            foreach (var id in ids)
            {
                var expChamber = (from x in chipDef.ExperimentChambers where x.Name == id.ToString() select x).FirstOrDefault();
                if (expChamber != null)
                {
                    if (expChamber.Volume != null)
                    {
                        if (value == null)
                        {
                            value = 0.0f;
                        }

                        value = value + expChamber.Volume.Value;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Single-chamber form: returns that chamber's Volume, or BackloadVolume for backload
        /// wells, or null if the chamber or value is missing.
        /// </summary>
        private float? RequiredExperimentChamberVolume(ChipWellType inletwelltype, ExperimentChamberID id)
        {
            if (inletwelltype == ChipWellType.Backload)
            {
                return RequiredExperimentChamberBackloadVolume(id);
            }

            float? value = null;

            var expChamber = (from x in chipDef.ExperimentChambers where x.Name == id.ToString() select x).FirstOrDefault();
            if (expChamber != null)
            {
                if (expChamber.Volume != null)
                {
                    value = expChamber.Volume.Value;
                }
            }

            return value;
        }

        #endregion
    }
}
