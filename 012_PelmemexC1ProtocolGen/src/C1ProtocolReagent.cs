using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;

namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// A reagent of a script. Its chip inlets are held by the ChipInlets parameter as a
	/// comma-separated list; ChipInletAssigments reads and writes that list as an array.
	/// </summary>
	[Serializable]
	public class C1ProtocolReagent : C1ProtocolNamedItem
	{
		private string volume = string.Empty;
		private Color displayColor = Color.LightGray;
		private ReagentMix reagentMix;

		public C1ProtocolReagent()
		{
			GUID = Guid.NewGuid();
			Field = string.Empty;
			ReplenishAfterSteps = -1;
			ChipInlets = new C1ProtocolParameter<string>("ChipInlets", "Chip Inlets", string.Empty, false, string.Empty);
			reagentMix = new ReagentMix();
		}

		/// <summary>
		/// A copy with the same GUID; the mix and the inlet parameter are copied.
		/// </summary>
		public C1ProtocolReagent(C1ProtocolReagent src)
		{
			name = src.name;
			volume = src.volume;
			displayColor = src.displayColor;
			GUID = src.GUID;
			StepType = src.StepType;
			Field = src.Field;
			ReplenishAfterSteps = src.ReplenishAfterSteps;
			NeutralizerReagentGUID = src.NeutralizerReagentGUID;
			ChipInlets = src.ChipInlets.Clone();
			reagentMix = (src.reagentMix != null) ? new ReagentMix(src.reagentMix) : new ReagentMix();
		}

		public Guid GUID { get; set; }

		public C1ProtocolStepType StepType { get; set; }

		/// <summary>
		/// The script placeholder this reagent fills, if any.
		/// </summary>
		public string Field { get; set; }

		/// <summary>
		/// The volume as text, for example "10µl".
		/// </summary>
		public string Volume
		{
			get { return volume; }
			set { volume = value; OnPropertyChanged("Volume"); }
		}

		public Color DisplayColor
		{
			get { return displayColor; }
			set { displayColor = value; OnPropertyChanged("DisplayColor"); }
		}

		public IC1ProtocolParameter ChipInlets { get; set; }

		/// <summary>
		/// The assigned inlet names; never null (null clears).
		/// </summary>
		public string[] ChipInletAssigments
		{
			get
			{
				string value = ChipInlets.StringValue ?? string.Empty;
				return value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToArray();
			}
			set
			{
				ChipInlets.Value = (value == null) ? string.Empty : string.Join(",", value);
				OnPropertyChanged("ChipInletAssigments");
			}
		}

		public ReagentMix ReagentMixComposition
		{
			get { return reagentMix; }
			set { reagentMix = value; OnPropertyChanged("ReagentMixComposition"); }
		}

		/// <summary>
		/// A negative value means the reagent is never replenished.
		/// </summary>
		public int ReplenishAfterSteps { get; set; }

		public Guid NeutralizerReagentGUID { get; set; }

		public void CopyFromReagentMix(ReagentMix mix)
		{
			Name = mix.Name;
			ReagentMixComposition = new ReagentMix(mix);
		}

		/// <summary>
		/// A single component becomes a mix of one, identified by the component's part number.
		/// </summary>
		public void CopyFromReagentComponent(ReagentComponent component)
		{
			ReagentMix mix = new ReagentMix();
			mix.Name = component.Name;
			mix.LibraryID = component.PartNumber;
			mix.SpecialInstructions = string.Empty;
			mix.StockConcentration = component.StockConcentration;
			mix.ReagentComponents.Add(new ReagentComponent(component));
			Name = component.Name;
			ReagentMixComposition = mix;
		}

		/// <summary>
		/// Reads a &lt;C1Reagent&gt; template: Name, StepType, Field, Volume, Color (#RRGGBB or a
		/// colour name), ReplenishAfterSteps, LibraryID (the library mix to take) and ChipInlets
		/// (a &lt;Parameter&gt;, or text with a ReadOnly attribute).
		/// </summary>
		public static C1ProtocolReagent ReadXMLTemplate(XElement element, DirectoryStructure directories)
		{
			C1ProtocolReagent reagent = new C1ProtocolReagent();
			reagent.name = (string)element.Element("Name") ?? string.Empty;
			reagent.StepType = C1ProtocolScriptStep.ParseStepType((string)element.Element("StepType"));
			reagent.Field = (string)element.Element("Field") ?? string.Empty;
			reagent.volume = (string)element.Element("Volume") ?? string.Empty;
			string color = (string)element.Element("Color");
			if (!string.IsNullOrWhiteSpace(color))
			{
				reagent.displayColor = ColorTranslator.FromHtml(color.Trim());
			}
			reagent.ReplenishAfterSteps = (int?)element.Element("ReplenishAfterSteps") ?? -1;
			reagent.reagentMix.Name = reagent.name;
			string libraryID = (string)element.Element("LibraryID");
			if (!string.IsNullOrWhiteSpace(libraryID))
			{
				reagent.reagentMix.LibraryID = libraryID.Trim();
			}
			XElement inlets = element.Element("ChipInlets");
			if (inlets != null)
			{
				XElement parameter = inlets.Element("Parameter");
				if (parameter != null)
				{
					reagent.ChipInlets = C1ProtocolParameterFactory.ReadXMLTemplate(parameter);
				}
				else
				{
					reagent.ChipInlets.Value = inlets.Value.Trim();
					reagent.ChipInlets.ReadOnly = (bool?)inlets.Attribute("ReadOnly") ?? false;
				}
			}
			return reagent;
		}
	}
}
