/*
 * Manages thermal protocol files. It loads them from the internal protocol folder or a thumb drive
 * folder into two observable lists, groups them into a tag tree, and saves, renames, duplicates,
 * deletes and copies them. LoadProtocol turns a template file into a Protocol with an averaged
 * ramp rate, and Translate turns a Protocol back into a template for saving. Long operations set
 * State and raise EventTriggered before and after their work, and most of them catch failures into
 * LastError and a ProtocolIOError event. A thumb drive sync runs as a queue: fill CurrentSynSteps
 * and ActiveSynStep, call StartSynchronize, call ExecuteScriptSynStep or GoNextSyn for each step,
 * then call RefreshAllProtocols.
 */
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using Gen2Core;
using Gen2Data;
using ProtocolEditor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;

namespace Gen2Controller
{
	/// <summary>
	/// Provides functionality to work with protocols. Protocol Manager has more operations that 
	/// just Create, Edit and Save. It has over thumbdrive operations, too.
	/// </summary>
	public class ProtocolManager : IProtocolManager
	{
		/// <summary>
		/// Ramp rates are loaded into the context before any protocol is read, because LoadProtocol
		/// maps every slice rate through context.FindBestRampRate.
		/// </summary>
		public ProtocolManager(RuntimeContext context)
		{
			this.context = context;
			context.LoadRampRatesConfiguration();
		}

		#region protocol list
		/// <summary>
		/// List of System protocols for use with operations as needed by protocol
		/// </summary>
		public IObservableCollectionEx<Protocol> Protocols
		{
			get
			{
				return this.protocols;
			}
		}

		/// <summary>
		/// List of External protocols for use with operations as needed by protocol
		/// </summary>
		public IObservableCollectionEx<Protocol> ExtProtocols
		{
			get { 
				return this.extProtocols; 
			}
		}
		#endregion


		#region protocol menu data

		RuntimeContext context;

		//protocol operation data
		IObservableCollectionEx<Protocol> protocols = new ObservableCollectionEx<Protocol>();
		/// <summary>
		/// Both collections are created once and are only cleared and refilled by Refresh and
		/// RefreshExternal, so anything bound to Protocols or ExtProtocols keeps the same instance
		/// across reloads; extProtocols holds the thumb drive files, each marked IsExternal.
		/// </summary>
		IObservableCollectionEx<Protocol> extProtocols = new ObservableCollectionEx<Protocol>();
		Protocol currentProtocol;
		/// <summary>
		/// Counts the files copied in the current sync. Assigning CurrentSynSteps resets it to
		/// zero, ExecuteScriptSynStep increments it, and RefreshAllProtocols reloads the list only
		/// when it is above zero.
		/// </summary>
		int totalProtocols;
		/// <summary>
		/// Queue of sync copy steps; index 0 is the step being handled and is removed after each
		/// ExecuteScriptSynStep.
		/// </summary>
		List<ItemFileSyncStep> currentSynSteps;
		ItemFileSyncStep activeSynStep=null;
		public Protocol CurrentProtocol{
			get{
				return this.currentProtocol;
			}
			set{
				this.currentProtocol = value;
			}
		}
		public int TotalProtocols{
			get{ 
				return this.totalProtocols;
			}
		}
		public List<ItemFileSyncStep> CurrentSynSteps{
            get{
				return this.currentSynSteps;
			}
			// The previous list is cleared before it is replaced, which also empties it for any
			// other holder, including when the same list instance is assigned again.
			set{
				if(this.currentSynSteps!=null){
					this.currentSynSteps.Clear();
				}
				this.currentSynSteps = value;
				this.totalProtocols = 0;
			}
        }
		public ItemFileSyncStep ActiveSynStep{
			get{
				return this.activeSynStep;
			}
			set{
				this.activeSynStep = value;
			}
        }
		/// <summary>
		/// When true, StartSynchronize never asks for overwrite confirmation.
		/// </summary>
		public bool doNotAskAgain = false;
		public bool DoNotAskAgain
		{
			get
			{
				return this.doNotAskAgain;
			}
			set
			{
				this.doNotAskAgain = value;
			}
		}

		/// <summary>
		/// Recomputed by StartSynchronize for each step from the step's WillOverwrite flag and
		/// DoNotAskAgain.
		/// </summary>
		bool askForSynOverwrite = true;
		public bool AskForSynOverwrite
		{
			get
			{
				return this.askForSynOverwrite;
			}
			set
			{
				this.askForSynOverwrite = value;
			}
		}

		/// <summary>
		/// Message of the most recently caught exception; a later success does not clear it.
		/// </summary>
		public string LastError;

		public event EventHandler<ProtocolManagerEventArgs> EventTriggered;
		protected void OnEventTriggered(ProtocolManagerEventArgs args)
		{
			if (EventTriggered != null)
				EventTriggered(this, args);
		}
		/// <summary>
		/// Lets a caller raise the event with a sender other than this manager.
		/// </summary>
		protected void OnEventTriggered(object sender, ProtocolManagerEventArgs args)
		{
			if (EventTriggered != null)
				EventTriggered(sender, args);
		}

		/// <summary>
		/// Set by the operations below to Reading, CopyingAll, Updating, Deleting, Modifying,
		/// Saving, IOError or back to Ready.
		/// </summary>
		ProtocolManagerState state = ProtocolManagerState.Ready;
		public ProtocolManagerState State{
			get{
				return this.state;
			}
			set{
				this.state = value;
			}
		}
		ProtocolOperationMode operationMode = ProtocolOperationMode.Idle;
		public ProtocolOperationMode OperationMode
		{
			get
			{
				return this.operationMode;
			}
			set
			{
				this.operationMode = value;
			}
		}

		/// <summary>
		/// lockToken serializes the two full reads, and readLock serializes the sync steps. Because
		/// these are separate locks, a read and a sync step can run at the same time.
		/// </summary>
		object lockToken = new object();
		object readLock = new object();

		#endregion

		#region events
		/// <summary>
		/// Raised only after a complete reload; it is not raised when the folder is missing or a
		/// file fails to load.
		/// </summary>
		public event EventHandler Refreshed;
		#endregion

		#region protocol tag lists
		/// <summary>
		/// Refresh the static list of protocols being managed by the protocol manager
		/// </summary>
		public void Refresh()
		{
			// The list is cleared before the folder check, so a missing folder leaves Protocols
			// empty.
			this.protocols.Clear();

			//If protocol directory does not exist then exit.
			if (!Directory.Exists(FolderManager.ProtocolPath))
			{
				return;
			}


			// Subfolders are searched too, for every file ending in the protocol extension.
			string[] files = Directory.GetFiles(FolderManager.ProtocolPath,
				"*" + FolderManager.ProtocolFileExtenson, SearchOption.AllDirectories);

			Protocol port;
			foreach (string pfile in files)
			{
				try
				{
					// Passing true makes LoadProtocol use the found path as it is, without
					// prefixing a script folder.
					port = this.LoadProtocol(pfile,true);
					protocols.Add(port);
				}
				catch (Exception ex)
				{
					// The first file that fails stops the loop and rethrows, leaving the list
					// filled only with the files loaded before it.
					LastError = ex.Message;
					throw;
				}
			}

			if (Refreshed != null)
				Refreshed(this, EventArgs.Empty);
		}

		public void RefreshExternal()
		{
			// Same flow as Refresh, but for the thumb drive folder, and every loaded protocol is
			// flagged external.
			this.extProtocols.Clear();

			//If protocol directory does not exist then exit.
			if (!Directory.Exists(FolderManager.ExternalProtocol))
			{
				return;
			}


			string[] files = Directory.GetFiles(FolderManager.ExternalProtocol,
				"*" + FolderManager.ProtocolFileExtenson, SearchOption.AllDirectories);

			Protocol port;
			foreach (string pfile in files)
			{
				try
				{
					port = LoadProtocol(pfile,true);
					port.IsExternal = true;
					this.extProtocols.Add(port);
				}
				catch (Exception ex)
				{
					LastError = ex.Message;
					throw;
				}
			}

			if (Refreshed != null)
				Refreshed(this, EventArgs.Empty);
		}

		/// <summary>
		/// Builds a tag tree. The first entry is "All" with every protocol, followed by one entry
		/// per distinct tag in first-seen order, each with its protocols and its own subtags.
		/// Example: A has tags [PCR, Fast] and B has [pcr]; the result is All{A,B}, PCR{A,B},
		/// Fast{A}, and the PCR entry keeps the spelling seen first.
		/// </summary>
		public List<TagInfo> BuildProtocolTags(IObservableCollectionEx<Protocol> pcls)
		{
			List<TagInfo> ptags = new List<TagInfo>();

			// A null or empty input gives an empty list, not null, and no "All" entry.
			if (pcls == null || pcls.Count <= 0)
			{
				return ptags;
			}

			
			//Build the all tag
			TagInfo tag0 = new TagInfo();
			tag0.Name = "All";
			tag0.Protocols.AddRange(pcls);
			ptags.Clear();
			ptags.Add(tag0);

			
			TagInfo subTag;
			//Build the individual tag
			List<string> tnames = new List<string>();
			List<string> tsnames = new List<string>();
			foreach (ProtocolInfo pcl in pcls)
			{
				foreach (string tag in pcl.Tags)
				{
					// Tags are deduplicated by case-insensitive comparison, keeping the first
					// spelling.
					if (tnames.Find(delegate(String s) { return 0 == String.Compare(s, tag, true); }) == null)
					{
						tnames.Add(tag);
					}
				}
			}

			foreach (string tag in tnames)
			{
				tag0 = new TagInfo();
				tag0.Name = tag;

				//find protocols with the tag
				ptags.Add(tag0);

				foreach (ProtocolInfo pcl in pcls)
				{
					if (null != pcl.Tags.Find(delegate(String s) { return 0 == String.Compare(s, tag, true); }))
					{
						tag0.Protocols.Add(pcl);
					}
				}

				//build tag
				tsnames.Clear();
				// Subtags are gathered only from the protocols under this tag, so the same subtag
				// can appear under several tags, each with its own subset.
				foreach (ProtocolInfo pcl in tag0.Protocols)
				{
					foreach (string subTag1 in pcl.SubTags)
					{
						if (tsnames.Find(delegate(String s) { return 0 == String.Compare(s, subTag1, true); }) == null)
						{
							tsnames.Add(subTag1);
						}
					}
				}

				foreach (string subTag1 in tsnames)
				{
					subTag = new TagInfo();
					subTag.Name = subTag1;
					tag0.SubTags.Add(subTag);

					//find protocols with the tag
					foreach (ProtocolInfo pcl in tag0.Protocols)
					{
						if (null != pcl.SubTags.Find(delegate(String s) { return 0 == String.Compare(s, subTag1, true); }))
						{
							subTag.Protocols.Add(pcl);
						}
					}

				}
			}

			return ptags;
		}
		#endregion



		#region thumb drive methods
		/// <summary>
		/// Get the Protocol names and their tags
		/// </summary>
		/// <returns></returns>
		public List<TagInfo> GetExternalAllProtocols()
		{
			// Returns null, not an empty list, when no thumb drive is found or its script folder
			// is missing, and raises no events in that case.
			if (!FolderManager.SearchForThumbdrive())
			{
				return null;
			}

			if (!Directory.Exists(FolderManager.ExternalScript))
			{
				return null;
			}

			lock (this.lockToken)
			{
				State = ProtocolManagerState.Reading;
				// ReadingProtocols is raised first, and the one-second sleep keeps State at
				// Reading for at least that long before the reload starts.
				OnEventTriggered(new ProtocolManagerEventArgs() { Type = ProtocolManagerEvents.ReadingProtocols });

				System.Threading.Thread.Sleep(1000);
				// If RefreshExternal throws, the exception leaves this method with State still
				// Reading and no done event raised.
				RefreshExternal();
				List<TagInfo> ptags = BuildProtocolTags(this.extProtocols);

				State = ProtocolManagerState.Ready;
				// ReadProtocolsDoneZero tells listeners that the read succeeded but found no
				// files.
				if (extProtocols != null && extProtocols.Count > 0)
				{
					OnEventTriggered(new ProtocolManagerEventArgs() { Type = ProtocolManagerEvents.ReadProtocolsDone });
				}
				else
				{
					OnEventTriggered(new ProtocolManagerEventArgs() { Type = ProtocolManagerEvents.ReadProtocolsDoneZero });
				}

				return ptags;
			}

		}

		/// <summary>
		/// Get the Protocol names and their tags
		/// </summary>
		/// <returns></returns>
		public List<TagInfo> GetAllProtocols()
		{
			// Same sequence as the thumb drive read, for the internal protocol folder, without the
			// drive check.
			lock (this.lockToken)
			{
				State = ProtocolManagerState.Reading;
				OnEventTriggered(new ProtocolManagerEventArgs() { Type = ProtocolManagerEvents.ReadingProtocols });

				System.Threading.Thread.Sleep(1000);

				Refresh();
				List<TagInfo> ptags = BuildProtocolTags(this.protocols);

				State = ProtocolManagerState.Ready;
				if (protocols != null && protocols.Count > 0)
				{
					OnEventTriggered(new ProtocolManagerEventArgs() { Type = ProtocolManagerEvents.ReadProtocolsDone });
				}
				else
				{
					OnEventTriggered(new ProtocolManagerEventArgs() { Type = ProtocolManagerEvents.ReadProtocolsDoneZero });
				}

				return ptags;
			}

		}

		/// <summary>
		/// Returns null for a null or empty path and throws when the file is missing or cannot be
		/// parsed. Only the extension and the folder are added to the path given, so "Cycle1"
		/// becomes "Cycle1" plus the protocol extension before a folder is chosen.
		/// </summary>
		public Protocol LoadProtocol(string path, bool IsAbsoluted=false)
		{
			Protocol ret = null;
			try
			{
				if (null == path || path.Length <= 0)
				{
					return ret;
				}
				// The extension is appended only when there is none, so a name like "a.b" keeps
				// ".b".
				if (Path.GetExtension(path) == string.Empty)
				{
					path += FolderManager.ProtocolFileExtenson;
				}
				// A relative path is resolved against the thermal protocol folder of the external
				// or internal scripts, picked by ActiveScriptsMode, unless the
				// preinstalled-protocols setting is on, in which case ProtocolPath is used.
				if (!IsAbsoluted && !Path.IsPathRooted(path))
				{
					if (!this.context.SwSettings.WithPreInstalledThermalProtocols)
					{
						if (this.context.ActiveScriptsMode == ActiveScriptsSource.External)
						{
							path = Path.Combine(FolderManager.ExternalScriptThermalProtocol, path);
						}
						else
						{
							path = Path.Combine(FolderManager.ScriptThermalProtocol, path);
						}
					}
					else
					{
						path = Path.Combine(FolderManager.ProtocolPath, path);
					}
				}
				// Scripts name protocols with backslashes; this system's separator is used.
				path = path.Replace('\\', Path.DirectorySeparatorChar);
				if (!File.Exists(path))
				{
					throw new Exception(string.Format("Protocol file {0} not found", path));
				}

				//prepare protocol
				ret = new Protocol();
				ret.Filename = path;
				ret.Name = Path.GetFileNameWithoutExtension(path);
				ret.CreatedDateTime = File.GetCreationTime(path);
				ret.ModifiedDateTime = File.GetLastWriteTime(path);
				ProtocolModelTemplate model = ProtocolModelTemplate.ReadFromFile(path);
				if (model == null)
				{
					throw new System.FormatException("Unable to parse protocol model template format");
				}

				// HoldingTemperature is null whenever the file says not to hold, whatever
				// temperature value it stores.
				if (model.HoldTemperature)
				{
					ret.HoldingTemperature = (decimal)model.HoldingTemperature;
				}
				else
				{
					ret.HoldingTemperature = null;
				}
				ret.TechSupportOnly = model.TechSupportOnly;
				ret.Description = model.Description;
				if (model.Tags != null)
				{
					ret.Tags.AddRange(model.Tags);
				}
				if (model.SubTags != null)
				{
					ret.SubTags.AddRange(model.SubTags);
				}
				// Each slice gets its own best-matching ramp rate, while the protocol rate is the
				// integer average of the raw slice rates. Example: rates 10, 5 and 4 sum to 19,
				// and 19 / 3 = 6, so FindBestRampRate(6) is used. With no slices, RampRate is left
				// unset.
				int rampRateSum = 0;
				int sliceRampRateSum = 0;
				foreach (ProtocolSegmentTemplate seg in model.Segments)
				{
					ProtocolSegmentInfo pseg = new ProtocolSegmentInfo();
					pseg.Name = seg.Name;
					pseg.Repeats = seg.Repeat;

					foreach (ProtocolSliceTemplate sl in seg.Slices)
					{
						ProtocolSliceInfo psl = new ProtocolSliceInfo();
						psl.Name = sl.Name;
						psl.Duration = sl.Duration;
						psl.Temperature = sl.Temperature;
						psl.RampRate = this.context.FindBestRampRate(sl.RampRate);
						++sliceRampRateSum;
						rampRateSum += sl.RampRate;

						pseg.Slices.Add(psl);
					}

					ret.Segments.Add(pseg);
				}
				if (sliceRampRateSum > 0)
				{
					rampRateSum /= sliceRampRateSum;
					ret.RampRate = this.context.FindBestRampRate(rampRateSum);

					//ready to update the template model for a fix
					foreach (ProtocolSegmentTemplate seg in model.Segments)
					{
						foreach (ProtocolSliceTemplate sl in seg.Slices)
						{
							sl.RampRate = ret.RampRate.StoredRampRate;
						}
					}
				}
			}
			catch (Exception)
			{
				throw;
			}

			return ret;
		}

		/// <summary>
		/// Requires CurrentSynSteps to be non-null. The method sets CopyingAll and then raises an
		/// event only when an active step with a source file exists: CopyAllProtocolsNext to go on,
		/// or RequireConfirmation to ask first.
		/// </summary>
		public void StartSynchronize(ListItemMode mode)
		{		
			lock (this.readLock)
			{
				this.State = ProtocolManagerState.CopyingAll;

				List<ItemFileSyncStep> steps = CurrentSynSteps;
				if (steps.Count > 0 && activeSynStep != null && activeSynStep.SourceFileName != null)
				{
					// Confirmation is asked only when the step would overwrite a file and the user
					// has not chosen to stop being asked.
					this.AskForSynOverwrite = activeSynStep.WillOverwrite && !this.DoNotAskAgain;

					if (!this.AskForSynOverwrite)
					{
						OnEventTriggered(new ProtocolManagerEventArgs() { Type = ProtocolManagerEvents.CopyAllProtocolsNext });
					}
					else
					{
						OnEventTriggered(new ProtocolManagerEventArgs() { Type = ProtocolManagerEvents.RequireConfirmation });
					}
				}
			}
		}
		/// <summary>
		/// copy a step
		/// </summary>
		/// <param name="mode"></param>
		public void ExecuteScriptSynStep(ListItemMode mode)
		{
			// Assumes ActiveSynStep is CurrentSynSteps[0]. It copies that step's file, removes the
			// head of the queue, then either activates the next step or switches to Updating with
			// UpdateAllProtocols. A step with no source file is removed without being counted.
			lock (this.readLock)
			{
				try
				{
					if (activeSynStep != null)
					{
						if (activeSynStep.SourceFileName != null)
						{
							// The count rises before the copy, so a copy that fails is still
							// counted. The failed step stays at the head of the queue because
							// RemoveAt is not reached.
							totalProtocols++;
							CopyProtocolFile(activeSynStep.SourceFileName, mode);
						}
						System.Threading.Thread.Sleep(500);
					}

					//delink
					this.CurrentSynSteps.RemoveAt(0);
					//start next if any
					if (this.CurrentSynSteps.Count > 0)
					{
						this.ActiveSynStep = this.CurrentSynSteps[0];
						OnEventTriggered(new ProtocolManagerEventArgs() { Type = ProtocolManagerEvents.CopyAllProtocolsNextDone });
					}
					else
					{
						this.ActiveSynStep = null;

						this.State = ProtocolManagerState.Updating;
						OnEventTriggered(new ProtocolManagerEventArgs() { Type = ProtocolManagerEvents.UpdateAllProtocols });
					}


				}
				catch (Exception ex)
				{
					LastError = ex.Message;
					State = ProtocolManagerState.IOError;
					Gen2Container.CurrentLog.Write(LastError, "Error");

					OnEventTriggered(new ProtocolManagerEventArgs() { Type = ProtocolManagerEvents.ProtocolIOError });
				}
			}
		}

		/// <summary>
		/// Runs outside readLock. Completed and cancelled both end in Updating, and cancel also
		/// drops the remaining steps. Otherwise the head of the queue becomes active without being
		/// removed, so at least one step must remain.
		/// </summary>
		public void GoNextSyn(bool isCompleted, bool isCanceled, ListItemMode mode)
		{
			ActiveSynStep = null;

			if (isCompleted)
			{
				this.State = ProtocolManagerState.Updating;
				OnEventTriggered(new ProtocolManagerEventArgs() { Type = ProtocolManagerEvents.UpdateAllProtocols });
			}
			else if (isCanceled)
			{
				this.State = ProtocolManagerState.Updating;
				this.currentSynSteps.Clear();
				this.activeSynStep = null;
				OnEventTriggered(new ProtocolManagerEventArgs() { Type = ProtocolManagerEvents.UpdateAllProtocols });
			}
			else
			{
				ActiveSynStep = CurrentSynSteps[0];
				OnEventTriggered(new ProtocolManagerEventArgs() { Type = ProtocolManagerEvents.CopyAllProtocolsNextDone });
			}
		}
		/// <summary>
		/// refresh the current protocol list
		/// </summary>
		/// <param name="mode"></param>
		public void RefreshAllProtocols(ListItemMode mode)
		{
			// When nothing was copied, the reload is skipped and CopyAllProtocolsDone follows
			// after 200 ms. Otherwise the list matching mode is reloaded.
			lock (this.readLock)
			{
				if (totalProtocols == 0)
				{
					System.Threading.Thread.Sleep(200);

					this.State = ProtocolManagerState.Ready;
					OnEventTriggered(new ProtocolManagerEventArgs() { Type = ProtocolManagerEvents.CopyAllProtocolsDone });
					return;
				}

				try
				{
					this.operationMode = ProtocolOperationMode.Refresh;
					if (mode == ListItemMode.External)
					{
						RefreshExternal();
					}
					else
					{
						Refresh();
					}
				}
				catch (Exception ex)
				{
					LastError = ex.Message;
					State = ProtocolManagerState.IOError;
					Gen2Container.CurrentLog.Write(LastError, "Error");

					OnEventTriggered(new ProtocolManagerEventArgs() { Type = ProtocolManagerEvents.ProtocolIOError });
				}

				this.State = ProtocolManagerState.Ready;
				OnEventTriggered(new ProtocolManagerEventArgs() { Type = ProtocolManagerEvents.CopyAllProtocolsDone });
			}
		}

		#endregion

		#region view protocol

		/// <summary>
		/// Builds a full-size, read-only view of 880 by 200. Refresh runs after all the properties
		/// are set so the control draws with them.
		/// </summary>
		public ProtocolControl CreateProtocolRunningView(Protocol protocol)
		{
			ProtocolControl port = new ProtocolControl();

			port.CurrentProtocol = protocol;
			port.IsThumbnail = false;
			port.IsEditMode = false;
			port.IsFixSliceWidth = false;

			port.Height = 200.0;
			port.Width = 880;

			port.Refresh();



			return port;
		}
		#endregion

		#region protocol models
		/// <summary>
		/// Reverse of LoadProtocol. Every slice is written with WaitToReachTemp on, capture off,
		/// capture mode Undefined, and the protocol-level ramp rate (10 when there is none), so
		/// individual slice ramp rates are not written. When there is no hold, a holding
		/// temperature of 0 is written.
		/// </summary>
		public static ProtocolModelTemplate Translate(Protocol p)
		{
			ProtocolInfo model = p;
			if (model == null)
			{
				// A null protocol yields an empty template.
				return new ProtocolModelTemplate();
			}

			ProtocolModelTemplate modelTemplate = new ProtocolModelTemplate();

			modelTemplate.Name = model.Name;
			modelTemplate.TechSupportOnly = model.TechSupportOnly;
			modelTemplate.Description = model.Description;
			modelTemplate.HoldTemperature = p.HoldingTemperature.HasValue;
			modelTemplate.Tags.AddRange(p.Tags);
			modelTemplate.SubTags.AddRange(p.SubTags);
			if (modelTemplate.HoldTemperature)
			{
				modelTemplate.HoldingTemperature = (double)p.HoldingTemperature.Value;
			}
			else
			{
				modelTemplate.HoldingTemperature = 0;
			}
			foreach (ProtocolSegmentInfo seg in model.Segments)
			{
				ProtocolSegmentTemplate segmentTemplate = new ProtocolSegmentTemplate();

				segmentTemplate.Name = seg.Name;
				segmentTemplate.Repeat = seg.Repeats;

				foreach (ProtocolSliceInfo slice in seg.Slices)
				{
					ProtocolSliceTemplate sliceTemplate = new ProtocolSliceTemplate();

					sliceTemplate.Name = slice.Name;
					sliceTemplate.Duration = slice.Duration;
					sliceTemplate.Temperature = slice.Temperature;
					sliceTemplate.WaitToReachTemp = true;
					sliceTemplate.ImageCaptureMode = Pelmemex.VelnoRia.DataModel.Protocol.eCaptureMode.Undefined;
					sliceTemplate.CaptureImage = false;
					sliceTemplate.RampRate = (model.RampRate != null) ? model.RampRate.StoredRampRate : 10;

					segmentTemplate.Slices.Add(sliceTemplate);
				}

				modelTemplate.Segments.Add(segmentTemplate);
			}

			return modelTemplate;
		}

		/// <summary>
		/// Matches only on the file name, ignoring the folder, trimmed and compared
		/// case-insensitively, and returns the first match in files or null. pi.Filename must not
		/// be null.
		/// </summary>
		public string FindProtocol(string[] files, ProtocolInfo pi)
		{
			if (null == files)
			{
				return null;
			}

			foreach (string src in files)
			{
				if (0 == string.Compare(Path.GetFileName(pi.Filename).Trim(), Path.GetFileName(src).Trim(), true))
				{
					return src;
				}
			}

			return null;
		}


		/// <summary>
		///  Delete a protocol
		/// </summary>
		/// <param name="protocol"></param>
		public void DeleteProtocol(Protocol protocol)
		{
			// Only protocols in the internal list are deleted. The file attributes are reset to
			// Normal first because File.Delete refuses read-only files.
			if (this.protocols.Contains(protocol))
			{
				this.protocols.Remove(protocol);
				File.SetAttributes(protocol.Filename, FileAttributes.Normal);
				File.Delete(protocol.Filename);
			}
		}

		/// <summary>
		/// Delete current protocol
		/// </summary>
		/// <param name="mode"></param>
		public void RemoveProtocol(ListItemMode mode)
		{
			// Deletes the file of CurrentProtocol, then lets the context rebuild its protocol
			// lists; this does not remove the entry from Protocols. Any failure, including a null
			// CurrentProtocol, is reported as ProtocolIOError.
			try
			{
				this.State = ProtocolManagerState.Deleting;
				OnEventTriggered(new ProtocolManagerEventArgs() { Type = ProtocolManagerEvents.DeletingProtocol });

				System.Threading.Thread.Sleep(500);
				DeleteCurrentProtocol();

				this.context.UpdateAllProtocols(true);

				this.State = ProtocolManagerState.Ready;
				OnEventTriggered(new ProtocolManagerEventArgs() { Type = ProtocolManagerEvents.DeleteProtocolDone });
			}
			catch (Exception ex)
			{
				LastError = ex.Message;
				State = ProtocolManagerState.IOError;
				Gen2Container.CurrentLog.Write(LastError, "Error");

				OnEventTriggered(new ProtocolManagerEventArgs() { Type = ProtocolManagerEvents.ProtocolIOError });
			}
		}
		public void DeleteCurrentProtocol()
		{
			string fileName = this.currentProtocol.Filename;
			// A file that is already gone is skipped without error.
			if (File.Exists(fileName))
			{
				File.SetAttributes(fileName, FileAttributes.Normal);
				File.Delete(fileName);
			}
		}

		/// <summary>
		/// Rename the protocol
		/// </summary>
		/// <param name="protocol"></param>
		/// <param name="newName"></param>
		public void RenameProtocol(Protocol protocol, string newName)
		{
			// The new file always goes into ProtocolPath and keeps the old extension. If File.Move
			// throws, for example because the target exists, Name has already changed while
			// Filename still holds the old path.
			protocol.Name = newName;
			string ext = Path.GetExtension(protocol.Filename);
			string fpath = Path.Combine(FolderManager.ProtocolPath, newName + ext);
			
			File.Move(protocol.Filename, fpath);
			protocol.Filename = fpath;
		}

		/// <summary>
		/// Duplicate the protocol
		/// </summary>
		/// <param name="protocol"></param>
		/// <param name="newName"></param>
		/// <returns></returns>
		public Protocol DuplicateProtocol(Protocol protocol, string newName)
		{
			// The duplicate is written from the clone through Translate, not copied byte for byte,
			// and is added to the internal list even when the source was external.
			Protocol clonedProtocol = protocol.Clone();
			// Name and Filename change here; the file written is the clone's new Filename.
			clonedProtocol.Name = newName;
			clonedProtocol.Filename = Path.Combine(FolderManager.ProtocolPath, newName + Path.GetExtension(protocol.Filename));
		    SaveProtocol(clonedProtocol);
			this.protocols.Add(clonedProtocol);

			return clonedProtocol;
		}

		/// <summary>
		/// Finishing up modification session
		/// </summary>
		public void ModifyProtocol()
		{
			// Changes only State and events, with a 500 ms pause; no file is touched.
			try
			{
				this.State = ProtocolManagerState.Modifying;
				OnEventTriggered(new ProtocolManagerEventArgs() { Type = ProtocolManagerEvents.ModifyingProtocol });

				System.Threading.Thread.Sleep(500);

				this.State = ProtocolManagerState.Ready;
				OnEventTriggered(new ProtocolManagerEventArgs() { Type = ProtocolManagerEvents.ModifyingProtocolDone });
			}
			catch (Exception ex)
			{
				LastError = ex.Message;
				State = ProtocolManagerState.IOError;
				Gen2Container.CurrentLog.Write(LastError, "Error");

				OnEventTriggered(new ProtocolManagerEventArgs() { Type = ProtocolManagerEvents.ProtocolIOError});
			}
		}

		/// <summary>
		/// Save the current protocol
		/// </summary>
		public void SaveProtocol()
		{
			// Writes CurrentProtocol to its own Filename, then lets the context rebuild its
			// protocol lists.
			try
			{
				this.State = ProtocolManagerState.Saving;
				OnEventTriggered(new ProtocolManagerEventArgs() { Type = ProtocolManagerEvents.SaveingProtocol });

				System.Threading.Thread.Sleep(500);
				SaveProtocol(currentProtocol);
				context.UpdateAllProtocols(true);

				this.State = ProtocolManagerState.Ready;
				OnEventTriggered(new ProtocolManagerEventArgs() { Type = ProtocolManagerEvents.SaveingProtocolDone });
			}
			catch (Exception ex)
			{
				LastError = ex.Message;
				State = ProtocolManagerState.IOError;
				Gen2Container.CurrentLog.Write(LastError, "Error");

				OnEventTriggered(new ProtocolManagerEventArgs() { Type = ProtocolManagerEvents.ProtocolIOError });
			}
		}

		/// <summary>
		/// Overwrites protocol.Filename with the translated template.
		/// </summary>
		public void SaveProtocol(Protocol protocol)
		{
			ProtocolModelTemplate modelTemplate = Translate(protocol);
			modelTemplate.SaveToFile(protocol.Filename);
		}

		/// <summary>
		/// The new file is written before the old one is deleted, so a failed write leaves the old
		/// file in place. Example: renaming "Run1" to "run1" deletes nothing, since on a
		/// case-insensitive file system the old path is the file just written.
		/// </summary>
		public void SaveProtocol(Protocol protocol, String oldName, String newName)
		{
			protocol.Name = newName;
			protocol.Filename = Path.Combine(FolderManager.ProtocolPath, newName + FolderManager.ProtocolFileExtenson);

			ProtocolModelTemplate modelTemplate = Translate(protocol);
			modelTemplate.SaveToFile(protocol.Filename);

			if (!string.Equals(newName, oldName, StringComparison.OrdinalIgnoreCase))
			{
				string oldProtocolFileName = Path.Combine(FolderManager.ProtocolPath, oldName + FolderManager.ProtocolFileExtenson);
				if (File.Exists(oldProtocolFileName))
				{
					File.SetAttributes(oldProtocolFileName, FileAttributes.Normal);
					File.Delete(oldProtocolFileName);
				}
			}
		}

		/// <summary>
		/// Writes the given template as it is, without Translate, into ProtocolPath under name plus
		/// the protocol extension.
		/// </summary>
		public void SaveProtocol(Pelmemex.VelnoRia.DataModel.Protocol.Templates.ProtocolModelTemplate model, String name)
		{
			model.SaveToFile(Path.Combine(FolderManager.ProtocolPath, name + FolderManager.ProtocolFileExtenson));
		}

		/// <summary>
		/// Copies the file under its own name into ExternalProtocol, creating that folder when
		/// needed, or into ProtocolPath, which must already exist. An existing target is reset to
		/// Normal first because File.Copy cannot overwrite a read-only file.
		/// </summary>
		public void CopyProtocolFile(string FullSourceFilePath, ListItemMode mode)
		{
			try
			{
		
				if (mode == ListItemMode.External && !Directory.Exists(FolderManager.ExternalProtocol))
				{
					Directory.CreateDirectory(FolderManager.ExternalProtocol);
				}

				string oldext = Path.GetExtension(FullSourceFilePath);
				string fileName = Path.GetFileName(FullSourceFilePath);


				string fn = null;
				if (mode == ListItemMode.External)
				{
					fn = Path.Combine(FolderManager.ExternalProtocol, fileName);
				}
				else
				{
					fn = Path.Combine(FolderManager.ProtocolPath, fileName);
				}


				if (File.Exists(fn))
				{
					File.SetAttributes(fn, FileAttributes.Normal);
				}

				File.Copy(FullSourceFilePath, fn, true);

			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Builds the target name from protocol.Name plus the extension of Filename, and returns
		/// false when the thumb drive protocol folder does not exist.
		/// </summary>
		public bool WillOverwriteOnThumbdrive(Protocol protocol)
		{
			if (!Directory.Exists(FolderManager.ExternalProtocol))
			{
				return false;
			}
			string oldext = Path.GetExtension(protocol.Filename);
			string fn = Path.Combine(FolderManager.ExternalProtocol, protocol.Name + oldext);
			return File.Exists(fn);
		}
		#endregion

	}
}
