/*
 * Models a thermocycler without real waiting. Before each waiting set-point change, it advances a
 * shared time tracker by the time the ramp would take at the last ramp rate.
 */
using System;

namespace Gen2Instrument
{
    public class Gen2TimelessThermocyclerModule : Gen2ThermocyclerModuleBase
    {
        ITimelessTimeTracker timeTracker;
        public ITimelessTimeTracker TimeTracker
        {
            get { return timeTracker; }
            set { timeTracker = value; }
        }

        public override void TryBoot(BootModuleActivity activity)
        {
        }

        public override void SetTemperature(double temp, bool wait, double delta = 1.0)
        {
            if (lastRampRate > 0.0)
            {
                // For example, 25 → 95 °C at the default 3.0 gives 70 / 3.0 ≈ 23.3 s. The tracker
                // must be set before this runs.
                double estimatedTime = Math.Abs(lastSetTemp - temp) / lastRampRate;
                timeTracker.IncrementTime(TimeSpan.FromSeconds(estimatedTime));
            }

            base.SetTemperature(temp, wait, delta);
        }
    }
}
