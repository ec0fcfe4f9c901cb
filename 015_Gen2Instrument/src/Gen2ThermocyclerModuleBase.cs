/*
 * Implements the common life cycle and safety logic of a thermocycler module. Each public
 * operation (boot, idle, shutdown, set temperature, ramp rate, mode, read difference) records its
 * request and calls a virtual Try* hook that subclasses override. A failure in a hook is turned
 * into an ErrorDescription with a fixed code, written to Gen2Container.CurrentLog, raised as a
 * MajorError event, and recorded as the MajorError state. UpdateStatus is fed status snapshots
 * and, while monitoring is enabled, checks sensor ranges, set-point timeouts and heater/TEC fuses.
 * The counters and timestamps shared by these checks are written by the setter methods. Fuse
 * thresholds come from an XML settings file.
 */
using System;
using System.Threading;
using System.IO;
using System.Xml.Serialization;
using FirmwareInterface;
using Gen2Core;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace Gen2Instrument
{
    public class Gen2ThermocyclerModuleBase : IGen2ThermocyclerModule
    {
        /// <summary>
        /// State starts Off. The setter raises StateChanged only when the value actually changes,
        /// so several MajorError assignments in a row notify listeners once.
        /// </summary>
        protected ThermocyclerModuleStates state = ThermocyclerModuleStates.Off;
        public ThermocyclerModuleStates State
        {
            get { return state; }
            set
            {
                if (state != value)
                {
                    state = value;
                    OnStateChanged();
                }
            }
        }

        /// <summary>
        /// Each failure path overwrites this field, so it only holds the most recent error.
        /// </summary>
        protected ErrorDescription lastError;
        public ErrorDescription LastError
        {
            get { return lastError; }
            set { lastError = value; }
        }



        #region chip temperature reading handling
        /// <summary>
        /// Defaults to true. UpdateStatus runs the fuse checks only when this is false.
        /// </summary>
        private bool isRevABoard = true;
        public bool IsRevABoard
        {
            get { return isRevABoard; }
            set { isRevABoard = value; }
        }
        /// <summary>
        /// Control thresholds: an element counts as being driven when the magnitude of its control
        /// output exceeds this value.
        /// </summary>
        private double CornnerHeaterControlThre = 30;
        private double EdgeHeaterControlThre = 30;
        private double ShelfHeaterControlThre = 30;
        /// <summary>
        /// Detected-voltage thresholds: a driven heater whose measured voltage magnitude is below
        /// this value counts as one faulty sample.
        /// </summary>
        private double CornnerHeaterDetectedVoltageThre = 2;
        private double EdgeHeaterDetectedVoltageThre = 2;
        private double ShelfHeaterDetectedVoltageThre = 2;
        /// <summary>
        /// TEC counterpart of the pairs above: a TEC value above TECControlThre with a current
        /// magnitude below TECCurrentThre is a faulty sample.
        /// </summary>
        private double TECControlThre = 20;
        private double TECCurrentThre = 1;// 1A;
        /// <summary>
        /// Number of consecutive faulty samples tolerated. A fuse error is raised when the counter
        /// exceeds this value, so 10000 trips on the 10001st bad sample in a row.
        /// </summary>
        private int CornnerHeaterErrorThre = 10000;
        private int EdgeHeaterErrorThre = 10000;
        private int ShelfHeaterErrorThre = 10000;
        private int TECErrorThre = 10000;
        /// <summary>
        /// Running counts of consecutive faulty samples. Any sample that is not faulty resets the
        /// matching counter to zero.
        /// </summary>
        private int CornnerHeaterError = 0;
        private int EdgeHeaterError = 0;
        private int ShelfHeaterError = 0;
        private int TECError = 0;

        /// <summary>
        /// lastSetTemp is the requested target. lastActualSetTemp is what TrySetTemperature
        /// returned (for example the calibrated value), and the status monitor compares against it.
        /// </summary>
        protected double lastSetTemp = 25;
        protected double lastActualSetTemp = 25;
        /// <summary>
        /// Starts the 20/90/120 s timers used by the wait loop and the monitor. MinValue makes
        /// every elapsed-time test pass until the first set.
        /// </summary>
        protected DateTime lastTimeSetTemp = DateTime.MinValue;
        /// <summary>
        /// Recorded before the mode hook runs. UpdateStatus skips the set-point deviation check
        /// while this is Off.
        /// </summary>
        protected ThermocyclerModes lastMode;
        /// <summary>
        /// Default rate of 3.0 used when a subclass estimates ramp time from it.
        /// </summary>
        protected double lastRampRate = 3.0;
        protected ThermocyclerModuleStatus lastStatus;
        /// <summary>
        /// Counts out-of-range status samples. An in-range sample does not reset it, so separate
        /// excursions add up.
        /// </summary>
        protected int nbOutOfRange = 0;
        /// <summary>
        /// Only incremented, by the status monitor. After one automatic retry, any further timeout
        /// is reported as an error.
        /// </summary>
        protected int SetTempTimeOutRetry = 0;
        /// <summary>
        /// Off by default: UpdateStatus stores snapshots but checks nothing until IsStatusMonitored
        /// is set true. Every error trip switches it back off.
        /// </summary>
        private bool isStatusMonitored = false;
        /// <summary>
        /// Serializes the timeout check so two concurrent UpdateStatus calls cannot both start a
        /// retry.
        /// </summary>
        private object stsUpdateLock = new object();
        #endregion

        #region thermocycler events triggering scheme
        public event EventHandler StateChanged;
        /// <summary>
        /// Listeners run synchronously on the thread that changed the state.
        /// </summary>
        protected void OnStateChanged()
        {
            if (StateChanged != null)
                StateChanged(this, EventArgs.Empty);
        }
        public event EventHandler<ThermocyclerModuleEventArgs> EventTriggered;
        /// <summary>
        /// Raised before the State change in every path of this class, so handlers still see the
        /// previous state.
        /// </summary>
        protected void OnEventTriggered(ThermocyclerModuleEventArgs args)
        {
            if (EventTriggered != null) EventTriggered(this, args);
        }
        #endregion

        bool noThermal;
        public bool NoThermal
        {
            get { return noThermal; }
            set { noThermal = value; }
        }

        #region thermocycler settings
        /// <summary>
        /// Returns false and keeps the current thresholds when the file is absent. Deserialization
        /// or file errors are not caught here and propagate to the caller.
        /// </summary>
        public virtual bool LoadSettings(string fileName = null)
        {
            if (fileName == null)
            {
                fileName = @"C:\Data\Configuration\ThermalSettings.xml";
            }
            if (!File.Exists(fileName)) return false;

            XmlSerializer ser = new XmlSerializer(typeof(ThermalSettings));
            ThermalSettings ts = new ThermalSettings();
            using (FileStream stream = File.Open(fileName, FileMode.Open, FileAccess.Read))
            {
                ts = (ThermalSettings)ser.Deserialize(stream);
            }
            // Copies all twelve thresholds. The running error counters are left untouched.
            this.CornnerHeaterControlThre = ts.CornnerHeaterControlThre;
            this.EdgeHeaterControlThre = ts.EdgeHeaterControlThre;
            this.ShelfHeaterControlThre = ts.ShelfHeaterControlThre;
            this.CornnerHeaterDetectedVoltageThre = ts.CornnerHeaterDetectedVoltageThre;
            this.EdgeHeaterDetectedVoltageThre = ts.EdgeHeaterDetectedVoltageThre;
            this.ShelfHeaterDetectedVoltageThre = ts.ShelfHeaterDetectedVoltageThre;
            this.TECControlThre = ts.TECControlThre;
            this.TECCurrentThre = ts.TECCurrentThre;
            this.CornnerHeaterErrorThre = ts.CornnerHeaterErrorThre;
            this.EdgeHeaterErrorThre = ts.EdgeHeaterErrorThre;
            this.ShelfHeaterErrorThre = ts.ShelfHeaterErrorThre;
            this.TECErrorThre = ts.TECErrorThre;
            return true;
        }

        /// <summary>
        /// Writes the current thresholds to the same default path that LoadSettings reads, unless
        /// another path is given.
        /// </summary>
        public virtual void SaveSettings(string fileName = null)
        {
            if (fileName == null)
            {
                fileName = @"C:\Data\Configuration\ThermalSettings.xml";
            }
            ThermalSettings ts = new ThermalSettings();
            ts.CornnerHeaterControlThre = this.CornnerHeaterControlThre;
            ts.EdgeHeaterControlThre = this.EdgeHeaterControlThre;
            ts.ShelfHeaterControlThre  = this.ShelfHeaterControlThre;
            ts.CornnerHeaterDetectedVoltageThre = this.CornnerHeaterDetectedVoltageThre;
            ts.EdgeHeaterDetectedVoltageThre = this.EdgeHeaterDetectedVoltageThre;
            ts.ShelfHeaterDetectedVoltageThre= this.ShelfHeaterDetectedVoltageThre;
            ts.TECControlThre = this.TECControlThre;
            ts.TECCurrentThre = this.TECCurrentThre;
            ts.CornnerHeaterErrorThre = this.CornnerHeaterErrorThre;
            ts.EdgeHeaterErrorThre =this.EdgeHeaterErrorThre;
            ts.ShelfHeaterErrorThre = this.ShelfHeaterErrorThre;
            ts.TECErrorThre = this.TECErrorThre;
            XmlSerializer ser = new XmlSerializer(typeof(ThermalSettings));
            // FileMode.Create replaces any existing file contents.
            using (FileStream stream = File.Open(fileName, FileMode.Create))
            {
                ser.Serialize(stream, ts);
            }
        }
        #endregion

        #region generic operations

        /// <summary>
        /// Reports progress 0 with a title, then lets TryBoot advance it. Success raises BootDone
        /// and moves to Ready. Any exception from TryBoot is logged with code 20 and ends in
        /// MajorError without BootDone.
        /// </summary>
        public virtual void Boot(BootModuleActivity activity)
        {
            try
            {
                activity.Progress = 0;
                activity.Title = "Initializing Thermocycler...";
                TryBoot(activity);
                // trigger module boot event to notify the instrument boot is completed
                OnEventTriggered(new ThermocyclerModuleEventArgs { Type = ThermocyclerModuleEvents.BootDone });

                // if completed, transition to ready mode.
                State = ThermocyclerModuleStates.Ready;
            }
            catch (Exception ex)
            {
                lastError = new ErrorDescription { Exception = ex, Code = 20 };
                Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                // otherwise, trigger error event and goes to major error state.
                OnEventTriggered(new ThermocyclerModuleEventArgs { Description = "Boot major error", Type = ThermocyclerModuleEvents.MajorError, Error = lastError });
                State = ThermocyclerModuleStates.MajorError;
            }
        }

        /// <summary>
        /// Default boot does nothing, so the base class boots straight to Ready.
        /// </summary>
        public virtual void TryBoot(BootModuleActivity activity)
        {
        }

        /// <summary>
        /// Success sets Ready even if the module was in MajorError before. A failure is logged with
        /// code 21.
        /// </summary>
        public virtual void Idle()
        {
            try
            {
                TryIdle();
                State = ThermocyclerModuleStates.Ready;
            }
            catch (Exception ex)
            {
                lastError = new ErrorDescription { Exception = ex, Code = 21 };
                Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                // otherwise, trigger error event and goes to major error state.
                OnEventTriggered(new ThermocyclerModuleEventArgs { Description = "Idle major error", Type = ThermocyclerModuleEvents.MajorError, Error = lastError });
                State = ThermocyclerModuleStates.MajorError;
            }
        }

        public virtual void TryIdle()
        {
        }

        /// <summary>
        /// Success raises ShutdownDone and then sets Off. A failure is logged with code 22 and sets
        /// MajorError instead.
        /// </summary>
        public virtual void Shutdown()
        {
            try
            {
                TryShutdown();
                OnEventTriggered(new ThermocyclerModuleEventArgs { Type = ThermocyclerModuleEvents.ShutdownDone });
                State = ThermocyclerModuleStates.Off;
            }
            catch (Exception ex)
            {
                lastError = new ErrorDescription { Exception = ex, Code = 22 };
                Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                // otherwise, trigger error event and goes to major error state.
                OnEventTriggered(new ThermocyclerModuleEventArgs { Description = "Shutdown major error", Type = ThermocyclerModuleEvents.MajorError, Error = lastError });
                State = ThermocyclerModuleStates.MajorError;
            }
        }

        public virtual void TryShutdown()
        {
        }

        /// <summary>
        /// Wraps TryGetTempDifference. A failure is logged with code 28, sets MajorError, and
        /// returns 9999.0 in place of a difference.
        /// </summary>
        public double GetTemperatureDifference(double target)
        {
            try
            {
                return TryGetTempDifference(target);
            }
            catch (Exception ex)
            {
                lastError = new ErrorDescription { Exception = ex, Code = 28 };
                Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                // otherwise, trigger error event and goes to major error state.
                OnEventTriggered(new ThermocyclerModuleEventArgs { Description = "Get temp major error", Type = ThermocyclerModuleEvents.MajorError, Error = lastError });
                State = ThermocyclerModuleStates.MajorError;
                // 9999.0 is far above any accuracy band, so a wait loop polling this value keeps
                // going until it sees the MajorError state and returns.
                return 9999.0;
            }
        }

        /// <summary>
        /// The default reports zero difference, which ends any wait at its first check.
        /// </summary>
        public virtual double TryGetTempDifference(double target)
        {
            return 0;
        }

        /// <summary>
        /// Reads the cached snapshot from UpdateStatus rather than querying hardware.
        /// </summary>
        public virtual double GetControledTemperatureFromStatus()
        {
            return lastStatus.CenterChipTemperature;
        }

        /// <summary>
        /// With this default the waiting overload of SetTemperature returns right after sending the
        /// set point.
        /// </summary>
        public virtual bool IsChuckTemperatureRamping()
        {
            return false;
        }



        /// <summary>
        /// With wait false this behaves like the one-argument overload. Otherwise it polls every
        /// 100 ms while the hook reports ramping. It stops when the difference is within delta,
        /// when more than 5 °C remains after 90 s, or on MajorError. With delta at or below 5 it
        /// also gives up after 120 s, and it restarts the thermal mode up to four times when the
        /// approach stalls.
        /// </summary>
        public virtual void SetTemperature(double temp, bool wait, double delta = 1.0)
        {
            if (NoThermal)
                return;
            int retry = 0;
            if (wait == false)
            {
                SetTemperature(temp);
            }
            else
            {
                // Measured before the new set point is sent, so it describes the gap at the start
                // of the ramp.
                double initialDiff = Math.Abs(GetTemperatureDifference(temp));
                SetTemperature(temp);
                while (IsChuckTemperatureRamping())
                {
                    double newDiff = Math.Abs(GetTemperatureDifference(temp));

                    if (newDiff <= delta) break; //diff not going to get smaller than that.

                    // Elapsed time counts from the most recent set, which each retry below renews.
                    if ((DateTime.Now - lastTimeSetTemp).TotalSeconds > 90.0 && newDiff > 5.0) break;

                    if (State == ThermocyclerModuleStates.MajorError)
                        return;

                    if (delta <= 5.0) //extra checking for desired accuracis <= 5.
                    {
                        // Because any difference above 5 °C already broke out of the loop after 90
                        // s, this warning only fires when delta < newDiff ≤ 5.
                        if ((DateTime.Now - lastTimeSetTemp).TotalSeconds > 120.0 && newDiff > delta)
                        {
                            string info = string.Format("Set temperature {0} unable to reach required accuracy {1}C after 120secs:  newDiff={2}C", temp, delta, newDiff);
                            Gen2Container.CurrentLog.Write(info, "Warning");
                            return;
                        }
                    }

                    // Retry only on large moves. For example, with initialDiff 30 and newDiff 29
                    // after 20 s, the change is 1 (< 2), so the mode is cycled Off/Full and the
                    // set point resent. The resend resets lastTimeSetTemp, so the next retry needs
                    // another 20 s.
                    if (retry < 4 && initialDiff > 5.0)
                    {
                        //start line not catching up.
                        if (Math.Abs(initialDiff - newDiff) < 2.0 || newDiff > initialDiff + 2.0)
                        {
                            if ((DateTime.Now - lastTimeSetTemp).TotalSeconds > 20.0)
                            {
                                retry++;
                                SetMode(ThermocyclerModes.Off);
                                Thread.Sleep(100);
                                SetMode(ThermocyclerModes.Full);
                                SetTemperature(temp);
                                string info = string.Format("Set temperature retry{0} for {1}C after 20secs: startDiff={2}C, newDiff={3}C", retry, temp, initialDiff, newDiff);
                                Gen2Container.CurrentLog.Write(info, "Warning");
                            }
                        }
                    }
                    Thread.Sleep(100);
                }
            }
        }
        /// <summary>
        /// NoThermal makes this a no-op. A hook failure is logged with code 23 and sets MajorError.
        /// </summary>
        public virtual void SetTemperature(double temp)
        {
            if (NoThermal)
                return;

            try
            {
                // Target and time are stored before the hook runs. If the hook throws, they still
                // change while lastActualSetTemp keeps its earlier value.
                lastSetTemp = temp;
                lastTimeSetTemp = DateTime.Now;
                lastActualSetTemp = TrySetTemperature(temp);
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

        /// <summary>
        /// Default hook: the actual set point equals the request.
        /// </summary>
        public virtual double TrySetTemperature(double temp)
        {
            // try to set the temperature
            return temp;
        }

        /// <summary>
        /// The rate is stored before the hook runs, so it is kept even when the hook throws (code
        /// 24).
        /// </summary>
        public virtual void SetRampRate(double rampRate)
        {
            try
            {
                lastRampRate = rampRate;
                TrySetRampRate(rampRate);
            }
            catch (Exception ex)
            {
                lastError = new ErrorDescription { Exception = ex, Code = 24 };
                Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                // otherwise, trigger error event and goes to major error state.
                OnEventTriggered(new ThermocyclerModuleEventArgs { Description = "Set ramp rate major error", Type = ThermocyclerModuleEvents.MajorError, Error = lastError });
                State = ThermocyclerModuleStates.MajorError;
            }
        }

        public virtual void TrySetRampRate(double rampRate)
        {
        }

        /// <summary>
        /// The mode is stored before the hook runs, so the monitor sees it even when the hook
        /// throws (code 26).
        /// </summary>
        public virtual void SetMode(ThermocyclerModes mode)
        {
            try
            {
                lastMode = mode;
                TrySetMode(mode);
            }
            catch (Exception ex)
            {
                lastError = new ErrorDescription { Exception = ex, Code = 26 };
                Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                // otherwise, trigger error event and goes to major error state.
                OnEventTriggered(new ThermocyclerModuleEventArgs { Description = "Set thermal mode major error", Type = ThermocyclerModuleEvents.MajorError, Error = lastError });
                State = ThermocyclerModuleStates.MajorError;
            }
        }

        public virtual void TrySetMode(ThermocyclerModes mode)
        {
        }

        /// <summary>
        /// Counts consecutive status samples where an element is driven but shows no response (low
        /// current or low detected voltage). It reports a blown fuse once a count passes its
        /// threshold. The TEC is checked first, then corner, edge and shelf heaters. Each later
        /// check runs only if every earlier one did not trip, so a trip leaves the remaining
        /// counters unchanged for that sample.
        /// </summary>
        private void CheckFuseStatus(ThermocyclerModuleStatus status)
        {
            if (Math.Abs(status.TECValue) > this.TECControlThre)
            {
                if (Math.Abs(status.TECCurrent) < this.TECCurrentThre)
                {
                    this.TECError++;
                }
                else
                {
                    this.TECError = 0;
                }
            }
            else
            {
                this.TECError = 0;
            }
            // A TEC trip uses code 19 with TECFuseBlowException and stops monitoring. The logged
            // line records the readings against their thresholds.
            if (this.TECError > this.TECErrorThre)
            {
                isStatusMonitored = false;
                lastError = new ErrorDescription { Code = 19, Exception = new TECFuseBlowException() };
                Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                Gen2Container.CurrentLog.Write(string.Format("TECValue={0},TECControlThre={1},TECCurrent={2},TECCurrentThre={3}",
                    status.TECValue, TECControlThre, status.TECCurrent, TECCurrentThre), "Error");
                OnEventTriggered(new ThermocyclerModuleEventArgs { Description = "TEC fuse has blown out.", Type = ThermocyclerModuleEvents.MajorError, Error = lastError });
                State = ThermocyclerModuleStates.MajorError;
            }
            else
            {
                // Every heater trip shares code 18 with HeaterFuseBlowException. Only the
                // description and the logged readings tell corner, edge and shelf apart.
                if (Math.Abs(status.CornerHeaterControlVoltage) > CornnerHeaterControlThre)
                {
                    if (Math.Abs(status.CornerHeaterDetectedVoltage) < CornnerHeaterDetectedVoltageThre)
                    {
                        this.CornnerHeaterError++;
                    }
                    else
                    {
                        this.CornnerHeaterError = 0;
                    }
                }
                else
                {
                    this.CornnerHeaterError = 0;
                }
                if (this.CornnerHeaterError > this.CornnerHeaterErrorThre)
                {
                    isStatusMonitored = false;
                    lastError = new ErrorDescription { Code = 18, Exception = new HeaterFuseBlowException() };
                    Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                    Gen2Container.CurrentLog.Write(string.Format("CornerHeaterControlVoltage={0},CornerHeaterControlThre={1},CornerHeaterDetectedVoltage={2},CornerHeaterDetectedVoltageThre={3}",
                        status.CornerHeaterControlVoltage, CornnerHeaterControlThre, status.CornerHeaterDetectedVoltage, CornnerHeaterDetectedVoltageThre), "Error");
                    OnEventTriggered(new ThermocyclerModuleEventArgs { Description = "Heater fuse has blown out", Type = ThermocyclerModuleEvents.MajorError, Error = lastError });
                    State = ThermocyclerModuleStates.MajorError;
                }
                else
                {
                    if (Math.Abs(status.EdgeHeaterControlVoltage) > EdgeHeaterControlThre)
                    {
                        if (Math.Abs(status.EdgeHeaterDetectedVoltage) < EdgeHeaterDetectedVoltageThre)
                        {
                            this.EdgeHeaterError++;
                        }
                        else
                        {
                            this.EdgeHeaterError = 0;
                        }
                    }
                    else
                    {
                        this.EdgeHeaterError = 0;
                    }
                    if (this.EdgeHeaterError > this.EdgeHeaterErrorThre)
                    {
                        isStatusMonitored = false;
                        lastError = new ErrorDescription { Code = 18, Exception = new HeaterFuseBlowException() };
                        Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                        Gen2Container.CurrentLog.Write(string.Format("EdgeHeaterControlVoltage={0},EdgeHeaterControlThre={1},EdgeHeaterDetectedVoltage={2},EdgeHeaterDetectedVoltageThre={3}",
                            status.EdgeHeaterControlVoltage, EdgeHeaterControlThre, status.EdgeHeaterDetectedVoltage, EdgeHeaterDetectedVoltageThre), "Error");
                        OnEventTriggered(new ThermocyclerModuleEventArgs { Description = "Heater fuse has blown out", Type = ThermocyclerModuleEvents.MajorError, Error = lastError });
                        State = ThermocyclerModuleStates.MajorError;
                    }
                    else
                    {
                        if (Math.Abs(status.ShelfHeaterControlVoltage) > ShelfHeaterControlThre)
                        {
                            if (Math.Abs(status.ShelfHeaterDetectedVoltage) < ShelfHeaterDetectedVoltageThre)
                            {
                                this.ShelfHeaterError++;
                            }
                            else
                            {
                                this.ShelfHeaterError = 0;
                            }
                        }
                        else
                        {
                            this.ShelfHeaterError = 0;
                        }
                        if (this.ShelfHeaterError > this.ShelfHeaterErrorThre)
                        {
                            isStatusMonitored = false;
                            lastError = new ErrorDescription { Code = 18, Exception = new HeaterFuseBlowException() };
                            Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                            Gen2Container.CurrentLog.Write(string.Format("ShelfHeaterControlVoltage={0},ShelfHeaterControlThre={1},ShelfHeaterDetectedVoltage={2},ShelfHeaterDetectedVoltageThre={3}",
                                status.ShelfHeaterControlVoltage, ShelfHeaterControlThre, status.ShelfHeaterDetectedVoltage, ShelfHeaterDetectedVoltageThre), "Error");
                            OnEventTriggered(new ThermocyclerModuleEventArgs { Description = "Heater fuse has blown out.", Type = ThermocyclerModuleEvents.MajorError, Error = lastError });
                            State = ThermocyclerModuleStates.MajorError;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recovery for a missed set point: cycle the mode, set the target to the currently
        /// measured temperature, hold for 30 s, then set the original target again. The final
        /// SetTemperature renews lastTimeSetTemp, which restarts the monitor's 90 s window. The
        /// caller's thread is blocked for more than 30 s, and when called from UpdateStatus the
        /// status lock is held throughout.
        /// </summary>
        private void SetTemperatureRetry()
        {
            // The target must be saved first, because setting the measured temperature overwrites
            // lastSetTemp.
            double set = lastSetTemp;
            double cur = GetControledTemperatureFromStatus();
            string info = string.Format("Set temperature {0}C retry: First Set to current measured {1}C", lastSetTemp, cur);
            Gen2Container.CurrentLog.Write(info, "Warnning");

            SetMode(ThermocyclerModes.Off);
            Thread.Sleep(100);
            SetMode(ThermocyclerModes.Full);
            SetTemperature(cur);
            Thread.Sleep(30000);
            SetTemperature(set);

            info = string.Format("Set temperature {0}C retry: Again Set to target, actual set {1}C", set, lastActualSetTemp);
            Gen2Container.CurrentLog.Write(info, "Warnning");
        }

        /// <summary>
        /// Writes one line with every temperature and drive reading from the last snapshot,
        /// alongside the target and actual set point, at Error severity.
        /// </summary>
        private void LogThermalStatus()
        {
            string info = string.Format("CenterChip={0}C,Target={1}C,ActualSet={2}C,Heatsink={3}C,ChuckCenter={4}C,ChuckCorner={5}C,ChuckShelf={6}C,Ambient={7}C,EdgeDetectedVoltage={8}V,EdgeControlVoltage={9}V,CornerDetectedVoltage={10}V,CornerControlVoltage={11}V,ShelfDetectedVoltage={12}V,ShelfControlVoltage={13}V,TECCurrent={14}A,TECVoltage={15}V,TECValue={16}",
            GetControledTemperatureFromStatus(), lastSetTemp, lastActualSetTemp, lastStatus.HeatsinkTemperature, lastStatus.CenterChuckTemperature, lastStatus.CornerChuckTemperature, lastStatus.ShelfChuckTemperature, lastStatus.AmbientTemperature, lastStatus.EdgeHeaterDetectedVoltage, lastStatus.EdgeHeaterControlVoltage,
            lastStatus.CornerHeaterDetectedVoltage, lastStatus.CornerHeaterControlVoltage, lastStatus.ShelfHeaterDetectedVoltage, lastStatus.ShelfHeaterControlVoltage, lastStatus.TECCurrent, lastStatus.TECVoltage, lastStatus.TECValue);
            Gen2Container.CurrentLog.Write(info, "Error");
        }


        /// <summary>
        /// Always stores the snapshot. Checks run only while monitoring is on and NoThermal is
        /// false. An out-of-range sensor reading takes priority over the set-point check. The fuse
        /// check runs afterwards in either case when IsRevABoard is false, even on a sample that
        /// has just tripped another error.
        /// </summary>
        public virtual void UpdateStatus(ThermocyclerModuleStatus newStatus)
        {
            lastStatus = newStatus;

            if (isStatusMonitored == true && noThermal == false)
            {
                // Valid ranges: heatsink 0–100 °C, and each chuck sensor −10–150 °C. Any one
                // reading outside its range makes the whole sample count as out of range.
                if (lastStatus.HeatsinkTemperature < 0.0 || lastStatus.HeatsinkTemperature > 100.0 ||
                    lastStatus.CenterChuckTemperature < -10.0 || lastStatus.CenterChuckTemperature > 150.0 ||
                    lastStatus.CornerChuckTemperature < -10.0 || lastStatus.CornerChuckTemperature > 150.0 ||
                    lastStatus.ShelfChuckTemperature < -10.0 || lastStatus.ShelfChuckTemperature > 150.0)
                {
                    // The counter is tested before it is incremented, so the trip (code 25) comes
                    // on the twelfth out-of-range sample.
                    if (nbOutOfRange > 10)
                    {
                        isStatusMonitored = false;
                        lastError = new ErrorDescription { Code = 25, Exception = new ArgumentOutOfRangeException() };
                        Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                        string info = string.Format("Heatsink={0}C, Center={1}C, Corner={2}C, Shelf={3}C",
                             lastStatus.HeatsinkTemperature, lastStatus.CenterChuckTemperature, lastStatus.CornerChuckTemperature, lastStatus.ShelfChuckTemperature);
                        Gen2Container.CurrentLog.Write(info, "Error");
                        // otherwise, trigger error event and goes to major error state.
                        OnEventTriggered(new ThermocyclerModuleEventArgs { Description = "Sensors out of normal operating range", Type = ThermocyclerModuleEvents.MajorError, Error = lastError });
                        State = ThermocyclerModuleStates.MajorError;
                    }
                    else
                    {
                        nbOutOfRange++;
                    }
                }
                else if (lastMode != ThermocyclerModes.Off)
                {
                    bool lockWasTaken = false;
                    try
                    {
                        // Monitor.Enter with the lockWasTaken flag lets the finally block release
                        // the lock only if it was actually acquired.
                        Monitor.Enter(stsUpdateLock, ref lockWasTaken);
                        // The threshold is more than 5 °C from the actual set point, allowed only
                        // for 90 s after the last set.
                        if (Math.Abs(GetControledTemperatureFromStatus() - lastActualSetTemp) > 5)
                        {
                            if ((DateTime.Now - lastTimeSetTemp).TotalSeconds > 90)
                            {
                                // A second timeout after one retry, or a timeout while already in
                                // MajorError, raises code 27 and stops monitoring. The first one
                                // triggers a single recovery attempt instead.
                                if (State == ThermocyclerModuleStates.MajorError || SetTempTimeOutRetry > 0)
                                {
                                    isStatusMonitored = false;
                                    lastError = new ErrorDescription { Code = 27, Exception = new TimeoutException() };
                                    Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                                    LogThermalStatus();
                                    OnEventTriggered(new ThermocyclerModuleEventArgs { Description = "Set temp timeout", Type = ThermocyclerModuleEvents.MajorError, Error = lastError });
                                    State = ThermocyclerModuleStates.MajorError;
                                }
                                else
                                {
                                    LogThermalStatus();
                                    SetTempTimeOutRetry += 1;
                                    SetTemperatureRetry();
                                }
                            }
                        }
                    }
                    finally
                    {
                        if (lockWasTaken) Monitor.Exit(stsUpdateLock);
                    }
                }
                if (IsRevABoard == false)
                    CheckFuseStatus(lastStatus);
            }
        }
        #endregion
        /// <summary>
        /// Must be set true for UpdateStatus to check anything. Also set false internally by every
        /// monitoring trip.
        /// </summary>
        public bool IsStatusMonitored
        {
            get { return isStatusMonitored; }
            set { isStatusMonitored = value; }
        }

        /// <summary>
        /// Returns the snapshot most recently passed to UpdateStatus.
        /// </summary>
        public ThermocyclerModuleStatus Status
        {
            get { return lastStatus; }
        }
    }

    /// <summary>
    /// Adds the event kind (BootDone, ShutdownDone, MajorError) to the description and error that
    /// ModuleEventArgs carries.
    /// </summary>
    public class ThermocyclerModuleEventArgs : ModuleEventArgs
    {
        public ThermocyclerModuleEvents Type { get; set; }
    }
}
