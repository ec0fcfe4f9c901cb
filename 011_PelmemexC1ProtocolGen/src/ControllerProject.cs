/*
 * Holds one open protocol project and its active version, saves and loads it as a
 * binary-serialized file, and turns property changes anywhere in the project tree into typed
 * events. Setting Project or ActiveVersion unhooks the PropertyChanged handlers from the tree,
 * swaps the reference, then hooks them again, so the handlers follow whatever tree is current. It
 * also keeps reagent libraries, chip definitions and named system templates read from
 * configuration. LoadProject uses these to refresh editable versions, so they should be loaded
 * first. A project counts as modified when an MD5 of its serialized form differs from the one
 * taken at the last save or load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Xml.XPath;
using System.Security.Cryptography;
using Ionic.Zip;

namespace Pelmemex.C1.ProtocolGen
{
	public class ControllerProject
	{
		#region Public Members
		/// <summary>
		/// The open project and its selected version. Both are replaced only through the Project
		/// and ActiveVersion setters, which move the event handlers with them; saving and hashing
		/// read the project field directly.
		/// </summary>
		private C1ProtocolProject project = null;
		private C1ProtocolVersion activeVersion = null;
		/// <summary>
		/// Empty until a save or load succeeds. While it is empty, SaveProject() with no argument
		/// does nothing and IsProjectModified reports true.
		/// </summary>
		private string projectFilename = string.Empty;

		public ControllerProject()
		{
		}

		public string ProjectFilename
		{
			get { return this.projectFilename; }
			set { this.projectFilename = value; }
		}

		/// <summary>
		/// Both libraries start empty and are replaced as whole objects by the
		/// Load*ReagentTemplates methods, so a reference taken from the properties before a load
		/// still points at the old library.
		/// </summary>
		ReagentLibrary userReagentLibrary = new ReagentLibrary();
		ReagentLibrary systemReagentLibrary = new ReagentLibrary();

		public ReagentLibrary UserReagentLibrary
		{
			get { return this.userReagentLibrary; }
		}

		public ReagentLibrary SystemReagentLibrary
		{
			get { return this.systemReagentLibrary; }
		}

		/// <summary>
		/// Joins the five built-in units with the units of both libraries, then sorts with the
		/// default string comparer and removes duplicates; e.g. if the user library adds "mg/ml"
		/// and "U/ml", the result has six entries and "mg/ml" appears once.
		/// </summary>
		public List<string> GetUnitsList()
		{
			List<string> units = new List<string>();

			//add default units
			units.Add("M");
			units.Add("%");
			units.Add("µg/ml");
			units.Add("mg/ml");
			units.Add("ng/ml");

			if (userReagentLibrary != null)
			{
				units.AddRange(userReagentLibrary.GetUnitsList());
			}

			if (systemReagentLibrary != null)
			{
				units.AddRange(systemReagentLibrary.GetUnitsList());
			}

			//get sorted unique list of units
			return units.OrderBy(x => x).Distinct().ToList<string>();
		}

		/// <summary>
		/// Name/template pairs appended by LoadSystemTemplates. Lookups take the first pair whose
		/// name matches, so a repeated name never shadows an earlier one.
		/// </summary>
		List<Tuple<string, ProtocolTemplates>> systemTemplates = new List<Tuple<string, ProtocolTemplates>>();

		/// <summary>
		/// Compares names without regard to case by upper-casing both sides. An unknown name gives
		/// a new empty ProtocolTemplates rather than null, and a null type throws.
		/// </summary>
		public ProtocolTemplates GetSystemTemplates(string type)
		{
			Tuple<string, ProtocolTemplates> dt = systemTemplates.FirstOrDefault(x => x.Item1.ToUpper() == type.ToUpper());
			if (dt == null)
			{
				return new ProtocolTemplates();
			}

			return dt.Item2;
		}

		List<C1ProtocolChipDefinition> chipDefinitions = new List<C1ProtocolChipDefinition>();

		/// <summary>
		/// Builds a new array on each read, so callers cannot change the stored list through it.
		/// </summary>
		public C1ProtocolChipDefinition[] ChipDefinitions
		{
			get { return chipDefinitions.ToArray(); }
		}



		/*
		 * Notifications
		*/
		public event Action<C1ProtocolProject> ActiveProjectChanged;
		/// <summary>
		/// Each On* helper raises its event only when a handler is attached. The two Active* events
		/// pass the current field; the others pass the object that changed.
		/// </summary>
		private void OnActiveProjectChanged()
		{
			if (ActiveProjectChanged != null)
			{
				ActiveProjectChanged(this.project);
			}
		}

		public event Action<C1ProtocolVersion> ActiveVersionChanged;
		private void OnActiveVersionChanged()
		{
			if (ActiveVersionChanged != null)
			{
				ActiveVersionChanged(this.activeVersion);
			}
		}


		public event Action<C1ProtocolProject> ProjectChanged;
		private void OnProjectChanged(C1ProtocolProject project)
		{
			if (ProjectChanged != null)
			{
				ProjectChanged(project);
			}
		}

		public event Action<C1ProtocolVersion> VersionChanged;
		private void OnVersionChanged(C1ProtocolVersion version)
		{
			if (VersionChanged != null)
			{
				VersionChanged(version);
			}
		}

		public event Action<C1ProtocolScriptStep> StepChanged;
		private void OnStepChanged(C1ProtocolScriptStep step)
		{
			if (StepChanged != null)
			{
				StepChanged(step);
			}
		}

		public event Action ProtocolChanged;
		private void OnProtocolChanged()
		{
			if (ProtocolChanged != null)
			{
				ProtocolChanged();
			}
		}

		public event Action<C1ProtocolScript> ScriptChanged;
		/// <summary>
		/// Rewires the whole tree before raising the event, so steps and reagents that are now in
		/// the script get handlers. Removing first keeps a handler from being attached twice.
		/// </summary>
		private void OnScriptChanged(C1ProtocolScript script)
		{
			DecoupleNotifications();
			CoupleNotifications();

			if (ScriptChanged != null)
			{
				ScriptChanged(script);
			}
		}




		/*
		 * Properties
		 */
		public C1ProtocolProject Project
		{
			// The order is: unhook the old tree, swap, hook the new tree, raise
			// ActiveProjectChanged, then select the last version, which raises
			// ActiveVersionChanged in turn. A null project, or one with no versions, leaves the
			// active version null.
			set
			{
				DecoupleNotifications();
				project = value;
				CoupleNotifications();

				OnActiveProjectChanged();

				if (this.Project != null)
				{
					//record last version
					this.ActiveVersion = this.Project.Versions.LastOrDefault();
				}
				else
				{
					this.ActiveVersion = null;
				}
			}

			get
			{
				return this.project;
			}
		}

		public C1ProtocolVersion ActiveVersion
		{
			get { return this.activeVersion; }

			// Rewires the whole project tree, not only this version. The value is not checked to
			// belong to Project.
			set
			{
				DecoupleNotifications();
				this.activeVersion = value;
				CoupleNotifications();

				OnActiveVersionChanged();
			}
		}


		/*
		 * Methods
		 */
		public bool IsReadOnly()
		{
			// Writable only when both a project and an active version exist and that version is in
			// draft state. Any other state, or either one missing, gives true.
			bool readOnly = true;

			if (this.Project != null && this.ActiveVersion != null)
			{
				readOnly = (this.ActiveVersion.VersionState != C1ProtocolVersion.VersionStates.draft) ? true : false;
			}

			return readOnly;
		}

		/// <summary>
		/// Matches steps by reference to this incubation instance in every script of the active
		/// version, recomputes each step's completeness and raises StepChanged for it. With no
		/// active version it returns before ProtocolChanged is raised.
		/// </summary>
		private void Incubation_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (activeVersion == null)
			{
				return;
			}

			//test - communicate up to scriptstep for now
			C1ProtocolIncubation incubation = sender as C1ProtocolIncubation;

			if (activeVersion != null)
			{
				foreach (C1ProtocolScript script in this.activeVersion.Scripts)
				{
					IEnumerable<C1ProtocolScriptStep> steps = script.Steps.Where(x => x.Incubation == incubation);
					foreach (C1ProtocolScriptStep step in steps)
					{
						StepCompleteness.UpdateStepCompleteness(step);
						this.OnStepChanged(step);
					}
				}
			}

			this.OnProtocolChanged();
		}

		/// <summary>
		/// Recomputes completeness for the whole active version. Plate-sealing reagents hang off
		/// scripts, so each script that holds one gets ScriptChanged, which also rewires handlers.
		/// Other reagents are matched to steps by GUID rather than by reference, and only
		/// StepChanged is raised for them.
		/// </summary>
		private void reagent_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			//test - communicate up to step for now
			C1ProtocolReagent reagent = sender as C1ProtocolReagent;

			if (activeVersion != null)
			{
				StepCompleteness.UpdateStepCompleteness(activeVersion);
				if (reagent.StepType == C1ProtocolStepType.addPlateSealing)
				{
					var scripts = activeVersion.Scripts.Where(x => x.Reagents.Contains(reagent));
					foreach (C1ProtocolScript script in scripts)
					{
						this.OnScriptChanged(script);
					}
				}
				else
				{
					foreach (C1ProtocolScript script in this.activeVersion.Scripts)
					{
						IEnumerable<C1ProtocolScriptStep> steps = script.Steps.Where(x => x.Reagent != null && x.Reagent.GUID == reagent.GUID);
						foreach (C1ProtocolScriptStep step in steps)
						{
							this.OnStepChanged(step);
						}
					}
				}
			}

			this.OnProtocolChanged();
		}

		private void project_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Forwards the sender as a project; a sender of any other type arrives as null.
			this.OnProjectChanged(sender as C1ProtocolProject);
		}

		/// <summary>
		/// Recomputes completeness for the whole active version rather than only this step, because
		/// a change in one step can alter others. StepChanged and ProtocolChanged are raised even
		/// when the sender is not a step.
		/// </summary>
		private void step_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			C1ProtocolScriptStep step = sender as C1ProtocolScriptStep;

			if (step != null)
			{
				StepCompleteness.UpdateStepCompleteness(this.activeVersion);
			}

			this.OnStepChanged(step);
			this.OnProtocolChanged();
		}

		/// <summary>
		/// Same recomputation as for steps. The ScriptChanged path then rewires handlers, because
		/// the script's steps or reagents may have changed.
		/// </summary>
		private void script_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			C1ProtocolScript script = sender as C1ProtocolScript;

			if (script != null)
			{
				StepCompleteness.UpdateStepCompleteness(this.activeVersion);
			}

			this.OnScriptChanged(sender as C1ProtocolScript);
			this.OnProtocolChanged();
		}

		/// <summary>
		/// Recomputes completeness on the version that raised the change, which may not be the
		/// active one.
		/// </summary>
		private void version_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			C1ProtocolVersion version = sender as C1ProtocolVersion;

			if (version != null)
			{
				StepCompleteness.UpdateStepCompleteness(version);
			}

			this.OnVersionChanged(sender as C1ProtocolVersion);
			this.OnProtocolChanged();
		}



		/// <summary>
		/// Takes the first version whose number matches. Without a project or a match, the active
		/// version stays unchanged and no event is raised.
		/// </summary>
		public void SetActiveVersion(int versionNumber)
		{
			if (project == null)
			{
				return;
			}

			foreach (C1ProtocolVersion v in this.project.Versions)
			{
				if (v.VersionNumber == versionNumber)
				{
					this.ActiveVersion = v;
					return;
				}
			}
		}

		//this has to be run after the system configuration xml file is changed
		public void LoadSystemTemplates(string name, string path, System.ComponentModel.BackgroundWorker backgroundWorker)
		{
			// Every call appends a new pair, even for a name that is already loaded.
			ProtocolTemplates systemTemplates = new ProtocolTemplates();

			systemTemplates.LoadSystemTemplates(path, backgroundWorker);
			this.systemTemplates.Add(new Tuple<string, ProtocolTemplates>(name, systemTemplates));
		}

		/// <summary>
		/// Applies the current system library to every loaded template set. Run it after both the
		/// templates and LoadSystemReagentTemplates, because that method replaces the library
		/// object.
		/// </summary>
		public void AssignSystemTemplatesReagentMixes()
		{
			if (this.systemTemplates == null)
			{
				return;
			}

			if (systemReagentLibrary == null)
			{
				return;
			}

			foreach (Tuple<string, ProtocolTemplates> dt in systemTemplates)
			{
				dt.Item2.ApplyReagentLibraryDefinitionsTemplates(systemReagentLibrary);
			}
		}

		//this has to be run after the system configuration xml file is changed
		#region LoadReagentTemplates
		public void LoadSystemReagentTemplates()
		{
			// The per-user files sit in the parent of LocalUserAppDataPath, so they are not tied
			// to the application's version folder.
			string systemReagentOverridePath = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.LocalUserAppDataPath), "ReagentMixLibrary.xml");
			string systemReagentOverridePathx = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.LocalUserAppDataPath), "ReagentMixLibrary.xmx");
			string systemPath = Path.Combine(ControllerSystem.SystemDirectories.SystemConfigurationPath, "ReagentMixLibrary.xml");
			string systemPathx = Path.Combine(ControllerSystem.SystemDirectories.SystemConfigurationPath, "ReagentMixLibrary.xmx");

			// Search order: per-user .xml, per-user .xmx, configuration .xml, configuration .xmx.
			// The first file found wins. If none exists, the exception names only the
			// configuration .xml path.
			if (File.Exists(systemReagentOverridePath) == true)
			{
				systemReagentLibrary = ReagentLibrary.ReadXmlFile(systemReagentOverridePath);
			}
			else if (File.Exists(systemReagentOverridePathx) == true)
			{
				systemReagentLibrary = ReagentLibrary.ReadXmlFile(systemReagentOverridePathx);
			}
			else if (File.Exists(systemPath) == true)
			{
				systemReagentLibrary = ReagentLibrary.ReadXmlFile(systemPath);
			}
			else if (File.Exists(systemPathx) == true)
			{
				systemReagentLibrary = ReagentLibrary.ReadXmlFile(systemPathx);
			}
			else
			{
				throw new FileLoadException("Could not locate system reagent library file\n" + systemPath);
			}
		}

		/// <summary>
		/// Uses the same per-user folder as the system override.
		/// </summary>
		public void LoadUserReagentTemplates()
		{
			string userReagentOverridePath = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.LocalUserAppDataPath), "UserReagentMixLibrary.xml");
			string userReagentOverridePathx = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.LocalUserAppDataPath), "UserReagentMixLibrary.xmx");

			if (File.Exists(userReagentOverridePath) == true)
			{
				userReagentLibrary = ReagentLibrary.ReadXmlFile(userReagentOverridePath);
			}
			else if (File.Exists(userReagentOverridePathx) == true)
			{
				userReagentLibrary = ReagentLibrary.ReadXmlFile(userReagentOverridePathx);
			}
			else
			{
				//create empty default
				userReagentLibrary = new ReagentLibrary(userReagentOverridePath);
				userReagentLibrary.WriteXmlFile(userReagentOverridePath);
			}
		}
		#endregion



		//this has to be run after the system configuration xml file is changed
		public void LoadChipDefinitions(string path, System.ComponentModel.BackgroundWorker backgroundWorker)
		{
			// Replaces the whole list, so definitions from an earlier path are dropped.
			chipDefinitions = ControllerChipDefinition.LoadChipDefinitions(path, backgroundWorker);
		}


		/// <summary>
		/// Does nothing until the project has a file name, i.e. after a first save or load.
		/// </summary>
		public void SaveProject()
		{
			if (!String.IsNullOrWhiteSpace(projectFilename))
			{
				this.SaveProject(this.projectFilename, this.project);
			}
		}
		
		public void SaveProject(string filename)
		{
			this.SaveProject(filename, this.project);
		}

		/// <summary>
		/// A null project is ignored. FileMode.Create overwrites an existing file. The file name
		/// and hash change only after serialization succeeds, and the hash is taken from Project,
		/// not from saveProject. Errors are written to the console and rethrown, and the stream is
		/// closed in every case.
		/// </summary>
		public void SaveProject(string filename, C1ProtocolProject saveProject)
		{
			if (saveProject == null)
			{
				return;
			}

			//serialize project
			IFormatter formatter = new BinaryFormatter();
			Stream stream = null;

			try
			{
				stream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None);

				formatter.Serialize(stream, saveProject);

				projectFilename = filename;
				UpdateProjectFileHash();
			}
			catch (SerializationException se)
			{
				Console.WriteLine("Failed to serialize. Reason: " + se.Message);
				throw;
			}
			catch (Exception e)
			{
				Console.WriteLine("Failed to serialize. Reason: " + e.Message);
				throw;
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}
		}


		/// <summary>
		/// A missing project reports unmodified. No file name or no stored hash reports modified.
		/// Otherwise the project is serialized again and its hash compared, so each call costs a
		/// full serialization.
		/// </summary>
		public bool IsProjectModified()
		{
			if (project == null)
			{
				return false;
			}

			if (String.IsNullOrWhiteSpace(projectFilename))
			{
				return true;
			}

			if (String.IsNullOrWhiteSpace(projectFileHash))
			{
				return true;
			}

			string hash = GetMD5Hash();

			return (hash != projectFileHash) ? true : false;
		}

		private void UpdateProjectFileHash()
		{
			projectFileHash = GetMD5Hash();
		}

		/// <summary>
		/// Serializes the project into memory and rewinds the stream before hashing; without the
		/// rewind, ComputeHash would start at the end and hash nothing. Each of the 16 bytes
		/// becomes two hex digits, upper-cased: bytes 0x0A, 0xFF give "0AFF", and the full result
		/// is 32 characters. Returns null without a project.
		/// </summary>
		private string GetMD5Hash()
		{
			if (project == null)
			{
				return null;
			}

			using (MD5 md5Hash = MD5.Create())
			{
				IFormatter formatter = new BinaryFormatter();
				Stream stream = new MemoryStream();
				
				using (stream)
				{
					formatter.Serialize(stream, project);
					stream.Seek(0, SeekOrigin.Begin);	//resets stream to beginning
					
					// convert to hash
					byte[] data = md5Hash.ComputeHash(stream);
					
					// convert to hexadecimal string
					StringBuilder sBuilder = new StringBuilder();
					for (int i = 0; i < data.Length; i++)
					{
						sBuilder.Append(data[i].ToString("x2"));
					}

					return sBuilder.ToString().ToUpper();
				}
			}
		}

		private string projectFileHash = null;




		/// <summary>
		/// Matches the chip family without regard to case: the version's family, or the default
		/// family when version is null. No match gives null.
		/// </summary>
		public C1ProtocolChipDefinition GetChipDefinition(C1ProtocolVersion version)
		{
			C1ProtocolChipDefinition chip = null;

			try
			{
				if (version != null)
				{
					chip = chipDefinitions.FirstOrDefault(x => x.FamilyName.ToUpper() == version.ChipFamily.ToUpper());
				}
				else
				{
					chip = chipDefinitions.FirstOrDefault(x => x.FamilyName.ToUpper() == ControllerSystem.DefaultChipFamily.ToUpper());
				}
			}
			catch (Exception e)
			{
				throw e;
			}

			return chip;
		}

		// Load/Save operations
		private void DecoupleNotifications()
		{
			if (project == null)
			{
				return;
			}

			this.project.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(project_PropertyChanged);
			foreach (C1ProtocolVersion version in this.project.Versions)
			{
				version.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(version_PropertyChanged);
				foreach (C1ProtocolScript script in version.Scripts)
				{
					script.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(script_PropertyChanged);
					foreach (C1ProtocolReagent r in script.Reagents.Where(x => x.StepType == C1ProtocolStepType.addPlateSealing))
					{
						r.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(reagent_PropertyChanged);
					}

					foreach (C1ProtocolScriptStep step in script.Steps)
					{
						step.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(step_PropertyChanged);
						step.Incubation.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Incubation_PropertyChanged);
						step.Reagent.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(reagent_PropertyChanged);
					}
				}
			}
		}

		/// <summary>
		/// Plate-sealing reagents are reached through script.Reagents, and other reagents through
		/// each step's Reagent. Every step's Incubation is hooked as well, so changes there reach
		/// Incubation_PropertyChanged.
		/// </summary>
		private void CoupleNotifications()
		{
			if (project == null)
			{
				return;
			}

			this.project.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(project_PropertyChanged);
			foreach (C1ProtocolVersion version in this.project.Versions)
			{
				version.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(version_PropertyChanged);
				foreach (C1ProtocolScript script in version.Scripts)
				{
					script.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(script_PropertyChanged);
					foreach (C1ProtocolReagent r in script.Reagents.Where(x => x.StepType == C1ProtocolStepType.addPlateSealing))
					{
						r.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(reagent_PropertyChanged);
					}

					foreach (C1ProtocolScriptStep step in script.Steps)
					{
						step.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(step_PropertyChanged);
						step.Incubation.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Incubation_PropertyChanged);
						step.Reagent.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(reagent_PropertyChanged);
					}
				}
			}
		}

		/// <summary>
		/// Reads a project with the same binder and post-load call as LoadProject but leaves this
		/// controller untouched. Chip definitions, library refresh and completeness are not
		/// applied.
		/// </summary>
		public static C1ProtocolProject LoadProjectFile(string filename)
		{
			C1ProtocolProject project = null;

			FileStream fs = null;
			try
			{
				fs = new FileStream(filename, FileMode.Open, FileAccess.Read);

				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Binder = new ProjectBinder();

				project = (C1ProtocolProject)formatter.Deserialize(fs);
				project.Deserialize(ControllerSystem.DefaultChipFamily);
			}
			catch (SerializationException se)
			{
				Console.WriteLine("Failed to deserialize. Reason: " + se.Message);
				throw;
			}
			catch (Exception e)
			{
				Console.WriteLine("Failed to deserialize. Reason: " + e.Message);
				throw;
			}
			finally
			{
				if (fs != null)
				{
					fs.Close();
				}
			}

			return project;
		}

		/// <summary>
		/// Gets the default harvest reagent from the default family's templates; if those are not
		/// loaded, it comes from an empty template set. Each version gets its chip definition.
		/// Versions that are neither template nor released are moved to the default family, given a
		/// new chip definition and refreshed from the system library.
		/// </summary>
		public void LoadProject(string filename)
		{
			FileStream fs = null;
			try
			{
				fs = new FileStream(filename, FileMode.Open, FileAccess.Read);

				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Binder = new ProjectBinder();

				C1ProtocolProject project = (C1ProtocolProject)formatter.Deserialize(fs);
				project.Deserialize(ControllerSystem.DefaultChipFamily);

				ProtocolTemplates systemTemplates = GetSystemTemplates(ControllerSystem.DefaultChipFamily);
				C1ProtocolReagent defaultHarvestReagent = systemTemplates.GetDefaultHarvestReagent();

				foreach (C1ProtocolVersion v in project.Versions)
				{
					v.ChipDefinition = GetChipDefinition(v);

					if (v.VersionState != C1ProtocolVersion.VersionStates.template &&
						v.VersionState != C1ProtocolVersion.VersionStates.released)
					{
						v.ChipFamily = ControllerSystem.DefaultChipFamily;	//bad assumption
						v.ChipDefinition = GetChipDefinition(v);
						v.UpdateReagentsFromLibrary(systemReagentLibrary);
					}

					foreach (C1ProtocolScript script in v.Scripts)
					{
						foreach (C1ProtocolScriptStep step in script.Steps)
						{
							// Only steps already in the ready state are recomputed. A second pass
							// follows below, after the editable versions' values change.
							if (step.StepState == ScriptStepState.ready)
							{
								StepCompleteness.UpdateStepCompleteness(step);
							}
						}
					}

					if (v.VersionState != C1ProtocolVersion.VersionStates.template &&
						v.VersionState != C1ProtocolVersion.VersionStates.released)
					{
						//update all steps to new values based on date
						foreach (C1ProtocolScript script in v.Scripts)
						{
							foreach (C1ProtocolScriptStep step in script.Steps)
							{
								// In editable versions, each step's reagent load time is updated.
								// Steps named "HARVEST" (any case) whose reagent name starts with
								// "HARVEST" take their inlets and volume from the default harvest
								// reagent.
								step.UpdateReagentLoadTime();
								
								//update harvest value
								if (step.Name.ToUpper() == "HARVEST")
								{
									if (defaultHarvestReagent != null)
									{
										if (step.Reagent.Name.ToUpper().StartsWith("HARVEST"))
										{
											step.Reagent.ChipInlets.Value = defaultHarvestReagent.ChipInlets.StringValue;
											step.Reagent.Volume = defaultHarvestReagent.Volume;
										}
									}
								}

								if (step.StepState == ScriptStepState.ready)
								{
									StepCompleteness.UpdateStepCompleteness(step);
								}
							}
						}
					}
				}

				// The file name is set before Project so handlers of ActiveProjectChanged see the
				// new name. The hash must come after Project is assigned because GetMD5Hash reads
				// that field, and it covers the refreshed values, so the project counts as
				// unmodified until edited.
				this.projectFilename = filename;
				this.Project = project;

				UpdateProjectFileHash();
			}
			catch (SerializationException se)
			{
				Console.WriteLine("Failed to deserialize. Reason: " + se.Message);
				throw;
			}
			catch (Exception e)
			{
				Console.WriteLine("Failed to deserialize. Reason: " + e.Message);
				throw;
			}
			finally
			{
				if (fs != null)
				{
					fs.Close();
				}
			}
		}
		#endregion

		/// <summary>
		/// Restricts a project file to the types a project holds: the product's own types, the lists
		/// that hold them (each item is bound on its own), and the plain values they keep.
		/// </summary>
		private sealed class ProjectBinder : SerializationBinder
		{
			/// <summary>
			/// Resolves the type from its assembly-qualified name. An unresolvable type or one
			/// outside the allowed set throws a SerializationException, which aborts the whole
			/// load.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type type = Type.GetType(typeName + ", " + assemblyName);
				if (type == null || !IsProjectType(type))
				{
					throw new SerializationException("Unexpected type in the project file: " + typeName);
				}
				return type;
			}

			/// <summary>
			/// Arrays are judged by their element type, and List&lt;T&gt; and Nullable&lt;T&gt; by
			/// their argument; e.g. int[] passes through int, while a Dictionary is rejected.
			/// Allowed leaves are primitives, string, DateTime, Guid, Color, ArrayList and any type
			/// whose assembly name starts with the product's namespace prefix. Decimal is not a
			/// primitive, so it is rejected.
			/// </summary>
			private static bool IsProjectType(Type type)
			{
				if (type.IsArray)
				{
					return IsProjectType(type.GetElementType());
				}
				if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(List<>) || type.GetGenericTypeDefinition() == typeof(Nullable<>)))
				{
					return IsProjectType(type.GetGenericArguments()[0]);
				}
				return type.IsPrimitive || type == typeof(string) || type == typeof(DateTime) || type == typeof(Guid) || type == typeof(System.Drawing.Color)
					|| type == typeof(System.Collections.ArrayList) || type.Assembly.GetName().Name.StartsWith("Pelmemex.");
			}
		}


		#region ProtocolControlException
		/// <summary>
		/// Keeps the given error strings in a private field. The base Exception is created without
		/// a message.
		/// </summary>
		[Serializable]
		public class ProtocolControlException : Exception
		{
			private string[] errors;

			public ProtocolControlException(string[] errors)
			{
				this.errors = errors;
			}
		}
		#endregion
	}
}
