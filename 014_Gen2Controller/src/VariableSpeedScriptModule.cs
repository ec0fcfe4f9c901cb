using System;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Threading;
using Gen2Core;
using Microsoft.Scripting;
using Microsoft.Scripting.Hosting;
using Microsoft.Scripting.Runtime;
using Microsoft.Scripting.Utils;
using System.Windows.Forms;

namespace Gen2Controller
{
    /// <summary>
    /// Represents a simulated module that runs scripts at a variable time speed
    /// </summary>
    /// <remarks>
    /// The so-called variable speed is merely <see cref="VariableSpeedInstrument.TimeSpeed"/>, a factor used to speed up or slow down 
    /// in time-dependent operations
    /// </remarks>
    public class VariableSpeedScriptModule : ScriptModule
    {
        /// <summary>
        /// Set it through TimeSpeed so the instrument receives the same factor.
        /// </summary>
        private double timeSpeed;

        /// <summary>
        /// Tell this module to speed up for <paramref>value</paramref> times than normal time speed
        /// </summary>
        public double TimeSpeed
        {
            get
            {
                return timeSpeed;
            }
            set
            {
                timeSpeed = value;
                // Keeps the instrument's factor in step with this module's.
                this.runtime.VariableSpeedInstrument.TimeSpeed = value;
            }
        }

        /// <summary>
        /// Create a variable speed script module bound to <paramref>runtime</paramref> and run scripts on the variable speed <paramref>engine</paramref>
        /// </summary>
        /// <param name="runtime"></param>
        /// <param name="engine"></param>
        public VariableSpeedScriptModule(RuntimeContext runtime, ScriptEngine engine)
            : base(runtime, engine)
        {
        }

        public override string StateSummary
        {
            get { return "Variable Speed Simulation Module"; }
        }

        public override void Reset()
        {
            // Clears the results and restarts the instrument's clock before the base reset.
            StartScriptSimulation();
            base.Reset();
        }

        public void StartScriptSimulation()
        {
            scriptResults.Clear();
            runtime.VariableSpeedInstrument.StartScriptSimulation();
        }

        public override TimeSpan LastScriptElapsedTime
        {
            get
            {
                return runtime.VariableSpeedInstrument.ElapsedTime;
            }
        }

        public override TimingToken start_timer()
        {
            var st = new TimingToken();
            st.StartTime = runtime.SimulatedInstrument.ElapsedTime;
            return st;
        }

        public override double get_elapsed_minutes(TimingToken token)
        {
            var elapsedTime = runtime.SimulatedInstrument.ElapsedTime - token.StartTime;
            return elapsedTime.TotalMinutes;
        }

        public override double get_elapsed_seconds(TimingToken token)
        {
            var elapsedTime = runtime.SimulatedInstrument.ElapsedTime - token.StartTime;
            return elapsedTime.TotalSeconds;
        }


        public override void script_delay(double time)
        {
            // A pending rescheduled delay value overrides the script's own argument, and the flag
            // below is raised only while sleeping.
            if (!HasNewDelayValue)
            {
                ScriptDelayTime = TimeSpan.FromSeconds(time);
            }
            isScriptDelayRun = true;
            runtime.ShowRescheduleDelayBtn = true;

            this.sleep(ScriptDelayTime.TotalSeconds, false);
            isScriptDelayRun = false;

        }

        /// <summary>
        /// Waits time * timeSpeed seconds of wall time. For example, time 10 at speed 0.5 waits 5
        /// s, taken in steps of up to 2 s.
        /// </summary>
        public override void sleep(double time, bool canPause = false)
        {
            // At a near-zero speed the instrument's clock is advanced by the full simulated time
            // instead.
            if (timeSpeed <= 0.0001)
                runtime.VariableSpeedInstrument.ElapsedTime += TimeSpan.FromSeconds(time); 
            // Short sleeps are done in a single call
            if (time * timeSpeed < 2f)   
            {
                // Under 2 s of wall time, one blocking sleep is done with no pause or abort
                // checks. For example, 3 s at 0.5 gives 1500 ms, and fractions of a millisecond
                // are truncated.
                System.Threading.Thread.Sleep((int)(time * timeSpeed * 1000d));
                return;
            }

            var now = DateTime.Now;
            var end = now.AddSeconds(time * timeSpeed);

            // HACK: Sleep might be short than expected, we should be sleep again
            var remained = TimeSpan.FromSeconds(time * timeSpeed);
            // The remaining time is recomputed from the wall clock on each pass, so a Sleep that
            // wakes early just loops again.
            while (remained.TotalMilliseconds > 0)
            {
                if (canPause)
                    pause_checkpoint();

                // Abort takes precedence over pause.
                if (isAbortRequested || isPaused)
                {
                    if (isAbortRequested)
                    {
                        // Update state and throw exception to abort
                        State = ScriptModuleStates.Aborting;
                        // The Aborting state is set before throwing, so observers see it while the
                        // exception unwinds the script.
                        throw new ScriptAbortException();

                    }
                    else
                    {
                        // While paused, wait in 1 s steps and shift the baseline so the remaining time is kept.
                        System.Threading.Thread.Sleep(1000);

                        now = DateTime.Now - (TimeSpan.FromSeconds(time * timeSpeed) - remained);
                        end = DateTime.Now + remained;
                        continue;
                    }
                }
                // Each step is at most 2 s, so abort and pause are noticed within about 2 s.
                System.Threading.Thread.Sleep((int)Math.Min(2000, remained.TotalMilliseconds));
                end = now.AddSeconds(time * timeSpeed);
                remained = end - DateTime.Now;
            }
        }

        /// <summary>
        /// Always return -1 immediately
        /// </summary>
        public override int ask_question(string question, object choices)
        {
            return -1;
        }

        /// <summary>
        /// Always return <see cref="DialogResult.None"/>
        /// </summary>
        public override DialogResult show_message(string message, string loc, string btns)
        {
            return DialogResult.None;
        }

        /// <summary>
        /// Always return null immediately
        /// </summary>
        public override string open_file_dialog(string title, string filter)
        {
            return null;
        }

        /// <summary>
        /// Do nothing
        /// </summary>
        public override void RunUI(ScriptUIDescriptor descriptor)
        {
        }

        /// <summary>
        /// Do nothing
        /// </summary>
        public override void pause_checkpoint()
        {
        }


        /// <summary>
        /// Do nothing
        /// </summary>
        public override void StartDataAcquisition(string fileName, bool recordPressure = false, bool recordInstrument = false, bool recordTemperature = false, bool recordCarrierStates = false)
        {
            
        }

        /// <summary>
        /// Do nothing, return false immediately
        /// </summary>
        public override bool dataAcquisitionStartedFromScript()
        {
            return false;
        }

        /// <summary>
        /// Do nothing
        /// </summary>
        public override void StopDataAcquisition()
        {
        }

        public override void ExportData(string option, string infile, string outfile, long interval = 500)
        {
            
        }
    }
}
