using System;
using Gen2Core;

namespace Gen2Controller
{
    /// <summary>
    /// A value the user confirms before a run. It is bound into the script's scope under
    /// ParameterName when the script runs, and Reset afterwards.
    /// </summary>
    public class ScriptParameter : ObservableObject
    {
        public string ParameterName { get; set; }
        public virtual object Value { get; set; }
        public DateTime ScriptStartTime { get; set; }
        public double LastSliderValue { get; set; }

        public virtual void Reset()
        {
            ScriptStartTime = DateTime.MinValue;
            LastSliderValue = 0;
        }
    }

    /// <summary>
    /// Delay, in whole minutes, before the harvest at the end of a script. The delay may be up to
    /// MaxDelayTimeInMinutes after the script's own run time (ScriptTimeInMinutes).
    /// </summary>
    public class HarvestDelayScriptParameter : ScriptParameter
    {
        private int currentValue;

        public double MaxDelayTimeInMinutes { get; set; }
        public double ScriptTimeInMinutes { get; set; }

        public int CurrentValue
        {
            get { return currentValue; }
            set { currentValue = value; RaisePropertyChanged("CurrentValue"); }
        }

        public override object Value
        {
            get { return currentValue; }
            set { CurrentValue = Convert.ToInt32(value); }
        }

        public override void Reset()
        {
            base.Reset();
            CurrentValue = 0;
        }
    }

    /// <summary>A time of day (or duration) parameter.</summary>
    public class TimeScriptParameter : ScriptParameter
    {
        private TimeSpan currentValue;

        public TimeSpan DefaultValue { get; set; }

        public TimeSpan CurrentValue
        {
            get { return currentValue; }
            set { currentValue = value; RaisePropertyChanged("CurrentValue"); }
        }

        public override object Value
        {
            get { return currentValue; }
            set { CurrentValue = (TimeSpan)value; }
        }

        public override void Reset()
        {
            base.Reset();
            CurrentValue = DefaultValue;
        }
    }
}
