using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// One instrument script of a version: an ordered list of steps and the reagents they use.
	/// Steps share a reagent object when they use the same reagent.
	/// </summary>
	[Serializable]
	public class C1ProtocolScript : C1ProtocolNamedItem
	{
		private List<C1ProtocolScriptStep> steps = new List<C1ProtocolScriptStep>();
		private List<C1ProtocolReagent> reagents = new List<C1ProtocolReagent>();
		private string description = string.Empty;
		private string specialInstructions = string.Empty;
		private bool hidden;

		public C1ProtocolScript()
		{
			GUID = Guid.NewGuid();
			Type = ScriptType.Script;
		}

		/// <summary>
		/// A deep copy with the same GUIDs and version. Steps that shared a reagent share its copy.
		/// </summary>
		public C1ProtocolScript(C1ProtocolScript src)
		{
			name = src.name;
			description = src.description;
			specialInstructions = src.specialInstructions;
			hidden = src.hidden;
			Type = src.Type;
			GUID = src.GUID;
			Version = src.Version;
			foreach (C1ProtocolReagent reagent in src.reagents)
			{
				reagents.Add(new C1ProtocolReagent(reagent));
			}
			foreach (C1ProtocolScriptStep step in src.steps)
			{
				C1ProtocolScriptStep copy = new C1ProtocolScriptStep(step);
				C1ProtocolReagent shared = reagents.FirstOrDefault(x => x.GUID == copy.Reagent.GUID);
				if (shared != null)
				{
					copy.Reagent = shared;
				}
				AddStep(copy);
			}
		}

		#region properties

		public string Description
		{
			get { return description; }
			set { description = value; OnPropertyChanged("Description"); }
		}

		public string SpecialInstructions
		{
			get { return specialInstructions; }
			set { specialInstructions = value; OnPropertyChanged("SpecialInstructions"); }
		}

		public bool Hidden
		{
			get { return hidden; }
			set { hidden = value; OnPropertyChanged("Hidden"); }
		}

		public ScriptType Type { get; set; }

		public Guid GUID { get; set; }

		public C1ProtocolVersion Version { get; set; }

		public C1ProtocolChipDefinition ChipDef
		{
			get { return (Version != null) ? Version.ChipDefinition : null; }
		}

		public C1ProtocolScriptStep[] Steps
		{
			get { return steps.ToArray(); }
		}

		public C1ProtocolReagent[] Reagents
		{
			get { return reagents.ToArray(); }
		}

		#endregion

		#region steps and reagents

		public void AddStep(C1ProtocolScriptStep step)
		{
			InsertStepAt(steps.Count, step);
		}

		/// <summary>
		/// With no anchor, or one not in this script, the step goes first.
		/// </summary>
		public void InsertStepBefore(C1ProtocolScriptStep step, C1ProtocolScriptStep anchor)
		{
			int index = steps.IndexOf(anchor);
			InsertStepAt(index < 0 ? 0 : index, step);
		}

		/// <summary>
		/// With no anchor, or one not in this script, the step goes last.
		/// </summary>
		public void InsertStepAfter(C1ProtocolScriptStep step, C1ProtocolScriptStep anchor)
		{
			int index = steps.IndexOf(anchor);
			InsertStepAt(index < 0 ? steps.Count : index + 1, step);
		}

		private void InsertStepAt(int index, C1ProtocolScriptStep step)
		{
			steps.Remove(step);
			steps.Insert(Math.Min(index, steps.Count), step);
			step.Script = this;
			if (step.Reagent != null)
			{
				AddReagent(step.Reagent);
			}
			OnPropertyChanged("Steps");
		}

		/// <summary>
		/// The step's reagent leaves the script too when no other step uses it.
		/// </summary>
		public void RemoveStep(C1ProtocolScriptStep step)
		{
			if (!steps.Remove(step))
			{
				return;
			}
			if (step.Reagent != null && !steps.Any(x => x.Reagent.GUID == step.Reagent.GUID))
			{
				reagents.RemoveAll(x => x.GUID == step.Reagent.GUID);
			}
			OnPropertyChanged("Steps");
		}

		public void RemoveStep(Guid stepGuid)
		{
			C1ProtocolScriptStep step = steps.FirstOrDefault(x => x.GUID == stepGuid);
			if (step != null)
			{
				RemoveStep(step);
			}
		}

		/// <summary>
		/// Empties the step list; the reagents stay.
		/// </summary>
		public void RemoveAllSteps()
		{
			steps.Clear();
			OnPropertyChanged("Steps");
		}

		/// <summary>
		/// A reagent whose GUID is already in the script is not added twice.
		/// </summary>
		public void AddReagent(C1ProtocolReagent reagent)
		{
			if (!reagents.Any(x => x.GUID == reagent.GUID))
			{
				reagents.Add(reagent);
			}
		}

		public C1ProtocolScriptStep GetNextStep(C1ProtocolScriptStep step)
		{
			int index = steps.IndexOf(step);
			return (index >= 0 && index + 1 < steps.Count) ? steps[index + 1] : null;
		}

		public C1ProtocolScriptStep GetPrevStep(C1ProtocolScriptStep step)
		{
			int index = steps.IndexOf(step);
			return (index > 0) ? steps[index - 1] : null;
		}

		/// <summary>
		/// The incubation of the nearest earlier step that ends at a known temperature, or null.
		/// </summary>
		public C1ProtocolIncubation GetPreviousIncubation(C1ProtocolScriptStep step)
		{
			for (C1ProtocolScriptStep prev = GetPrevStep(step); prev != null; prev = GetPrevStep(prev))
			{
				if (prev.Incubation != null && prev.Incubation.LastIncubationTemperature() != null)
				{
					return prev.Incubation;
				}
			}
			return null;
		}

		public C1ProtocolReagent GetReagentByField(string field)
		{
			if (string.IsNullOrWhiteSpace(field))
			{
				return null;
			}
			return reagents.FirstOrDefault(x => x.Field == field);
		}

		public bool IsReagentUsedBeforeStep(C1ProtocolReagent reagent, C1ProtocolScriptStep step)
		{
			foreach (C1ProtocolScriptStep s in steps)
			{
				if (s == step)
				{
					break;
				}
				if (s.Reagent.GUID == reagent.GUID)
				{
					return true;
				}
			}
			return false;
		}

		public void ClearAllChamberAssignmentsAfterStep(C1ProtocolScriptStep step)
		{
			for (C1ProtocolScriptStep next = GetNextStep(step); next != null; next = GetNextStep(next))
			{
				next.ClearExperimentChambers();
			}
		}

		/// <summary>
		/// True when another step of this script already has the name (case is ignored).
		/// </summary>
		public bool StepNameInUse(C1ProtocolScriptStep step, string stepName)
		{
			return steps.Any(x => x != step && string.Equals(x.Name, stepName, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// The description shown on the instrument, as text for a Python string.
		/// </summary>
		public string GetScriptDescriptionString(C1ProtocolChipDefinition.BarcodeDefinition barcode)
		{
			string text = string.Format("{0} ({1})", description, barcode != null ? barcode.BarcodeString : string.Empty);
			text = Regex.Replace(text, @"\s", " ").Replace("\"", "\\\"").Replace("'", "\\'");
			return text.Trim();
		}

		public bool IsTemplate()
		{
			return Version == null || Version.VersionState == C1ProtocolVersion.VersionStates.template;
		}

		/// <summary>
		/// Gives the script, its steps and its reagents new GUIDs and keeps the links between them.
		/// </summary>
		public void NewGUIDs()
		{
			GUID = Guid.NewGuid();
			Dictionary<Guid, Guid> map = new Dictionary<Guid, Guid>();
			foreach (C1ProtocolReagent reagent in reagents.Concat(steps.Select(x => x.Reagent)).Distinct())
			{
				if (!map.ContainsKey(reagent.GUID))
				{
					map[reagent.GUID] = Guid.NewGuid();
				}
				reagent.GUID = map[reagent.GUID];
			}
			foreach (C1ProtocolScriptStep step in steps)
			{
				Guid newGuid = Guid.NewGuid();
				map[step.GUID] = newGuid;
				step.GUID = newGuid;
			}
			foreach (C1ProtocolScriptStep step in steps)
			{
				if (map.ContainsKey(step.NeutralizerStepGUID))
				{
					step.NeutralizerStepGUID = map[step.NeutralizerStepGUID];
				}
				if (map.ContainsKey(step.Reagent.NeutralizerReagentGUID))
				{
					step.Reagent.NeutralizerReagentGUID = map[step.Reagent.NeutralizerReagentGUID];
				}
			}
		}

		internal void RestoreLinks()
		{
			foreach (C1ProtocolScriptStep step in steps)
			{
				step.Script = this;
			}
		}

		#endregion

		/// <summary>
		/// Reads a &lt;C1Script&gt; template: Name, Description, SpecialInstructions, Type, Hidden,
		/// optional &lt;Reagents&gt; of the script and the &lt;C1ScriptStep&gt; children. A step
		/// reagent whose name the script already holds becomes that shared reagent.
		/// </summary>
		public static C1ProtocolScript ReadXMLTemplate(XElement element, DirectoryStructure directories)
		{
			C1ProtocolScript script = new C1ProtocolScript();
			script.name = (string)element.Element("Name") ?? string.Empty;
			script.description = (string)element.Element("Description") ?? string.Empty;
			script.specialInstructions = (string)element.Element("SpecialInstructions") ?? string.Empty;
			script.hidden = (bool?)element.Element("Hidden") ?? false;
			string type = (string)element.Element("Type");
			if (!string.IsNullOrWhiteSpace(type))
			{
				script.Type = (ScriptType)Enum.Parse(typeof(ScriptType), type, true);
			}
			XElement reagentsElement = element.Element("Reagents");
			if (reagentsElement != null)
			{
				foreach (XElement reagentElement in reagentsElement.Elements("C1Reagent"))
				{
					script.AddReagent(C1ProtocolReagent.ReadXMLTemplate(reagentElement, directories));
				}
			}
			foreach (XElement stepElement in element.Elements("C1ScriptStep"))
			{
				C1ProtocolScriptStep step = C1ProtocolScriptStep.ReadXMLTemplate(stepElement, directories);
				C1ProtocolReagent shared = script.reagents.FirstOrDefault(x => x.Name == step.Reagent.Name);
				if (shared != null)
				{
					step.Reagent = shared;
				}
				script.AddStep(step);
			}
			return script;
		}
	}
}
