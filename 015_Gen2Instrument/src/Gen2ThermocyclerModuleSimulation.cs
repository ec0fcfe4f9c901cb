/*
 * Stands in for thermocycler hardware by overriding the base hooks with timed progress, cached
 * values and an optional mode in which set points fail. No device is touched. The temperature
 * difference depends only on the last accepted set point. Because ramping is always reported as
 * false, waiting set-point calls return immediately.
 */
using System;
using System.Threading;
using FirmwareInterface;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Gen2Core;

namespace Gen2Instrument
{
    public class Gen2ThermocyclerModuleSimulation : Gen2ThermocyclerModuleBase
    {
        /// <summary>
        /// Advances progress in steps of 10 from 0 to 100, 200 ms apart, so boot takes about 2.2 s.
        /// </summary>
        public override void TryBoot(BootModuleActivity activity)
        {
            for (int i = 0; i <= 100; i += 10)
            {
                Thread.Sleep(200);
                activity.Progress = i;
            }
            activity.Progress = 100;
            activity.Title = "Thermocycler Initialized";
        }

        /// <summary>
        /// Toggles on every call in failure mode. Because it starts false, the first call is
        /// dropped and the second applied, and so on.
        /// </summary>
        bool bk = false;
        bool emulateSetTempFailure = false;
        public override void SetTemperature(double temp)
        {
            if (emulateSetTempFailure == true)
            {
                try
                {
                    // The time is refreshed even for a dropped set, so the monitor's timers
                    // restart while lastSetTemp keeps the old target.
                    lastTimeSetTemp = DateTime.Now;
                    if (bk)
                    {
                        lastSetTemp = temp;
                        lastActualSetTemp = TrySetTemperature(temp);
                    }
                    bk = !bk; //1 in every 2 sets fails.
                }
                catch (Exception ex)
                {
                    lastError = new ErrorDescription { Exception = ex, Code = 23 };
                    Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                    // otherwise, trigger error event and goes to major error state.
                    OnEventTriggered(new ThermocyclerModuleEventArgs { Description = "Set temp major error", Type = ThermocyclerModuleEvents.MajorError, Error = lastError });
                    State = ThermocyclerModuleStates.MajorError;
                }
            }
            else
            {                
                base.SetTemperature(temp);
            }
        }

        /// <summary>
        /// For a target of 60 and an accepted set of 60 this returns 0. After a dropped set it
        /// returns the gap to the previous target.
        /// </summary>
        public override double TryGetTempDifference(double target)
        {
            //diff to target is 0.0 when no temp error.
            return target - lastSetTemp;
        }

        public override double GetControledTemperatureFromStatus()
        {
            return lastStatus.CenterChuckTemperature;
        }

        /// <summary>
        /// Makes the waiting SetTemperature overload return right after sending the set point.
        /// </summary>
        public override bool IsChuckTemperatureRamping()
        {
            return false;
        }
    }
}
