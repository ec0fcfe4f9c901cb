/*
 * A script module for immediate simulation. Timing calls and sleeps are delegated to
 * runtime.SimulatedInstrument, so timers and LastScriptElapsedTime follow that instrument's
 * elapsed time rather than the wall clock. Prompts, dialogs, script UI, pause checkpoints, data
 * acquisition and export are answered with fixed values or do nothing, so a script runs without
 * waiting on the user.
 */
using System;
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
    public class TimelessScriptModule : ScriptModule
    {
        public TimelessScriptModule(RuntimeContext runtime, ScriptEngine engine)
            : base(runtime, engine)
        {
        }

        public override string StateSummary
        {
            get { return "Immediate Simulation Module"; }
        }

        public override void Reset()
        {
            // Results are cleared and the simulated instrument restarted before the base reset
            // runs.
            StartScriptSimulation();
            base.Reset();
        }

        public override TimeSpan LastScriptElapsedTime
        {
            get { return runtime.SimulatedInstrument.ElapsedTime; }            
        }


        public void StartScriptSimulation()
        {
            scriptResults.Clear();
            runtime.SimulatedInstrument.StartScriptSimulation();
        }


        public override TimingToken start_timer()
        {
            var st = new TimingToken();
            // The token records the simulated elapsed time when the timer starts, not the
            // wall-clock time.
            st.StartTime = runtime.SimulatedInstrument.ElapsedTime;
            return st;
        }

        public override double get_elapsed_minutes(TimingToken token)
        {
            // Example: with the instrument at 150 s and a token started at 90 s, the difference is
            // 60 s, so this returns 1.0 minute and get_elapsed_seconds returns 60.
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
            // When HasNewDelayValue is already set, the existing ScriptDelayTime is kept and the
            // script's time argument is ignored.
            if (!HasNewDelayValue)
            {
                ScriptDelayTime = TimeSpan.FromSeconds(time);
            }
            isScriptDelayRun = true;
            runtime.ShowRescheduleDelayBtn = true;

            this.sleep(ScriptDelayTime.TotalSeconds, false);
            isScriptDelayRun = false;
        }

        public override void sleep(double time, bool canPause = false)
        {
            // canPause is ignored, and the whole wait is handed to the simulated instrument.
            runtime.SimulatedInstrument.Sleep(time);
        }

        public override int ask_question(string question, object choices)
        {
            // Nobody can answer in this mode, so -1 is returned at once and the script goes on
            // without blocking.
            return -1;
        }

        public override DialogResult show_message(string message, string loc, string btns)
        {
            return DialogResult.None;
        }

        public override string open_file_dialog(string title, string filter)
        {
            return null;
        }

        public override void RunUI(ScriptUIDescriptor descriptor)
        {
        }

        public override void pause_checkpoint()
        {
        }

        public override void StopDataAcquisition()
        {
        }

        public override bool dataAcquisitionStartedFromScript()
        {
            return false;
        }

        public override void StartDataAcquisition(
            string fileName, 
            bool recordPressure = false,
            bool recordInstrument = false, 
            bool recordTemperature = false, 
            bool recordCarrierStates = false)
        {
        }

        public override void ExportData(string option, string infile, string outfile, long interval = 500)
        {
        }
    }
}
