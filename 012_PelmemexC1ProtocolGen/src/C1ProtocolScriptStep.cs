using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;

namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// One step of a script: its reagent, its incubation, the experiment chambers it fills and
	/// the parameters written into the step's script segment (by their Field).
	/// Parameters found by name: MixTime, ReagentLoadTime, ReagentLoadTemperature,
	/// OperationTemperature, BaseTimeModifier; the offset parameter ReagentLoadTimeOffset.
	/// </summary>
	[Serializable]
	public class C1ProtocolScriptStep : C1ProtocolNamedItem
	{
		private C1ProtocolReagent reagent;
		private ExperimentChamberID[] experimentChambers = new ExperimentChamberID[0];
		private List<IC1ProtocolParameter> parameters = new List<IC1ProtocolParameter>();
		private List<IC1ProtocolParameter> offsetParameters = new List<IC1ProtocolParameter>();

		public C1ProtocolScriptStep()
		{
			GUID = Guid.NewGuid();
			reagent = new C1ProtocolReagent();
			Incubation = new C1ProtocolIncubation();
			ExperimentChambers = new C1ProtocolParameter<string>("ExperimentChambers", "Experiment Chambers", string.Empty, false, string.Empty);
		}

		/// <summary>
		/// A copy with the same GUID and script; the reagent, incubation and parameters are copied.
		/// </summary>
		public C1ProtocolScriptStep(C1ProtocolScriptStep src)
		{
			name = src.name;
			GUID = src.GUID;
			StepType = src.StepType;
			ParentStepType = src.ParentStepType;
			StepState = src.StepState;
			Script = src.Script;
			NeutralizerStepGUID = src.NeutralizerStepGUID;
			reagent = new C1ProtocolReagent(src.reagent);
			Incubation = new C1ProtocolIncubation(src.Incubation);
			experimentChambers = (ExperimentChamberID[])src.experimentChambers.Clone();
			ExperimentChambers = src.ExperimentChambers.Clone();
			parameters = src.parameters.Select(x => x.Clone()).ToList();
			offsetParameters = src.offsetParameters.Select(x => x.Clone()).ToList();
		}

		#region properties

		public Guid GUID { get; set; }

		public C1ProtocolStepType StepType { get; set; }

		/// <summary>
		/// For a neutralizing or macro step, the type of the step it belongs to.
		/// </summary>
		public C1ProtocolStepType ParentStepType { get; set; }

		/// <summary>
		/// Set by StepCompleteness; raises no change notice, since it is set while notices are
		/// handled.
		/// </summary>
		public ScriptStepState StepState { get; set; }

		public C1ProtocolScript Script { get; set; }

		public C1ProtocolChipDefinition ChipDef
		{
			get { return (Script != null) ? Script.ChipDef : null; }
		}

		public C1ProtocolReagent Reagent
		{
			get { return reagent; }
			set
			{
				reagent = value;
				if (Script != null && value != null)
				{
					Script.AddReagent(value);
				}
				OnPropertyChanged("Reagent");
			}
		}

		public C1ProtocolIncubation Incubation { get; set; }

		/// <summary>
		/// The chambers assigned; never null (null clears).
		/// </summary>
		public ExperimentChamberID[] ExperimentChamberAssigments
		{
			get { return experimentChambers; }
			set
			{
				experimentChambers = value ?? new ExperimentChamberID[0];
				OnPropertyChanged("ExperimentChamberAssigments");
			}
		}

		/// <summary>
		/// Carries whether the user may change the chambers (ReadOnly when they are set for them).
		/// </summary>
		public IC1ProtocolParameter ExperimentChambers { get; set; }

		/// <summary>
		/// True while a neutralizing step is linked to this step.
		/// </summary>
		public bool Neutralize
		{
			get { return NeutralizerStepGUID != Guid.Empty; }
		}

		public Guid NeutralizerStepGUID { get; set; }

		public IC1ProtocolParameter[] Parameters
		{
			get { return parameters.ToArray(); }
		}

		public IC1ProtocolParameter[] OffsetParameters
		{
			get { return offsetParameters.ToArray(); }
		}

		public IC1ProtocolParameter[] AllParameters
		{
			get { return parameters.Concat(offsetParameters).ToArray(); }
		}

		public int? Param_ReagentLoadTime
		{
			get { return IntParam("ReagentLoadTime"); }
		}

		public int? Param_ReagentLoadTimeOffset
		{
			get { return IntParam("ReagentLoadTimeOffset"); }
		}

		public double? Param_ReagentLoadTemperature
		{
			get { return DoubleParam("ReagentLoadTemperature"); }
		}

		public double? Param_OperationTemperature
		{
			get { return DoubleParam("OperationTemperature"); }
		}

		#endregion

		#region parameters and times

		public IC1ProtocolParameter GetParameterByName(string paramName)
		{
			return AllParameters.FirstOrDefault(x => x.Name == paramName);
		}

		private int? IntParam(string paramName)
		{
			IC1ProtocolParameter p = GetParameterByName(paramName);
			return (p != null) ? (int?)p.Int32Value : null;
		}

		private double? DoubleParam(string paramName)
		{
			IC1ProtocolParameter p = GetParameterByName(paramName);
			return (p != null) ? (double?)p.DoubleValue : null;
		}

		/// <summary>
		/// Offset parameters are shown only in advanced mode.
		/// </summary>
		public bool ShowParameter(IC1ProtocolParameter param)
		{
			return !offsetParameters.Contains(param) || ControllerSystem.AdvancedMode;
		}

		/// <summary>
		/// No parameter of the shipped templates has a read-only companion.
		/// </summary>
		public IC1ProtocolParameter GetAdditionalReadOnlyParam(IC1ProtocolParameter param)
		{
			return null;
		}

		/// <summary>
		/// The BaseTimeModifier parameter, or null when the step has none.
		/// </summary>
		public double? GetBaseTimeModifier()
		{
			return DoubleParam("BaseTimeModifier");
		}

		private int ApplyModifier(int seconds)
		{
			double? modifier = GetBaseTimeModifier();
			return (modifier != null) ? (int)Math.Round(seconds * modifier.Value) : seconds;
		}

		/// <summary>
		/// MixTime in seconds (0 without it), scaled by the time modifier when asked.
		/// </summary>
		public int? CalculateMixTime(bool applyModifier)
		{
			int mixTime = IntParam("MixTime") ?? 0;
			return applyModifier ? ApplyModifier(mixTime) : mixTime;
		}

		/// <summary>
		/// The barcode's capture time scaled by the time modifier.
		/// </summary>
		public int? CalculateCaptureTime(int baseCaptureTime)
		{
			return ApplyModifier(baseCaptureTime);
		}

		/// <summary>
		/// The barcode's flowthrough time scaled by the time modifier.
		/// </summary>
		public int? CalculateFlowthroughTime(int baseFlowthroughTime)
		{
			return ApplyModifier(baseFlowthroughTime);
		}

		/// <summary>
		/// Sets the ReagentLoadTime parameter to the chip definition's ReagentLoadTime script
		/// variable (of its first barcode), where the step has the one and the chip the other.
		/// </summary>
		public void UpdateReagentLoadTime()
		{
			IC1ProtocolParameter loadTime = GetParameterByName("ReagentLoadTime");
			if (loadTime != null && ChipDef != null && ChipDef.Barcodes.Length > 0 && !string.IsNullOrEmpty(ChipDef.Barcodes[0].Variable_ReagentLoadTime.Field))
			{
				loadTime.Value = ChipDef.Barcodes[0].Variable_ReagentLoadTime.Int32Value;
			}
		}

		#endregion

		public bool StepPerformsMixing()
		{
			return SystemDefaults.StepMixTypes.Contains(StepType);
		}

		/// <summary>
		/// A step outside a script, or in a script outside an editable version, is a template.
		/// </summary>
		public bool IsTemplate()
		{
			return Script == null || Script.IsTemplate();
		}

		public void ClearExperimentChambers()
		{
			ExperimentChamberAssigments = new ExperimentChamberID[0];
		}

		/// <summary>
		/// New GUIDs for the step and its reagent, so a copy no longer counts as the original.
		/// </summary>
		public void NewGUIDs()
		{
			GUID = Guid.NewGuid();
			reagent.GUID = Guid.NewGuid();
		}

		public void OnStepChanged()
		{
			OnPropertyChanged("Step");
		}

		/// <summary>
		/// The step that neutralizes this one: same chambers and parameters, its own reagent on the
		/// given inlets. The chambers and inlets are set for the user (read only).
		/// </summary>
		public C1ProtocolScriptStep CreateNeutralizingReagentStep(string[] chipInlets, Color color)
		{
			C1ProtocolScriptStep step = new C1ProtocolScriptStep();
			step.name = string.Format("{0} Neutralize", name);
			step.StepType = C1ProtocolStepType.Neutralize;
			step.ParentStepType = StepType;
			step.experimentChambers = (ExperimentChamberID[])experimentChambers.Clone();
			step.ExperimentChambers.ReadOnly = true;
			step.parameters = parameters.Select(x => x.Clone()).ToList();
			step.offsetParameters = offsetParameters.Select(x => x.Clone()).ToList();
			step.reagent.Name = string.Format("{0} Neutralizer", name);
			step.reagent.StepType = C1ProtocolStepType.Neutralize;
			step.reagent.Volume = reagent.Volume;
			step.reagent.DisplayColor = color;
			step.reagent.ChipInletAssigments = chipInlets;
			step.reagent.ChipInlets.ReadOnly = true;
			return step;
		}

		/// <summary>
		/// Reads a &lt;C1ScriptStep&gt; template: Name, StepType, ParentStepType, &lt;C1Reagent&gt;,
		/// &lt;Incubation&gt;, &lt;ExperimentChambers ReadOnly=".."&gt;E1,E2&lt;/ExperimentChambers&gt;,
		/// and &lt;Parameters&gt; / &lt;OffsetParameters&gt; holding &lt;Parameter&gt; elements.
		/// </summary>
		public static C1ProtocolScriptStep ReadXMLTemplate(XElement element, DirectoryStructure directories)
		{
			C1ProtocolScriptStep step = new C1ProtocolScriptStep();
			step.name = (string)element.Element("Name") ?? string.Empty;
			step.StepType = ParseStepType((string)element.Element("StepType"));
			step.ParentStepType = ParseStepType((string)element.Element("ParentStepType"));

			XElement reagentElement = element.Element("C1Reagent");
			if (reagentElement != null)
			{
				step.reagent = C1ProtocolReagent.ReadXMLTemplate(reagentElement, directories);
			}
			else
			{
				step.reagent.Name = step.name;
				step.reagent.StepType = step.StepType;
			}

			XElement incubationElement = element.Element("Incubation");
			if (incubationElement != null)
			{
				step.Incubation = C1ProtocolIncubation.ReadXMLTemplate(incubationElement);
			}

			XElement chambersElement = element.Element("ExperimentChambers");
			if (chambersElement != null)
			{
				step.ExperimentChambers.ReadOnly = (bool?)chambersElement.Attribute("ReadOnly") ?? false;
				step.experimentChambers = chambersElement.Value
					.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
					.Select(x => (ExperimentChamberID)Enum.Parse(typeof(ExperimentChamberID), x.Trim()))
					.ToArray();
			}

			step.parameters = ReadParameters(element.Element("Parameters"));
			step.offsetParameters = ReadParameters(element.Element("OffsetParameters"));
			return step;
		}

		private static List<IC1ProtocolParameter> ReadParameters(XElement listElement)
		{
			List<IC1ProtocolParameter> list = new List<IC1ProtocolParameter>();
			if (listElement != null)
			{
				foreach (XElement p in listElement.Elements("Parameter"))
				{
					IC1ProtocolParameter parameter = C1ProtocolParameterFactory.ReadXMLTemplate(p);
					if (parameter != null)
					{
						list.Add(parameter);
					}
				}
			}
			return list;
		}

		internal static C1ProtocolStepType ParseStepType(string text)
		{
			return string.IsNullOrWhiteSpace(text) ? C1ProtocolStepType.Undefined : (C1ProtocolStepType)Enum.Parse(typeof(C1ProtocolStepType), text.Trim());
		}
	}
}
