/*
 * Assigns experiment chambers c_A1 to c_A6 to script steps. It lists the chambers allowed for each
 * step type, walks the c_A2 to c_A6 chain one neighbour at a time, and expands a clicked chamber
 * into the set of chambers that must be taken with it. SelectExperimentChamber ties these
 * together: it clears chamber assignments after the step, stores the expanded selection, then
 * refreshes the neutralization chip inlets. Other helpers check whether earlier or later steps
 * already hold a chamber, remove a chamber from steps, count the reagent inlets a selection needs,
 * and pick a subset of the assigned chambers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelmemex.C1.ProtocolGen
{
public static class ControllerExperimentChamber
{

    /// <summary>
    /// Returns the chambers a step may be given, chosen by its type. A NEUTRALIZE step uses the set
    /// of its parent step type. Any other combination, such as NEUTRALIZE under a LOAD parent, gets
    /// an empty list.
    /// </summary>
    public static List<ExperimentChamberID> GetValidExperimentChambers(this C1ProtocolScriptStep step)
    {
        List<ExperimentChamberID> chambers = new List<ExperimentChamberID>();

        if ((step.StepType == C1ProtocolStepType.LOAD) || (step.StepType == C1ProtocolStepType.CAPTURE))
        {
            chambers.Add(ExperimentChamberID.c_A1);

        }
        else if ((step.StepType == C1ProtocolStepType.COCAPTURE) || (step.StepType == C1ProtocolStepType.HARVEST))
        {
            chambers.Add(ExperimentChamberID.c_A2);
            chambers.Add(ExperimentChamberID.c_A3);
            chambers.Add(ExperimentChamberID.c_A4);
            chambers.Add(ExperimentChamberID.c_A5);
            chambers.Add(ExperimentChamberID.c_A6);
        }
        else if ((step.StepType == C1ProtocolStepType.NEUTRALIZE) && (step.ParentStepType == C1ProtocolStepType.COCAPTURE))
        {
            chambers.Add(ExperimentChamberID.c_A2);
            chambers.Add(ExperimentChamberID.c_A3);
            chambers.Add(ExperimentChamberID.c_A4);
            chambers.Add(ExperimentChamberID.c_A5);
            chambers.Add(ExperimentChamberID.c_A6);
        }
        else if ((step.StepType == C1ProtocolStepType.NEUTRALIZE) && (step.ParentStepType == C1ProtocolStepType.CAPTURE))
        {
            chambers.Add(ExperimentChamberID.c_A1);
        }

        return chambers;
    }

    /// <summary>
    /// Steps one chamber down the chain c_A6, c_A5, c_A4, c_A3, c_A2. c_A2, c_A1 and every other
    /// value map to c_unknown, which the loops in GetExperimentChamberSelection use as their stop
    /// condition.
    /// </summary>
    public static ExperimentChamberID GetPreviousChamberID(ExperimentChamberID chamberID)
    {
        ExperimentChamberID id = ExperimentChamberID.c_unknown;

        switch (chamberID)
        {
            case ExperimentChamberID.c_A6:
                id = ExperimentChamberID.c_A5;
                break;

            case ExperimentChamberID.c_A5:
                id = ExperimentChamberID.c_A4;
                break;

            case ExperimentChamberID.c_A4:
                id = ExperimentChamberID.c_A3;
                break;

            case ExperimentChamberID.c_A3:
                id = ExperimentChamberID.c_A2;
                break;

            default:
                break;
        }
        return id;
    }

    /// <summary>
    /// Walks the same chain upward from c_A2 to c_A6. c_A6 and any chamber outside the chain return
    /// c_unknown.
    /// </summary>
    public static ExperimentChamberID GetNextChamberID(ExperimentChamberID chamberID)
    {
        ExperimentChamberID id = ExperimentChamberID.c_unknown;

        switch (chamberID)
        {
            case ExperimentChamberID.c_A2:
                id = ExperimentChamberID.c_A3;
                break;

            case ExperimentChamberID.c_A3:
                id = ExperimentChamberID.c_A4;
                break;

            case ExperimentChamberID.c_A4:
                id = ExperimentChamberID.c_A5;
                break;

            case ExperimentChamberID.c_A5:
                id = ExperimentChamberID.c_A6;
                break;

            default:
                break;
        }

        return id;
    }


    /// <summary>
    /// Reports whether any step after thisStep holds chamberID. The loop keeps walking to the end
    /// of the script even after a match, so it always visits the whole tail.
    /// </summary>
    public static bool IsChamberAssignedToProceedingStep(this C1ProtocolScript script, ExperimentChamberID chamberID, C1ProtocolScriptStep thisStep)
    {
        // c_A1 is always reported as free here, so this check never blocks it.
        bool assigned = false;

        // automatically not assigned in these cases.
        if (chamberID == ExperimentChamberID.c_A1)
        {
            return false;
        }

        C1ProtocolScriptStep nextStep = script.GetNextStep(thisStep);

        while (nextStep != null)
        {
            if (nextStep.ExperimentChamberAssigments.Contains(chamberID))
            {
                assigned = true;
            }
            nextStep = script.GetNextStep(nextStep);
        }

        return assigned;
    }

    /// <summary>
    /// Checks steps in script order up to, but not including, thisStep, and stops at the first one
    /// holding chamberID. If thisStep is not in script.Steps, every step is checked. c_A1 is always
    /// reported as free.
    /// </summary>
    public static bool IsChamberAssignedPreviousStep(this C1ProtocolScript script, ExperimentChamberID chamberID, C1ProtocolScriptStep thisStep)
    {
        bool assigned = false;

        // automatically not assigned in these cases.
        if (chamberID == ExperimentChamberID.c_A1)
        {
            return false;
        }

        foreach (C1ProtocolScriptStep step in script.Steps)
        {
            if (step == thisStep)
            {
                break;
            }
            if (step.ExperimentChamberAssigments.Contains(chamberID))
            {
                assigned = true;
                break;
            }
        }
        return assigned;
    }

    // <summary>
    // Given a script, and a chamberID, this function will clear any assignments of the chamber in all the steps of the script,
    // except for the given skipStep.
    // </summary>
    public static void ClearChamberAssignments(this C1ProtocolScript script, ExperimentChamberID chamberID, C1ProtocolScriptStep skipStep)
    {
        // A step gets a new array only when it actually held chamberID. Steps without it keep
        // their existing array.
        foreach (C1ProtocolScriptStep step in script.Steps)
        {
            if (step != skipStep)
            {
                List<ExperimentChamberID> newChamberIDs = new List<ExperimentChamberID>();
                bool modified = false;

                foreach (ExperimentChamberID id in step.ExperimentChamberAssigments)
                {
                    if (id != chamberID)
                    {
                        newChamberIDs.Add(id);
                    }
                    else
                    {
                        modified = true;
                    }
                }
                if (modified == true)
                {
                    step.ExperimentChamberAssigments = newChamberIDs.ToArray();
                }
            }
        }
    }
    /// <summary>
    /// Expands a clicked chamber into the set the step must take, sorted by the enum's underlying
    /// values. For COCAPTURE and NEUTRALIZE it walks down from chamberID and adds each chamber that
    /// no earlier step holds. For example, clicking c_A4 when an earlier step holds c_A2 yields
    /// c_A3 and c_A4.
    /// </summary>
    public static ExperimentChamberID[] GetExperimentChamberSelection(this C1ProtocolScriptStep step, ExperimentChamberID chamberID)
    {
        List<ExperimentChamberID> db_ChamberIDs = new List<ExperimentChamberID>();

        // calculate the list of chambers required so that dependency constraints are met
        if (step.StepType == C1ProtocolStepType.COCAPTURE)
        {
            ExperimentChamberID cid = chamberID;
            while (cid != ExperimentChamberID.c_unknown)
            {
                if (!step.Script.IsChamberAssignedPreviousStep(cid, step))
                {
                    db_ChamberIDs.Add(cid);
                }
                cid = GetPreviousChamberID(cid);
            }

        }
        else if (step.StepType == C1ProtocolStepType.HARVEST)
        {
            // HARVEST uses the same downward walk, then applies the two extra rules below.
            ExperimentChamberID cid = chamberID;
            while (cid != ExperimentChamberID.c_unknown)
            {
                if (!step.Script.IsChamberAssignedPreviousStep(cid, step))
                {
                    db_ChamberIDs.Add(cid);
                }
                cid = GetPreviousChamberID(cid);
            }

            // With c_A5 clicked, c_A6 is added only when c_A4 is missing from the list, which
            // happens when an earlier step holds c_A4. For example, c_A2 to c_A4 held earlier
            // gives c_A5 and c_A6.
            if (chamberID == ExperimentChamberID.c_A5)
            {
                if (!(db_ChamberIDs.Contains(ExperimentChamberID.c_A4) || db_ChamberIDs.Contains(ExperimentChamberID.c_A6)))
                {
                    db_ChamberIDs.Add(ExperimentChamberID.c_A6);
                }
            }

            // The downward walk from c_A3 can never include c_A4, so clicking c_A3 always adds
            // c_A4. For example, c_A2 held earlier gives c_A3 and c_A4.
            if (chamberID == ExperimentChamberID.c_A3)
            {
                if (!db_ChamberIDs.Contains(ExperimentChamberID.c_A4))
                {
                    db_ChamberIDs.Add(ExperimentChamberID.c_A4);
                }
            }

        }
        else if (step.StepType == C1ProtocolStepType.NEUTRALIZE)
        {
            ExperimentChamberID cid = chamberID;
            while (cid != ExperimentChamberID.c_unknown)
            {
                if (!step.Script.IsChamberAssignedPreviousStep(cid, step))
                {
                    db_ChamberIDs.Add(cid);
                }
                cid = GetPreviousChamberID(cid);
            }
        }
        else
        {
            // LOAD, CAPTURE and any other type take only the clicked chamber, without a walk or a
            // check of earlier steps.
            db_ChamberIDs.Add(chamberID);
        }

        // return array of ID's ordered
        return db_ChamberIDs.OrderBy(x => x).ToArray();
    }

    /// <summary>
    /// The step's chambers are stored only after ClearAllChamberAssignmentsAfterStep has run on the
    /// script, and UpdateNeutralizationStepChipInlets runs last so it sees the new selection. A
    /// step with no script is left unchanged.
    /// </summary>
    public static void SelectExperimentChamber(this C1ProtocolScriptStep step, ExperimentChamberID chamberID)
    {
        if (step.Script == null)
            return;

        step.Script.ClearAllChamberAssignmentsAfterStep(step);
        step.ExperimentChamberAssigments = GetExperimentChamberSelection(step, chamberID);
        ControllerScript.UpdateNeutralizationStepChipInlets(step.Script, step);
    }

    // <summary>
    // This function can be used to determine if the experiment chamber assignment UI for the given step should be enabled or disabled.
    // </summary>
    public static bool CanAssignExperimentChambers(this C1ProtocolScriptStep step)
    {
        // Only the immediately preceding step's state is checked. A step with no script or no
        // predecessor is always assignable.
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

    /// <summary>
    /// Counts the reagent inlets a chamber selection needs. HARVEST needs one for any non-empty
    /// selection. CAPTURE and LOAD need one only when c_A1 is present. COCAPTURE and NEUTRALIZE
    /// need one for a non-empty selection, plus one when c_A2 and c_A5 are both present, plus one
    /// when c_A5 and c_A6 are both present. So c_A2 to c_A6 needs 3, while c_A3 with c_A4 needs 1.
    /// Any other step type gives 0.
    /// </summary>
    public static int GetRequiredReagentInlets(ExperimentChamberID[] ids, C1ProtocolStepType stepType)
    {
        int numRequired = 0;
        bool isA1 = ids.Any(x => x == ExperimentChamberID.c_A1);
        bool isA2 = ids.Any(x => x == ExperimentChamberID.c_A2);
        bool isA5 = ids.Any(x => x == ExperimentChamberID.c_A5);
        bool isA6 = ids.Any(x => x == ExperimentChamberID.c_A6);

        switch (stepType)
        {
            case C1ProtocolStepType.HARVEST:
                numRequired = (ids.Length < 1) ? 0 : 1;
                break;

            case C1ProtocolStepType.CAPTURE:
                numRequired = ((isA1) ? 1 : 0);
                break;

            case C1ProtocolStepType.LOAD:
                numRequired = ((isA1) ? 1 : 0);
                break;

            case C1ProtocolStepType.COCAPTURE:
                numRequired = (ids.Length < 1) ? 0 : 1;
                numRequired += ((isA2 ) && (isA5)) ? 1 : 0;
                numRequired += ((isA5 ) && (isA6)) ? 1 : 0;
                break;

            case C1ProtocolStepType.NEUTRALIZE:
                numRequired = (ids.Length < 1) ? 0 : 1;
                numRequired += ((isA2 ) && (isA5)) ? 1 : 0;
                numRequired += ((isA5 ) && (isA6)) ? 1 : 0;
                break;
        }

        return numRequired;
    }
    /// <summary>
    /// Picks a subset of the step's assigned chambers, and template steps get an empty list. c_A1,
    /// c_A6 and c_A5 are included whenever assigned. c_A4, c_A3 and c_A2 are each included only
    /// when the chamber just above them is unassigned. For example, a HARVEST with c_A2, c_A3 and
    /// c_A5 yields c_A3 and c_A5.
    /// </summary>
    public static List<ExperimentChamberID> GetBreakoutExperimentChamberIDs(this C1ProtocolScriptStep step)
    {
        List<ExperimentChamberID> ids = new List<ExperimentChamberID>();
        if (step.IsTemplate())
            return ids;

        ExperimentChamberID[] selected = step.ExperimentChamberAssigments;
        bool hasA1 = selected.Any(x => x == ExperimentChamberID.c_A1);
        bool hasA2 = selected.Any(x => x == ExperimentChamberID.c_A2);
        bool hasA3 = selected.Any(x => x == ExperimentChamberID.c_A3);
        bool hasA4 = selected.Any(x => x == ExperimentChamberID.c_A4);
        bool hasA5 = selected.Any(x => x == ExperimentChamberID.c_A5);
        bool hasA6 = selected.Any(x => x == ExperimentChamberID.c_A6);

        if (step.StepType == C1ProtocolStepType.HARVEST)
        {
            if (hasA1) ids.Add(ExperimentChamberID.c_A1);
            if (hasA6) ids.Add(ExperimentChamberID.c_A6);
            if (hasA5) ids.Add(ExperimentChamberID.c_A5);

            if (hasA4 && !hasA5) ids.Add(ExperimentChamberID.c_A4);
            if (hasA3 && !hasA4) ids.Add(ExperimentChamberID.c_A3);
            if (hasA2 && !hasA3) ids.Add(ExperimentChamberID.c_A2);
        }
        else
        {
            if (hasA1) ids.Add(ExperimentChamberID.c_A1);
            if (hasA6) ids.Add(ExperimentChamberID.c_A6);
            if (hasA5) ids.Add(ExperimentChamberID.c_A5);

            // Outside HARVEST, c_A4 is also kept when c_A2 to c_A5 are all assigned. So c_A2 to
            // c_A6 gives c_A4, c_A5 and c_A6 here, but only c_A5 and c_A6 for HARVEST.
            if (hasA4 && !hasA5) ids.Add(ExperimentChamberID.c_A4);
            else if (hasA5 && hasA4 && hasA3 && hasA2) ids.Add(ExperimentChamberID.c_A4);

            if (hasA3 && !hasA4) ids.Add(ExperimentChamberID.c_A3);
            if (hasA2 && !hasA3) ids.Add(ExperimentChamberID.c_A2);
        }
        // The result is sorted by the enum's underlying values, not by the order chambers were
        // added.
        return ids.OrderBy(x => x).ToList();
    }


}

}
