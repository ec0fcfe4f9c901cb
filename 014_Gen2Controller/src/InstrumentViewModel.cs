/*
 * Drives an instrument from a manual control panel and exposes its status, an activity log and
 * inbound and outbound traffic logs for binding. Each Try method wraps one or more device calls in
 * a try/catch and hands them to QueueTask, which chains the actions as tasks so they run one after
 * another in call order, not on the caller. Every outcome, whether success text or an exception
 * message, goes through AppendLog, which posts the change to the dispatcher that owns the bound
 * log collections. SetInstrument moves the status and traffic subscriptions to a new instrument,
 * and status changes make bindings re-read the live properties.
 */
using Gen2Instrument;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Threading;
namespace Gen2Controller
{
    public class InstrumentViewModel : Gen2Core.ObservableObject
    {
        IGen2Instrument instrument;
        /// <summary>
        /// Dispatcher whose thread owns the three log collections; every change to them is posted
        /// through it.
        /// </summary>
        Dispatcher dispatcher;
        /// <summary>
        /// Tail of the chain of queued actions, guarded by taskSyncRoot; it stays null until the
        /// first action is queued.
        /// </summary>
        Task lastTask;
        private object taskSyncRoot = new object();
        public InstrumentViewModel(IGen2Instrument instrument, Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
            ActivityLog = new ObservableCollection<string>();
            TrafficInLog = new ObservableCollection<string>();
            TrafficOutLog = new ObservableCollection<string>();
            SetInstrument(instrument);
        }

        private void instrument_StatusChanged(object sender, System.EventArgs e)
        {
            UpdateStatus();
        }

        public void SetInstrument(IGen2Instrument instrument)
        {
            if (this.instrument != null)
            {
                // Handlers are removed from the old instrument before the swap so it stops feeding
                // status and traffic here; a null new instrument leaves no subscriptions.
                this.instrument.StatusChanged -= new EventHandler(instrument_StatusChanged);
                this.instrument.Device.TrafficIn -= new FirmwareInterface.DataTrafficEventHandler(Device_TrafficIn);
                this.instrument.Device.TrafficOut -= new FirmwareInterface.DataTrafficEventHandler(Device_TrafficOut);
            }
            this.instrument = instrument;
            if (this.instrument != null)
            {
                this.instrument.StatusChanged += new EventHandler(instrument_StatusChanged);
                this.instrument.Device.TrafficIn += new FirmwareInterface.DataTrafficEventHandler(Device_TrafficIn);
                this.instrument.Device.TrafficOut += new FirmwareInterface.DataTrafficEventHandler(Device_TrafficOut);
            }
        }

        /// <summary>
        /// The traffic handlers only forward the event data; the append methods make the hop to the
        /// dispatcher.
        /// </summary>
        private void Device_TrafficOut(object sender, FirmwareInterface.DataTrafficEventArgs e)
        {
            AppendTrafficOut(e.Data);
        }

        private void Device_TrafficIn(object sender, FirmwareInterface.DataTrafficEventArgs e)
        {
            AppendTrafficIn(e.Data);
        }

        public void AppendLog(string s)
        {
            // BeginInvoke queues the change on the dispatcher without waiting, so the queued
            // device actions never block on the UI.
            dispatcher.BeginInvoke(new Action(() =>
            {
                // At 20 entries nothing is removed, so the count reaches 21. From then on, each
                // add first drops the oldest line, which keeps a rolling window of 21 lines.
                if (ActivityLog.Count > 20)
                {
                    ActivityLog.RemoveAt(0);
                }
                // Whitespace at either end, such as a trailing newline, is stripped before
                // display.
                this.ActivityLog.Add(s.Trim());
            }));
        }

        public ObservableCollection<string> ActivityLog { get; private set; }

        public void AppendTrafficIn(string s)
        {
            dispatcher.BeginInvoke(new Action(() =>
            {
                // Same 21-line window as the activity log, applied to inbound traffic.
                if (TrafficInLog.Count > 20)
                {
                    TrafficInLog.RemoveAt(0);
                }
                this.TrafficInLog.Add(s.Trim());
            }));
        }

        public ObservableCollection<string> TrafficOutLog { get; private set; }

        public void AppendTrafficOut(string s)
        {
            dispatcher.BeginInvoke(new Action(() =>
            {
                // Same 21-line window, applied to outbound traffic.
                if (TrafficOutLog.Count > 20)
                {
                    TrafficOutLog.RemoveAt(0);
                }
                this.TrafficOutLog.Add(s.Trim());
            }));
        }

        private ObservableCollection<string> trafficInLogs;
        public ObservableCollection<string> TrafficInLog
        {
            get
            {
                return trafficInLogs;
            }
            private set
            {
                trafficInLogs = value;
            }
        }
        private void QueueTask(Action action)
        {
            // The lock makes reading and replacing lastTask one step, so two calls at the same
            // moment cannot both continue the same task and run their actions in parallel.
            lock (taskSyncRoot)
            {
                if (lastTask == null)
                {
                    lastTask = Task.Factory.StartNew(action);
                }
                else
                {
                    // ContinueWith with no options runs after the previous task ends, whether it
                    // succeeded, failed or was cancelled, so a failing action does not stop later
                    // ones.
                    lastTask = lastTask.ContinueWith(t =>
                    {
                        action();
                    });
                }
            }
        }
        #region Triggered States

        public void TrySetPump(bool state)
        {
            QueueTask(() =>
            {
                try
                {
                    // The device call comes first, so the success line is logged only if that call
                    // returns without throwing.
                    instrument.Device.SetPump(state);
                    AppendLog(state ? "Pump turned on" : "Pump turned off");
                }
                catch (Exception ex)
                {
                    // Any failure is reported as its message in the activity log and is not
                    // rethrown to the queue.
                    AppendLog(ex.Message);
                }
            });
        }

        public void TrySetVacuum(bool state)
        {
            QueueTask(() =>
            {
                try
                {
                    instrument.Device.SetVacuum(state);
                    AppendLog(state ? "Vacuum turned on" : "Vacuum turned off");
                }
                catch (Exception ex)
                {
                    AppendLog(ex.Message);
                }
            });
        }
        #endregion

        #region Regulators

        public void TrySetRegulator(int index, string s)
        {
            QueueTask(() =>
            {
                try
                {
                    // Parsing happens inside the queued action, so a bad string such as "abc"
                    // fails there and its message is logged; double.Parse uses the current
                    // culture.
                    double p = double.Parse(s);
                    // Clamps to the range 0 to 70: "85" becomes 70, "-3" becomes 0, and "12.5"
                    // stays as it is and is logged as 12.50.
                    p = Math.Max(0.0, Math.Min(p, 70.0));
                    instrument.Device.SetRegulator(index, p);
                    AppendLog(string.Format("Regulator {0} set to {1:F2}", index, p));
                }
                catch (Exception ex)
                {
                    AppendLog(ex.Message);
                }
            });
        }

        /// <summary>
        /// Raise and lower in one call: when up is true, the anvil is raised and both flags are
        /// ignored; otherwise the flags go to LowerAnvil, with back-and-front defaulting to true.
        /// </summary>
        public void TryAnvil(bool up, bool eject = false, bool withbackAndFront = true)
        {
            QueueTask(() =>
            {
                try
                {
                    if (up)
                    {
                        instrument.Device.RaiseAnvil();
                    }
                    else
                    {
                        instrument.Device.LowerAnvil(eject, withbackAndFront);
                    }
                    AppendLog(up ? "Anvil moved up" : "Anvil moved down");
                }
                catch (Exception ex)
                {
                    AppendLog(ex.Message);
                }
            });
        }

        public void TryEject()
        {
            QueueTask(() =>
            {
                try
                {
                    instrument.Device.EjectShuttle();
                    AppendLog("Shuttle ejected");
                }
                catch (Exception ex)
                {
                    AppendLog(ex.Message);
                }
            });
        }

        public void TryClose()
        {
            QueueTask(() =>
            {
                try
                {
                    // Passes the loader's UiAlwaysKeepDoorOpen setting to the shuttle close call.
                    instrument.Device.CloseShuttle(instrument.LoaderModule.UiAlwaysKeepDoorOpen);
                    AppendLog("Shuttle closed");
                }
                catch (Exception ex)
                {
                    AppendLog(ex.Message);
                }
            });
        }
        #endregion

        #region TEC and Heater
        public void TrySetTECHeater(int tecMode, int heaterMode)
        {
            QueueTask(() =>
            {
                try
                {
                    // A negative mode skips that unit. A TEC failure returns before the heater
                    // step, so for (2, 2), a TEC error leaves the heater mode untouched.
                    if (tecMode >= 0)
                    {
                        instrument.Device.SetTECMode(tecMode);
                        AppendLog(string.Format("TEC mode set to {0}", tecMode));
                    }
                }
                catch (Exception ex)
                {
                    AppendLog(ex.Message);
                    return;
                }
                // The heater step has its own try, so its failure is logged after any TEC success
                // line.
                try
                {
                    if (heaterMode >= 0)
                    {
                        instrument.Device.SetHeaterMode(heaterMode);
                        AppendLog(string.Format("Heater mode set to {0}", heaterMode));
                    }
                }
                catch (Exception ex)
                {
                    AppendLog(ex.Message);
                }
            });
        }

        public void TrySetTargetTemp(string s)
        {
            QueueTask(() =>
            {
                try
                {
                    double p = double.Parse(s);
                    // Clamps to the range -5 to 120: "150" becomes 120 and "-10" becomes -5.
                    p = Math.Max(-5, Math.Min(p, 120));
                    instrument.Device.SetTargetTemp(p);
                    AppendLog(string.Format("Target temperature set to {0:F2}", p));
                }
                catch (Exception ex)
                {
                    AppendLog(ex.Message);
                }
            });
        }
        #endregion
        public void TryEnableFullOperation()
        {
            QueueTask(() =>
            {
                try
                {
                    // These steps run in this order and stop at the first exception; any later
                    // steps and the success line are skipped, and only that exception's message is
                    // logged.
                    instrument.Device.EnableFullOperation();
                    instrument.Device.SetPump(true);
                    instrument.Device.SetChipIHS((int)FirmwareInterface.ChipIHSMode.VacuumAssisted);
                    instrument.Device.ScanInterfacePlate();
                    AppendLog("Full operation enabled");
                }
                catch (Exception ex)
                {
                    AppendLog(ex.Message);
                }
            });
        }

        public void TryRestartCommunication()
        {
            QueueTask(() =>
            {
                try
                {
                    instrument.Device.RestartCommunication();
                    AppendLog("Communication restarted");
                }
                catch (Exception ex)
                {
                    AppendLog(ex.Message);
                }
            });
        }

        public void TryRestartBoard()
        {
            QueueTask(() =>
            {
                try
                {
                    instrument.Device.RestartDevice();
                    AppendLog("Device restarted");
                }
                catch (Exception ex)
                {
                    AppendLog(ex.Message);
                }
            });
        }

        public void TryOpenDoor()
        {
            QueueTask(() =>
            {
                try
                {
                    instrument.Device.OpenDoor();
                    AppendLog("Door opened");
                }
                catch (Exception ex)
                {
                    AppendLog(ex.Message);
                }
            });
        }

        public void TryCloseDoor()
        {
            QueueTask(() =>
            {
                try
                {
                    instrument.Device.CloseDoor();
                    AppendLog("Door closed");
                }
                catch (Exception ex)
                {
                    AppendLog(ex.Message);
                }
            });
        }

        public void TryRaiseAnvil()
        {
            QueueTask(() =>
            {
                try
                {
                    instrument.Device.RaiseAnvil();
                    AppendLog("Anvil raised");
                }
                catch (Exception ex)
                {
                    AppendLog(ex.Message);
                }
            });
        }

        public void TryLowerAnvil(bool eject, bool withBackAndFront)
        {
            QueueTask(() =>
            {
                try
                {
                    instrument.Device.LowerAnvil(eject, withBackAndFront);
                    AppendLog("Anvil lowered");
                }
                catch (Exception ex)
                {
                    AppendLog(ex.Message);
                }
            });
        }

        public void TryDetectAndScanBarcode()
        {
            QueueTask(() =>
            {                 
                try
                {
                    string barcode;
                    bool? orientation;
                    int? traceCode;
                    // Read returns its results through out parameters. A null barcode or
                    // orientation is logged as a failed read, not as an exception, and a true
                    // orientation is logged as correct.
                    instrument.LoaderModule.Read(out barcode, out orientation, out traceCode);
                    AppendLog($"Detect and scan barcode executed:");
                    AppendLog(barcode == null ? "Failed to read barcode" : $"Barcode is: {barcode}");
                    AppendLog(orientation == null ? "Failed to read orientation" : $"Orientation is: {(orientation.Value ? "correct" : "wrong")}");
                }
                catch (Exception ex)
                {
                    AppendLog(ex.Message);
                }
            });
        }        

        public void UpdateStatus()
        {
            // Without an instrument no change is raised; otherwise, passing null asks bindings to
            // re-read every property below.
            if (instrument == null)
            {
                return;
            }
            RaisePropertyChanged(null);
        }

        #region Properties

        /// <summary>
        /// These properties read live from the instrument's module status on each get and cache
        /// nothing; UpdateStatus is what prompts bindings to fetch them again.
        /// </summary>
        public FirmwareInterface.ShuttleStates ShuttleState
        {
            get { return instrument.LoaderModule.Status.ShuttleState; }
        }

        public FirmwareInterface.DoorStates DoorState
        {
            get { return instrument.LoaderModule.Status.DoorState; }
        }

        public FirmwareInterface.AnvilStates AnvilState
        {
            get { return instrument.LoaderModule.Status.AnvilState; }
        }

        public double TankPressure
        {
            get { return instrument.PneumaticModule.Status.TankPressure; }
        }

        public double VacuumPressure
        {
            get { return instrument.PneumaticModule.Status.VacuumPressure; }
        }

        public string ThermalStatus
        {
            get
            {
                // Temperatures are shown with two decimals and the over-temperature status as at
                // least two lowercase hex digits; for example, 5 gives 0x05.
                return string.Format("Corner: {0:F2}C, Center: {1:F2}C, Shelf: {2:F2}C, Heatsink: {3:F2}C  Ambient: {4:F2}C TECValue: {5:F2} Overtemp: 0x{6:x2}",
                    instrument.ThermalModule.Status.CornerChuckTemperature, instrument.ThermalModule.Status.CenterChuckTemperature, instrument.ThermalModule.Status.ShelfChuckTemperature,
                    instrument.ThermalModule.Status.HeatsinkTemperature, instrument.ThermalModule.Status.AmbientTemperature, instrument.ThermalModule.Status.TECValue, instrument.LoaderModule.Status.OverTempStatus);
            }
        }

        public double ERegulatorP0Pressure
        {
            get
            {
                return instrument.PneumaticModule.Status.GetERegulatorP0Pressure();
            }
        }

        public string LastSwitchStates
        {
            // Shows the switch state as eight uppercase hex digits; for example, 255 gives S:
            // 0x000000FF.
            get { return "S: 0x" + instrument.Device.LastSwitchState.ToString("X8"); }
        }

        #endregion
    }
}
