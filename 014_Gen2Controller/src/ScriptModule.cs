/*
 * Runs IronPython scripts for an instrument controller: it validates script text, estimates run
 * time by simulation, executes the script, and gives the script a set of lowercase methods through
 * the variable named "executor". ValidateFull and ValidateLibraryFull parse the text and use
 * ScriptWalker to reject calls at module level. Simulate runs the script against the runtime's
 * simulated instrument to predict EndTime. Run then binds the target hardware into a shared
 * ScriptScope and runs main on a background task. A trace callback and the sleep and RunUI loops
 * poll pause and abort flags that other threads set, so pause and abort act between script lines
 * or during waits. Script (or a ValidateFull call) must be set before Run or RunLibrary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Scripting;
using Microsoft.Scripting.Runtime;
using Microsoft.Scripting.Hosting;
using Microsoft.Scripting.Hosting.Providers;
using IronPython;
using IronPython.Runtime;
using IronPython.Runtime.Exceptions;
using IronPython.Compiler.Ast;
using System.Windows.Forms;
using Gen2Instrument;
using ProtocolEditor;
using FirmwareInterface;
using Unity;
using Gen2Core;
using IronPython.Compiler;
using IronPython.Runtime.Types;
using IronPython.Hosting;
using System.Collections;
using System.IO;

namespace Gen2Controller
{
    /// <summary>
    /// A module runs one script at a time, and the same class also serves as the runtime's
    /// simulated module: Simulate writes its scope into runtime.SimulatedScriptModule, and Run
    /// reads that module's LastScriptElapsedTime.
    /// </summary>
    public class ScriptModule : ObservableObject
    {
        /// <summary>
        /// Backing field for State. RunSimulationOnly writes it directly to enter Simulating, so
        /// that change raises no StateChanged or property notifications.
        /// </summary>
        protected ScriptModuleStates state;

        // Protected member variables
        protected bool sleepAllowPause;

        /// <summary>
        /// Set with code 70 to 75 by the failure paths below, with 0 or a script-chosen code by
        /// set_error and set_error_code, and cleared by Reset, Run and RunSimulationOnly.
        /// </summary>
        protected ErrorDescription lastError;
        private Script script;
        // Protected member variables
        protected ObservableCollectionEx<ScriptResultItem> scriptResults = new ObservableCollectionEx<ScriptResultItem>();

        /// <summary>
        /// When true and a scope already exists, Simulate, ValidateFull, RunLine, RunLibrary and
        /// Run reuse it, so globals from an earlier run stay visible. ResetScope drops the scope so
        /// the next call starts fresh.
        /// </summary>
        protected bool preserveScope;

        public ScriptModuleStates State
        {
            get { return state; }
            // Notifies only on a real change. StateChanged fires first, then PropertyChanged for
            // State and for the two text properties whose getters read the state.
            set
            {
                if (state != value)
                {
                    this.state = value;
                    OnStateChanged();
                    RaisePropertyChanged("State");
                    RaisePropertyChanged("StatusDescription");
                    RaisePropertyChanged("CurrentStepDescription");
                }
            }
        }

        /// <summary>
        /// Written by sleep at the start and end of each long wait, and read by its loop to decide
        /// whether to call pause_checkpoint.
        /// </summary>
        public bool SleepAllowPause
        {
            get { return sleepAllowPause; }
            set
            {
                sleepAllowPause = value;
                RaisePropertyChanged("SleepAllowPause");
            }
        }

        public ErrorDescription LastError
        {
            get { return this.lastError; }
            set { this.lastError = value; }
        }

        public Script Script
        {
            get { return this.script; }
            set { this.script = value; }
        }

        public bool PreserveScope
        {
            get { return preserveScope; }
            set
            {
                preserveScope = value;
            }
        }

        public event EventHandler<ScriptModuleEventArgs> EventTriggered;

        /// <summary>
        /// Handlers run synchronously on the caller's thread. For Finished, Aborted and Error
        /// raised from RunTask or RunLineTask, that is the background task's thread.
        /// </summary>
        protected void OnEventTriggered(ScriptModuleEventArgs args)
        {
            if (EventTriggered != null)
            {
                EventTriggered(this, args);
            }
        }

        /// <summary>
        /// This event is used by script module internal.
        /// It's different from EventTriggered, because EventTriggered event only gets raise only
        /// if the script module is running not simulating.
        /// StateChanged is a generic event which would be raised in both situation sunless is explicit stated
        /// </summary>
        public event EventHandler StateChanged;

        protected void OnStateChanged()
        {
            if (StateChanged != null)
            {
                StateChanged(this, EventArgs.Empty);
            }
        }

        string currentStepDescription;

        /// <summary>
        /// The getter hides the stored step once the state is Aborted, Finished or Error, but keeps
        /// the value, so a later return to another state shows it again unless Reset or a new run
        /// clears it.
        /// </summary>
        public string CurrentStepDescription
        {
            get
            {
                if (state == ScriptModuleStates.Aborted || state == ScriptModuleStates.Finished
                    || state == ScriptModuleStates.Error)
                {
                    return null;
                }

                return currentStepDescription;
            }
            set
            {
                if (currentStepDescription != value)
                {
                    currentStepDescription = value;
                    RaisePropertyChanged("CurrentStepDescription");
                }
            }
        }

        public virtual string StateSummary
        {
            get
            {
                return "Actual Module";
            }
        }

        /// <summary>
        /// The name falls back to ShortStorageReference when Name is empty. While Running, a
        /// pending abort takes precedence over a pending pause: with both flags set and name "x" it
        /// reads "Aborting x". RequestPause and RequestAbort raise this property, so the text
        /// changes before the state itself does.
        /// </summary>
        public string StatusDescription
        {
            get
            {
                if (script == null)
                {
                    return null;
                }

                var scriptDescription = !string.IsNullOrEmpty(script.Name) ? script.Name : script.ShortStorageReference;

                switch (state)
                {
                    case ScriptModuleStates.Idle:
                        return null;
                    case ScriptModuleStates.Running:
                        if (isAbortRequested)
                        {
                            return string.Format("Aborting {0}", scriptDescription);
                        }
                        if (isPauseRequested)
                        {
                            return string.Format("Pausing {0}", scriptDescription);
                        }
                        return string.Format("Running {0}", scriptDescription);
                    case ScriptModuleStates.Paused:
                        return string.Format("{0} Paused", scriptDescription);
                    case ScriptModuleStates.Pausing:
                        return string.Format("Pausing {0}...", scriptDescription);
                    case ScriptModuleStates.Resuming:
                        return string.Format("Resuming {0}...", scriptDescription);
                    case ScriptModuleStates.Aborting:
                        return string.Format("Aborting {0}...", scriptDescription);
                    case ScriptModuleStates.Finished:
                        return string.Format("{0} finished", scriptDescription);
                    case ScriptModuleStates.Aborted:
                        return string.Format("{0} aborted", scriptDescription);
                    case ScriptModuleStates.Error:
                        return string.Format("{0} error", scriptDescription);
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Paused, Idle and the terminal states count as not busy. A simulation counts through the
        /// isSimulating flag, because RunSimulationOnly sets the Simulating state without listing
        /// it here.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                if (state == ScriptModuleStates.Running || state == ScriptModuleStates.Resuming || state == ScriptModuleStates.Pausing
                    || state == ScriptModuleStates.Aborting || isSimulating)
                {
                    return true;
                }
                return false;
            }
        }
        public ObservableCollectionEx<ScriptResultItem> ScriptResults
        {
            get { return scriptResults; }
        }
        /// <summary>
        /// The seed is the empty string and every item is prefixed with a newline, so the text
        /// begins with one: items "a" and "b" give "\na\nb".
        /// </summary>
        public string ScriptResult
        {
            get 
            {
                if(scriptResults.Count==0)
                {
                    return "";
                }
                return scriptResults.Aggregate("", (s, item) =>
                {
                    return s + "\n" + item.Content;
                });
            }
        }
        DateTime startTime;
        /// <summary>
        /// StartDate is raised along with StartTime because its text is derived from it.
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                return startTime;
            }
            set
            {
                if (startTime != value)
                {
                    startTime = value;
                    RaisePropertyChanged("StartTime");
                    RaisePropertyChanged("StartDate");
                }
            }
        }

        /// <summary>
        /// Estimated end of the current run. It is set from the simulation, pushed later by pauses
        /// and delay reschedules, and stretched by UpdateProgress when the run overruns.
        /// </summary>
        DateTime endTime;

        public DateTime EndTime
        {
            get
            {
                return endTime;
            }
            set
            {
                if (endTime != value)
                {
                    endTime = value;
                    RaisePropertyChanged("EndTime");
                    RaisePropertyChanged("EndDate");
                }
            }
        }

        /// <summary>
        /// Holds the delay period and slider value last applied to the first script parameter.
        /// RescheduleDelay measures the EndTime shift against it, and CancelRescheduleDelay
        /// restores the parameter from it.
        /// </summary>
        private ScriptDelayRecord lastScriptDelayRecord = new ScriptDelayRecord();
        public ScriptDelayRecord LastScriptDelayRecord 
        {
            get { return lastScriptDelayRecord; }
        }

        /// <summary>
        /// Length of the current script_delay. The script thread reads it inside sleep while
        /// RescheduleDelay writes it from another thread, so every access goes through
        /// accessNewDelayValueLock.
        /// </summary>
        private TimeSpan scriptDelayTime;

        /// <summary>
        /// Below this remaining delay the reschedule button is hidden
        /// </summary>
        protected TimeSpan minScriptDelayAllowToSchedule = TimeSpan.FromSeconds(10);

        /// <summary>
        /// One lock guards both scriptDelayTime and hasNewDelayValue. PropertyChanged for
        /// ScriptDelayTime is raised while the lock is still held.
        /// </summary>
        private object accessNewDelayValueLock = new object();
        public TimeSpan ScriptDelayTime
        {
            get
            {
                lock (accessNewDelayValueLock)
                {
                    return scriptDelayTime;
                }
            }
            set
            {
                lock (accessNewDelayValueLock)
                {
                    if (scriptDelayTime != value)
                    {
                        scriptDelayTime = value;
                        RaisePropertyChanged("ScriptDelayTime");
                    }
                }
            }
        }

        double progress;
        string startDate;
        string endDate;

        /// <summary>
        /// Each change also raises StartDate and EndDate, so the day labels refresh on every
        /// progress-timer tick.
        /// </summary>
        public double Progress
        {
            get
            {
                return progress;
            }
            set
            {
                if (progress != value)
                {
                    progress = value;
                    RaisePropertyChanged("Progress");
                    RaisePropertyChanged("StartDate");
                    RaisePropertyChanged("EndDate");
                }
            }
        }

        /// <summary>
        /// Compares calendar dates only. Starting earlier today gives 0 days and "Today", yesterday
        /// gives exactly 1 and "Yesterday", and two or more days back gives the short date. A start
        /// time in the future gives a negative difference and also reads "Today".
        /// </summary>
        public string StartDate
        {
            get
            {
                startDate = "Today";
                TimeSpan dayDifference = DateTime.Now.Date - StartTime.Date;
                if (dayDifference.TotalDays == 1)
                {
                    startDate = "Yesterday";
                }
                else if (dayDifference.TotalDays > 1)
                {
                    startDate = StartTime.ToShortDateString();
                }
                return startDate;
            }
        }

        /// <summary>
        /// The subtraction is reversed because the end lies ahead: an end tomorrow gives 1 and
        /// "Tomorrow", later dates give the short date, and today or any past date reads "Today".
        /// </summary>
        public string EndDate
        {
            get
            {
                endDate = "Today";
                TimeSpan dayDifference = EndTime.Date - DateTime.Now.Date;
                if (dayDifference.TotalDays == 1)
                {
                    endDate = "Tomorrow";
                }
                else if (dayDifference.TotalDays > 1)
                {
                    endDate = EndTime.ToShortDateString();
                }
                return endDate;
            }
        }

        /// <summary>
        /// Snapshot of a traced frame: line number, the code's file name (the ReferenceID passed
        /// when the source was created), and the frame's globals and locals. TraceCallback fills it
        /// when execution is in break mode.
        /// </summary>
        public class BreakExecutionInfo
        {
            public int Line;
            public string ReferenceID;
            public IEnumerable<object> Globals;
            public IEnumerable<object> Locals;
        }

        /// <summary>
        /// This class is to simulate the process of script parsing.
        /// Now it's just walking the present python script to see if there are code outside the function definitions
        /// </summary>
        public class ScriptWalker : PythonWalker
        {
            /// <summary>
            /// Nesting depth of def and class bodies during a walk. Zero means the walker is at
            /// module level.
            /// </summary>
            protected int functionDefinitionLevel = 0;

            public bool HasCallOutsideFunctionDefinition { get; set; }

            /// <summary>
            /// The single scriptWalker instance is reused for the main script and for each common
            /// script, so this must run before every walk or an earlier result would carry over.
            /// </summary>
            public void Reset()
            {
                functionDefinitionLevel = 0;
                HasCallOutsideFunctionDefinition = false;
            }
            /// <summary>
            /// A call seen at depth zero flags the tree: "x = f()" at module level sets the flag,
            /// while the same call inside "def g():" does not. Returning base.Walk keeps visiting
            /// the children.
            /// </summary>
            public override bool Walk(CallExpression node)
            {
                if (functionDefinitionLevel == 0)
                {
                    HasCallOutsideFunctionDefinition = true;
                }
                return base.Walk(node);
            }

            /// <summary>
            /// The depth rises before the children are visited and PostWalk lowers it after, so the
            /// two stay paired. Calls nested anywhere inside a definition never flag.
            /// </summary>
            public override bool Walk(FunctionDefinition node)
            {
                functionDefinitionLevel++;
                return base.Walk(node);
            }

            public override void PostWalk(FunctionDefinition node)
            {
                functionDefinitionLevel--;
                base.PostWalk(node);
            }

            /// <summary>
            /// Class bodies count like function bodies, so a call written directly in a class body
            /// is not flagged either.
            /// </summary>
            public override bool Walk(ClassDefinition node)
            {
                functionDefinitionLevel++;
                return base.Walk(node);
            }

            public override void PostWalk(ClassDefinition node)
            {
                functionDefinitionLevel--;
                base.PostWalk(node);
            }
        }
        #region scriptResult
        /// <summary>
        /// Output written before ResultOutputWriter is assigned goes into Stream.Null and is
        /// discarded.
        /// </summary>
        protected TextWriter commandResultOutputWriter = new System.IO.StreamWriter(Stream.Null);
        #endregion scriptResult
        #region scriptExecution
        protected ScriptWalker scriptWalker = new ScriptWalker();

        /// <summary>
        /// The progress timer is created stopped, with an infinite due time and a 1000 ms period;
        /// RunTask starts it. Each trace delegate is built once and stored, so each callback can
        /// return the same instance to keep tracing nested frames.
        /// </summary>
        public ScriptModule(RuntimeContext runtime, ScriptEngine engine)
            : base()
        {
            this.engine = engine;
            this.runtime = runtime;
            traceCallback = new TracebackDelegate(TraceCallback);
            simulateTraceCallback = new TracebackDelegate(SimulateTraceCallback);
            progressTimer = new System.Threading.Timer(UpdateProgress, null, System.Threading.Timeout.Infinite, 1000);
            languageContext = HostingHelpers.GetLanguageContext(engine);
            dataAcquisitionManager =runtime.DataAcquisitionManager;
        }

        protected ScriptEngine engine;
        protected LanguageContext languageContext;
        /// <summary>
        /// Globals seen by the script: parameters, hardware objects and the definitions from the
        /// script and its common scripts. Simulate hands this scope to the simulated module.
        /// </summary>
        ScriptScope scope;
        protected ScriptScope dummyScope;
        protected DummyScopeObject dummyObject = new DummyScopeObject();
        ScriptSource source;
        /// <summary>
        /// Set by ValidateFull or Run, and executed into the scope by RunTask before main so the
        /// common scripts' definitions are available.
        /// </summary>
        List<ScriptSource> commonScriptSources = null;
        /// <summary>
        /// The script's main callable, read from the scope after the script body has executed.
        /// Simulate and RunTask invoke it dynamically.
        /// </summary>
        object main;
        protected RuntimeContext runtime;

        /// <summary>
        /// This variable will determine whether the script execution will be paused or not
        /// before the beginning of next line execution
        /// </summary>
        protected bool isPauseRequested;
        /// <summary>
        /// This variable will determine whether the script execution will be aborted or not
        /// before the beginning of next line execution
        /// </summary>
        protected bool isAbortRequested;

        /// <summary>
        /// While true, TraceCallback and the sleep loop wait in one-second steps on the script
        /// thread. Pause and BreakExecution set it; Resume and ResumeBreakExecution clear it.
        /// </summary>
        protected bool isPaused;
        /// <summary>
        /// A task used to run the scripts since the IronPython executions seems to be blocking
        /// </summary>
        Task runningTask;

        /// <summary>
        /// The callback delegate for the Trace function
        /// This delegate will be called every 100 source code line execution
        /// </summary>
        TracebackDelegate traceCallback;

        /// <summary>
        /// The callback delegate for the Trace function for simulation
        /// This delegate will be called every 100 source code line execution
        /// </summary>
        TracebackDelegate simulateTraceCallback;

        System.Threading.Timer progressTimer;

        /// <summary>
        /// Update the progress
        /// </summary>
        /// <param name="o"></param>
        public void UpdateProgress(object o = null)
        {
            // Works only while Running with a script, so a paused or finished run keeps its last
            // value.
            if (state == ScriptModuleStates.Running && script != null)
            {
                // If the run overruns its estimate, EndTime is moved to now so the elapsed
                // fraction stays at or below one.
                if (DateTime.Now > endTime)
                {
                    EndTime = DateTime.Now;
                }
                // The fraction is elapsed time over the estimated span, clamped below at zero.
                // Example: 30 s into a 120 s estimate gives 0.25 and a Progress of 25.
                Progress = 100 * Math.Min(100, Math.Max(0, (DateTime.Now - StartTime).TotalSeconds / (EndTime - StartTime).TotalSeconds));
            }
        }

        /// <summary>
        /// Reset the ScriptModule to the original state
        /// </summary>
        public virtual void Reset()
        {
            // The script is cleared before ResetDelayStatus runs, so that call does not update the
            // delay record from the old script's parameters.
            script = null;
            isPauseRequested = false;
            isAbortRequested = false;
            isPaused = false;
            ResetDelayStatus();
            lastError = null;
            CurrentStepDescription = null;
            hasVacuumError = false;
            scriptResults.Clear();
            StartTime = DateTime.Now;
            // State is set last so listeners reacting to Idle already see the cleared fields. No
            // StateChanged fires if the module was already Idle.
            State = ScriptModuleStates.Idle;
        }

        /// <summary>
        /// Reset the script scope. 
        /// Especially for some case where two script may share same variable name. 
        /// </summary>
        public virtual void ResetScope()
        {
            scope = null;
        }

        /// <summary>
        /// Returns the simulated instrument's ElapsedTime, which callers add to StartTime to get
        /// EndTime. The script body runs first so its definitions exist, then parameters and
        /// simulated hardware are bound, then common scripts run, so their same-named definitions
        /// replace the script's, and finally main runs. Exceptions are left to the caller.
        /// </summary>
        public TimeSpan Simulate()
        {
            if (!preserveScope || scope == null)
            {
                scope = engine.CreateScope();
            }

            source = engine.CreateScriptSourceFromString(script.Content, script.ReferenceID);
            // Bound before the body executes so module-level code can refer to the script object.
            scope.SetVariable("script", script);
            source.Execute(scope);
            // Collect, wait for finalizers, then collect again, so objects released by finalizers
            // are reclaimed as well. The same triple follows every Execute in this class.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            // Fails here if the script defines no main, and Simulate's caller receives the error.
            main = scope.GetVariable("main");

            //set parameters
            foreach (var p in script.Parameters)
            {
                // Each parameter becomes a global under its ParameterName and learns the run's
                // start time.
                scope.SetVariable(p.ParameterName, p.Value);
                p.ScriptStartTime = StartTime;
            }

            // The hardware names point at simulated objects, so the script's calls drive the
            // simulation instead of the real device.
            scope.SetVariable("controller", runtime.SimulatedInstrument);
            scope.SetVariable("board", runtime.SimulatedInstrument.Device);
            scope.SetVariable("executor", runtime.SimulatedScriptModule);
            scope.SetVariable("loader", runtime.SimulatedInstrument.LoaderModule);

            // set simulated hardware plates
            if (targetInstrument.PneumaticModule.InterfacePlate == null)
            {
                // The simulated plate mirrors the target's: with no plate on the target, the
                // simulated module gets none either.
                runtime.SimulatedInstrument.PneumaticModule.InstallInterfacePlate(null);
            }
            else if (runtime.SimulatedInstrument.PneumaticModule.InterfacePlate == null || runtime.SimulatedInstrument.PneumaticModule.InterfacePlate.GetType() != targetInstrument.PneumaticModule.InterfacePlate.GetType())
            {
                // A new plate of the target's type is built through its public parameterless
                // constructor only when the simulated plate is missing or of another type; a plate
                // of the same type is kept.
                runtime.SimulatedInstrument.PneumaticModule.InstallInterfacePlate((InterfacePlate)targetInstrument.PneumaticModule.InterfacePlate.GetType().GetConstructor(Type.EmptyTypes).Invoke(null));
            }

            if (targetInstrument.PneumaticModule.ChipCarrier == null)
            {
                runtime.SimulatedInstrument.PneumaticModule.InstallChipCarrier(null);
            }
            else if (runtime.SimulatedInstrument.PneumaticModule.ChipCarrier == null || runtime.SimulatedInstrument.PneumaticModule.ChipCarrier.GetType() != targetInstrument.PneumaticModule.ChipCarrier.GetType())
            {
                // Same rule for the chip carrier: a new instance through the parameterless
                // constructor only when the type differs or none is installed.
                runtime.SimulatedInstrument.PneumaticModule.InstallChipCarrier((ChipCarrier)targetInstrument.PneumaticModule.ChipCarrier.GetType().GetConstructor(Type.EmptyTypes).Invoke(null));
            }

            scope.SetVariable("pneumatics", runtime.SimulatedInstrument.PneumaticModule);
            scope.SetVariable("thermocycler", runtime.SimulatedInstrument.ThermalModule);
            scope.SetVariable("preader", runtime.SimulatedPressureBoard);
            scope.SetVariable("treader", runtime.SimulatedTemperatureBoard);
            // pclmanager is the same protocolManager used by real runs; only the hardware names
            // are swapped for simulated objects.
            scope.SetVariable("pclmanager",protocolManager);

            //cold start idle
            runtime.SimulatedInstrument.Idle();
            //simulated script's internal states reset, but keep the script control point (file/datasource)
            runtime.SimulatedScriptModule.Reset();

            // The simulation trace callback only checks for abort and never pauses.
            IronPython.Hosting.Python.SetTrace(engine, simulateTraceCallback);

            // share scope of current script with simulated one, so any method called subsequently on simulated script module
            // will have the syntax understanding on the present script
            runtime.SimulatedScriptModule.scope = scope;

            foreach (var c in script.CommonScripts)
            {
                // Common scripts are created here without a reference id and execute after the
                // parameters are set, so they can overwrite a parameter's global of the same name.
                ScriptSource source = engine.CreateScriptSourceFromString(c.Content);
                source.Execute(scope);
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();  
            }

            ResetDelayStatus();
            dynamic dynamicMain = main;
            // main is called through dynamic dispatch, so any Python callable stored under that
            // name works.
            dynamicMain();

            foreach (var p in script.Parameters)
            {
                // A harvest-delay parameter without a positive ScriptTimeInMinutes takes the whole
                // simulated duration: a simulation of 42.5 minutes stores 42.5.
                if (p is HarvestDelayScriptParameter && ((HarvestDelayScriptParameter)p).ScriptTimeInMinutes <= 0)
                {
                    ((HarvestDelayScriptParameter)p).ScriptTimeInMinutes = runtime.SimulatedInstrument.ElapsedTime.TotalMinutes;
                }
            }
            return runtime.SimulatedInstrument.ElapsedTime;
        }

        public ScriptDocumentData ScriptDocumentData { get; set; }

        /// <summary>
        /// The hardware target used to run the script module
        /// </summary>
        private IGen2Instrument targetInstrument;
        public IGen2Instrument TargetInstrument
        {
            get { return targetInstrument; }
            set { targetInstrument = value; }
        }

        /// <summary>
        /// The pressure board target used to run the script module
        /// </summary>
        private IPressureBoard targetPressureBoard;
        public IPressureBoard TargetPressureBoard
        {
            get { return targetPressureBoard; }
            set { targetPressureBoard = value; }
        }

        /// <summary>
        /// The temperature board target used to run the script module
        /// </summary>
        private ITemperatureBoard targetTemperatureBoard;
        public ITemperatureBoard TargetTemperatureBoard
        {
            get { return targetTemperatureBoard; }
            set { targetTemperatureBoard = value; }
        }

        private DataAcquisitionManager dataAcquisitionManager;
        public DataAcquisitionManager DataAcqusitionManager
        {
            get { return dataAcquisitionManager; }
            set
            {
                dataAcquisitionManager = value;
            }
        }

        private IProtocolManager protocolManager;
        public IProtocolManager ProtocolManager
        {
            get { return protocolManager; }
            set { protocolManager = value; }
        }

        /// <summary>
        /// Validate the script language syntax
        /// </summary>
        /// <param name="script"></param>
        /// <returns></returns>
        public Script ValidateLibraryFull(string scriptContent)
        {
            // Parses the text without executing it, rejects calls at module level, and returns a
            // new Script with a fresh GUID as ReferenceID. The module's own script field is not
            // changed.
            if (!preserveScope || scope == null)
            {
                scope = engine.CreateScope();
            }

            // A fresh GUID gives every validation a distinct source name, which traced frames
            // report as their file name.
            var tempId = Guid.NewGuid().ToString();

            source = engine.CreateScriptSourceFromString(scriptContent, tempId);

            SourceUnit sourceUnit = HostingHelpers.GetSourceUnit(source);

            // The parser takes the engine's compiler options, error sink and Python options from
            // the language context, so it parses exactly as the engine would when executing.
            Parser parser = Parser.CreateParser(
                new CompilerContext(sourceUnit, languageContext.GetCompilerOptions(), languageContext.GetCompilerErrorSink()),
                (PythonOptions)languageContext.Options);

            PythonAst script = parser.ParseFile(false);

            scriptWalker.Reset();
            script.Walk(scriptWalker);

            if (scriptWalker.HasCallOutsideFunctionDefinition)
            {
                // Raised when the walker saw any call at module level.
                throw new ScriptInvalidCallException();
            }

            var tempScript = new Script()
            {
                Content = scriptContent,
                ReferenceID = tempId
            };

            return tempScript;
        }

        /// <summary>
        /// Validate the script language syntax and return the parse script object
        /// User only for ValidationPage
        /// </summary>
        /// <param name="script"></param>
        /// <returns></returns>
        public Script ValidateFull(string scriptContent, List<Script> tempCommonScripts)
        {
            // Validates and then runs: it parses and walks the text, executes the body against the
            // target hardware, calls info if present, requires main, resolves and checks common
            // scripts, and verifies required files. Only after all of that does it install the
            // script as this module's script and call main, synchronously on the caller's thread
            // with the trace callback set, so pause and abort apply to it.
            if (!preserveScope || scope == null)
            {
                scope = engine.CreateScope();
            }

            var tempId = Guid.NewGuid().ToString();

            source = engine.CreateScriptSourceFromString(scriptContent, tempId);

            // analyze script content with IronPython CompilerContext
            SourceUnit sourceUnit = HostingHelpers.GetSourceUnit(source);
            Parser parser = Parser.CreateParser(
                new CompilerContext(sourceUnit, languageContext.GetCompilerOptions(), languageContext.GetCompilerErrorSink()),
                (PythonOptions)languageContext.Options);
            PythonAst script = parser.ParseFile(false);
            scriptWalker.Reset();
            script.Walk(scriptWalker);
            if (scriptWalker.HasCallOutsideFunctionDefinition)
            {
                throw new ScriptInvalidCallException();
            }

            //create temporary script
            var tempScript = new Script()
            {
                Content = scriptContent,
                ReferenceID = tempId
            };

            // Unlike Run, the hardware names are bound before the body executes, so module-level
            // code can already see them.
            scope.SetVariable("script", tempScript);
            scope.SetVariable("controller", targetInstrument);
            scope.SetVariable("board", targetInstrument.Device);
            scope.SetVariable("executor", this);
            scope.SetVariable("loader", targetInstrument.LoaderModule);
            scope.SetVariable("pneumatics", targetInstrument.PneumaticModule);
            scope.SetVariable("thermocycler", targetInstrument.ThermalModule);
            scope.SetVariable("preader", targetPressureBoard);
            scope.SetVariable("treader", targetTemperatureBoard);
            scope.SetVariable("pclmanager", protocolManager);
            source.Execute(scope);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();            

            // info is optional and is called only when the script defines it.
            if (scope.ContainsVariable("info"))
            {
                dynamic info = scope.GetVariable("info");
                info();
            }

            // Checked after execution because main exists only once the def statement has run.
            if (!scope.ContainsVariable("main"))
            {
                throw new ScriptMissingMainFunctionException();
            }

            var validatedCommonScript = new List<Script>();
            commonScriptSources = new List<ScriptSource>();
            foreach (var common in tempScript.CommonScriptNames)
            {
                // Names match case-insensitively, and First throws if no common script with that
                // name exists, which ends validation.
                var c = tempCommonScripts.First(x => string.Compare(x.Name, common, true) == 0);
                // A common script listed twice, for example as "lib" and "LIB", is parsed and
                // given a source once, but is still added to CommonScripts once per listing.
                if (!validatedCommonScript.Contains(c))
                {
                    var commonSource = engine.CreateScriptSourceFromString(c.Content, c.ReferenceID);
                    SourceUnit commonSourceUnit = HostingHelpers.GetSourceUnit(commonSource);
                    Parser commonParser = Parser.CreateParser(
                        new CompilerContext(commonSourceUnit, languageContext.GetCompilerOptions(), languageContext.GetCompilerErrorSink()),
                        (PythonOptions)languageContext.Options);
                    PythonAst commonScript = commonParser.ParseFile(false);
                    scriptWalker.Reset();
                    commonScript.Walk(scriptWalker);
                    if (scriptWalker.HasCallOutsideFunctionDefinition)
                    {
                        throw new ScriptInvalidCallException();
                    }
                    validatedCommonScript.Add(c);
                    commonScriptSources.Add(commonSource);
                }
                // Every listed name is added in order, duplicates included.
                tempScript.CommonScripts.Add(c);
            }

            // check required file path integrity
            try
            {
                // Each required path is resolved under FolderManager.ScriptThermalProtocol.
                foreach (var relativeFilePath in tempScript.RequiredFiles)
                {
                    // Scripts name them with backslashes (ThermalProtocols\x.pclc); this system's separator is used.
                    var fullFilePath = Path.Combine(Gen2Controller.FolderManager.ScriptThermalProtocol, relativeFilePath.Replace('\\', Path.DirectorySeparatorChar));
                    if (!File.Exists(fullFilePath))
                    {
                        throw new ScriptMissingRequiredFileException(relativeFilePath);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in the loop, including a path error from Path.Combine or
                // File.Exists, is rethrown as a missing-file error carrying the original message.
                // For a missing file that message is the relative path.
                throw new ScriptMissingRequiredFileException(e.Message);
            }

            /// Falling into this line means the validation goes well
            this.script = tempScript;
            // Results from a previous run are cleared before main starts writing new ones.
            scriptResults.Clear();
            // The trace callback goes in before any common script or main runs, so pause and abort
            // requests reach them.
            IronPython.Hosting.Python.SetTrace(engine, traceCallback);

            // Common sources run after the body, so a common function with the same name as a
            // script function replaces it. Parameters are bound afterwards and can in turn replace
            // a common global.
            foreach (var commonSource in commonScriptSources)
            {
                commonSource.Execute(scope);
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
            //set parameters
            foreach (var p in tempScript.Parameters)
            {
                scope.SetVariable(p.ParameterName, p.Value);
            }
            //get the main function
            dynamic main = scope.GetVariable("main");
            //execute the script
            main();

            return tempScript;
        }


        /// <summary>
        /// Zero in this class. Run reads this property from the simulated module when it skips
        /// simulation.
        /// </summary>
        public virtual TimeSpan LastScriptElapsedTime
        {
            get
            {
                return new TimeSpan(0);
            }
        }

        public virtual List<ScriptSource> CommonScriptSources
        {
            get { return commonScriptSources; }
        }

        public TextWriter ResultOutputWriter
        {
            get { return commandResultOutputWriter; }
            set { this.commandResultOutputWriter = value; }
        }

        /// <summary>
        /// Return whether the scriptengine is able to receive line command
        /// </summary>
        /// <returns></returns>
        public bool CanRunLine()
        {
            // True when no task was ever started or the last one has completed, faulted or been
            // cancelled. False while a task is queued or running.
            if (this.runningTask == null)
            {
                return true;
            }

            if (this.runningTask.Status == TaskStatus.Running ||
                this.runningTask.Status == TaskStatus.WaitingToRun ||
                this.runningTask.Status == TaskStatus.WaitingForActivation)
            {
                return false;
            }

            return true;
        }

        public void RunLine(string command)
        {
            // Failures while preparing the command are reported with code 70. Failures during
            // execution are handled inside RunLineTask instead.
            try
            {
                // Cleared so that StopDataAcquisition on abort or error leaves alone any
                // acquisition this command did not start.
                dataAcquisitionFromScript = false;

                if (!preserveScope || scope == null)
                {
                    scope = engine.CreateScope();
                }
                scope.SetVariable("controller", targetInstrument);
                scope.SetVariable("board", targetInstrument.Device);
                scope.SetVariable("executor", this);
                scope.SetVariable("loader", targetInstrument.LoaderModule);
                scope.SetVariable("pneumatics", targetInstrument.PneumaticModule);
                scope.SetVariable("thermocycler", this.targetInstrument.ThermalModule);
                scope.SetVariable("preader", this.targetPressureBoard);
                scope.SetVariable("treader", this.targetTemperatureBoard);
                scope.SetVariable("pclmanager", protocolManager);

                // The command becomes the current script with ReferenceID "CommandLine", so
                // StatusDescription names it while it runs.
                this.script = new Script()
                {
                    Content = command,
                    ReferenceID = "CommandLine"
                };
                // InteractiveCode makes an expression return its value, which RunLineTask prints.
                this.source = this.engine.CreateScriptSourceFromString(command, SourceCodeKind.InteractiveCode);

                // Started and Running come before the task, so a line that ends at once is not
                // set back to Running after it finished.
                OnEventTriggered(new ScriptModuleEventArgs()
                {
                    Type = ScriptModuleEvents.Started
                });

                // Started and Running are raised on the calling thread before the task exists, so
                // the task's Finished, Aborted or Error state always comes later.
                State = ScriptModuleStates.Running;

                this.runningTask = Task.Factory.StartNew(() =>
                {
                    RunLineTask();
                });
            }
            catch (Exception e)
            {
                this.commandResultOutputWriter.WriteLine("Unable to run command - " + e.Message);

                this.lastError = new ErrorDescription()
                {
                    Code = 70,
                    Exception = e
                };

                OnEventTriggered(new ScriptModuleEventArgs()
                {
                    Type = ScriptModuleEvents.Error,
                    Error = this.lastError
                });

                this.isAbortRequested = false;
                this.ResetDelayStatus();
                this.State = ScriptModuleStates.Error;
            }
        }

        /// <summary>
        /// Task to execute the command lines
        /// </summary>
        public void RunLineTask()
        {
            try
            {
                IronPython.Hosting.Python.SetTrace(engine, this.traceCallback);
                // Runs with this.source and this.scope as RunLine left them. A new RunLine call
                // replaces both fields.
                var result = this.source.Execute(this.scope);
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();

                // Only a non-null result is printed, formatted by the engine: the command "1+1"
                // prints "2", while an assignment prints nothing.
                if (result != null)
                {
                    this.commandResultOutputWriter.WriteLine(this.engine.Operations.Format(result));
                }

                OnEventTriggered(new ScriptModuleEventArgs()
                {
                    Type = ScriptModuleEvents.Finished
                });

                // The abort flag is cleared before the Finished state is raised, so a late request
                // cannot leak into the next run.
                this.isAbortRequested = false;
                this.ResetDelayStatus();
                State = ScriptModuleStates.Finished;
            }
            catch (ScriptAbortException)
            {
                // Raised out of script code by TraceCallback, sleep or RunUI after RequestAbort.
                this.isAbortRequested = false;
                this.ResetDelayStatus();

                this.commandResultOutputWriter.WriteLine("Command line execution was aborted");

                OnEventTriggered(new ScriptModuleEventArgs()
                {
                    Type = ScriptModuleEvents.Aborted
                });

                State = ScriptModuleStates.Aborted;
            }
            catch (Exception e)
            {
                // Any other script or engine exception is written to the output and reported with
                // code 71.
                this.isAbortRequested = false;
                this.ResetDelayStatus();

                this.commandResultOutputWriter.WriteLine(e.Message);

                this.lastError = new ErrorDescription()
                {
                    Code = 71,
                    Exception = e
                };

                OnEventTriggered(new ScriptModuleEventArgs()
                {
                    Type = ScriptModuleEvents.Error,
                    Error = this.lastError
                });

                State = ScriptModuleStates.Error;
            }
        }

        public void RunLibrary()
        {
            // Executes the current script's module code synchronously on the caller's thread, with
            // no trace callback and no call to main, so its definitions land in the scope.
            // this.script must already be set.
            try
            {
                dataAcquisitionFromScript = false;

                if (!preserveScope || scope == null)
                {
                    scope = engine.CreateScope();
                }
                this.source = this.engine.CreateScriptSourceFromString(this.script.Content, this.script.ReferenceID);
                source.Execute(this.scope);
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                // Progress jumps straight to 100 because nothing is timed.
                Progress = 100;
                OnEventTriggered(new ScriptModuleEventArgs()
                    {
                        Type = ScriptModuleEvents.Finished
                    });
                this.isAbortRequested = false;
                this.ResetDelayStatus();
                State = ScriptModuleStates.Finished;
            }
            catch (Exception e)
            {
                this.isAbortRequested = false;
                this.ResetDelayStatus();

                this.commandResultOutputWriter.WriteLine("Unable to run script library - " + e.Message);

                this.lastError = new ErrorDescription()
                {
                    Code = 72,
                    Exception = e
                };

                OnEventTriggered(new ScriptModuleEventArgs()
                {
                    Type = ScriptModuleEvents.Error,
                    Error = this.lastError
                });

                State = ScriptModuleStates.Error;
            }
        }

        public List<dynamic> GetScopeVariables()
        {
            // Returns only the values, without their names. The list is empty when there is no
            // scope yet.
            var result = new List<dynamic>();

            // make sure the scope if not empty
            if (scope == null)
            {
                return result;
            }

            foreach (var name in scope.GetVariableNames())
            {
                result.Add(scope.GetVariable(name));
            }
            return result;
        }

        /// <summary>
        /// Callable from script code as executor.force_collector().
        /// </summary>
        public void force_collector()
        {
            GC.Collect();
        }

        protected bool isSimulating = false;
        /// <summary>
        /// The setter passes the flag on to the runtime's simulated module. If that module is this
        /// instance, the nested call finds the value already stored and stops.
        /// </summary>
        public virtual bool IsSimulating
        {
            get
            {
                return isSimulating;
            }
            set
            {
                if (isSimulating != value)
                {
                    isSimulating = value;
                    runtime.SimulatedScriptModule.IsSimulating = value;
                    RaisePropertyChanged("IsSimulating");
                }
            }
        }

        public void RunSimulationOnly()
        {
            this.isPauseRequested = false;
            breakExecution = false;
            this.ResetDelayStatus();
            lastError = null;
            CurrentStepDescription = null;
            Progress = 0;
            StartTime = DateTime.Now;
            IsSimulating = true;
            // Written to the field, not the property, so entering Simulating raises neither
            // StateChanged nor PropertyChanged. The later move to Idle or Error does notify.
            state = ScriptModuleStates.Simulating;

            OnEventTriggered(new ScriptModuleEventArgs()
            {
                Type = ScriptModuleEvents.SimulationStarted
            });

            this.dataAcquisitionFromScript = false;

            try
            {
                // The predicted end is the start plus the simulated duration. The script is marked
                // as simulated only when Simulate returns without throwing.
                EndTime = StartTime + this.Simulate();
                this.script.HasBeenSimulated = true;
                IsSimulating = false;
                State = ScriptModuleStates.Idle;
                OnEventTriggered(new ScriptModuleEventArgs()
                {
                    Type = ScriptModuleEvents.SimulationFinished
                });
            }
            catch (Exception ex)
            {
                this.isAbortRequested = false;
                this.ResetDelayStatus();

                IsSimulating = false;
                lastError = new ErrorDescription()
                {
                    Code = 73,
                    Exception = ex
                };
                // On failure the estimate collapses to zero length. The error is logged with code
                // 73 before listeners are told.
                EndTime = StartTime;
                Gen2Core.Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                OnEventTriggered(new ScriptModuleEventArgs()
                {
                    Type = ScriptModuleEvents.Error,
                    Error = lastError
                });
                State = ScriptModuleStates.Error;
            }
        }

        /// <summary>
        /// start the execution of script control point
        /// </summary>
        public void Run(bool doSimulation = false, List<ScriptSource> validatedCommonScriptSources = null)
        {
            try
            {
                // A non-empty Macs list restricts the script: runtime.InstrumentMac must equal one
                // entry, ignoring case, or the outer catch reports code 74. A null or empty list
                // allows any instrument.
                if (script.Macs != null && script.Macs.Count > 0)
                {
                    if(script.Macs.FirstOrDefault(s=>string.Compare(runtime.InstrumentMac,s, true)==0)==null)
                    {
                        throw new Exception("Not valid scirpt license for this instrument");
                    }
                }
                this.isPauseRequested = false;
                breakExecution = false;
                // Passing doSimulation means the reschedule button is hidden only when a
                // simulation will run; otherwise its visibility is left as it was.
                this.ResetDelayStatus(doSimulation);
                lastError = null;
                CurrentStepDescription = null;
                Progress = 0;
                StartTime = DateTime.Now;

                this.dataAcquisitionFromScript = false;

                #region simulation

                try
                {

                    // With doSimulation the estimate comes from a fresh simulation. Without it,
                    // the estimate reuses the simulated module's LastScriptElapsedTime.
                    if (doSimulation)
                    {
                        IsSimulating = true;
                        OnEventTriggered(new ScriptModuleEventArgs()
                        {
                            Type = ScriptModuleEvents.SimulationStarted
                        });
                        EndTime = StartTime + this.Simulate();
                    }
                    else
                    {
                        EndTime = StartTime + this.runtime.SimulatedScriptModule.LastScriptElapsedTime;

                        foreach (var p in script.Parameters)
                        {
                            if (p is HarvestDelayScriptParameter)
                            {
                                // Harvest-delay parameters add their Value as whole minutes.
                                // Example: 12 simulated minutes plus a Value of 30 gives EndTime =
                                // StartTime + 42 minutes. Zero or negative values add nothing.
                                var addTime = TimeSpan.FromMinutes((int)((HarvestDelayScriptParameter)p).Value);
                                if (addTime > TimeSpan.Zero)
                                {
                                    EndTime = EndTime.AddMinutes(addTime.TotalMinutes);
                                }
                            }
                        }
                    }

                    // SimulationFinished is raised even when no simulation ran, so listeners see
                    // the same event pair on both paths.
                    IsSimulating = false;

                    OnEventTriggered(new ScriptModuleEventArgs()
                    {
                        Type = ScriptModuleEvents.SimulationFinished
                    });
                }
                catch (Exception ex)
                {
                    // A simulation failure ends Run here with code 73 and zero-length timing. The
                    // real run never starts.
                    this.isAbortRequested = false;
                    this.ResetDelayStatus();
                    IsSimulating = false;
                    lastError = new ErrorDescription()
                    {
                        Code = 73,
                        Exception = ex
                    };
                    EndTime = StartTime;
                    Gen2Core.Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                    OnEventTriggered(new ScriptModuleEventArgs()
                    {
                        Type = ScriptModuleEvents.Error,
                        Error = lastError
                    });
                    State = ScriptModuleStates.Error;
                    return;
                }
                #endregion simulation

                #region real run
                // Real run: results and the vacuum-warning flag are reset so this run reports its
                // own.
                scriptResults.Clear();
                hasVacuumError = false;
                if (!preserveScope || scope == null)
                {
                    scope = engine.CreateScope();
                }
                source = engine.CreateScriptSourceFromString(script.Content, script.ReferenceID);

                // Sources validated by ValidateFull are used as given. Otherwise a source is made
                // from each common script the Script lists.
                commonScriptSources = validatedCommonScriptSources == null ? new List<ScriptSource>() : validatedCommonScriptSources;
                if (validatedCommonScriptSources == null)
                {
                    foreach (var c in script.CommonScripts)
                    {
                        commonScriptSources.Add(engine.CreateScriptSourceFromString(c.Content, c.ReferenceID));
                    }
                }

                // Bound before the body executes, as in Simulate.
                scope.SetVariable("script", script);

                source.Execute(scope);
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
                // A missing main is thrown into the outer catch and reported with code 74.
                if (!scope.ContainsVariable("main"))
                {
                    throw new ScriptMissingMainFunctionException();
                }
                main = scope.GetVariable("main");

                //set parameters
                foreach (var p in this.script.Parameters)
                {
                    scope.SetVariable(p.ParameterName, p.Value);
                    p.ScriptStartTime = StartTime;
                }
                // Hardware names are bound after the parameters, so a parameter named like one of
                // them, such as "controller", is replaced by the hardware object.
                scope.SetVariable("controller", targetInstrument);
                scope.SetVariable("board", targetInstrument.Device);
                scope.SetVariable("executor", this);
                scope.SetVariable("loader", targetInstrument.LoaderModule);
                scope.SetVariable("pneumatics", targetInstrument.PneumaticModule);
                scope.SetVariable("thermocycler", targetInstrument.ThermalModule);
                scope.SetVariable("preader", targetPressureBoard);
                scope.SetVariable("treader", targetTemperatureBoard);
                scope.SetVariable("pclmanager", protocolManager);

                // Started and Running come before the task, as for a command line.
                OnEventTriggered(new ScriptModuleEventArgs()
                {
                    Type = ScriptModuleEvents.Started
                });

                // Started and Running are raised before the task starts, so RunTask's Finished,
                // Aborted or Error cannot be followed by a stale Running.
                State = ScriptModuleStates.Running;

                runningTask = Task.Factory.StartNew(() =>
                {
                    RunTask();
                });
            }
            catch (Exception ex)
            {
                this.isAbortRequested = false;
                this.ResetDelayStatus();

                commandResultOutputWriter.WriteLine("Unable to run script - " + ex.Message);

                lastError = new ErrorDescription()
                {
                    Code = 74,
                    Exception = ex
                };

                Gen2Core.Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                OnEventTriggered(new ScriptModuleEventArgs()
                {
                    Type = ScriptModuleEvents.Error,
                    Error = lastError
                });
                State = ScriptModuleStates.Error;
                #endregion realrun
            }
        }

        /// <summary>
        /// add_variable and set_variable both write into the current scope, which must already
        /// exist.
        /// </summary>
        public void add_variable(string variable_name, object variable_value)
        {
            scope.SetVariable(variable_name, variable_value);
        }

        public void set_variable(string variable_name, object variable_value)
        {
            scope.SetVariable(variable_name, variable_value);
        }

        private void RunTask()
        {
            try
            {
                // Records the loader's vacuum pressure and the thermal module's ambient
                // temperature at the start in the log.
                Gen2Core.Gen2Container.CurrentLog.Write(string.Format("Start Script '{0}' with vacuum level {1}psi and ambient temperature {2}C", script.Name, targetInstrument.LoaderModule.Status.VacuumPressure, targetInstrument.ThermalModule.Status.AmbientTemperature));

                // Starts the one-second progress ticks. On success the timer keeps ticking, but
                // UpdateProgress does nothing once the state leaves Running.
                progressTimer.Change(1000, 1000);

                // Set on the task before any script code runs here, so common scripts and main
                // both pass through TraceCallback.
                IronPython.Hosting.Python.SetTrace(engine, this.traceCallback);
                foreach (var commonSource in commonScriptSources)
                {
                    commonSource.Execute(scope);
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                }
                //get the main function
                dynamic dynamicMain = main;
                //execute the script
                dynamicMain();
                // Progress is forced to 100 because the timer's last value can be below it.
                Progress = 100;

                OnEventTriggered(new ScriptModuleEventArgs()
                {
                    Type = ScriptModuleEvents.Finished
                });
                isAbortRequested = false;
                ResetDelayStatus();
                // ResetChipIHS runs on every outcome. StopDataAcquisition and
                // ResetThermalPressureStatus run only on the abort and error paths.
                ResetChipIHS();
                State = ScriptModuleStates.Finished;
            }
            catch (ScriptAbortException)
            {
                this.isAbortRequested = false;
                this.ResetDelayStatus();
                commandResultOutputWriter.WriteLine("Script was aborted");

                // Stops the progress timer so the last Progress value stays.
                progressTimer.Change(System.Threading.Timeout.Infinite, 1000);
                // Stops recording only if the script itself started it, and closes the pressure
                // and temperature boards.
                this.StopDataAcquisition();
                this.ResetChipIHS();
                ResetThermalPressureStatus();
                OnEventTriggered(new ScriptModuleEventArgs()
                {
                    Type = ScriptModuleEvents.Aborted
                });
                State = ScriptModuleStates.Aborted;
            }
            catch (Exception e)
            {
                this.isAbortRequested = false;
                this.ResetDelayStatus();
                progressTimer.Change(System.Threading.Timeout.Infinite, 1000);
                this.StopDataAcquisition();
                this.ResetChipIHS();
                ResetThermalPressureStatus();
                commandResultOutputWriter.WriteLine(e.Message);
                lastError = new ErrorDescription()
                {
                    Code = 75,
                    Exception = e
                };

                Gen2Core.Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                OnEventTriggered(new ScriptModuleEventArgs()
                {
                    Type = ScriptModuleEvents.Error,
                    Error = lastError
                });

                State = ScriptModuleStates.Error;
            }
            finally
            {
                // Parameters are reset on every outcome. The null check covers a script cleared by
                // Reset while the task was running.
                if (script!=null)
                {
                    foreach (var p in this.script.Parameters)
                    {
                        p.Reset();
                    }
                }
            }
        }

        /// <summary>
        /// The IronPython engine should call this function very 100 line executions.
        /// This function will
        /// 1. Check if pausing has been requested and pause execution if it was.
        /// 2. Cause a script abort exception if aborting has been requested.
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="e"></param>
        /// <param name="arg"></param>
        /// <returns></returns>
        public TracebackDelegate TraceCallback(TraceBackFrame frame, string e, object arg)
        {
            var isBreakingExection = false;
            // Blocks while paused, while an abort is pending, or in break mode on a "line" event.
            // A pause request alone does not stop here; only Pause, called from pause_checkpoint,
            // sets isPaused. Each pass sleeps one second, so resume or abort can take up to a
            // second to act.
            while (isPaused || isAbortRequested ||(breakExecution && e=="line"))
            {
                // The frame snapshot is taken once per stop, not on every one-second pass.
                if(breakExecution && !isBreakingExection)
                {
                    isBreakingExection = true;
                    var info = new BreakExecutionInfo();
                    info.Line = (int)frame.f_lineno;
                    info.ReferenceID = frame.f_code.co_filename;
                    info.Locals = frame.f_locals as IEnumerable<object>;
                    info.Globals = frame.f_globals as IEnumerable<object>;
                }
                if (isAbortRequested)
                {
                    // The state becomes Aborting before the throw, so the status reads Aborting
                    // while the exception unwinds the script to RunTask or RunLineTask.
                    State = ScriptModuleStates.Aborting;
                    throw new ScriptAbortException();
                }
                System.Threading.Thread.Sleep(1000);
            }

            // Returning the same delegate keeps tracing on for the frames that follow.
            return this.traceCallback;
        }

        /// <summary>
        /// The IronPython engine should call this function very 100 line executions.
        /// This function will
        /// 1. Check if pausing has been requested and pause execution if it was.
        /// 2. Cause a script abort exception if aborting has been requested.
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="e"></param>
        /// <param name="arg"></param>
        /// <returns></returns>
        public TracebackDelegate SimulateTraceCallback(TraceBackFrame frame, string e, object arg)
        {
            // Aborts a simulation at the next traced event. Pause flags are ignored here, so
            // simulations run straight through.
            if (isAbortRequested)
            {
                throw new ScriptAbortException();
            }

            return this.simulateTraceCallback;
        }

        bool breakExecution;

        /// <summary>
        /// When the execution is in a breakpoint mood.
        /// This boolean will be true
        /// </summary>
        public bool IsExecutionBroken
        {
            get { return breakExecution; }
        }

        /// <summary>
        /// Break the execution
        /// </summary>
        public void BreakExecution()
        {
            // Break mode sets isPaused as well, so sleep loops wait too, while TraceCallback also
            // stops on each new line until ResumeBreakExecution.
            breakExecution = true;
            isPaused = true;
            isPauseRequested = false;
            startPauseTime = DateTime.Now;
            OnEventTriggered(
                new ScriptModuleEventArgs()
                {
                    Type = ScriptModuleEvents.Paused
                }
            );
            State = ScriptModuleStates.Paused;
        }

        public void ResumeBreakExecution()
        {
            breakExecution = false;
            isPaused = false;
            // The end estimate moves by the paused time: a 90-second break pushes EndTime 90 s
            // later.
            EndTime = EndTime + (DateTime.Now - startPauseTime);
            OnEventTriggered(new ScriptModuleEventArgs()
            {
                Type = ScriptModuleEvents.Resumed
            });   
            State = ScriptModuleStates.Running;
        }

        /// <summary>
        /// request pause
        /// </summary>
        public bool IsPauseRequested
        {
            get { return isPauseRequested; }
        }

        /// <summary>
        /// True only while script_delay is inside its sleep. The sleep loop and RescheduleDelay use
        /// it to handle the reschedule button and pending delay changes.
        /// </summary>
        protected bool isScriptDelayRun = false;
        /// <summary>
        /// Set by RescheduleDelay and consumed by the sleep loop, which recomputes its end and
        /// clears it. script_delay also checks it so that a pending value wins over the delay the
        /// script passes.
        /// </summary>
        private bool hasNewDelayValue = false;
        public bool HasNewDelayValue
        {
            get
            {
                lock (accessNewDelayValueLock)
                {
                    return hasNewDelayValue;
                }
            }
            set
            {
                lock (accessNewDelayValueLock)
                {
                    hasNewDelayValue = value;
                }
            }
        }

        public void RequestPause()
        {
            // Only sets the flag. The pause takes effect at the script's next pause_checkpoint,
            // either called directly or from a sleep that allows pausing.
            isPauseRequested = true;
            RaisePropertyChanged("StatusDescription");
        }

        public void CancelRequestPause()
        {
            // If the module is already paused, cancelling the request resumes it; otherwise only
            // the pending request is dropped.
            if (isPaused)
            {
                Resume();
            }
            else
            {
                isPauseRequested = false;
                RaisePropertyChanged("StatusDescription");
            }
        }

        private DateTime startPauseTime;
        public void Pause()
        {
            // Sets isPaused and clears the request. The script thread then waits in TraceCallback
            // or sleep until Resume.
            isPaused = true;
            isPauseRequested = false;
            startPauseTime = DateTime.Now;
            OnEventTriggered(new ScriptModuleEventArgs()
            {
                Type = ScriptModuleEvents.Paused
            });
            State = ScriptModuleStates.Paused;

        }

        public void Resume()
        {
            isPaused = false;
            // The paused time is added to EndTime so progress and the end label stay correct.
            EndTime = EndTime + (DateTime.Now - startPauseTime);
            OnEventTriggered(new ScriptModuleEventArgs()
            {
                Type = ScriptModuleEvents.Resumed
            });   
            State = ScriptModuleStates.Running;
        }

        public void RequestAbort()
        {
            // Polled by TraceCallback, SimulateTraceCallback, sleep and RunUI, which throw
            // ScriptAbortException when they see it.
            isAbortRequested = true;
            RaisePropertyChanged("StatusDescription");
        }

        public void CancelAbortRequest()
        {
            // Once Aborting, the abort exception is already on its way, so the request can no
            // longer be withdrawn.
            if (state != ScriptModuleStates.Aborting)
            {
                isAbortRequested = false;
                RaisePropertyChanged("StatusDescription");
            }
        }

        #endregion scriptExecution

        #region build-in python function

        public virtual void pause_checkpoint()
        {
            // Called from script code and from sleep. Pause only sets flags, so the actual waiting
            // happens at the next traced line or in the next pass of the sleep loop.
            if (isPauseRequested)
            {
                Pause();
            }
            RaisePropertyChanged("StatusDescription");
        }

        /// <summary>
        /// The flag to indicate where the data acquisition is started from script
        /// If it's not start from script, it could mean the data acquisition is started by user manually.
        /// This variable will affect a script abort event from where the script encounters error
        /// And we still need to stop data acquisition when script is aborted.
        /// </summary>
        protected bool dataAcquisitionFromScript = false;

        public virtual bool dataAcquisitionStartedFromScript()
        {
            return dataAcquisitionFromScript;
        }

        /// <summary>
        /// Start data acqusition
        /// </summary>
        /// <param name="filePath"></param>
        public virtual void StartDataAcquisition(string fileName, bool recordPressure = false, bool recordInstrument = false, bool recordTemperature = false, bool recordCarrierStates = false)
        {
            // Does nothing without a manager and a target instrument, and returns at once if the
            // manager is already Recording.
            if (dataAcquisitionManager != null && targetInstrument != null)
            {
                try
                {
                    if (dataAcquisitionManager.State == DataAcquisitionStates.Recording)
                    {
                        return;
                    }

                    if (recordPressure)
                    {
                        if (this.targetPressureBoard == null)
                        {
                            throw new Exception("targetPressureBoard is null");
                        }

                        // A board that is already open is closed and opened again, so each
                        // acquisition starts on a fresh connection. If it fails to open, the error
                        // is thrown.
                        if (this.targetPressureBoard.IsOpen)
                        {
                            this.targetPressureBoard.Close();
                        }
                        this.targetPressureBoard.Open();

                        if (!this.targetPressureBoard.IsOpen)
                        {
                            throw new Exception("Not able to connect Pressure Test Jig");
                        }

                    }
                    if (recordTemperature)
                    {
                        if (this.targetTemperatureBoard == null)
                        {
                            throw new Exception("targetTemperatureBoard is null");
                        }

                        if (this.targetTemperatureBoard.IsOpen)
                        {
                            this.targetTemperatureBoard.Close();
                        }
                        this.targetTemperatureBoard.Open();

                        if (!this.targetTemperatureBoard.IsOpen)
                        {
                            throw new Exception("Not able to connect Temperature Test Fixture");
                        }
                        this.targetTemperatureBoard.LoadConfiguration();
                        // The temperature board's loaded configuration goes to the manager before
                        // recording starts.
                        this.dataAcquisitionManager.TempConfig = this.targetTemperatureBoard.Configuration;

                        this.targetTemperatureBoard.SetDataStreamOff(false);
                    }


                    // Instrument and pneumatic events are subscribed, and the instrument is kept
                    // in acquisitionInstrument so StopDataAcquisition unsubscribes from the same
                    // object even if TargetInstrument changes.
                    targetInstrument.StatusChanged += targetInstrument_StatusChanged;
                    targetInstrument.PneumaticModule.CurrentStatesChanged += PneumaticModule_CurrentStatesChanged;
                    this.acquisitionInstrument = targetInstrument;                    

                    // Both boards have their time reference reset and their point events
                    // subscribed whatever the record flags say, so both boards must be set.
                    this.targetPressureBoard.ResetTimeReference(TimeSpan.FromSeconds(0));
                    this.targetTemperatureBoard.ResetTimeReference(TimeSpan.FromMilliseconds(0));
                    this.targetPressureBoard.PressurePointReceived += this.PressureBoard_PressurePointReceived;
                    this.targetTemperatureBoard.TemperaturePointReceived += this.TemperatureBoard_TemperaturePointReceived;
                    startAcquisitionTime = DateTime.Now;

                    // Carrier input names are passed only when carrier states are recorded and a
                    // carrier is installed; otherwise the list stays empty.
                    var names=new List<string>();
                    if(recordCarrierStates && targetInstrument.PneumaticModule.ChipCarrier!=null&&targetInstrument.PneumaticModule.ChipCarrier.Carrier!=null)
                    {
                        foreach(var input in targetInstrument.PneumaticModule.ChipCarrier.Carrier.Inputs)
                        {
                            names.Add(input.Name);
                        }
                    }

                    // The RuntimeContext handed to Start is resolved from the container, not taken
                    // from the runtime field.
                    dataAcquisitionManager.Start(fileName,Gen2Container.Current.Resolve<RuntimeContext>(), recordPressure, recordInstrument, recordTemperature, names);

                    if(recordCarrierStates)
                    {
                        // Snapshots at time zero give the recording a starting row before any
                        // change event arrives.
                        runtime.DataAcquisitionManager.AppendPneumaticStates(TimeSpan.FromMilliseconds(0), targetInstrument.PneumaticModule.CurrentStates);
                    }

                    if (recordInstrument)
                    {
                       runtime.DataAcquisitionManager.AppendInstrumentStatus(TimeSpan.FromMilliseconds(0), acquisitionInstrument.LoaderModule.Status, acquisitionInstrument.ThermalModule.Status, acquisitionInstrument.PneumaticModule.Status);                   
                    }

                    if (recordPressure)
                    {
                        this.targetPressureBoard.StartReadTimer();
                    }
                    // Set only after every step succeeded, so a failed start leaves
                    // StopDataAcquisition a no-op.
                    dataAcquisitionFromScript = true;
                }

                catch (Exception ex)
                {
                    throw ex;
                }

            }
        }

        /// <summary>
        /// Stop data acqusition
        /// </summary>
        public virtual void StopDataAcquisition()
        {
            try
            {
                // Acquisitions started outside a script are left running when a script stops or
                // fails.
                if (!this.dataAcquisitionFromScript)
                {
                    return;
                }
                if (dataAcquisitionManager != null)
                {
                    dataAcquisitionManager.Stop();
                }
                if (this.acquisitionInstrument != null)
                {
                    // Unsubscribes from the instrument remembered at start, then forgets it so the
                    // handlers stop appending.
                    this.acquisitionInstrument.StatusChanged -= targetInstrument_StatusChanged;
                    this.acquisitionInstrument.PneumaticModule.CurrentStatesChanged -= PneumaticModule_CurrentStatesChanged;
                    this.acquisitionInstrument = null;
                }
                this.targetPressureBoard.PressurePointReceived -= this.PressureBoard_PressurePointReceived;
                this.targetTemperatureBoard.TemperaturePointReceived -= this.TemperatureBoard_TemperaturePointReceived;

                // Open boards are closed, and the pressure board's read timer is stopped first.
                if (targetPressureBoard.IsOpen)
                {
                    targetPressureBoard.StopReadTimer();
                    targetPressureBoard.Close();
                }
                if (targetTemperatureBoard.IsOpen)
                {
                    targetTemperatureBoard.Close();
                }
                dataAcquisitionFromScript = false;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        protected DateTime startAcquisitionTime;
        protected Gen2Instrument.IGen2Instrument acquisitionInstrument = null;
        protected void PneumaticModule_CurrentStatesChanged(object sender, EventArgs e)
        {
            // Appends only while Recording with an acquisition instrument set, timestamped
            // relative to startAcquisitionTime.
            if (runtime.DataAcquisitionManager.State == DataAcquisitionStates.Recording)
            {
                if (this.acquisitionInstrument != null)
                {
                    runtime.DataAcquisitionManager.AppendPneumaticStates(DateTime.Now - startAcquisitionTime, this.acquisitionInstrument.PneumaticModule.CurrentStates);
                }
            }
        }


        protected void targetInstrument_StatusChanged(object sender, EventArgs e)
        {
            if (runtime.DataAcquisitionManager.State == DataAcquisitionStates.Recording)
            {
                if (this.acquisitionInstrument != null)
                {
                    runtime.DataAcquisitionManager.AppendInstrumentStatus(DateTime.Now - startAcquisitionTime, this.acquisitionInstrument.LoaderModule.Status, this.acquisitionInstrument.ThermalModule.Status, this.acquisitionInstrument.PneumaticModule.Status);
                }
            }
        }

        protected void TemperatureBoard_TemperaturePointReceived(object sender, TemperaturePoint e)
        {
            // Board points are appended as they arrive. Their timing comes from the board's time
            // reference, which was reset to zero at start.
            if (runtime.DataAcquisitionManager.State == DataAcquisitionStates.Recording)
            {
                if (this.acquisitionInstrument != null)
                {
                    runtime.DataAcquisitionManager.AppendTemperaturePoint(e);
                }
            }
        }

        protected void PressureBoard_PressurePointReceived(object sender, PressurePoint e)
        {
            if (runtime.DataAcquisitionManager.State == DataAcquisitionStates.Recording)
            {
                if (this.acquisitionInstrument != null)
                {
                    runtime.DataAcquisitionManager.AppendPressurePoint(e);
                }
            }
        }

        public virtual TimingToken start_timer()
        {
            // The start is stored as DateTime.Now ticks wrapped in a TimeSpan, so elapsed time is
            // a plain tick difference.
            return new TimingToken() { StartTime = TimeSpan.FromTicks(DateTime.Now.Ticks) };
        }

        public virtual double get_elapsed_minutes(TimingToken token)
        {
            // Example: a token taken 90 s earlier gives 1.5 minutes, or 90 from
            // get_elapsed_seconds.
            return TimeSpan.FromTicks(DateTime.Now.Ticks - token.StartTime.Ticks).TotalMinutes;
        }

        public virtual double get_elapsed_seconds(TimingToken token)
        {
            return TimeSpan.FromTicks(DateTime.Now.Ticks - token.StartTime.Ticks).TotalSeconds;
        }

        public class TimingToken
        {
            public TimeSpan StartTime;
        }
        /// <summary>
        /// Export data from logged file
        /// </summary>
        /// <param name="option"></param>
        public virtual void ExportData(string option, string infile, string outfile, long interval=500)
        {
            // Returns silently without a manager, with a null or missing input file, or with a
            // null output file. A file that fails to open throws.
            if (dataAcquisitionManager != null)
            {
                if (infile == null)
                {
                    return;
                }
                else if (!File.Exists(infile))
                {
                    return;
                }
                if (outfile == null)
                {
                    return;
                }
                try
                {
                    DataAcquisitionDataContainer container = dataAcquisitionManager.OpenFile(infile);

                    if (container == null)
                    {
                        throw new Exception(string.Format("Failed to open data file {0}", infile));
                    }

                    // The option is matched ignoring case, to "CSV" or "SENSORARRAY". Any other
                    // option exports nothing.
                    switch (option.ToUpper())
                    {
                        case "CSV":
                            // The interval is turned into ticks: the default 500 ms becomes
                            // 5,000,000.
                            container.ExportToCSV(outfile, TimeSpan.FromMilliseconds(interval).Ticks);
                            break;
                        case "SENSORARRAY":
                            container.ExportToSensarrayCompatible(outfile);
                            break;
                    }
                }
                catch
                {
                    throw;
                }

            }

        }

        public virtual void script_delay(double time)
        {
            // A delay rescheduled before this call takes precedence over the argument. The flag
            // stays set, and the sleep loop then recomputes its end from ScriptDelayTime and
            // clears it.
            if (!HasNewDelayValue)
            {
                ScriptDelayTime = TimeSpan.FromSeconds(time);
            }
            // The button is shown for the whole delay and hidden again when sleep returns. An
            // abort thrown from sleep skips the hiding lines here.
            isScriptDelayRun = true;
            runtime.ShowRescheduleDelayBtn = true;
            sleep(ScriptDelayTime.TotalSeconds);
            isScriptDelayRun = false;
            runtime.ShowRescheduleDelayBtn = false;
        }
        /// <summary>
        /// Reset all the status of current running harvest script
        /// i.e. HasNewDelayValue, isScriptDelayRun.
        /// Additionally, reset lastDelayValue and lastScriptDelayRecord
        /// </summary>
        public void ResetDelayStatus(bool resetButtonSts = true)
        {
            // Clears the delay flags and, when asked, hides the reschedule button. The delay
            // record is then reloaded from the first parameter.
            this.isScriptDelayRun = false;
            HasNewDelayValue = false;
            if (resetButtonSts)
            {
                this.runtime.ShowRescheduleDelayBtn = false;
            }

            //Reset lastDelayValue
            if (this.script != null && this.script.Parameters != null && this.script.Parameters.Count > 0)
            {
                // The first parameter's Value is taken as whole minutes: a Value of 45 stores a
                // 45-minute period.
                this.lastScriptDelayRecord.Period = TimeSpan.FromMinutes((int)this.script.Parameters[0].Value);
                this.lastScriptDelayRecord.SliderValue = this.script.Parameters[0].LastSliderValue;
            }
        }

        /// <summary>
        /// Reschedule the delay script with the new value
        /// 1. Check whether the new delay value is different from the one set in paramater
        /// 2. If so, convert the ScriptDelayTime and assign the value to EndTime. (i.e. the end time of the script)
        /// 3. Save the value so it is free to cancel the parameter change by user at later time
        /// </summary>
        public void RescheduleDelay()
        {
            // Reads the first parameter's new minutes. If they differ from the record, EndTime
            // moves by the difference, the record is updated, and the running delay is told to
            // adopt the new length.
            if (script != null)
            {
                ScriptDelayTime = TimeSpan.FromMinutes((int)script.Parameters[0].Value);
                if (lastScriptDelayRecord.Period.CompareTo(ScriptDelayTime) != 0)
                {
                    // Example: a record of 30 minutes and a new value of 45 give 900 seconds, so
                    // EndTime moves 15 minutes later; a shorter value moves it earlier.
                    double deg = ScriptDelayTime.TotalSeconds - lastScriptDelayRecord.Period.TotalSeconds;
                    EndTime = EndTime.AddSeconds(deg);

                    lastScriptDelayRecord.Period = ScriptDelayTime;
                    lastScriptDelayRecord.SliderValue = this.script.Parameters[0].LastSliderValue;

                    HasNewDelayValue = true;

                    if (isScriptDelayRun)
                    {
                        // During a running delay the button stays visible only if the new delay is
                        // at least minScriptDelayAllowToSchedule, which is 10 s.
                        runtime.ShowRescheduleDelayBtn = (ScriptDelayTime.CompareTo(this.minScriptDelayAllowToSchedule) >= 0);
                    }
                }
            }
        }

        /// <summary>
        /// Cancel the reschedule of the delay script. Any changes made previously should be nullified.
        /// 1. Revert the script parameter. (i.e. having ScriptTimeInMinutes of HarvestDelayScriptParameter replaced by previous saved on).
        /// 2. Revert the LastSliderValue of ScriptParameter so the script panel would reset to last value.
        /// </summary>
        public void CancelRescheduleDelay()
        {
            // Restores the first parameter, which must be a HarvestDelayScriptParameter, to the
            // recorded minutes and slider value. EndTime and ScriptDelayTime are not changed here.
            if (script != null && script.Parameters != null && script.Parameters.Count > 0)
            {
                ((HarvestDelayScriptParameter)script.Parameters[0]).CurrentValue = (int)lastScriptDelayRecord.Period.TotalMinutes;
                ((HarvestDelayScriptParameter)script.Parameters[0]).LastSliderValue = lastScriptDelayRecord.SliderValue;
            }
        }

        /// <summary>
        /// Reset to UID protocol in HybPiperChamber using scripting
        /// </summary>
        public void ResetChipIHS()
        {
            // Sends ChipIHSMode.Insert to the device. RunTask calls this on every outcome.
            targetInstrument.Device.SetChipIHS((int)ChipIHSMode.Insert);
        }

        /// <summary>
        /// Reset Skip Pressure and Skip Thermal function
        /// </summary>
        public void ResetThermalPressureStatus()
        {
            // Clears the loader and pneumatic SkipPressure flags and the thermal NoThermal flag
            // after an abort or error.
            targetInstrument.LoaderModule.SkipPressure = false;
            targetInstrument.PneumaticModule.SkipPressure = false;
            targetInstrument.ThermalModule.NoThermal = false;
        }

        /// <summary>
        /// sleep
        /// </summary>
        /// <param name="time"></param>
        public virtual void sleep(double time, bool canPause=false)
        {
            // Waits under 2 s are a single blocking sleep with no pause or abort check.
            if (time < 2)
            {
                System.Threading.Thread.Sleep((int)(1000 * time));
            }
            else
            {
                // Longer waits track an end time and sleep in slices of at most 5 s, so pause,
                // abort and delay changes are noticed between slices.
                var startTime = DateTime.Now;
                var endTime = startTime.AddSeconds(time);
                TimeSpan waitTimeSpan = TimeSpan.FromSeconds(time);

                // explicitly merge Runtime AND local scripting option on whether it's taken into count to execute ScriptDelay
                this.SleepAllowPause = (this.runtime.CanPauseScript && canPause);

                while (waitTimeSpan.TotalMilliseconds > 0)
                {
                    // Pausing inside the wait needs both runtime.CanPauseScript and the caller's
                    // canPause.
                    if (sleepAllowPause)
                    {
                        this.pause_checkpoint();
                    }
                    // While paused, the remaining time is frozen and the end moves forward each
                    // second, so paused time does not count: 20 s left before a pause still leaves
                    // 20 s after it.
                    if (isAbortRequested || isPaused)
                    {
                        if (isAbortRequested)
                        {
                            State = ScriptModuleStates.Aborting;
                            // reset the SleepAllowPause incase it set to true to make this sleeping interutable in RunTime 
                            this.SleepAllowPause = false; 
                            throw new ScriptAbortException();
                        }

                        System.Threading.Thread.Sleep(1000);
                        startTime = DateTime.Now;
                        endTime = startTime + waitTimeSpan;
                    }
                    else
                    {
                        if (isScriptDelayRun)
                        {
                            if (HasNewDelayValue)
                            {
                                // A rescheduled delay is measured from this wait's start (or from
                                // the last resume): a delay 10 minutes in that changes to 45
                                // minutes leaves 35 minutes.
                                endTime = startTime.AddSeconds(this.ScriptDelayTime.TotalSeconds);
                                HasNewDelayValue = false;
                            }
                            //Check, if the remaining time is less than 10s and modifiableDelayTime is opened, hide the button
                            if (waitTimeSpan.CompareTo(this.minScriptDelayAllowToSchedule) < 0 && this.runtime.ShowRescheduleDelayBtn)
                            {
                                this.runtime.ShowRescheduleDelayBtn = false;
                            }
                        }

                        // Example: sleep(12) wakes after about 5, 5 and 2 seconds, recomputing the
                        // remainder from the clock each time.
                        System.Threading.Thread.Sleep(Math.Min(5000, (int)waitTimeSpan.TotalMilliseconds));
                        waitTimeSpan = endTime - DateTime.Now;
                    }
                }
            }

            // reset the SleepAllowPause incase it set to true to make this sleeping interutable in RunTime 
            this.SleepAllowPause = false; 
        }

        public void set_step(string description)
        {
            CurrentStepDescription = description;
        }
        public void append_result(string result)
        {
            // Each helper adds one result item, and ScriptResults notifies observers of the
            // collection.
            this.scriptResults.Add(new InfoScriptResultItem()
                {
                    Content=result
                });

        }
        public void append_warning(string result)
        {
            this.scriptResults.Add(new WarningScriptResultItem()
            {
                Content = result
            });
        }
        bool hasVacuumError=false;
        public void append_vacuum_error(string message)
        {
            // Only the first vacuum error of a run adds a warning, and it is a fixed text. The
            // flag is cleared by Reset and Run.
            if(!hasVacuumError)
            {
            this.scriptResults.Add(new WarningScriptResultItem()
            {
                Content = "Abnormal vacuum level encountered during script run"
            });
                hasVacuumError=true;
            }
        } 
        public void append_error(string result)
        {
            this.scriptResults.Add(new ErrorScriptResultItem()
            {
                Content = result
            });
        }
        public void set_error(string description)
        {
            append_error(description);
            // Records the error with code 0 and no exception. The script keeps running and the
            // state does not change.
            lastError = new ErrorDescription()
            {
                Code = 0,
                Exception = null
            };
        }

        public void set_error_code(int errorCode)
        {
            // The code is shown with an S prefix: 12 appends "Error S12" and becomes lastError's
            // code.
            append_error(string.Format("Error S{0}", errorCode));
            lastError = new ErrorDescription()
            {
                Code=errorCode,
                Exception=null
            };
        }
        #region UILibrary

        /// <summary>
        /// Show message on main UI thread by dynamic UI
        /// </summary>
        /// <param name="message"></param>
        /// <param name="loc"></param>
        /// <param name="btns"></param>
        /// <returns></returns>
        public virtual DialogResult show_message(string message, string loc, string btns)
        {
            // Shows a ConfirmDialog at the given location with the given buttons text and returns
            // the button the user chose.
            ConfirmDialog m = new ConfirmDialog();
            m.SetLocation(loc);
            return m.ShowMessage(message, btns);
        }

        /// <summary>
        /// Show multiple choice
        /// </summary>
        /// <param name="question"></param>
        /// <param name="choices"></param>
        /// <returns></returns>
        public virtual int ask_question(string question, object choices)
        {
            // choices must be a list whose items are all strings, or the cast throws. The answer
            // is the UI's result, cast to int.
            var choiceList = ((IList<object>)choices).Cast<string>().ToList();
            var ui = scriptUI.GetCommonScriptUI("MultipleChoiceQuestion");
            RunUI(ui);
            return (int)ui.GetResult();
        }

        /// <summary>
        /// Show messagebox
        /// </summary>
        /// <param name="title">the title of the filedialog</param>
        /// <param name="filter">the filter of the files based on the extension</param>
        /// <returns></returns>
        public virtual string open_file_dialog(string title, string filter)
        {
            // Returns the chosen file name after OK, and null after any other result.
            Invoker i = new Invoker(title, filter);

            if (i.Invoke() == System.Windows.Forms.DialogResult.OK)
            {
                return i.InvokeDialog.FileName;
            }

            return null;
        }

        IScriptUI scriptUI;

        public IScriptUI ScriptUI
        {
            get { return scriptUI; }
            set { scriptUI = value; }
        }

        public virtual void RunUI(ScriptUIDescriptor descriptor)
        {
            // The descriptor is built into the container that scriptUI provides and started before
            // the wait loop.
            descriptor.Build(scriptUI.GetScriptUIContainer());
            descriptor.InternalStart();

            //hold the script thread execution until the script UI has been ended.
            while (!descriptor.HasEnded)
            {
                // The script thread polls every 50 ms. A pending abort throws out of the wait, so
                // EndUI runs only after the descriptor reports it has ended.
                if (isAbortRequested)
                {
                    State = ScriptModuleStates.Aborting;
                    throw new ScriptAbortException();
                }
                System.Threading.Thread.Sleep(50);
            }

            scriptUI.EndUI(descriptor);
        }
        #endregion UILibrary

        #endregion build-in python function
    }
}
