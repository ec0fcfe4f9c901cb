using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace Pelmemex.C1.ProtocolGen
{
    public class ReagentViewModel
    {
        /// <summary>
        /// Only User reagents become rows, numbered 0, 1, 2 and so on in script order among the
        /// reagents kept.
        /// </summary>
        public static List<ReagentViewModel> GetScriptReagentViews(C1ProtocolScript script)
        {
            var reagentViews = new List<ReagentViewModel>();
            foreach (var reagent in script.Reagents.Where(x => x.StepType == C1ProtocolStepType.User))
            {
                ReagentViewModel vm = new ReagentViewModel(reagent, script);        
                vm.Index = reagentViews.Count;       // a template unique index for familyViews               
                reagentViews.Add(vm);

            }         

            return reagentViews;
        }

        /// <summary>
        /// Takes every reagent that is neither User nor None.
        /// </summary>
        public static List<ReagentViewModel> GetStepReagentViews(C1ProtocolScript script)
        {
            var reagentViews = new List<ReagentViewModel>();
            foreach (var reagent in script.Reagents.Where(x => x.StepType != C1ProtocolStepType.User && x.StepType != C1ProtocolStepType.None))
            {
                ReagentViewModel vm = new ReagentViewModel(reagent, script);
                vm.Index = reagentViews.Count;       // a template unique index for familyViews               
                reagentViews.Add(vm);
            }

            return reagentViews;
        }

        public static List<ReagentViewModel> GetStepReagentViewsByType(C1ProtocolScript script, C1ProtocolStepType type)
        {
            var reagentViews = new List<ReagentViewModel>();
            foreach (var reagent in script.Reagents.Where(x => x.StepType == type))
            {
                ReagentViewModel vm = new ReagentViewModel(reagent, script);
                vm.Index = reagentViews.Count;       // a template unique index for familyViews               
                reagentViews.Add(vm);
            }

            return reagentViews;
        }

        /// <summary>
        /// User reagents come first; with includeSteps, all non-User reagents follow, including
        /// None. Index continues across both groups, so 3 User and 2 other reagents get 0–2 and
        /// 3–4.
        /// </summary>
        public static List<ReagentViewModel> GetReagentViews(C1ProtocolScript script, bool includeSteps)
        {
            var reagentViews = new List<ReagentViewModel>();
            foreach (var reagent in script.Reagents.Where(x => x.StepType == C1ProtocolStepType.User))
            {
                ReagentViewModel vm = new ReagentViewModel(reagent, script);
                vm.Index = reagentViews.Count;       // a template unique index for familyViews               
                reagentViews.Add(vm);

            }

            if (includeSteps)
            {
                foreach (var reagent in script.Reagents.Where(x => x.StepType != C1ProtocolStepType.User))
                {
                    ReagentViewModel vm = new ReagentViewModel(reagent, script);
                    vm.Index = reagentViews.Count;       // a template unique index for familyViews               
                    reagentViews.Add(vm);

                }
            }

            return reagentViews;
        }

        /// <summary>
        /// Keeps reagents that have at least one chip inlet, from all scripts or only the visible
        /// ones. Index runs across scripts. ScriptGroup gets a 1-based script counter that also
        /// advances for scripts with no rows, so the second script named Wash becomes "[2] Wash".
        /// </summary>
        public static List<ReagentViewModel> GetReagentViewsByReagent(C1ProtocolVersion version, bool showHidden)
        {
            var reagentViews = new List<ReagentViewModel>();
            var scripts = showHidden ? version.Scripts : version.VisibleScripts;
            int reagentCount = 0;
            int scriptCount = 0;
            foreach (var script in scripts)
            {
                scriptCount++;
                foreach (var reagent in script.Reagents.Where(x => x.ChipInletAssigments.Length > 0))
                {
                    ReagentViewModel vm = new ReagentViewModel(reagent, script);
                    vm.ScriptGroup = string.Format("[{0}] {1}", scriptCount, vm.ScriptGroup);
                    vm.Index = reagentCount++;               
                    reagentViews.Add(vm);
                }
            }

            return reagentViews;
        }

        /// <summary>
        /// Works on the expanded script returned by ControllerScript.GetExplodedScript rather than
        /// the stored one. User reagents with chip inlets come first, then one row for every step
        /// of the expanded script. The format calls leave ScriptGroup as the bare script name, with
        /// no counter prefix.
        /// </summary>
        public static List<ReagentViewModel> GetReagentViewsByStepBreakout(C1ProtocolVersion version, bool showHidden)
        {
            var reagentViews = new List<ReagentViewModel>();
            var scripts = showHidden ? version.Scripts : version.VisibleScripts;
            int reagentCount = 0;
            int scriptCount = 0;
            foreach (var script in scripts)
            {
                scriptCount++;
                var bdScript = ControllerScript.GetExplodedScript(script);
                foreach (var reagent in bdScript.Reagents.Where(x => x.StepType == C1ProtocolStepType.User && x.ChipInletAssigments.Length > 0))
                {
                    ReagentViewModel vm = new ReagentViewModel(reagent, bdScript);
                    vm.ScriptGroup = string.Format("{0}", vm.ScriptGroup);
                    vm.Index = reagentCount++;
                    reagentViews.Add(vm);
                }
                // extens steps thare are grouped by reageants with assigned chip inlets
                foreach (var step in bdScript.Steps)
                {
                    ReagentViewModel vm = new ReagentViewModel(step);
                    vm.ScriptGroup = string.Format("{0}", vm.ScriptGroup);
                    vm.Index = reagentCount++;
                    reagentViews.Add(vm);
                }
            }

            return reagentViews;
        }

        /// <summary>
        /// Creates one row per step in script order. Index is never assigned here, so it stays 0 on
        /// every row.
        /// </summary>
        public static List<ReagentViewModel> GetReagentViewsByStep(C1ProtocolScript script)
        {
            var reagentViews = new List<ReagentViewModel>();

            foreach (var step in script.Steps)
            {
                ReagentViewModel vm = new ReagentViewModel(step);
                reagentViews.Add(vm);
            }

            return reagentViews;
        }

        /// <summary>
        /// Mirrors the breakout builder but uses the stored script and the "[n] " prefix. For each
        /// script it adds User reagents with chip inlets, then all of the script's steps, and all
        /// rows share one Index sequence.
        /// </summary>
        public static List<ReagentViewModel> GetReagentViewsByStep(C1ProtocolVersion version, bool showHidden)
        {
            var reagentViews = new List<ReagentViewModel>();
            var scripts = showHidden ? version.Scripts : version.VisibleScripts;
            int reagentCount = 0;
            int scriptCount = 0;
            foreach (var script in scripts)
            {
                scriptCount++;
                foreach (var reagent in script.Reagents.Where(x => x.StepType == C1ProtocolStepType.User && x.ChipInletAssigments.Length > 0))
                {
                    ReagentViewModel vm = new ReagentViewModel(reagent, script);
                    vm.ScriptGroup = string.Format("[{0}] {1}", scriptCount, vm.ScriptGroup);
                    vm.Index = reagentCount++;
                    reagentViews.Add(vm);
                }
                // extens steps thare are grouped by reageants with assigned chip inlets
                foreach (var step in script.Steps)
                {
                    ReagentViewModel vm = new ReagentViewModel(step);
                    vm.ScriptGroup = string.Format("[{0}] {1}", scriptCount, vm.ScriptGroup);
                    vm.Index = reagentCount++;
                    reagentViews.Add(vm);
                }
            }

            return reagentViews;
        }

        public ReagentViewModel()
        {
        }

        /// <summary>
        /// stepList is a deferred query, so each later join re-runs it against script.Steps. The
        /// filter reads Reagent.GUID from every step of the script.
        /// </summary>
        public ReagentViewModel(C1ProtocolReagent reagent, C1ProtocolScript script)
        {
            Step = null;
            var stepList = script.Steps.Where(x => x.Reagent.GUID == reagent.GUID);
            StepName = string.Join(",", stepList);
            ReagentName = reagent.Name;
            ScriptName = script.Name;
            ScriptGroup = script.Name;

            ReagentType = reagent.StepType.ToString();
            Neutralize = false;

            var chipInletList = new List<string>();
            foreach (var serial in reagent.ChipInletAssigments)
            {
                // The version's chip definition turns each inlet serial into its display name.
                chipInletList.Add(script.Version.ChipDefinition.GetChipInletDisplayName(serial));
            }
            ChipInlets = string.Join(",", chipInletList);
            DisplayColor = reagent.DisplayColor;

            var vc = new VolumeCalculator(script.Version.ChipDefinition, script, true);
            var node = vc.TotalReagentRequiredVolume(reagent);
            // Uses the calculator's total when it returns a value, formatted for example as "12.5
            // µl". Otherwise it falls back to the reagent's own Volume text.
            RequiredVolume = (node != null) ? string.Format("{0} µl", (float)node) : reagent.Volume;
            // The suffix depends on the reagent's type here, giving for example "12.5 µl each".
            if (reagent.StepType == C1ProtocolStepType.LoadCell || reagent.StepType == C1ProtocolStepType.Chip)
            {
                RequiredVolume += " each";
            }

            // Chamber IDs from every step that uses this reagent are concatenated, and duplicates
            // across steps are kept.
            var echamberList = new List<ExperimentChamberID>();
            foreach (var step in stepList)
            {
                echamberList.AddRange(step.ExperimentChamberAssigments);
            }
            ExperimentChambers = string.Join(",", echamberList);
            StepName = string.Join(",", stepList.Select(x => x.Name));
            // Distinct collapses repeated types, so steps of types X, X and Y yield "X,Y".
            StepType = string.Join(",", stepList.Select(x => x.StepType.ToString()).Distinct());
            Reagent = reagent;
            if (script != null)
            {
                AssignedStepNames = string.Join(",", script.Steps.Where(x => x.Reagent.GUID == reagent.GUID).Select(x => x.Name));
            }
        }

        /// <summary>
        /// Builds a row for one step. All reagent fields come from step.Reagent, and the step's
        /// Neutralize flag is copied. Unlike the reagent constructor, the " each" suffix depends on
        /// the step's type, and ExperimentChambers lists only this step's chambers.
        /// </summary>
        public ReagentViewModel(C1ProtocolScriptStep step)
        {
            Reagent = step.Reagent;
            Step = step;
            StepName = step.Name;
            ReagentName = step.Reagent.Name;
            ScriptName = step.Script.Name;
            ScriptGroup = step.Script.Name;

            ReagentType = step.Reagent.StepType.ToString();
            StepType = step.StepType.ToString();
            Neutralize = step.Neutralize;

            var chipInletList = new List<string>();
            foreach (var serial in step.Reagent.ChipInletAssigments)
            {
                chipInletList.Add(step.Script.Version.ChipDefinition.GetChipInletDisplayName(serial));
            }
            ChipInlets = string.Join(",", chipInletList);
            DisplayColor = step.Reagent.DisplayColor;
            var vc = new VolumeCalculator(step.Script.Version.ChipDefinition, step.Script, true);
            var node = vc.TotalReagentRequiredVolume(step.Reagent);
            RequiredVolume = (node != null) ? string.Format("{0} µl", (float)node) : step.Reagent.Volume;
            if (step.StepType == C1ProtocolStepType.LoadCell || step.StepType == C1ProtocolStepType.Chip)
            {
                RequiredVolume += " each";
            }

            ExperimentChambers = string.Join(",", step.ExperimentChamberAssigments);
            if (step.Script != null)
            {
                // Lists every step of the same script that shares this reagent by GUID, including
                // this step.
                AssignedStepNames = string.Join(",", step.Script.Steps.Where(x => x.Reagent.GUID == step.Reagent.GUID).Select(x => x.Name));
            }
        }

        public C1ProtocolReagent Reagent { get; set; }

        public C1ProtocolScriptStep Step { get; set; }

        /// <summary>
        /// Name for one specific step
        /// </summary>
        public string StepName { get; set; }
        /// <summary>
        /// Only the static factories set this, never the constructors.
        /// </summary>
        public int Index { get; set; }
        public string ReagentName { get; set; }             // step name or neagent name 
        /// <summary>
        /// Can be a list given the bound down explosion creates a list of the steps assigned to a given reagent
        /// </summary>
        public string AssignedStepNames { get; set; }
        public string ScriptName { get; set; }         // parent script name
        public string ScriptGroup { get; set; }         // script family or grop
        public string StepType { get; set; }
        public string ReagentType { get; set; }
        public string ChipInlets { get; set; }

        /// <summary>
        /// Holds already formatted text with its unit, not a number.
        /// </summary>
        public string RequiredVolume { get; set; }
        public string ScriptType { get; set; }
        public string ExperimentChambers { get; set; }
        
        public string TargetConc { get; set; }

        public bool Neutralize { get; set; }

        public System.Drawing.Color DisplayColor { get; set; }
    }
}
