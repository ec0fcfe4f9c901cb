/*
 * Holds one chip family's definition for protocol generation and builds it from a ChipDefinition
 * XML element. ReadXMLTemplate reads the inlet, volume, chamber, barcode and publication sections
 * in that order. It sorts each inlet into the list for its well type and makes template and
 * picture paths absolute against the family folder, while fragment and sub-script files stay
 * relative until they are read. Lookups then work by name: inlets case-insensitively across all
 * inlet lists, chambers by the runtime name of an ExperimentChamberID, and script variables by
 * exact name with a zero default.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// A chip family as Script Builder sees it: the inlets (with their places on the chip
	/// picture), inlet and chamber volumes, the barcodes with their script templates, and what
	/// a publication may claim to support. Read from ChipDefinition.xml in the family folder;
	/// every file it names is relative to that folder.
	/// </summary>
	[Serializable]
	public class C1ProtocolChipDefinition
	{
		/// <summary>
		/// One default from a barcode's ScriptVariable elements; Name is the key GetVariable
		/// matches on, and Field and Value are kept exactly as read.
		/// </summary>
		[Serializable]
		public class ScriptVariable
		{
			public string Name { get; set; }
			public string Field { get; set; }
			public string Value { get; set; }

			/// <summary>
			/// Value as an int, or 0 when Value is null, blank, not an integer or outside the Int32
			/// range, because the TryParse result is ignored and its out value is then 0; for
			/// example "12" gives 12 and "1.5" gives 0.
			/// </summary>
			public int Int32Value
			{
				get
				{
					int result;
					int.TryParse(Value, out result);
					return result;
				}
			}
		}

		[Serializable]
		public class BarcodeDefinition
		{
			[Serializable]
			public class ScriptFragment
			{
				public string Name { get; set; }
				public string File { get; set; }

				/// <summary>
				/// The fragment text (.pyx files are encoded), or null when the file is missing.
				/// </summary>
				public string GetScriptText(string basePath)
				{
					// Path.Combine returns File unchanged when File is rooted, so an absolute path
					// in the XML ignores basePath.
					string path = Path.Combine(basePath, File);
					if (!System.IO.File.Exists(path))
					{
						return null;
					}
					// Upper-casing the whole path makes the extension test case-insensitive, so
					// .pyx, .Pyx and .PYX all go through the cipher reader, and every other
					// extension is read as plain text.
					return path.ToUpper().EndsWith(".PYX") ? Cipher.ReadEncodedFile(path, Cipher.Scheme.TopazScheme) : System.IO.File.ReadAllText(path);
				}
			}

			/// <summary>
			/// Barcode is the identifying value; BarcodeString falls back to it in ReadBarcode and
			/// is the label used by ToString and DisplayName.
			/// </summary>
			public string Barcode { get; set; }
			public string BarcodeString { get; set; }
			/// <summary>
			/// Holds the trimmed text of each Support child element; after construction or reading
			/// it is an empty array rather than null.
			/// </summary>
			public string[] BarcodeSupport { get; set; }
			public string C1Library { get; set; }

			/// <summary>
			/// Full path of the script template.
			/// </summary>
			public string ScriptTemplate { get; set; }

			/// <summary>
			/// Full path of the prime script template.
			/// </summary>
			public string PrimeScriptTemplate { get; set; }

			/// <summary>
			/// (step type, file relative to the family folder).
			/// </summary>
			public List<Tuple<string, string>> SubScriptSteps { get; set; }
			public List<ScriptFragment> ScriptFragments { get; set; }
			public List<ScriptVariable> ScriptDefaults { get; set; }

			/// <summary>
			/// Every collection starts empty, so a barcode read from an element with no children
			/// can be enumerated without null checks.
			/// </summary>
			public BarcodeDefinition()
			{
				BarcodeSupport = new string[0];
				SubScriptSteps = new List<Tuple<string, string>>();
				ScriptFragments = new List<ScriptFragment>();
				ScriptDefaults = new List<ScriptVariable>();
			}

			/// <summary>
			/// These three named variables never return null, because a missing entry yields a
			/// fresh default from GetVariable.
			/// </summary>
			public ScriptVariable Variable_CaptureTime
			{
				get { return GetVariable("CaptureTime"); }
			}

			public ScriptVariable Variable_FlowthroughTime
			{
				get { return GetVariable("FlowthroughTime"); }
			}

			public ScriptVariable Variable_ReagentLoadTime
			{
				get { return GetVariable("ReagentLoadTime"); }
			}

			private ScriptVariable GetVariable(string name)
			{
				// The first ScriptDefaults entry with an exact, case-sensitive name wins. With no
				// match, a new variable with an empty Field and Value "0" is returned, so
				// Int32Value is 0; it is not added to ScriptDefaults, so changes made to it are
				// not kept.
				return ScriptDefaults.FirstOrDefault(x => x.Name == name) ?? new ScriptVariable { Name = name, Field = string.Empty, Value = "0" };
			}

			/// <summary>
			/// The barcode as a publication shows it: the supported barcodes given, or this one.
			/// </summary>
			public string DisplayName(string supportedBarcodes)
			{
				// Blank or whitespace input falls back to ToString; with BarcodeString "Chip X"
				// and Barcode "1000" that gives "Chip X (1000)", while supportedBarcodes
				// "1000,1001" gives "Chip X (1000,1001)".
				return string.IsNullOrWhiteSpace(supportedBarcodes) ? ToString() : string.Format("{0} ({1})", BarcodeString, supportedBarcodes);
			}

			public override string ToString()
			{
				return string.Format("{0} ({1})", BarcodeString, Barcode);
			}
		}

		[Serializable]
		public class ChipInletOverlay
		{
			public string Shape { get; set; }
			public Point OverlayPoint { get; set; }
			public Size OverlaySize { get; set; }
			public Point LabelPoint { get; set; }
			public Color OverlayColor { get; set; }
		}

		[Serializable]
		public class ChipInlet
		{
			public string Name { get; set; }
			public string DisplayName { get; set; }
			public ChipWellType Type { get; set; }
			public List<ChipInletOverlay> Overlays { get; set; }

			public ChipInlet()
			{
				Overlays = new List<ChipInletOverlay>();
			}
		}

		[Serializable]
		public class ChipInletVolume
		{
			public ChipWellType Type { get; set; }
			public float MaxVolume { get; set; }
			public float MinVolume { get; set; }
			public float ScriptOffset { get; set; }
			public float StepOffset { get; set; }
			public float MixOffset { get; set; }
			public float FlowthroughOffset { get; set; }
			public float NeutralizerOffset { get; set; }
			public float ReuseOffset { get; set; }
		}

		[Serializable]
		public class ExperimentChamber
		{
			/// <summary>
			/// The ExperimentChamberID name callers compare with.
			/// </summary>
			public string Name { get; set; }

			/// <summary>
			/// The name as the chip file writes it (for example E3).
			/// </summary>
			public string ChipName { get; set; }
			public float? Volume { get; set; }
			public float? BackloadVolume { get; set; }
			public bool CanMix { get; set; }

			/// <summary>
			/// Prefers the chip file's name; chambers built by GetLastSelectedExperimentChamber
			/// have no ChipName and show Name instead.
			/// </summary>
			public override string ToString()
			{
				return ChipName ?? Name;
			}
		}

		[Serializable]
		public class IFCSupport
		{
			public string Key { get; set; }

			/// <summary>
			/// (barcode, supported barcodes as CSV).
			/// </summary>
			public List<Tuple<string, string>> BarcodeMaps { get; set; }

			public IFCSupport()
			{
				BarcodeMaps = new List<Tuple<string, string>>();
			}
		}

		[Serializable]
		public class PublicationControlData
		{
			public List<IFCSupport> IFCSupports { get; set; }

			public PublicationControlData()
			{
				IFCSupports = new List<IFCSupport>();
			}
		}

		/// <summary>
		/// Because every collection starts empty and PublicationControl is non-null, a definition
		/// built without ReadXMLTemplate, or from XML that lacks whole sections, still answers
		/// every lookup with empty results.
		/// </summary>
		public C1ProtocolChipDefinition()
		{
			Barcodes = new BarcodeDefinition[0];
			CaptureInlets = new List<ChipInlet>();
			ReagentInlets = new List<ChipInlet>();
			HarvestOutlets = new List<ChipInlet>();
			HarvestInputs = new List<ChipInlet>();
			PrimeInputs = new List<ChipInlet>();
			Accumulators = new List<ChipInlet>();
			ChipInletVolumes = new List<ChipInletVolume>();
			ExperimentChambers = new List<ExperimentChamber>();
			PublicationControl = new PublicationControlData();
		}

		public string FamilyName { get; set; }
		public string BaseTemplatePath { get; set; }

		/// <summary>
		/// Full path of the chip picture.
		/// </summary>
		public string ChipImageFilename { get; set; }
		public BarcodeDefinition[] Barcodes { get; set; }
		public List<ChipInlet> CaptureInlets { get; set; }
		public List<ChipInlet> ReagentInlets { get; set; }
		public List<ChipInlet> HarvestOutlets { get; set; }
		public List<ChipInlet> HarvestInputs { get; set; }
		public List<ChipInlet> PrimeInputs { get; set; }
		public List<ChipInlet> Accumulators { get; set; }
		public List<ChipInletVolume> ChipInletVolumes { get; set; }
		public List<ExperimentChamber> ExperimentChambers { get; set; }
		public PublicationControlData PublicationControl { get; set; }

		/// <summary>
		/// Lazily chains the six inlet lists in a fixed order, so when two lists hold the same name
		/// the inlet in the earlier list wins in the lookups below.
		/// </summary>
		private IEnumerable<ChipInlet> AllInlets
		{
			get { return CaptureInlets.Concat(ReagentInlets).Concat(HarvestOutlets).Concat(HarvestInputs).Concat(PrimeInputs).Concat(Accumulators); }
		}

		private ExperimentChamber GetExperimentChamber(ExperimentChamberID id)
		{
			// Compares with the enum's ToString, the same text the reader stored in Name; a
			// chamber the file does not define yields null.
			return ExperimentChambers.FirstOrDefault(x => x.Name == id.ToString());
		}

		/// <summary>
		/// True when a chamber the step fills can mix.
		/// </summary>
		public bool ExperimentChambersCanMix(C1ProtocolScriptStep step)
		{
			// Chambers the file does not define count as unable to mix, and a step with no chamber
			// assignments gives false.
			return step.ExperimentChamberAssigments.Any(id => { ExperimentChamber c = GetExperimentChamber(id); return c != null && c.CanMix; });
		}

		/// <summary>
		/// The last (highest) of the chambers; its ToString is the chip's name for it.
		/// </summary>
		public ExperimentChamber GetLastSelectedExperimentChamber(ExperimentChamberID[] ids)
		{
			if (ids == null || ids.Length == 0)
			{
				return null;
			}
			// Max compares the enum's underlying values, so the highest-valued chamber is chosen
			// whatever order ids is in.
			ExperimentChamberID last = ids.Max();
			// A chamber absent from the file still yields an object with only Name set, so
			// ToString works but both volumes are null and CanMix is false.
			return GetExperimentChamber(last) ?? new ExperimentChamber { Name = last.ToString() };
		}

		public string GetChipInletDisplayName(string inletName)
		{
			// Ordinal, case-insensitive match; an unknown name, or a known inlet with a blank
			// DisplayName, returns inletName as passed.
			ChipInlet inlet = AllInlets.FirstOrDefault(x => string.Equals(x.Name, inletName, StringComparison.OrdinalIgnoreCase));
			return (inlet != null && !string.IsNullOrWhiteSpace(inlet.DisplayName)) ? inlet.DisplayName : inletName;
		}

		public ChipWellType GetInletType(string inletName)
		{
			ChipInlet inlet = AllInlets.FirstOrDefault(x => string.Equals(x.Name, inletName, StringComparison.OrdinalIgnoreCase));
			// An unknown name gives Undefined instead of throwing.
			return (inlet != null) ? inlet.Type : ChipWellType.Undefined;
		}

		/// <summary>
		/// The kind of inlet a step type's reagent is loaded into.
		/// </summary>
		public static ChipWellType GetChipWellInletTypeByStepType(C1ProtocolStepType stepType)
		{
			// Any step type not listed, that is every reagent-style step, maps to ReagentInlet.
			switch (stepType)
			{
				case C1ProtocolStepType.Capture:
					return ChipWellType.CaptureInlet;
				case C1ProtocolStepType.Harvest:
					return ChipWellType.HarvestOutput;
				case C1ProtocolStepType.Backload:
					return ChipWellType.Backload;
				case C1ProtocolStepType.Prime:
					return ChipWellType.PrimeInlets;
				case C1ProtocolStepType.Undefined:
					return ChipWellType.Undefined;
				default:
					return ChipWellType.ReagentInlet;
			}
		}

		#region reading

		private static float? ReadFloat(XElement e, string attribute)
		{
			XAttribute a = e.Attribute(attribute);
			// A missing or blank attribute gives null; any other text must be a float in invariant
			// culture, so "2.5" reads as 2.5 on any machine, and unparsable text makes float.Parse
			// throw and stops the whole read.
			return (a == null || string.IsNullOrWhiteSpace(a.Value)) ? (float?)null : float.Parse(a.Value, CultureInfo.InvariantCulture);
		}

		private static int ReadInt(XElement e, string attribute)
		{
			// The explicit XAttribute conversion gives null for a missing attribute, which becomes
			// 0, and throws on text that is not an integer.
			return (int?)e.Attribute(attribute) ?? 0;
		}

		/// <summary>
		/// Reads a &lt;ChipDefinition&gt; element (see the shipped ChipDefinitions for the layout).
		/// </summary>
		public static C1ProtocolChipDefinition ReadXMLTemplate(XElement root, string familyDirectory)
		{
			C1ProtocolChipDefinition chip = new C1ProtocolChipDefinition();
			chip.BaseTemplatePath = familyDirectory;
			// Without a FamilyName element, the last segment of the folder path is used.
			chip.FamilyName = (string)root.Element("FamilyName") ?? Path.GetFileName(familyDirectory);
			string image = (string)root.Element("ChipImage");
			if (!string.IsNullOrWhiteSpace(image))
			{
				// The picture path is made absolute here; when ChipImage is blank it stays null.
				chip.ChipImageFilename = Path.Combine(familyDirectory, image);
			}

			XElement inlets = root.Element("Inlets");
			if (inlets != null)
			{
				foreach (XElement e in inlets.Elements("Inlet"))
				{
					ChipInlet inlet = new ChipInlet();
					inlet.Name = (string)e.Attribute("Name");
					inlet.DisplayName = (string)e.Attribute("DisplayName");
					// Enum.Parse is case-sensitive and throws on a missing or unknown Type, which
					// stops the read.
					inlet.Type = (ChipWellType)Enum.Parse(typeof(ChipWellType), (string)e.Attribute("Type"));
					foreach (XElement o in e.Elements("Overlay"))
					{
						ChipInletOverlay overlay = new ChipInletOverlay();
						overlay.Shape = (string)o.Attribute("Shape") ?? "Ellipse";
						overlay.OverlayPoint = new Point(ReadInt(o, "X"), ReadInt(o, "Y"));
						overlay.OverlaySize = new Size(ReadInt(o, "Width"), ReadInt(o, "Height"));
						overlay.LabelPoint = new Point(ReadInt(o, "LabelX"), ReadInt(o, "LabelY"));
						string color = (string)o.Attribute("Color");
						// FromHtml accepts both a named color and #RRGGBB text; a blank or missing
						// Color means white.
						overlay.OverlayColor = string.IsNullOrWhiteSpace(color) ? Color.White : ColorTranslator.FromHtml(color);
						inlet.Overlays.Add(overlay);
					}
					// ListForType uses the parsed type, so each inlet is stored in exactly one
					// list.
					chip.ListForType(inlet.Type).Add(inlet);
				}
			}

			XElement volumes = root.Element("ChipInletVolumes");
			if (volumes != null)
			{
				foreach (XElement e in volumes.Elements("ChipInletVolume"))
				{
					ChipInletVolume v = new ChipInletVolume();
					v.Type = (ChipWellType)Enum.Parse(typeof(ChipWellType), (string)e.Attribute("Type"));
					v.MaxVolume = ReadFloat(e, "MaxVolume") ?? 0;
					v.MinVolume = ReadFloat(e, "MinVolume") ?? 0;
					v.ScriptOffset = ReadFloat(e, "ScriptOffset") ?? 0;
					v.StepOffset = ReadFloat(e, "StepOffset") ?? 0;
					v.MixOffset = ReadFloat(e, "MixOffset") ?? 0;
					v.FlowthroughOffset = ReadFloat(e, "FlowthroughOffset") ?? 0;
					v.NeutralizerOffset = ReadFloat(e, "NeutralizerOffset") ?? 0;
					v.ReuseOffset = ReadFloat(e, "ReuseOffset") ?? 0;
					chip.ChipInletVolumes.Add(v);
				}
			}

			XElement chambers = root.Element("ExperimentChambers");
			if (chambers != null)
			{
				foreach (XElement e in chambers.Elements("ExperimentChamber"))
				{
					ExperimentChamber c = new ExperimentChamber();
					c.ChipName = (string)e.Attribute("Name");
					// Callers match chambers by the ID's name; the ID has several names, so the
					// name the runtime gives it is stored.
					c.Name = ((ExperimentChamberID)Enum.Parse(typeof(ExperimentChamberID), c.ChipName)).ToString();
					c.Volume = ReadFloat(e, "Volume");
					c.BackloadVolume = ReadFloat(e, "BackloadVolume");
					// The nullable bool conversion accepts XML boolean text such as true, false, 1
					// or 0 and throws on anything else; a missing attribute means false.
					c.CanMix = (bool?)e.Attribute("CanMix") ?? false;
					chip.ExperimentChambers.Add(c);
				}
			}

			// Barcodes are collected in XML order and stored as a new array, replacing the empty
			// one set by the constructor.
			List<BarcodeDefinition> barcodes = new List<BarcodeDefinition>();
			XElement barcodesElement = root.Element("Barcodes");
			if (barcodesElement != null)
			{
				foreach (XElement e in barcodesElement.Elements("Barcode"))
				{
					barcodes.Add(ReadBarcode(e, familyDirectory));
				}
			}
			chip.Barcodes = barcodes.ToArray();

			XElement publication = root.Element("PublicationControl");
			if (publication != null)
			{
				foreach (XElement e in publication.Elements("IFCSupport"))
				{
					IFCSupport support = new IFCSupport();
					support.Key = (string)e.Attribute("Key");
					foreach (XElement m in e.Elements("BarcodeMap"))
					{
						// Either attribute may be missing, which leaves a null in the pair.
						support.BarcodeMaps.Add(new Tuple<string, string>((string)m.Attribute("Barcode"), (string)m.Attribute("Supported")));
					}
					chip.PublicationControl.IFCSupports.Add(support);
				}
			}
			return chip;
		}

		private static BarcodeDefinition ReadBarcode(XElement e, string familyDirectory)
		{
			BarcodeDefinition b = new BarcodeDefinition();
			b.Barcode = (string)e.Attribute("Barcode");
			b.BarcodeString = (string)e.Attribute("BarcodeString") ?? b.Barcode;
			b.C1Library = (string)e.Attribute("C1Library");
			string template = (string)e.Attribute("ScriptTemplate");
			if (!string.IsNullOrWhiteSpace(template))
			{
				// Template paths are made absolute against the family folder; when blank they stay
				// null.
				b.ScriptTemplate = Path.Combine(familyDirectory, template);
			}
			string primeTemplate = (string)e.Attribute("PrimeScriptTemplate");
			if (!string.IsNullOrWhiteSpace(primeTemplate))
			{
				b.PrimeScriptTemplate = Path.Combine(familyDirectory, primeTemplate);
			}
			// Each Support text is trimmed, so whitespace around it in the XML is ignored.
			b.BarcodeSupport = e.Elements("Support").Select(x => x.Value.Trim()).ToArray();
			foreach (XElement s in e.Elements("SubScriptStep"))
			{
				// The generator looks a step up by the name of its type; a type has several names,
				// so the file is listed under each of them.
				C1ProtocolStepType type = (C1ProtocolStepType)Enum.Parse(typeof(C1ProtocolStepType), (string)s.Attribute("Type"));
				// Each name from Enum.GetNames is parsed back and compared by value, so a type
				// with two names yields two tuples pointing to the same file.
				foreach (string name in Enum.GetNames(typeof(C1ProtocolStepType)).Where(x => (C1ProtocolStepType)Enum.Parse(typeof(C1ProtocolStepType), x) == type))
				{
					b.SubScriptSteps.Add(new Tuple<string, string>(name, (string)s.Attribute("File")));
				}
			}
			foreach (XElement f in e.Elements("ScriptFragment"))
			{
				// Fragment files stay relative here; GetScriptText resolves them against the
				// folder it is given.
				b.ScriptFragments.Add(new BarcodeDefinition.ScriptFragment { Name = (string)f.Attribute("Name"), File = (string)f.Attribute("File") });
			}
			foreach (XElement v in e.Elements("ScriptVariable"))
			{
				b.ScriptDefaults.Add(new ScriptVariable { Name = (string)v.Attribute("Name"), Field = (string)v.Attribute("Field"), Value = (string)v.Attribute("Value") });
			}
			return b;
		}

		private List<ChipInlet> ListForType(ChipWellType type)
		{
			// Any type not listed, including ReagentInlet, Backload and Undefined, goes to
			// ReagentInlets.
			switch (type)
			{
				case ChipWellType.CaptureInlet:
					return CaptureInlets;
				case ChipWellType.HarvestOutput:
					return HarvestOutlets;
				case ChipWellType.HarvestInput:
					return HarvestInputs;
				case ChipWellType.PrimeInlets:
					return PrimeInputs;
				case ChipWellType.Accumulators:
					return Accumulators;
				default:
					return ReagentInlets;
			}
		}

		#endregion
	}
}
