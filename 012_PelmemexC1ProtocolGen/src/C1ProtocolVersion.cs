using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Pelmemex.C1.ProtocolGen
{
	/// <summary>
	/// One version of a protocol: its scripts, its state and the chip family it is built for.
	/// The chip definition is not saved; it is attached again after loading.
	/// </summary>
	[Serializable]
	public class C1ProtocolVersion : C1ProtocolNamedItem
	{
		/// <summary>
		/// draft, Released and released are other files' names for Editable and Published. In
		/// value order, each value's own name where Enum.ToString looks first.
		/// </summary>
		public enum VersionStates
		{
			draft = Editable,
			Editable = 0,
			Complete,
			Published,
			Released = Published,
			released = Published,
			Receieved,
			template
		}

		[NonSerialized]
		private C1ProtocolChipDefinition chipDefinition;

		private List<C1ProtocolScript> scripts = new List<C1ProtocolScript>();
		private string description = string.Empty;
		private string author = string.Empty;
		private string lab = string.Empty;
		private string institution = string.Empty;
		private string specialInstructions = string.Empty;
		private VersionStates versionState = VersionStates.Editable;

		public C1ProtocolVersion()
		{
			VersionNumber = 1;
			ChipFamily = ControllerSystem.DefaultChipFamily;
		}

		/// <summary>
		/// A deep copy: the scripts, steps and reagents are copied, the chip definition is shared.
		/// </summary>
		public C1ProtocolVersion(C1ProtocolVersion src)
		{
			name = src.name;
			description = src.description;
			author = src.author;
			lab = src.lab;
			institution = src.institution;
			specialInstructions = src.specialInstructions;
			versionState = src.versionState;
			VersionNumber = src.VersionNumber;
			ParentVersionNumber = src.ParentVersionNumber;
			Revision = src.Revision;
			ChipFamily = src.ChipFamily;
			chipDefinition = src.chipDefinition;
			GenerateScriptsDate = src.GenerateScriptsDate;
			PublishedDate = src.PublishedDate;
			if (src.AppStoreSubmissionData != null)
			{
				AppStoreSubmissionData = new C1ProtocolVersionSubmissionData(src.AppStoreSubmissionData);
			}
			foreach (C1ProtocolScript script in src.scripts)
			{
				C1ProtocolScript copy = new C1ProtocolScript(script);
				copy.Version = this;
				scripts.Add(copy);
			}
		}

		#region properties

		public string Description
		{
			get { return description; }
			set { description = value; OnPropertyChanged("Description"); }
		}

		public string Author
		{
			get { return author; }
			set { author = value; OnPropertyChanged("Author"); }
		}

		public string Lab
		{
			get { return lab; }
			set { lab = value; OnPropertyChanged("Lab"); }
		}

		public string Institution
		{
			get { return institution; }
			set { institution = value; OnPropertyChanged("Institution"); }
		}

		public string SpecialInstructions
		{
			get { return specialInstructions; }
			set { specialInstructions = value; OnPropertyChanged("SpecialInstructions"); }
		}

		public int VersionNumber { get; set; }

		public int ParentVersionNumber { get; set; }

		/// <summary>
		/// Set for published versions; takes the place of the version number in names.
		/// </summary>
		public string Revision { get; set; }

		public string VersionOrRevisionNumber
		{
			get { return string.IsNullOrWhiteSpace(Revision) ? VersionNumber.ToString() : Revision; }
		}

		public string VersionOrRevisionString
		{
			get { return string.IsNullOrWhiteSpace(Revision) ? string.Format("v{0}", VersionNumber) : string.Format("Rev {0}", Revision); }
		}

		public string VersionOrRevisionScriptString
		{
			get { return string.IsNullOrWhiteSpace(Revision) ? string.Format("v{0}", VersionNumber) : string.Format("r{0}", Revision); }
		}

		/// <summary>
		/// Name and version with the characters a file name cannot hold replaced by '-'.
		/// </summary>
		public string FileSafeVersionName
		{
			get
			{
				string result = string.Format("{0} {1}", Name, VersionOrRevisionString);
				foreach (char c in Path.GetInvalidFileNameChars())
				{
					result = result.Replace(c, '-');
				}
				return result;
			}
		}

		public VersionStates VersionState
		{
			get { return versionState; }
			set { versionState = value; OnPropertyChanged("VersionState"); }
		}

		public bool IsCompletedState
		{
			get { return versionState == VersionStates.Complete || versionState == VersionStates.Published; }
		}

		public string ChipFamily { get; set; }

		public C1ProtocolChipDefinition ChipDefinition
		{
			get { return chipDefinition; }
			set { chipDefinition = value; }
		}

		public C1ProtocolScript[] Scripts
		{
			get { return scripts.ToArray(); }
		}

		public C1ProtocolScript[] VisibleScripts
		{
			get { return scripts.Where(x => !x.Hidden).ToArray(); }
		}

		public C1ProtocolVersionSubmissionData AppStoreSubmissionData { get; set; }

		public DateTime? GenerateScriptsDate { get; set; }

		public DateTime? PublishedDate { get; set; }

		#endregion

		#region scripts

		public void AddScript(C1ProtocolScript script)
		{
			InsertScriptAfter(script, null);
		}

		/// <summary>
		/// With no anchor, or one not in this version, the script goes first.
		/// </summary>
		public void InsertScriptBefore(C1ProtocolScript script, C1ProtocolScript anchor)
		{
			script.Version = this;
			int index = scripts.IndexOf(anchor);
			scripts.Insert(index < 0 ? 0 : index, script);
			OnPropertyChanged("Scripts");
		}

		/// <summary>
		/// With no anchor, or one not in this version, the script goes last.
		/// </summary>
		public void InsertScriptAfter(C1ProtocolScript script, C1ProtocolScript anchor)
		{
			script.Version = this;
			int index = scripts.IndexOf(anchor);
			scripts.Insert(index < 0 ? scripts.Count : index + 1, script);
			OnPropertyChanged("Scripts");
		}

		public void RemoveScript(C1ProtocolScript script)
		{
			if (scripts.Remove(script))
			{
				OnPropertyChanged("Scripts");
			}
		}

		/// <summary>
		/// Clears every chamber assignment and every inlet assignment the user can change.
		/// </summary>
		public void ClearAllAssignments()
		{
			foreach (C1ProtocolScript script in scripts)
			{
				foreach (C1ProtocolScriptStep step in script.Steps)
				{
					if (!step.ExperimentChambers.ReadOnly)
					{
						step.ClearExperimentChambers();
					}
				}
				foreach (C1ProtocolReagent reagent in script.Reagents.Concat(script.Steps.Select(x => x.Reagent)).Distinct())
				{
					if (!reagent.ChipInlets.ReadOnly)
					{
						reagent.ChipInletAssigments = null;
					}
				}
			}
			OnPropertyChanged("Scripts");
		}

		/// <summary>
		/// Renames mix components that the library now knows under a new name.
		/// </summary>
		public void UpdateReagentsFromLibrary(ReagentLibrary library)
		{
			if (library == null)
			{
				return;
			}
			foreach (C1ProtocolScript script in scripts)
			{
				foreach (C1ProtocolReagent reagent in script.Reagents)
				{
					if (reagent.ReagentMixComposition == null)
					{
						continue;
					}
					ReagentMix libraryMix = library.ReagentMixes.FirstOrDefault(x => x.LibraryID == reagent.ReagentMixComposition.LibraryID);
					if (libraryMix != null)
					{
						reagent.ReagentMixComposition.UpgradeLegacyNames(libraryMix);
					}
				}
			}
		}

		internal void RestoreLinks()
		{
			foreach (C1ProtocolScript script in scripts)
			{
				script.Version = this;
				script.RestoreLinks();
			}
		}

		#endregion

		/// <summary>
		/// Reads a &lt;C1Protocol&gt; template: Name, Description, SpecialInstructions, ChipFamily
		/// and its &lt;C1Script&gt; children. A template version is in the template state.
		/// </summary>
		public static C1ProtocolVersion ReadXMLTemplate(XElement element, DirectoryStructure directories)
		{
			C1ProtocolVersion version = new C1ProtocolVersion();
			version.name = (string)element.Element("Name") ?? string.Empty;
			version.description = (string)element.Element("Description") ?? string.Empty;
			version.specialInstructions = (string)element.Element("SpecialInstructions") ?? string.Empty;
			string family = (string)element.Element("ChipFamily");
			if (!string.IsNullOrWhiteSpace(family))
			{
				version.ChipFamily = family;
			}
			version.versionState = VersionStates.template;
			foreach (XElement scriptElement in element.Elements("C1Script"))
			{
				version.AddScript(C1ProtocolScript.ReadXMLTemplate(scriptElement, directories));
			}
			return version;
		}
	}
}
