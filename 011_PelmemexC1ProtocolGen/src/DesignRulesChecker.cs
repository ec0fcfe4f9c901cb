using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// Checks a version before scripts are generated or published. Every step must be complete
	/// (always checked). Two rules are off unless switched on (publishing does): every mixing
	/// step's reagent mix has its components, and a mix whose component volumes are given makes
	/// at least the volume the step needs.
	/// </summary>
	public class DesignRulesChecker
	{
		public enum DesignRuleIdents
		{
			STEP_COMPLETE,
			STEP_MIXDEFINITIONSCOMPLETE,
			STEP_MIXVOLUMEINSUFFICIENT
		}

		private readonly C1ProtocolChipDefinition chipDefinition;
		private readonly bool enforceMinimums;
		private readonly Dictionary<DesignRuleIdents, bool> ruleStates = new Dictionary<DesignRuleIdents, bool>
		{
			{ DesignRuleIdents.STEP_COMPLETE, true },
			{ DesignRuleIdents.STEP_MIXDEFINITIONSCOMPLETE, false },
			{ DesignRuleIdents.STEP_MIXVOLUMEINSUFFICIENT, false },
		};
		private List<string> errors = new List<string>();
		private List<string> warnings = new List<string>();

		/// <param name="enforceMinimums">Volumes are raised to the inlet minimum when checked.</param>
		public DesignRulesChecker(C1ProtocolChipDefinition chipDefinition, bool enforceMinimums)
		{
			this.chipDefinition = chipDefinition;
			this.enforceMinimums = enforceMinimums;
		}

		public IEnumerable<string> Errors
		{
			get { return errors; }
		}

		public IEnumerable<string> Warnings
		{
			get { return warnings; }
		}

		public void SetRuleCheckState(DesignRuleIdents rule, bool enabled)
		{
			ruleStates[rule] = enabled;
		}

		public void SetRuleCheckState(string rule, bool enabled)
		{
			SetRuleCheckState((DesignRuleIdents)Enum.Parse(typeof(DesignRuleIdents), rule), enabled);
		}

		public void DesignRuleCheck(C1ProtocolVersion version)
		{
			errors = new List<string>();
			warnings = new List<string>();
			if (chipDefinition == null)
			{
				errors.Add(string.Format("No chip definition is loaded for the chip family {0}.", version.ChipFamily));
				return;
			}
			foreach (C1ProtocolScript script in version.Scripts)
			{
				VolumeCalculator calculator = new VolumeCalculator(chipDefinition, script, enforceMinimums);
				foreach (C1ProtocolScriptStep step in script.Steps)
				{
					if (ruleStates[DesignRuleIdents.STEP_COMPLETE])
					{
						StepCompleteness completeness = new StepCompleteness(step);
						if (completeness.StepState == ScriptStepState.Incomplete)
						{
							string reason = completeness.IncompleteMessage.Trim();
							errors.Add(string.Format("{0}: step \"{1}\" is not complete.{2}", script.Name, step.Name, reason.Length > 0 ? " " + reason : string.Empty));
						}
					}
					if (!step.StepPerformsMixing())
					{
						continue;
					}
					ReagentMix mix = step.Reagent.ReagentMixComposition;
					if (ruleStates[DesignRuleIdents.STEP_MIXDEFINITIONSCOMPLETE] && (mix == null || mix.ReagentComponents.Count == 0))
					{
						errors.Add(string.Format("{0}: the reagent mix \"{1}\" of step \"{2}\" has no components.", script.Name, step.Reagent.Name, step.Name));
					}
					if (ruleStates[DesignRuleIdents.STEP_MIXVOLUMEINSUFFICIENT] && mix != null && mix.ReagentComponents.Any(x => x.MixVolume.HasValue))
					{
						float? required = calculator.TotalReagentRequiredVolume(step.Reagent);
						float prepared = mix.ReagentComponents.Sum(x => x.MixVolumeOrDefault);
						if (required.HasValue && prepared < required.Value)
						{
							errors.Add(string.Format("{0}: the reagent mix \"{1}\" makes {2} µl, step \"{3}\" needs {4} µl.", script.Name, step.Reagent.Name, prepared, step.Name, required.Value));
						}
					}
				}
			}
		}

		/// <summary>
		/// True when no step of the script is incomplete.
		/// </summary>
		public bool DesignCompletenessCheck(C1ProtocolScript script)
		{
			return script.Steps.All(step => new StepCompleteness(step).StepState != ScriptStepState.Incomplete);
		}
	}
}
