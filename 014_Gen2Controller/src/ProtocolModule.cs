/*
 * Turns the current Protocol's segments, repeats and slices into a queue of set-temperature and
 * wait instructions, then runs them one at a time on the target instrument while tracking state,
 * progress and remaining time. RunProtocol raises Started and parses on a background task. Each
 * call to ExecuteThermalInstruction dequeues and runs a single instruction, then raises
 * RunNextInstruction or Finished, so the sequence advances through event handlers rather than a
 * loop here. Pause and abort are flags set from outside and acted on inside sleep during wait
 * instructions, and Pause and Resume shift the end time so progress stays consistent. Parsing and
 * execution both lock the instruction queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gen2Core;
using Gen2Data;
using Gen2Instrument;
using ProtocolEditor;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using System.Threading.Tasks;


namespace Gen2Controller
{
    /// <summary>
    /// Says which ProtocolModuleEvents value fired; error events also fill the inherited Error with
    /// the module's lastError.
    /// </summary>
    public class ProtocolModuleEventArgs : ModuleEventArgs
    {
        public ProtocolModuleEvents Type { get; set; }
    }

    /// <summary>
    /// One line of result text; ProtocolResult joins the Content of every item in ProtocolResults.
    /// </summary>
    public class ProtocolResultItem
    {
        protected string content;

        public string Content
        {
            get
            {
                return content;
            }

            set
            {
                content = value;
            }
        }
    }

    /// <summary>
    /// Base for queued steps. ParseProtocol sets Location to the segment, repeat and slice the step
    /// came from, sets PCRCycle to repeat + 1, and fills EstimatedTime and RemainingTime in whole
    /// seconds.
    /// </summary>
    [Serializable]
    public class VelnoRiaInstruction
    {
        private ProtocolLocation location;
        private int pcrCycle;
        private int estimatedTime; 
        private int remainingTime;
        private string locationDescription;
        public ProtocolLocation Location
        {
            get
            {
                return location;
            }

            set
            {
                location = value;
            }
        }

        public int PCRCycle
        {
            get
            {
                return pcrCycle;
            }

            set
            {
                pcrCycle = value;
            }
        }

        public int EstimatedTime
        {
            get
            {
                return estimatedTime;
            }

            set
            {
                estimatedTime = value;
            }
        }

        public int RemainingTime
        {
            get
            {
                return remainingTime;
            }

            set
            {
                remainingTime = value;
            }
        }

        public string LocationDescription
        {
            get
            {
                return locationDescription;
            }

            set
            {
                locationDescription = value;
            }
        }
    }

    /// <summary>
    /// The 2.5 ramp default is replaced by the protocol's actual ramp rate during parsing, and
    /// every parsed instance has Wait set to true.
    /// </summary>
    [Serializable]
    public class SetTemperatureInstruction : VelnoRiaInstruction
    {
        double temperature;
        double calibratedTemperature;
        double rampRate = 2.5;
        bool wait;

        public double Temperature
        {
            get
            {
                return temperature;
            }

            set
            {
                temperature = value;
            }
        }

        public double CalibratedTemperature
        {
            get
            {
                return calibratedTemperature;
            }

            set
            {
                calibratedTemperature = value;
            }
        }

        public double RampRate
        {
            get
            {
                return rampRate;
            }

            set
            {
                rampRate = value;
            }
        }

        public bool Wait
        {
            get
            {
                return wait;
            }

            set
            {
                wait = value;
            }
        }
    }

    /// <summary>
    /// WaitTime is in seconds and is passed straight to sleep. Temperature is copied from the
    /// preceding set step and only feeds the activity text.
    /// </summary>
    [Serializable]
    public class WaitInstruction : VelnoRiaInstruction
    {
        int waitTime;
        double temperature;

        public int WaitTime
        {
            get
            {
                return waitTime;
            }

            set
            {
                waitTime = value;
            }
        }

        public double Temperature
        {
            get
            {
                return temperature;
            }

            set
            {
                temperature = value;
            }
        }
    }
    
    public class ProtocolModule : ObservableObject
    {
        protected ProtocolModuleStates state;

        public ProtocolModuleStates State
        {
            get { return state; }
            // Notifies only on a real change, with StateChanged raised before the State,
            // StatusDescription and CurrentActivity notifications. Paths that assign the field
            // directly, such as Parsing and Error, skip all of these.
            set { if (state != value) { state = value; OnStateChanged(); RaisePropertyChanged("State"); RaisePropertyChanged("StatusDescription"); RaisePropertyChanged("CurrentActivity"); } }
        }
        #region Events

        public event EventHandler<ProtocolModuleEventArgs> EventTriggered;
        /// <summary>
        /// Handlers run synchronously on the calling thread, which for events raised while parsing
        /// is the background task's thread.
        /// </summary>
        protected void OnEventTriggered(ProtocolModuleEventArgs args)
        {
            if (EventTriggered != null)
            {
                EventTriggered(this, args);
            }
        }

        public event EventHandler StateChanged;
        protected void OnStateChanged()
        {
            if (StateChanged != null)
            {
                StateChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        private Protocol currentProtocol;
        public Protocol CurrentProtocol
        {
            get { return currentProtocol; }
            set { currentProtocol = value; }
        }

        // Held as object so that this class loads where WPF is absent (Mono runs the runtime).
        private object currentProtocolCtrl;
        public ProtocolControl CurrentProtocolCtrl
        {
            get { return (ProtocolControl)currentProtocolCtrl; }
            set { currentProtocolCtrl = value; RaisePropertyChanged("CurrentProtocolCtrl"); }
        }
        /// <summary>
        /// Null when no protocol is loaded or the module is Idle. While Running, a pending abort
        /// request takes precedence over a pending pause, so with both set a protocol named X reads
        /// "Aborting X".
        /// </summary>
        public string StatusDescription
        {
            get
            {
                if (currentProtocol == null)
                    return null;
                string name = currentProtocol.Name;
                switch (State)
                {
                    case ProtocolModuleStates.Idle:
                        return null;
                    case ProtocolModuleStates.Running:
                            if (isAbortRequested)
                            {
                                return string.Format("Aborting {0}", name);
                            }
                            else
                            {
                                if (isPauseRequested)
                                {
                                    return string.Format("Pausing {0}", name);
                                }
                                else
                                {
                                    return string.Format("Running {0}", name);
                                }
                            }
                    case ProtocolModuleStates.Paused:
                            return string.Format("{0} Paused", name);
                    case ProtocolModuleStates.Pausing:
                        return string.Format("Pausing {0}...", name);
                    case ProtocolModuleStates.Resuming:
                        return string.Format("Resuming {0}...", name);
                    case ProtocolModuleStates.Aborting:
                        return string.Format("Aborting {0}...", name);
                    case ProtocolModuleStates.Finished:
                        return string.Format("{0} finished", name);
                    case ProtocolModuleStates.Aborted:
                        return string.Format("{0} aborted", name);
                    case ProtocolModuleStates.Error:
                        return string.Format("{0} error", name);
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// True only for these four states, so Paused, Parsing, Idle, Finished, Aborted and Error
        /// all count as not busy.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                if (State == ProtocolModuleStates.Running || State == ProtocolModuleStates.Resuming || State == ProtocolModuleStates.Pausing || State == ProtocolModuleStates.Aborting)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The request flags are set by the Request and Cancel methods on the caller's thread and
        /// polled by sleep on the execution thread. isPaused marks a pause actually taken at a
        /// checkpoint.
        /// </summary>
        protected bool isPauseRequested = false;
        protected bool isAbortRequested = false;
        protected bool isPaused = false;

        public virtual string StateSummary
        {
            get
            {
                // Decided purely by the runtime type of the target instrument.
                if (targetInstrument is Gen2InstrumentSimulation)
                {
                    return "Simulation Module";
                }
                else
                {
                    return "Actual Module";
                }
            }
        }
        protected Gen2Core.ObservableCollectionEx<ProtocolResultItem> protocolResults = new ObservableCollectionEx<ProtocolResultItem>();
        public Gen2Core.ObservableCollectionEx<ProtocolResultItem> ProtocolResults
        {
            get { return protocolResults; }
        }

        public string ProtocolResult
        {
            get
            {
                if (protocolResults.Count == 0)
                {
                    return "";
                }
                else
                {
                    // Each item is preceded by a newline, so items "A" and "B" give "\nA\nB",
                    // which starts with a newline.
                    return protocolResults.Aggregate("", (s, item) => s + "\n" + item.Content);
                }
            }
        }

        private IGen2Instrument targetInstrument;

        public IGen2Instrument TargetInstrument
        {
            get { return targetInstrument; }
            set { targetInstrument = value; }
        }

        /// <summary>
        /// Filled by ParseProtocol and drained by ExecuteThermalInstruction, both under a lock on
        /// this queue. The public getter hands out the same queue without taking that lock.
        /// </summary>
        protected Queue<VelnoRiaInstruction> instructions = new Queue<VelnoRiaInstruction>();

        protected VelnoRiaInstruction currentInstruction;

        public Queue<VelnoRiaInstruction> Instructions
        {
            get
            {
                return instructions;
            }
        }
        
        protected decimal? currentTemperature = null;
        
        protected SetTemperatureInstruction lastSetTemperatureInstruction;
        public decimal? CurrentTemperature
        {
            get
            {
                return currentTemperature;
            }
        }

        public VelnoRiaInstruction CurrentInstruction
        {
            get
            {
                return currentInstruction;
            }
        }

        protected string currentActivity;
        public string CurrentActivity
        {
            get { return currentActivity; }
            set { currentActivity = value; RaisePropertyChanged("CurrentActivity"); }
        }

        /// <summary>
        /// Null parses the whole protocol. Otherwise parsing skips every slice that comes before
        /// this segment, repeat and slice.
        /// </summary>
        protected ProtocolLocation? startLocation = null;

        protected double currentProgress = 0;
        public double CurrentProgress
        {
            get { return currentProgress; }
            set { currentProgress = value; RaisePropertyChanged("CurrentProgress"); }
        }

        /// <summary>
        /// Null until a parse has set the estimate and while no instruction is current. The value
        /// is the total remaining at the start of the current instruction, so it steps down once
        /// per instruction rather than every second.
        /// </summary>
        public TimeSpan? ProtocolRemainingTime
        {
            get 
            {
                if (protocolEstimatedTime.HasValue && currentInstruction != null)
                    return new TimeSpan(0, 0, currentInstruction.RemainingTime);
                return null;
            }
        }
        protected int totalNbInstructions = 0;
        protected int currentInstructionCounter = 0;
        
        protected DateTime protocolStartTime;
        public DateTime ProtocolStartTime
        {
            get { return protocolStartTime; }
            set { protocolStartTime = value; RaisePropertyChanged("ProtocolStartTime");}
        }

        protected DateTime protocolEndTime;
        public DateTime ProtocolEndTime
        {
            get { return protocolEndTime; }
            set { protocolEndTime = value; RaisePropertyChanged("ProtocolEndTime");}
        }

        protected TimeSpan? protocolEstimatedTime = null;
        public TimeSpan? ProtocolEstimatedTime
        {
            get { return protocolEstimatedTime; }
        }

        private decimal temperatureTolerance;
        public decimal TemperatureTolerance
        {
            get { return temperatureTolerance; }
        }

        private int waitTemperatureTimeOutMs;
        public int WaitTemperatureTimeOutMs
        {
            get { return waitTemperatureTimeOutMs; }
        }

        private Timer sleepTimer;
        private int sleepTimerDueSecs = 0;
        private int sleepTimerClickSecs = 1;
        public int SleepTimerDueSecs
        {
            get { return sleepTimerDueSecs; }
        }

        protected bool sleepAllowPause = true;

        private Timer progressTimer;

        private RuntimeContext runtime;

        public ProtocolModule(RuntimeContext context)
        {
            runtime = context;
            // A due time of -1 creates the timer stopped. ParseProtocol and Resume start it with
            // Change(1000, 1000), and the finish and error paths stop it again with Change(-1,
            // ...).
            progressTimer = new Timer(new TimerCallback(UpdateProgress), null, -1, 1000);
        }

        protected Gen2Instrument.ErrorDescription lastError;
        public Gen2Instrument.ErrorDescription LastError
        {
            get { return lastError; }
            set { lastError = value; }
        }

        #region Execution Recovery
        public int ActiveSegIndex = 0;
        public int ActiveSliceIndex = 0;
        public int ActivePcrCycle = 0;
        #endregion


        /// <summary>
        /// Acts only while Running. For a start of 10:00:00 and an end of 10:01:40, a call at
        /// 10:00:25 gives 25/100 = 0.25, so CurrentProgress becomes 25.
        /// </summary>
        public void UpdateProgress(object o = null)
        {

            if (State == ProtocolModuleStates.Running)
            {
                // If the run outlasts the estimate, the end is pulled to now, which makes the
                // ratio 1 and holds progress at 100.
                if (DateTime.Now > protocolEndTime)
                {

                    protocolEndTime = DateTime.Now;

                }

                CurrentProgress = (100) * Math.Min(100, Math.Max(0, ((DateTime.Now - protocolStartTime).TotalSeconds / (protocolEndTime - protocolStartTime).TotalSeconds)));
            }

        }

        /// <summary>
        /// Started is raised before the request flags are cleared. Parsing is then handed to a
        /// thread-pool task and the method returns at once, so parse failures arrive through the
        /// Error event rather than as exceptions to this caller.
        /// </summary>
        public void RunProtocol()
        {
            try
            {
                OnEventTriggered(new ProtocolModuleEventArgs() { Type = ProtocolModuleEvents.Started });

                isAbortRequested = false;
                isPaused = false;
                isPauseRequested = false;

                Task.Factory.StartNew(() => ParseProtocol());
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// With no protocol, the state is set to Error through the field, Error is raised, and the
        /// method returns before Parsed is ever raised.
        /// </summary>
        public void ParseProtocol()
        {
            if (currentProtocol == null)
            {
                lastError = new ErrorDescription() { Code = 90, Exception = new Exception("Empty protocol") };
                state = ProtocolModuleStates.Error;
                Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);

                OnEventTriggered(new ProtocolModuleEventArgs() { Type = ProtocolModuleEvents.Error, Error = lastError });

                return;
            }

            // Holding the lock keeps ExecuteThermalInstruction from dequeuing while the queue is
            // being cleared and rebuilt.
            lock (instructions)
            {
                try
                {
                    state = ProtocolModuleStates.Parsing;
                    double? previousTemperature = null;

                    instructions.Clear();

                    int segIndex = 0;
                    int sliceIndex = 0;

                    // Slice temperatures are clamped to the range 0 to 99, so 105 becomes 99 and
                    // -5 becomes 0.
                    double maxTemp = 99d;
                    double minTemp = 0;
                    foreach (ProtocolSegmentInfo segment in currentProtocol.Segments)
                    {
                        // A segment before the start segment is skipped. Inside the start segment,
                        // repeats before the start repeat are skipped, and inside that repeat,
                        // slices before the start slice are skipped; anything later is taken
                        // whole. For a start of segment 1, repeat 2, slice 1: segment 0 is
                        // dropped, repeats 0 and 1 of segment 1 are dropped, repeat 2 begins at
                        // slice 1, and repeat 3 and segment 2 are taken in full.
                        if (startLocation == null || segIndex >= startLocation.Value.OriginalProtocolSegmentIndex)
                        {
                            for (int repeat = 0; repeat < segment.Repeats; repeat++)
                            {
                                if (startLocation == null || repeat >= startLocation.Value.OriginalProtocolRepeat || segIndex > startLocation.Value.OriginalProtocolSegmentIndex)
                                {
                                    // Reset for each repeat so Location slice numbering restarts
                                    // at 0.
                                    sliceIndex = 0;
                                    foreach (ProtocolSliceInfo slice in segment.Slices)
                                    {
                                        if (startLocation == null || sliceIndex >= startLocation.Value.OriginalProtocolSliceIndex || repeat > startLocation.Value.OriginalProtocolRepeat || segIndex > startLocation.Value.OriginalProtocolSegmentIndex)
                                        {
                                            SetTemperatureInstruction navInstruction = new SetTemperatureInstruction();
                                            navInstruction.Temperature = Math.Max(minTemp, Math.Min(slice.Temperature, maxTemp));
                                            navInstruction.RampRate = currentProtocol.RampRate.ActualRampRate;
                                            navInstruction.Wait = true;
                                            navInstruction.Location = new ProtocolLocation()
                                            {
                                                OriginalProtocolRepeat = repeat,
                                                OriginalProtocolSegmentIndex = segIndex,
                                                OriginalProtocolSliceIndex = sliceIndex,
                                            };
                                            // The first generated step has no previous temperature
                                            // and keeps an EstimatedTime of 0. Otherwise the time
                                            // is the truncated |delta| / ramp, so 95 to 60 at a
                                            // ramp of 2.5 gives 35 / 2.5 = 14 s; a zero ramp rate
                                            // gives 0 instead of dividing.
                                            if (previousTemperature.HasValue)
                                            {
                                                double deltaTemp = Math.Abs(navInstruction.Temperature - previousTemperature.Value);                                              
                                                if (navInstruction.RampRate != 0)
                                                { 
                                                    navInstruction.EstimatedTime = (int)(deltaTemp / navInstruction.RampRate);
                                                    
                                                }
                                                else
                                                {
                                                    navInstruction.EstimatedTime = 0;
                                                }
                                            }

                                            // The slice's raw temperature is stored here, not the
                                            // clamped value kept on the instruction.
                                            previousTemperature = slice.Temperature;
                                            navInstruction.PCRCycle = repeat + 1;
                                            instructions.Enqueue(navInstruction);

                                            // Each kept slice yields a set step followed by a wait
                                            // step that shares its Location and cycle number. The
                                            // wait's estimate equals its duration.
                                            WaitInstruction waitInstruction = new WaitInstruction();
                                            waitInstruction.WaitTime = slice.Duration;
                                            waitInstruction.Location = navInstruction.Location;
                                            waitInstruction.EstimatedTime = waitInstruction.WaitTime;
                                            waitInstruction.Temperature = navInstruction.Temperature;
                                            waitInstruction.PCRCycle = repeat + 1;
                                            instructions.Enqueue(waitInstruction);
                                        }

                                        sliceIndex++;
                                    }
                                }
                            }
                        }

                        segIndex++;
                    }
                    // The counter is reset to 0 and the instruction total recorded for this run.
                    totalNbInstructions = instructions.Count;
                    currentInstructionCounter = 0;

                    currentProgress = 0;

                    // The sum of all estimates, in seconds, becomes ProtocolEstimatedTime and sets
                    // the end time that UpdateProgress measures against.
                    int totalEstimatedTimeFinal = 0;
                    foreach (VelnoRiaInstruction iComplete in instructions)
                    {

                        totalEstimatedTimeFinal += iComplete.EstimatedTime;
                    }

                    ProtocolStartTime = DateTime.Now; 

                    protocolEstimatedTime = new TimeSpan(0, 0, totalEstimatedTimeFinal);
                    ProtocolEndTime = protocolStartTime + protocolEstimatedTime.Value;

                    {
                        // Suffix sums: each instruction receives the time still to go from its own
                        // start. Estimates of 0, 30, 14 and 30 give a total of 74 and
                        // RemainingTime values of 74, 74, 44 and 30.
                        foreach (VelnoRiaInstruction iComplete in instructions)
                        {
                            iComplete.RemainingTime = totalEstimatedTimeFinal;
                            totalEstimatedTimeFinal -= iComplete.EstimatedTime;
                        }
                    }

                    // Progress updates begin one second after parsing and then repeat every
                    // second.
                    progressTimer.Change(1000, 1000);
                }
                catch (Exception ex)
                {
                    // The original message is folded into a new exception with code 91. Because
                    // state is set through the field, StatusDescription is raised by hand, and the
                    // progress timer is stopped before Error is raised.
                    lastError = new ErrorDescription() { Code = 91, Exception = new Exception("Unable to parse protocol: " + ex.Message) };
                    state = ProtocolModuleStates.Error;
                    Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                    RaisePropertyChanged("StatusDescription");
                    progressTimer.Change(-1, 1000);

                    OnEventTriggered(new ProtocolModuleEventArgs() { Type = ProtocolModuleEvents.Error, Error = lastError });
                }
            }

            OnEventTriggered(new ProtocolModuleEventArgs() { Type = ProtocolModuleEvents.Parsed });
        }

        /// <summary>
        /// Called on the execution thread by pause_checkpoint. startPauseTime is recorded for
        /// Resume. The progress timer keeps firing, but UpdateProgress does nothing outside
        /// Running.
        /// </summary>
        public void Pause()
        {
            isPaused = true;
            isPauseRequested = false;
            startPauseTime = DateTime.Now;

            OnEventTriggered(new ProtocolModuleEventArgs() { Type = ProtocolModuleEvents.Paused });
            State = ProtocolModuleStates.Paused;
        }

        /// <summary>
        /// Turns a pending pause request into an actual pause. sleep calls this on each pass while
        /// SleepAllowPause is true.
        /// </summary>
        public void pause_checkpoint()
        {
            if (isPauseRequested)
            {
                Pause();
            }

            RaisePropertyChanged("StatusDescription");
        }

        /// <summary>
        /// Only sets the flag. The pause takes effect at the next checkpoint inside a wait of 2 s
        /// or more, so a set-temperature step always completes first.
        /// </summary>
        public void RequestPause()
        {
            isPauseRequested = true;
            RaisePropertyChanged("StatusDescription");
        }

        /// <summary>
        /// Moves the end time and the estimated total later by the paused span so progress
        /// continues from where it stopped; a 40 s pause pushes the end 40 s later. Clearing
        /// isPaused is what lets sleep's loop continue.
        /// </summary>
        public void Resume()
        {
            isPaused = false;

            ProtocolEndTime += DateTime.Now - startPauseTime;

            protocolEstimatedTime += DateTime.Now - startPauseTime;

            OnEventTriggered(new ProtocolModuleEventArgs() { Type = ProtocolModuleEvents.Resumed });

            progressTimer.Change(1000, 1000);

            State = ProtocolModuleStates.Running;
        }

        /// <summary>
        /// Acted on inside sleep during a wait of 2 s or more, which then moves the state to
        /// Aborted.
        /// </summary>
        public void RequestAbort()
        {
            isAbortRequested = true;
            RaisePropertyChanged("StatusDescription");

        }

        /// <summary>
        /// Once sleep has entered Aborting, the flag stays set and this call does nothing.
        /// </summary>
        public void CancelAbortRequest()
        {
            if (State != ProtocolModuleStates.Aborting)//if abort command is sent, this request cannot be cancelled.
            {
                isAbortRequested = false;
                

                RaisePropertyChanged("StatusDescription");
            }
        }

        /// <summary>
        /// If the pause has already been taken, cancelling behaves exactly like Resume.
        /// </summary>
        public void CancelRequestPause()
        {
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

        public bool SleepAllowPause
        {
            get { return sleepAllowPause; }
            set { sleepAllowPause = value; RaisePropertyChanged("SleepAllowPause"); }
        }

        /// <summary>
        /// Time is in seconds. Under 2 s it is one plain Thread.Sleep with no pause or abort
        /// checks. Longer waits sleep in chunks of at most 5 s and recompute the remainder from
        /// endTime, so an abort is noticed within about 5 s.
        /// </summary>
        public void sleep(double time, bool canPause = false)
        {
  
            if (time < 2)
            {
                Thread.Sleep((int)(time * 1000));
                return;
            }
            DateTime endTime = DateTime.Now.AddSeconds(time);
            TimeSpan runningTime = TimeSpan.FromSeconds(time);
            while (runningTime.TotalMilliseconds > 0)
            {
                if (sleepAllowPause)
                {
                   
                    pause_checkpoint();
                }
                if (isAbortRequested || isPaused)
                {          
                    if (isAbortRequested)
                    {
                        // The state steps through Aborting to Aborted, pausing inside sleep is
                        // switched off, and the method returns. Leaving the state at Aborted makes
                        // ExecuteThermalInstruction raise neither RunNextInstruction nor Finished.
                        State = ProtocolModuleStates.Aborting;
                        this.SleepAllowPause = false;
                        OnEventTriggered(new ProtocolModuleEventArgs() { Type = ProtocolModuleEvents.Aborted });
                        State = ProtocolModuleStates.Aborted;
                        RaisePropertyChanged("StatusDescription");
                        return;
                    }
                    else
                    {
                        // While paused, the loop polls once a second and rebuilds endTime as now
                        // plus the unspent remainder, so a pause uses none of the wait. A 30 s
                        // wait paused after 10 s still has 20 s left after Resume.
                        Thread.Sleep(1000);
                        endTime = DateTime.Now;
                        endTime = endTime + runningTime;
                        continue;
                    }
                }
                Thread.Sleep(Math.Min(5000, (int)runningTime.TotalMilliseconds));
                runningTime = endTime - DateTime.Now;
            }
        }

        DateTime startPauseTime;

        /// <summary>
        /// Any instruction that is not a SetTemperatureInstruction is cast to WaitInstruction.
        /// Another subclass would therefore throw here and end in the caller's error path.
        /// </summary>
        private void RunInstruction()
        {
            try
            {
                if (currentInstruction is SetTemperatureInstruction)
                {
                    CurrentActivity = string.Format("Set Temperature to {0}", ((SetTemperatureInstruction)currentInstruction).Temperature.ToString());
                    OnEventTriggered(new ProtocolModuleEventArgs() { Type = ProtocolModuleEvents.UpdateActiveSlice });

                    // The ramp rate is sent before the target temperature so the move to the new
                    // setpoint uses it.
                    targetInstrument.ThermalModule.SetRampRate(((SetTemperatureInstruction)currentInstruction).RampRate);
                    targetInstrument.ThermalModule.SetTemperature(((SetTemperatureInstruction)currentInstruction).Temperature, ((SetTemperatureInstruction)currentInstruction).Wait, 1d);

                }
                else
                {
                    CurrentActivity = string.Format("Wait for {0}secs @{1}C", ((WaitInstruction)currentInstruction).WaitTime.ToString(), ((WaitInstruction)currentInstruction).Temperature.ToString());
                    // Sleeping in steps keeps the abort request checked during long waits.
                    sleep(((WaitInstruction)currentInstruction).WaitTime, false);
                   
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs one instruction while holding the queue lock, so a long wait keeps the lock for its
        /// whole length and a new parse must wait for it to end.
        /// </summary>
        public void ExecuteThermalInstruction()
        {
            lock (instructions)
            {
                try
                {
                    State = ProtocolModuleStates.Running;
                    // Dequeue on an empty queue throws InvalidOperationException, which lands in
                    // the catch below with code 92.
                    currentInstruction = instructions.Dequeue();

                    if (currentInstruction != null)
                    {
                        RunInstruction();
                    }
                    // The state is checked again because sleep may have moved it to Aborted.
                    // RunNextInstruction lets a handler call this method again for the next step.
                    if (state == ProtocolModuleStates.Running)
                    {
                        if (instructions.Count > 0)
                        {
                            OnEventTriggered(new ProtocolModuleEventArgs() { Type = ProtocolModuleEvents.RunNextInstruction });
                        }
                        else
                        {
                            // After the last instruction, the current instruction is cleared, the
                            // timer stopped and progress pinned at 100 before Finished is raised.
                            currentInstruction = null;
                            CurrentActivity = "";
                            progressTimer.Change(-1, 1000);
                            CurrentProgress = 100;

                            State = ProtocolModuleStates.Finished;

                            OnEventTriggered(new ProtocolModuleEventArgs() { Type = ProtocolModuleEvents.Finished });
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Unlike the parse error, this keeps the original exception under code 92 and
                    // moves the state to Error without raising StateChanged.
                    lastError = new ErrorDescription() { Code = 92, Exception = ex };
                    state = ProtocolModuleStates.Error;
                    Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                    RaisePropertyChanged("StatusDescription");
                    progressTimer.Change(-1, 1000);

                    OnEventTriggered(new ProtocolModuleEventArgs() { Type = ProtocolModuleEvents.Error, Error = lastError });
                }
            }
        }
    }
}
