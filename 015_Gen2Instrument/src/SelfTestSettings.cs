/*
 * Holds serializable self-test scheduling values in hours. The constructor sets defaults: a test
 * every 168 hours, monitored hourly, one idle hour, and an allowed window from hour 0 to hour 5.
 */
using System;

namespace Gen2Instrument
{
    [Serializable]
    public class SelfTestSettings
    {
        public double SelfTestPeriodInHours { get; set; }
        public double SelfTestMonitorFrequencyInHours { get; set; }
        public double IdlePeriodInHours { get; set; }
        public int AllowedEarliestTimeInHour { get; set; }
        public int AllowedLatestTimeInHour { get; set; }

        public SelfTestSettings()
        {
            this.AllowedEarliestTimeInHour = 0;
            this.AllowedLatestTimeInHour = 5;
            this.IdlePeriodInHours = 1;
            // 7 * 24 gives 168 hours; the double cast keeps the product floating-point.
            this.SelfTestPeriodInHours = 7 * (double)24; //every 7 days
            this.SelfTestMonitorFrequencyInHours = 1;
        }
    }
}
