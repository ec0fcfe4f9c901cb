/*
 * Keeps an in-memory catalog of IronPython scripts from a configurable storage and from a thumb
 * drive, and validates each one by running it in one shared script scope, calling its info()
 * function, linking the common scripts it names and checking its required files. The read methods
 * filter that catalog by user type, barcode prefix and MAC address, then group the result into
 * tags whose first entry always holds every match. A step-by-step copy between local and drive
 * storage is also driven from here. The caller sets CurrentSynSteps and ActiveSynStep, calls
 * StartSynchronize, then ExecuteScriptSynStep or GoNextSyn for each step as the events report
 * progress, and finishes with RefreshAllScripts. The State property and the EventTriggered event
 * report every phase, lockToken serialises the catalog reads and readLock serialises the copy
 * steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Gen2Core;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using IronPython.Hosting;
using System.IO;
using System.Windows;

namespace Gen2Controller
{
    /// <summary>
    /// Loads, validates and synchronizes scripts from local and external storage.
    /// </summary>
    public class ScriptManager
    {
        /// <summary>
        /// The engine compiles every script, and a single scope is reused for all validations, so
        /// names defined by one script or common script stay visible to the scripts validated after
        /// it.
        /// </summary>
        private ScriptEngine engine;
        private ScriptScope scope;
        private IScriptStorage storage;

        /// <summary>
        /// Raised synchronously on the calling thread whenever a read, delete or copy phase starts,
        /// ends or fails; ScriptManagerEventArgs.Type says which.
        /// </summary>
        public event EventHandler<ScriptManagerEventArgs> EventTriggered;
        protected void OnEventTriggered(ScriptManagerEventArgs args)
        {
            if (EventTriggered != null) EventTriggered(this, args);
        }
        /// <summary>
        /// Lets a caller raise the event with a sender other than this manager.
        /// </summary>
        protected void OnEventTriggered(object sender, ScriptManagerEventArgs args)
        {
            if (EventTriggered != null) EventTriggered(sender, args);
        }
        /// <summary>
        /// Written by the read, delete and copy methods. After an error it stays IOError until a
        /// later operation sets it again.
        /// </summary>
        private ScriptManagerState state;

        public ScriptManagerState State
        {
            get { return state; }
            set { state = value; }
        }

        private ScriptInformation currentScriptInfo;

        public ScriptInformation CurrentScriptInfo
        {
            get { return currentScriptInfo; }
            set { currentScriptInfo = value; }
        }

        private ScriptOperationMode operationMode;

        public ScriptOperationMode OperationMode
        {
            get { return operationMode; }
            set { operationMode = value; }
        }

        /// <summary>
        /// Assigning a storage immediately runs Refresh, which re-executes every script it holds.
        /// </summary>
        public IScriptStorage Storage
        {
            get
            {
                return storage;
            }
            set
            {
                this.storage = value;
                Refresh();
            }
        }
        /// <summary>
        /// Rebuilt by Refresh. Each entry is a ScriptInformation already passed through
        /// ExecuteInfo, so IsValid and LoadException are set.
        /// </summary>
        private IObservableCollectionEx<ScriptInformation> scripts = new ObservableCollectionEx<ScriptInformation>();
        public IObservableCollectionEx<ScriptInformation> Scripts
        {
            get
            {
                // The catalog is reloaded lazily when it is empty or the storage reports a change.
                // With an empty storage the list stays empty, so every read reloads it again.
                if (scripts.Count == 0 || (storage != null && storage.HasChanged))
                {
                    Refresh();
                }
                return scripts;
            }
        }
        /// <summary>
        /// Filled by RefreshExternal from the drive storage: the drive's scripts and, separately,
        /// its common (library) scripts.
        /// </summary>
        private IObservableCollectionEx<ScriptInformation> externalScriptsInfo = new ObservableCollectionEx<ScriptInformation>();
        private IObservableCollectionEx<ScriptInformation> externalCommonScriptsInfo = new ObservableCollectionEx<ScriptInformation>();
        /// <summary>
        /// Serialises GetActiveScripts, GetAllScripts, GetExternalAllScripts and
        /// GetExternalAllProjects, so two reads never rebuild and filter the catalogs at the same
        /// time.
        /// </summary>
        private object lockToken = new object();
        /// <summary>
        /// Returns an empty list for null or empty input. Otherwise the first tag ("All", or "All
        /// USB" for drive scripts) holds every script. It is followed by one tag per distinct tag
        /// name, with names compared case-insensitively and the first spelling kept. Example:
        /// script A tagged "Fast" and script B tagged "fast" give the tags All[A,B] and Fast[A,B].
        /// </summary>
        private List<ScriptTagInfo> BuildScriptTags(IObservableCollectionEx<ScriptInformation> infos, bool IsExternal = false)
        {
            List<ScriptTagInfo> tags = new List<ScriptTagInfo>();
            if (infos != null && infos.Count > 0)
            {
                ScriptTagInfo tag = new ScriptTagInfo { Name = IsExternal ? "All USB" : "All" };
                foreach (ScriptInformation info in infos)
                {
                    tag.Scripts.Add(info);
                }
                tags.Add(tag);
                List<String> tagNames = new List<string>();
                foreach (ScriptInformation info in infos)
                {
                    foreach (String tagName in info.Script.Tags)
                    {
                        // Find returns null for a string list when nothing matches, so a name is
                        // added only when no case-insensitive equal is already present.
                        if (tagNames.Find(s => (string.Compare(s, tagName, true) == 0)) == null)
                        {
                            tagNames.Add(tagName);
                        }
                    }
                }
                foreach (String tagName in tagNames)
                {
                    tag = new ScriptTagInfo();
                    tag.Name = tagName;
                    tags.Add(tag);
                    foreach (ScriptInformation info in infos)
                    {
                        // Find stops at the first match, so a script tagged both "Fast" and "FAST"
                        // is added to the tag only once.
                        if(info.Script.Tags.Find(s=>(string.Compare(s, tagName, true)==0))!=null)
                        {
                            tag.Scripts.Add(info);
                        }
                    }

                }
            }
            return tags;
        }

        /// <summary>
        /// Projects get a single grouping tag, "All" or "All Apps", holding every project; null or
        /// empty input gives an empty list.
        /// </summary>
        private List<ProjectTagInfo> BuildProjectTags(IObservableCollectionEx<ProjectInfo> infos, bool IsExternal = false)
        {
            List<ProjectTagInfo> tags = new List<ProjectTagInfo>();
            if (infos != null && infos.Count > 0)
            {
                ProjectTagInfo tag = new ProjectTagInfo { Name = IsExternal ? "All Apps" : "All" };
                foreach (ProjectInfo info in infos)
                {
                    tag.Projects.Add(info);
                }
                tags.Add(tag);
            }
            return tags;
        }


        /// <summary>
        /// Returns the local scripts this user may run for a chip barcode and a controller MAC, as
        /// tags from BuildScriptTags. Common (library) scripts are not added here. The method
        /// brackets the work with Reading and Ready, and reports ReadScriptsDoneZero when nothing
        /// matched.
        /// </summary>
        public List<ScriptTagInfo> GetActiveScripts(User user, String barcode, String macAddress)
        {
            lock (lockToken)
            {
                State = ScriptManagerState.Reading;
                OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.ReadingScripts });
                IObservableCollectionEx<ScriptInformation> FiltedScripts = new ObservableCollectionEx<ScriptInformation>();
                // Reading Scripts may trigger a full Refresh; ToArray takes a snapshot so the loop
                // does not walk the live collection.
                foreach (ScriptInformation si in this.Scripts.ToArray())
                {
                    // The prefix test applies only when a barcode is given and the script lists
                    // prefixes; it is case-sensitive. Example: barcode "AB123" passes prefixes
                    // ["XY","AB"] and fails ["ab"].
                    if (!String.IsNullOrWhiteSpace(barcode) && si.Script.BarcodePrefixes.Count != 0)
                    {
                        if (si.Script.BarcodePrefixes.FirstOrDefault(s => { return barcode.StartsWith(s); }) == null)
                            continue;
                    }
                    // A script that lists MACs is shown only on a controller whose MAC equals one
                    // of them, ignoring case; an empty or null MAC list means any controller.
                    if (si.Script.Macs != null && si.Script.Macs.Count != 0)
                    {
                        if (si.Script.Macs.FirstOrDefault(s => { return String.Compare(macAddress, s, true) == 0; }) == null)
                            continue;
                    }
                    {
                        // Normal and SpecialTest scripts must have validated. A Full user gets
                        // every script that passed the barcode and MAC tests, whatever its type or
                        // validity.
                        if (((si.Script.Type == ScriptType.Normal || si.Script.Type == ScriptType.SpecialTest) && si.IsValid) || user.Type == UserTypes.Full)
                        {
                            FiltedScripts.Add(si);
                        }
                    }
                }
                var scriptTags = BuildScriptTags(FiltedScripts);
                State = ScriptManagerState.Ready;
                if (FiltedScripts != null && FiltedScripts.Count > 0)
                {
                    OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.ReadScriptsDone });
                }
                else
                {
                    OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.ReadScriptsDoneZero });
                }
                return scriptTags;
            }
        }

        /// <summary>
        /// Local common scripts, wrapped as libraries and marked valid without being executed.
        /// RefreshExternal and GetExternalAllProjects also offer them to drive scripts.
        /// </summary>
        private IObservableCollectionEx<ScriptInformation> commonScripts = new ObservableCollectionEx<ScriptInformation>();

        /// <summary>
        /// The scope may be null; ExecuteInfo then creates one from the engine on first use.
        /// </summary>
        public ScriptManager(ScriptEngine scriptEngine, ScriptScope scriptScope)
        {
            this.engine = scriptEngine;
            this.scope = scriptScope;
        }
        public int TotalScripts { get { return totalScripts; } }
        /// <summary>
        /// Counts the script copies, not the file copies, done since CurrentSynSteps was last
        /// assigned. RefreshAllScripts skips reloading when it is zero.
        /// </summary>
        private int totalScripts;
        private List<ScriptSyncStep> currentSynSteps;

        public List<ScriptSyncStep> CurrentSynSteps
        {
            get { return currentSynSteps; }
            // Empties the previous list object itself before replacing it, so any other holder of
            // that list sees it cleared. It also resets the copy count.
            set
            {
                if (currentSynSteps != null)
                    currentSynSteps.Clear();
                currentSynSteps = value;
                totalScripts = 0;
            }
        }

        public IObservableCollectionEx<ScriptInformation> CommonScripts { get { return commonScripts; } }

        /// <summary>
        /// The step being offered or executed. ExecuteScriptSynStep treats it as the first entry of
        /// CurrentSynSteps.
        /// </summary>
        private ScriptSyncStep activeSynStep;

        public ScriptSyncStep ActiveSynStep
        {
            get { return activeSynStep; }
            set { activeSynStep = value; }
        }
        /// <summary>
        /// When set, StartSynchronize stops asking for confirmation before overwriting steps.
        /// </summary>
        public bool doNotAskAgain;

        public bool DoNotAskAgain
        {
            get { return doNotAskAgain; }
            set { doNotAskAgain = value; }
        }

        /// <summary>
        /// Recomputed by StartSynchronize for each active step; true means the UI must confirm
        /// before the copy goes ahead.
        /// </summary>
        public bool AskForSynOverwrite
        {
            get { return askForSynOverwrite; }
            set { askForSynOverwrite = value; }
        }
        private bool askForSynOverwrite = true;

        /// <summary>
        /// Chip types found during RefreshAllScripts whose barcode prefixes no known carrier
        /// covers; AddNewChipTypeSupport registers them.
        /// </summary>
        private List<ChipCarrierSetting> newChipTypes = new List<ChipCarrierSetting>();

        public List<ChipCarrierSetting> NewChipTypes
        {
            get { return newChipTypes; }
        }

        /// <summary>
        /// Message of the most recent exception caught by a delete, copy step or post-copy refresh;
        /// the same text is written to the log.
        /// </summary>
        public string LastError;
        /// <summary>
        /// Validates one script in place and returns it. It runs the content in the shared scope
        /// with "script" bound to the Script object, then calls the info() function the content
        /// must define. Each common script it names is linked, and executed unless already run.
        /// SelfTest type is assigned by name, and required files must exist. Any failure sets
        /// IsValid false and LoadException. A missing info() or an unknown common-script name
        /// (First throws) ends validation early.
        /// </summary>
        private ScriptInformation ExecuteInfo(ScriptInformation script, List<ScriptInformation> commonScripts, bool validatForExternal = false, List<Script> projectValidatedCommonScripts = null)
        {
            try
            {
                if (this.scope == null)
                {
                    this.scope = engine.CreateScope();
                }
                // The ReferenceID is passed as the source path, so it appears in Python error
                // locations.
                var scriptSource = engine.CreateScriptSourceFromString(script.Script.Content, script.Script.ReferenceID);
                this.scope.SetVariable("script", script.Script);
                // The scope is shared by all scripts: the last script's info() must not stand in
                // for a script that has none.
                this.scope.RemoveVariable("info");
                scriptSource.Execute(this.scope);
                // GetVariable throws when the script defined no info, which lands in the catch and
                // marks the script invalid.
                dynamic gen2getinfo = this.scope.GetVariable("info");
                gen2getinfo();
                // A full collection after every execution, repeated once pending finalizers have
                // run.
                GC.Collect();GC.WaitForPendingFinalizers();GC.Collect();

                if (commonScripts != null)
                {
                    foreach (var common in script.Script.CommonScriptNames)
                    {
                        // Common scripts are matched by name ignoring case; when a drive and a
                        // local library share a name, the one earlier in the list wins.
                        var item = commonScripts.First((x) => { return String.Compare(x.Script.Name, common, true) == 0; });
                        // validatedCommonScripts lives across the whole Refresh, so a local common
                        // script runs only once however many scripts use it.
                        if (!this.validatedCommonScripts.Contains(item.Script))
                        {
                            //parent project contain common script be validated
                            if (!validatForExternal || projectValidatedCommonScripts == null || !projectValidatedCommonScripts.Contains(item.Script))
                            {
                                // The common script runs in the same scope, so its definitions
                                // remain available to every later script and common script.
                                var commonSource = engine.CreateScriptSourceFromString(item.Script.Content);
                                commonSource.Execute(this.scope);
                                GC.Collect(); GC.WaitForPendingFinalizers(); GC.Collect();
                                // Drive libraries (IsExternal) are never cached in the
                                // manager-wide list. Within a project load they are tracked only
                                // in projectValidatedCommonScripts, which the caller shares across
                                // projects.
                                if (!item.IsExternal)
                                    this.validatedCommonScripts.Add(item.Script);
                                if (validatForExternal && projectValidatedCommonScripts != null)
                                    projectValidatedCommonScripts.Add(item.Script);
                            }
                        }
                        // The link is recorded even when execution was skipped, so every dependent
                        // script lists its common scripts.
                        script.Script.CommonScripts.Add(item.Script);
                    }
                }
                // Reached only when execution, info() and all common scripts succeeded; the file
                // check below may still reset it.
                script.IsValid = true;
            }
            catch (Exception ex)
            {
                script.LoadException = ex;
                script.IsValid = false;
                {
                    return script;
                }
            }
            // Exact, case-sensitive name match; only a script named self_test becomes a SelfTest.
            if (script.Script.Name == "self_test")
            {
                script.Script.Type = ScriptType.SelfTest;
            }
            //check file
            try
            {
                // Each required file must exist under the local thermal-protocol folder. For drive
                // validation it may instead exist under the drive's folder, when that folder is
                // known. Example: "p.csv" absent locally but present on the drive passes only when
                // validatForExternal is true. The first missing file stops the loop.
                foreach (var filename in script.Script.RequiredFiles)
                {
                    var file = Path.Combine(FolderManager.ScriptThermalProtocol, filename);
                                        String extFile = null;
                    if (FolderManager.ExternalScriptThermalProtocol != null)
                    {
                    	if(validatForExternal)
                    		extFile = Path.Combine(FolderManager.ExternalScriptThermalProtocol, filename);
                    }
                    if (!File.Exists(file))
                    {
                        if(extFile == null || !File.Exists(extFile))
                        {
                            script.LoadException = new Exception("Required File Missed");
                            script.IsValid = false;
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception while resolving or probing a path marks the script invalid, with
                // the message appended.
                script.LoadException = new Exception("Required File Missed:"+e.Message);
                script.IsValid = false;
                {
                    return script;
                }

            }
            return script;
        }
        /// <summary>
        /// Common scripts already executed into the shared scope during the current Refresh;
        /// cleared at its start.
        /// </summary>
        private List<Script> validatedCommonScripts = new List<Script>();
        /// <summary>
        /// Rebuilds the local catalog from the storage. It clears the catalog and the
        /// validated-common cache, wraps each common script, then validates every script through
        /// ExecuteInfo in the order the storage returns them. Refreshed is raised even when the
        /// storage is null, in which case the catalogs are left empty.
        /// </summary>
        public void Refresh()
        {
            try
            {
                scripts.Clear();
                commonScripts.Clear();
                validatedCommonScripts.Clear();
                if (storage != null)
                {
                    List<Script> common = storage.GetCommonScripts();
                    List<ScriptInformation> infoCommon = new List<ScriptInformation>();
                    foreach (var com in common)
                    {
                        // Two wrappers share the same Script object: one is published through
                        // CommonScripts, the other is handed to ExecuteInfo. The validated cache
                        // keys on the Script, so both see the same state.
                        commonScripts.Add(new ScriptInformation(com) { IsLibrary = true, IsValid = true });
                        infoCommon.Add(new ScriptInformation(com) { IsLibrary = true, IsValid = true });
                    }
                    storage.GetScripts().ForEach(script =>
                    {
                        scripts.Add(ExecuteInfo(new ScriptInformation(script), infoCommon));
                    });
                    // The lists returned by the storage are emptied once validation is done.
                    if (common != null)
                    {
                        common.Clear();common = null;
                    }
                    if (infoCommon != null)
                    {
                        infoCommon.Clear();infoCommon = null;
                    }

                }
                if (Refreshed != null)
                    Refreshed(this, EventArgs.Empty);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public event EventHandler Refreshed;

        /// <summary>
        /// Rebuilds the drive catalogs from ExternalScriptStorage. Drive common scripts are listed
        /// first and the local CommonScripts are appended, so a drive script may use either. On a
        /// name clash the drive copy is chosen. Refreshed is raised only when refreshAfter is true.
        /// </summary>
        public void RefreshExternal(bool refreshAfter)
        {
            try
            {
                externalScriptsInfo.Clear();
                externalCommonScriptsInfo.Clear();
                var common = ExternalScriptStorage.GetCommonScripts();
                var infoCommon = new List<ScriptInformation>();
                if (common != null)
                {
                    foreach (var com in common)
                    {
                        externalCommonScriptsInfo.Add(new ScriptInformation(com) { IsLibrary = true, IsExternal = true, IsValid = true });
                        infoCommon.Add(new ScriptInformation(com) { IsLibrary = true, IsExternal = true, IsValid = true });
                    }
                }
                var scripts = ExternalScriptStorage.GetScripts();
                infoCommon.AddRange(this.CommonScripts);
                foreach (var script in scripts)
                {
                    var si = new ScriptInformation(script) { IsExternal = true };
                    // Drive validation enables the drive fallback for required files. No
                    // per-project list is passed, so a drive common script is executed again for
                    // every script that names it.
                    externalScriptsInfo.Add(ExecuteInfo(si, infoCommon, true));
                }
                if (common != null)
                {
                    common.Clear();common = null;
                }
                if (scripts != null)
                {
                    scripts.Clear();scripts = null;
                }
                if (infoCommon != null)
                {
                    infoCommon.Clear();infoCommon = null;
                }
                if (refreshAfter && Refreshed != null)
                    Refreshed(this, EventArgs.Empty);
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Reloads and validates the scripts of one drive project. Nothing changes when the project
        /// lists no script files. A missing file, or no scripts found, marks the project invalid
        /// with "Required script missed", yet the scripts that were found are still validated and
        /// added. Only a null result returns without adding anything.
        /// </summary>
        public void RefreshExternalProject(ProjectInfo project, List<ScriptInformation> commonScriptsNeededDuringValidation, List<Script> projectValidatedCommonScripts)
        {
            try
            {
                if (project.ScriptFiles == null || project.ScriptFiles.Count == 0)
                {
                    return;
                }
                project.Scripts.Clear();
                bool missed = false;
                // missed reports that at least one listed file could not be read.
                var scripts = ExternalScriptStorage.GetScriptsFromList(project.ScriptFiles, out missed);
                if (scripts == null || scripts.Count == 0 || missed)
                {
                    project.IsValid = false;
                    project.ProjectException = new Exception("Required script missed");
                    if (scripts == null)
                        return;
                }
                foreach (var script in scripts)
                {
                    var si = new ScriptInformation(script) { IsExternal = true };
                    // projectValidatedCommonScripts is owned by the caller; GetExternalAllProjects
                    // shares one list across all projects, so each drive common script runs once
                    // per load.
                    project.Scripts.Add(ExecuteInfo(si, commonScriptsNeededDuringValidation, true, projectValidatedCommonScripts));
                }
                if (scripts != null)
                {
                    scripts.Clear();scripts = null;
                }
            }
            catch (Exception)
            {

                throw;
            }
        }
        /// <summary>
        /// Deletes a script from the configured storage and drops it from the catalog. Deleting a
        /// library triggers a full Refresh, since other scripts were validated against it;
        /// otherwise only Refreshed is raised. A failure is logged, leaves State at IOError and
        /// raises ScriptIOError instead of throwing.
        /// </summary>
        public void RemoveScript(ScriptInformation si, ListItemMode mode)
        {
            try
            {
                this.State = ScriptManagerState.Deleting;
                OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.DeletingScript });

                this.storage.DeleteScript(si.Script);
                scripts.Remove(si);
                if (si.IsLibrary)
                {
                    Refresh();
                }
                else
                {

                    if (Refreshed != null)
                        Refreshed(this, EventArgs.Empty);
                }
                this.State = ScriptManagerState.Ready;
                OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.DeleteScriptDone });
            }
            catch (Exception e)
            {
                LastError = e.Message;
                State = ScriptManagerState.IOError;
                Gen2Container.CurrentLog.Write(LastError, "Error");
                OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.ScriptIOError });
            }
        }

        /// <summary>
        /// External mode copies the script into the configured storage, Normal mode copies it to
        /// the drive storage, and any other mode does nothing.
        /// </summary>
        void DoScriptCopy(ScriptInformation si, ListItemMode mode)
        {
            try
            {
                switch (mode)
                {
                    case ListItemMode.External:
                        this.storage.CopyScript(si);
                        break;
                    case ListItemMode.Normal:
                        ExternalScriptStorage.CopyScript(si);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception) { throw; }
        }
        /// <summary>
        /// Copies a file, given by its relative path, in the same direction rules as DoScriptCopy.
        /// </summary>
        void DoFileCopy(string relativeFilePath, ListItemMode mode)
        {
            try
            {
                switch (mode)
                {
                    case ListItemMode.External:
                        this.storage.CopyFile(relativeFilePath);
                        break;
                    case ListItemMode.Normal:
                        ExternalScriptStorage.CopyFile(relativeFilePath);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Returns null, with no events, when no thumb drive is found or its script folder is
        /// missing. Otherwise it reloads the drive catalogs and filters by barcode, then type and
        /// validity (Normal only, unless the user is Full), then MAC. With no barcode, drive common
        /// scripts named by a kept script are added. changeState false suppresses the state and
        /// events so a caller can wrap several reads in one cycle.
        /// </summary>
        public List<ScriptTagInfo> GetExternalAllScripts(User user, String macAddress, String barcode = null, bool changeState = true)
        {
            if (!FolderManager.SearchForThumbdrive())
            {
                return null;
            }
            if (!Directory.Exists(FolderManager.ExternalScript)) return null;
            lock (lockToken)
            {
                if (changeState)
                {
                    State = ScriptManagerState.Reading;
                    OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.ReadingScripts });
                }
                RefreshExternal(false);
                IObservableCollectionEx<ScriptInformation> FiltedScripts = new ObservableCollectionEx<ScriptInformation>();
                List<String> commonNames = new List<String>();
                foreach (ScriptInformation si in externalScriptsInfo.ToArray())
                {
                    if (!String.IsNullOrWhiteSpace(barcode) && si.Script.BarcodePrefixes.Count != 0)
                    {
                        if (si.Script.BarcodePrefixes.FirstOrDefault(s => { return barcode.StartsWith(s); }) == null)
                            continue;
                    }
                    // Unlike GetActiveScripts, only Normal scripts qualify here for non-Full
                    // users; SpecialTest scripts are left out.
                    if ((si.Script.Type == ScriptType.Normal && si.IsValid) || user.Type == UserTypes.Full)
                    {
                        if (si.Script.Macs != null && si.Script.Macs.Count != 0)
                        {
                            if (si.Script.Macs.FirstOrDefault(s => { return String.Compare(macAddress, s, true) == 0; }) == null)
                                continue;
                        }
                        FiltedScripts.Add(si);
                        // Collects every common-script name used by a kept script, without
                        // duplicates, for the library pass below.
                        foreach (String commonName in si.Script.CommonScriptNames)
                        {
                            if (!commonNames.Contains(commonName))
                                commonNames.Add(commonName);
                        }
                    }
                }
                // Libraries are listed only when browsing without a barcode.
                if (String.IsNullOrWhiteSpace(barcode))
                {
                    foreach (ScriptInformation commonScriptInfo in externalCommonScriptsInfo.ToArray())
                    {
                        // IsShown is reset on every pass: true for Full users and false for
                        // everyone else.
                        if (user.Type == UserTypes.Full)
                        {
                            commonScriptInfo.IsShown = true;
                        }
                        else
                        {
                            commonScriptInfo.IsShown = false;
                        }
                        if (commonScriptInfo.Script.Type == ScriptType.Normal || user.Type == UserTypes.Full)
                        {
                            // Exact, case-sensitive name match against the collected names.
                            if (commonNames.Contains(commonScriptInfo.Name))
                            {
                                FiltedScripts.Add(commonScriptInfo);
                            }
                        }
                    }
                }
                var scriptTags = BuildScriptTags(FiltedScripts, true);
                if (changeState)
                {
                    State = ScriptManagerState.Ready;
                    if (FiltedScripts != null && FiltedScripts.Count > 0)
                    {
                        OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.ReadScriptsDone });
                    }
                    else
                    {
                        OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.ReadExternalScriptsDoneZero });
                    }
                }
                return scriptTags;
            }
        }

        /// <summary>
        /// Local counterpart of GetExternalAllScripts without a barcode filter. It keeps the Normal
        /// valid scripts (any script for a Full user) that pass the MAC test, then adds the local
        /// libraries they reference and sets IsShown by user type.
        /// </summary>
        public List<ScriptTagInfo> GetAllScripts(User user, String macAddress)
        {
            lock (lockToken)
            {
                State = ScriptManagerState.Reading;
                OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.ReadingScripts });
                IObservableCollectionEx<ScriptInformation> FiltedScripts = new ObservableCollectionEx<ScriptInformation>();
                List<String> commonNames = new List<String>();
                foreach (ScriptInformation si in this.Scripts.ToArray())
                {
                    if ((si.Script.Type == ScriptType.Normal && si.IsValid) || user.Type == UserTypes.Full)
                    {
                        if (si.Script.Macs != null && si.Script.Macs.Count != 0)
                        {
                            if (si.Script.Macs.FirstOrDefault(s => { return String.Compare(macAddress, s, true) == 0; }) == null)
                                continue;
                        }
                        FiltedScripts.Add(si);
                        foreach (String commonName in si.Script.CommonScriptNames)
                        {
                            if (!commonNames.Contains(commonName))
                                commonNames.Add(commonName);
                        }
                    }
                }
                foreach (ScriptInformation commonScriptInfo in CommonScripts.ToArray())
                {
                    if (user.Type == UserTypes.Full)
                    {
                        commonScriptInfo.IsShown = true;
                    }
                    else
                    {
                        commonScriptInfo.IsShown = false;
                    }
                    if (commonScriptInfo.Script.Type == ScriptType.Normal || user.Type == UserTypes.Full)
                    {
                        if (commonNames.Contains(commonScriptInfo.Name))
                        {
                            FiltedScripts.Add(commonScriptInfo);
                        }
                    }
                }
                var scriptTags = BuildScriptTags(FiltedScripts);
                State = ScriptManagerState.Ready;
                if (FiltedScripts != null && FiltedScripts.Count > 0)
                {
                    OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.ReadScriptsDone });
                }
                else
                {
                    OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.ReadScriptsDoneZero });
                }
                return scriptTags;
            }
        }

        /// <summary>
        /// Loads every drive project and validates its scripts against drive common scripts first
        /// and local ones after. A single validated list is shared by all projects. Each project
        /// then checks itself against the MAC through ValidProject and is kept if valid or if the
        /// user has full control. Like the script reader, it returns null without events when there
        /// is no drive or script folder.
        /// </summary>
        public List<ProjectTagInfo> GetExternalAllProjects(User user, String macAddress, bool changeState = true)
        {
            if (!FolderManager.SearchForThumbdrive())
            {
                return null;
            }
            if (!Directory.Exists(FolderManager.ExternalScript)) return null;
            lock (lockToken)
            {
                if (changeState)
                {
                    State = ScriptManagerState.Reading;
                    OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.ReadingScripts });
                }
                var projects = ExternalScriptStorage.GetProjects();
                
                IObservableCollectionEx<ProjectInfo> FiltedProjects = new ObservableCollectionEx<ProjectInfo>();

                var commonScripts = ExternalScriptStorage.GetCommonScripts();
                // A local list deliberately separate from the manager-wide validated cache, so
                // drive libraries are tracked only for this load.
                var validatedCommonScripts = new List<Script>();
                var commonScriptsNeededDuringValidation = new List<ScriptInformation>();
                if (commonScripts != null)
                {
                    foreach (var com in commonScripts)
                    {
                        commonScriptsNeededDuringValidation.Add(new ScriptInformation(com) { IsLibrary = true, IsExternal = true, IsValid = true });
                    }
                }
                commonScriptsNeededDuringValidation.AddRange(this.CommonScripts);

                foreach (ProjectInfo project in projects)
                {
                    RefreshExternalProject(project, commonScriptsNeededDuringValidation, validatedCommonScripts);
                    project.ValidProject(macAddress);
                    if (project.IsValid || user.HasFullControl)
                    {
                        FiltedProjects.Add(project);
                    }
                }
                if (commonScripts != null)
                {
                    commonScripts.Clear();commonScripts = null;
                }
                if (commonScriptsNeededDuringValidation != null)
                {
                    commonScriptsNeededDuringValidation.Clear();commonScriptsNeededDuringValidation = null;
                }
                if (validatedCommonScripts != null)
                {
                    validatedCommonScripts.Clear();validatedCommonScripts = null;
                }
                
                // Only the single grouping tag is built, so the result has zero entries or one.
                var projectTags = BuildProjectTags(FiltedProjects, true);

                if (changeState)
                {
                    State = ScriptManagerState.Ready;
                    if (FiltedProjects != null && FiltedProjects.Count > 0)
                    {
                        OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.ReadProjectsDone });
                    }
                    else
                    {
                        OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.ReadProjectsDoneZero });
                    }
                }
                return projectTags;
            }
        }

        /// <summary>
        /// Reads drive scripts and projects under one Reading/Ready cycle and reports whether any
        /// drive script belongs to no project. With no projects, any script at all counts as
        /// orphaned. Otherwise each non-library script in the "All USB" tag is looked up by file
        /// name, ignoring case, across every project. Example: drive holds a.py and b.py and the
        /// only project lists a.py, so hasOrphanScript becomes true.
        /// </summary>
        public void GetExternalAllScriptsNProjects(User user, String macAddress,
            out List<ScriptTagInfo> Scripts, out List<ProjectTagInfo> Projects, out bool hasOrphanScript)
        {
            State = ScriptManagerState.Reading;
            OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.ReadingScripts });
            Scripts = GetExternalAllScripts(user, macAddress, null, false);
            Projects = GetExternalAllProjects(user, macAddress, false);
            hasOrphanScript = false;
            if (Projects == null || Projects.Count == 0)//if no project then check if there are orphan scripts
            {
                if (Scripts != null && Scripts.Count>0 && Scripts[0].Scripts.Count > 0)
                {
                    hasOrphanScript = true;
                }
            }
            if (!hasOrphanScript && Projects != null && Projects.Count > 0 && Projects[0].Projects.Count > 0 &&
                    Scripts != null && Scripts.Count > 0 && Scripts[0].Scripts.Count > 0)
            {
                // Index 0 is the grouping tag holding every script or project, so these loops see
                // the complete lists.
                foreach (var script in Scripts[0].Scripts)//orphan Project script
                {
                    // Libraries never count as orphans; they were added to the tag only because
                    // some script references them.
                    if (!script.IsLibrary)
                    {
                        var scriptFileName = Path.GetFileName(script.Script.StorageReference);
                        ScriptInformation sInfo = null;
                        foreach (var project in Projects[0].Projects)
                        {
                            sInfo = project.Scripts.FirstOrDefault(s => (string.Compare(Path.GetFileName(s.Script.StorageReference), scriptFileName, true) == 0));
                            if (sInfo != null)
                            {
                                break;
                            }
                        }
                        if (sInfo == null)
                        {
                            hasOrphanScript = true;
                            break;
                        }
                    }
                }
            }
            State = ScriptManagerState.Ready;
            // Done is reported when either list is non-empty; with no drive both are null and
            // DoneZero is raised.
            if ((Projects != null && Projects.Count > 0 && Projects[0].Projects.Count > 0) ||
                    (Scripts != null && Scripts.Count > 0 && Scripts[0].Scripts.Count > 0))
            {
                OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.ReadProjectsDone });
            }
            else
            {
                OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.ReadProjectsDoneZero });
            }
        }
        /// <summary>
        /// Returns the first path in files whose file name equals the script's storage file name,
        /// trimmed and ignoring case, or null when files is null or nothing matches.
        /// </summary>
        public String FindScript(String[] files, ScriptInformation si)
        {
            if (files == null) return null;
            foreach (String file in files)
            {
                if (String.Compare(Path.GetFileName(si.Script.StorageReference).Trim(),
                    Path.GetFileName(file).Trim(), true) == 0)
                {
                    return file;
                }
            }
            return null;
        }
        /// <summary>
        /// Requires a non-empty list and rooted destination and source paths, else returns null.
        /// Each entry is combined with desPath and its file name compared to that of the source
        /// file, trimmed and ignoring case; the combined destination path is returned. Example:
        /// files ["sub\x.csv"], desPath "C:\d", file "X.CSV" gives "C:\d\sub\x.csv".
        /// </summary>
        public String FindFile(List<String> files, String desPath, String file, String srcPath)
        {
            if (files == null || files.Count <= 0 || !Path.IsPathRooted(desPath) || !Path.IsPathRooted(srcPath)) return null;
            String file2 = Path.Combine(srcPath, file);
            foreach (String f in files)
            {
                String newF = Path.Combine(desPath, f);
                if (String.Compare(Path.GetFileName(newF).Trim(),
                    Path.GetFileName(file2).Trim(), true) == 0)
                {
                    return newF;
                }
            }
            return null;
        }

        Task lastTask = null;
        void QueueTask(Action func)
        {
            if (lastTask != null)
            {
                lastTask.ContinueWith((ant) =>
                {
                    func();
                });
            }
            else
            {
                lastTask = Task.Factory.StartNew(() =>
                {
                    func();
                });
            }
        }
        /// <summary>
        /// Serialises the copy-step methods; it is separate from lockToken, so a catalog read and a
        /// copy step do not wait on each other.
        /// </summary>
        private object readLock = new object();
        /// <summary>
        /// Offers the active step: sets CopyingAll and, when the step has a source script or file,
        /// decides whether confirmation is needed. Overwriting steps ask unless DoNotAskAgain is
        /// set. It raises CopyAllScriptsNext to proceed or RequireConfirmation to ask. With no
        /// steps, no active step or no source, no event is raised. CurrentSynSteps must be assigned
        /// first.
        /// </summary>
        public void StartSynchronize(ListItemMode mode)
        {
            lock (readLock)
            {
                State = ScriptManagerState.CopyingAll;
                var steps = CurrentSynSteps;
                if (steps.Count > 0 && ActiveSynStep != null)
                {
                    if (ActiveSynStep.Source != null || ActiveSynStep.SourceFileName != null)
                    {
                        AskForSynOverwrite = ActiveSynStep.WillOverwrite && !DoNotAskAgain;
                        if (!AskForSynOverwrite)
                        {
                            OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.CopyAllScriptsNext });
                        }
                        else
                        {
                            OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.RequireConfirmation });
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Copies the active step (a script copy also bumps the copy count), then removes the first
        /// list entry and activates the next with CopyAllScriptsNextDone. When the list empties it
        /// moves to Updating with UpdateAllScripts. The first entry is removed whether or not a
        /// step was active. An exception leaves the list and active step unchanged and reports
        /// ScriptIOError.
        /// </summary>
        public void ExecuteScriptSynStep(ListItemMode mode)
        {
            lock (readLock)
            {
                try
                {
                    if (ActiveSynStep != null)
                    {
                        if (ActiveSynStep.Source != null)
                        {
                            totalScripts++;
                            DoScriptCopy(ActiveSynStep.Source, mode);
                        }
                        else if (ActiveSynStep.SourceFileName != null)
                        {
                            DoFileCopy(ActiveSynStep.SourceFileName, mode);
                        }
                        // Fixed half-second pause after each copy before the next step is
                        // announced.
                        Thread.Sleep(500);
                    }
                    CurrentSynSteps.RemoveAt(0);
                    if (CurrentSynSteps.Count > 0)
                    {
                        ActiveSynStep = CurrentSynSteps[0];
                        OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.CopyAllScriptsNextDone });
                    }
                    else
                    {
                        ActiveSynStep = null;
                        State = ScriptManagerState.Updating;
                        OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.UpdateAllScripts });
                    }
                }
                catch (Exception e)
                {
                    LastError = e.Message;
                    State = ScriptManagerState.IOError;
                    Gen2Container.CurrentLog.Write(LastError, "Error");
                    OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.ScriptIOError });
                }
            }
        }
        /// <summary>
        /// Finishes a copy run. When no scripts were copied it only waits 200 ms and reports
        /// CopyAllScriptsDone. Otherwise it reloads the catalog the files went into: the drive
        /// catalog for External mode, or the local one in all other modes. After a local reload it
        /// collects barcode prefixes no known carrier covers into newChipTypes. Even after an
        /// error, State ends at Ready and CopyAllScriptsDone follows ScriptIOError.
        /// </summary>
        public void RefreshAllScripts(ListItemMode mode, ChipCarrierManager chipCarrierManager, InterfacePlateManager ipManager)
        {
            lock (readLock)
            {
                newChipTypes.Clear();
                if (this.totalScripts == 0)
                {
                    Thread.Sleep(200);
                    State = ScriptManagerState.Ready;
                    OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.CopyAllScriptsDone });
                }
                else
                {
                    try
                    {
                        operationMode = ScriptOperationMode.Refresh;
                        if (mode == ListItemMode.External)
                        {
                            this.RefreshExternal(true);
                        }
                        else
                        {
                            this.Refresh();
                            foreach (var info in scripts)
                            {
                                foreach (string item in info.Script.BarcodePrefixes)
                                {
                                	// A prefix is known when it starts with some carrier's prefix.
                                	// Example: carrier "AB" covers the script prefix "AB77".
                                	var carrier=chipCarrierManager.ChipCarriers.FirstOrDefault((item2) => { return item.StartsWith(item2.BarcodePrefix); });
                                				
                                    if (carrier==null)
                                    {
                                        // A new chip type is keyed by the first three characters
                                        // of the prefix. Its commercial name is the script's chip
                                        // names joined by commas, and its carrier name defaults to
                                        // "Gen2Carrier". Example: prefix "QZX12" with chips
                                        // ["A","B"] gives QZX / "A,B" / Gen2Carrier.
                                        var carrierName = info.Script.CarrierName;
                                        if (carrierName == null)
                                            carrierName = "Gen2Carrier";
                                        var chipNames = "";
                                        for (int i = 0; i < info.Script.ChipNames.Count; i++)
                                        {
                                            chipNames += info.Script.ChipNames[i];
                                            if (i < (info.Script.ChipNames.Count - 1))
                                                chipNames += ",";
                                        }
                                        var prefix = item.Substring(0,3);
                                        // Only one entry is kept per three-character prefix, even
                                        // when several scripts or prefixes share it.
                                        if (newChipTypes.FirstOrDefault(p=>p.BarcodePrefix.StartsWith(prefix)) == null)
                                        {
                                            var s = new ChipCarrierSetting();
                                            s.BarcodePrefix = prefix;
                                            s.CommercialName = chipNames;
                                            s.CarrierName = carrierName;
                                            newChipTypes.Add(s);                    
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LastError = ex.Message;
                        State = ScriptManagerState.IOError;
                        Gen2Container.CurrentLog.Write(LastError, "Error");
                        OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.ScriptIOError });
                    }
                    State = ScriptManagerState.Ready;
                    OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.CopyAllScriptsDone });
                }
            }
        }
        /// <summary>
        /// Registers each collected chip type with the carrier manager and refreshes its displayed
        /// and IP-supported carrier lists after each one. The prefixes are logged comma-separated
        /// and the configuration is saved once at the end. With nothing collected it returns
        /// without saving.
        /// </summary>
        public void AddNewChipTypeSupport(ChipCarrierManager chipCarrierManager)
        {
            if (newChipTypes == null || newChipTypes.Count == 0)
                return;
            String prefixes = null;
            foreach (var item in newChipTypes)
            {
                chipCarrierManager.AddNewChip(item.BarcodePrefix, item.CommercialName, item.BarcodeIsHidden, item.CarrierName);
                chipCarrierManager.GetDisplayedChipCarriers();
                chipCarrierManager.RefreshIpSupportedChipCarriers();
                prefixes = prefixes == null ? item.BarcodePrefix : prefixes + "," + item.BarcodePrefix;
            }
            Gen2Container.CurrentLog.Write(string.Format("Add new chip types support with barcode prefixes {0}", prefixes), "Usage");
            chipCarrierManager.SaveConfiguration();
        }
        /// <summary>
        /// Resumes a run after the user answers a confirmation. Completed moves to Updating.
        /// Canceled also discards the remaining steps. Otherwise the first remaining step becomes
        /// active again, without being removed, and CopyAllScriptsNextDone is raised, so at least
        /// one step must remain.
        /// </summary>
        public void GoNextSyn(bool isCompleted, bool isCanceled, ListItemMode mode)
        {
            ActiveSynStep = null;
            if (isCompleted)
            {
                State = ScriptManagerState.Updating;
                OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.UpdateAllScripts });
            }
            else if (isCanceled)
            {
                State = ScriptManagerState.Updating;
                currentSynSteps.Clear();
                activeSynStep = null;
                OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.UpdateAllScripts });
            }
            else
            {
                ActiveSynStep = CurrentSynSteps[0];
                OnEventTriggered(new ScriptManagerEventArgs { Type = ScriptManagerEvents.CopyAllScriptsNextDone });
            }
        }
    }

}
