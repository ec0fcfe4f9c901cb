/*
 * Coordinates a Gen2 instrument made of a device plus pneumatic, thermocycler and loader modules,
 * exposing one state, one event stream and one status notification for the whole unit. Module
 * events and state changes are forwarded to the instrument's own subscribers once Create has wired
 * them. Boot opens the device, loads persisted settings, then boots the modules strictly in
 * pneumatic, thermal, loader order, stopping at the first failure with a MajorError state. While
 * running, device "stat" and "rtd" messages are parsed into status objects and pushed to the
 * modules. Small files under the configuration folder persist the alternate-air flag and the
 * self-test settings.
 */
using System;
using System.IO;
using System.Linq;
using Gen2Core;
using FirmwareInterface;

namespace Gen2Instrument
{
    public class Gen2InstrumentBase : IGen2Instrument
    {
        /// <summary>
        /// Grows by one entry per module booted and by append_boot_activity; it is never cleared
        /// here, so calling Boot again adds entries after the earlier ones.
        /// </summary>
        protected ObservableCollectionEx<BootModuleActivity> bootActivities = new ObservableCollectionEx<BootModuleActivity>();
        public ObservableCollectionEx<BootModuleActivity> BootActivities { get { return bootActivities; } }

        protected Gen2InstrumentStates state;
        public Gen2InstrumentStates State
        {
            get
            {
                return state;
            }
            // Raises StateChanged only when the value really changes, so assigning the current
            // state is silent.
            set
            {
                if (state != value)
                {
                    state = value;
                    OnStateChanged();
                }
            }
        }

        public event EventHandler<ModuleEventArgs> EventTriggered;
        public event EventHandler StatusChanged;
        private ErrorDescription lastError;
        public ErrorDescription LastError { get { return lastError; } }
        private SelfTestSettings selfTestConfig;
        public SelfTestSettings SelfTestConfig
        {
            get { return selfTestConfig; }
            set { selfTestConfig = value; }
        }

        /// <summary>
        /// Notifies listeners that fresh module status has been parsed; it is raised from the
        /// message handler, not from the state setter.
        /// </summary>
        protected void OnStatusChanged()
        {
            if (StatusChanged != null)
                StatusChanged(this, EventArgs.Empty);
        }

        protected void OnEventTriggered(ModuleEventArgs args)
        {
            if (EventTriggered != null)
                EventTriggered(this, args);
        }

        /// <summary>
        /// The sender overload lets forwarded module events keep the originating module as sender
        /// instead of this instrument.
        /// </summary>
        protected void OnEventTriggered(object sender, ModuleEventArgs args)
        {
            if (EventTriggered != null)
                EventTriggered(sender, args);
        }

        public event EventHandler StateChanged;

        protected void OnStateChanged()
        {
            if (StateChanged != null)
                StateChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Used for forwarded module state changes, so a StateChanged handler may receive a module
        /// rather than the instrument as sender and should not assume otherwise.
        /// </summary>
        protected void OnStateChanged(object sender)
        {
            if (StateChanged != null)
                StateChanged(sender, EventArgs.Empty);
        }
        public IGen2PneumaticModule PneumaticModule { get { return pneumaticModule; } }
        public IGen2ThermocyclerModule ThermalModule { get { return thermalModule; } }
        public IGen2LoaderModule LoaderModule { get { return loaderModule; } }
        public IGen2Device Device { get { return device; } }

        public virtual bool CanManuallyInstallInterfacePlate { get { return true; } }

        protected IGen2PneumaticModule pneumaticModule;
        protected IGen2ThermocyclerModule thermalModule;
        protected IGen2LoaderModule loaderModule;
        protected IGen2Device device;

        /// <summary>
        /// Starts in Off without raising StateChanged, because the backing field is set directly.
        /// No module events are subscribed yet; see Create.
        /// </summary>
        public Gen2InstrumentBase(IGen2Device device, IGen2PneumaticModule pneumaticModule, IGen2ThermocyclerModule thermocyclerModule,  IGen2LoaderModule loaderModule)
        {
            state = Gen2InstrumentStates.Off;
            this.device = device;
            this.pneumaticModule = pneumaticModule;
            this.loaderModule = loaderModule;
            this.thermalModule = thermocyclerModule;
        }

        /// <summary>
        /// Must be called, by a derived class since it is protected, before module events and state
        /// changes reach this instrument's subscribers. Each call adds the handlers again, so
        /// calling it twice would forward every module event twice.
        /// </summary>
        protected void Create()
        {
            pneumaticModule.EventTriggered += new EventHandler<PneumaticModuleEventArgs>(pneumaticModule_EventTriggered);
            loaderModule.EventTriggered += new EventHandler<LoaderModuleEventArgs>(loaderModule_EventTriggered);
            thermalModule.EventTriggered += new EventHandler<ThermocyclerModuleEventArgs>(thermalModule_EventTriggered);
            pneumaticModule.StateChanged += new EventHandler(pneumaticModule_StateChanged);
            loaderModule.StateChanged += new EventHandler(loaderModule_StateChanged);
            thermalModule.StateChanged += new EventHandler(thermalModule_StateChanged);
        }

        void thermalModule_StateChanged(object sender, EventArgs e)
        {
            OnStateChanged(sender);
        }

        void loaderModule_StateChanged(object sender, EventArgs e)
        {
            OnStateChanged(sender);
        }

        void pneumaticModule_StateChanged(object sender, EventArgs e)
        {
            OnStateChanged(sender);
        }

        void thermalModule_EventTriggered(object sender, ThermocyclerModuleEventArgs e)
        {
            OnEventTriggered(sender, e);
        }

        void loaderModule_EventTriggered(object sender, LoaderModuleEventArgs e)
        {
            OnEventTriggered(sender, e);
        }

        void pneumaticModule_EventTriggered(object sender, PneumaticModuleEventArgs e)
        {
            OnEventTriggered(sender, e);
        }

        bool isAlternateAirEnabled;
        public bool IsAlternateAirEnabled { get { return isAlternateAirEnabled; } }

        /// <summary>
        /// The flag is persisted only as the presence of a marker file: if the file exists,
        /// alternate air is enabled and digital output 19 is driven true, otherwise both are false.
        /// </summary>
        public virtual void LoadAlternateAir()
        {
            if (!File.Exists("C:\\Data\\Configuration\\AlternateAirEnabled.txt"))
            {
                isAlternateAirEnabled = false;
                device.SetDO(19, false);
            }
            else
            {
                isAlternateAirEnabled = true;
                device.SetDO(19, true);
            }
        }

        /// <summary>
        /// The flag and digital output change before the marker file is created or deleted, so if
        /// the file operation throws, the hardware already reflects the new state while the
        /// instrument is put into MajorError with code 15.
        /// </summary>
        public virtual void SetAlternateAir(bool state)
        {
            try
            {
                isAlternateAirEnabled = state;
                device.SetDO(19, state);
                if (isAlternateAirEnabled)
                {
                    File.Create("C:\\Data\\Configuration\\AlternateAirEnabled.txt").Dispose();
                }
                else
                {
                    File.Delete("C:\\Data\\Configuration\\AlternateAirEnabled.txt");
                }
            }
            catch (Exception e)
            {
                lastError = new ErrorDescription()
                {
                    Exception = e,
                    Code = 15
                };
                Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                OnEventTriggered(new InstrumentEventArgs() { Type = Gen2InstrumentEvents.MajorError, Description = e.Message });
                State = Gen2InstrumentStates.MajorError;
            }
        }

        /// <summary>
        /// Blocks the caller throughout, including fixed sleeps of 1000 ms and 250 ms, so it should
        /// not run on a UI thread.
        /// </summary>
        public virtual void Boot()
        {
            State = Gen2InstrumentStates.Booting;
            System.Threading.Thread.Sleep(1000);

            try
            {
                // Any exception in this setup block, including a missing device, a malformed
                // self-test XML file or a file error reading the alternate-air marker, is logged
                // with code 15, reported as a MajorError event and ends the boot before any module
                // is touched.
                device.LoadSettings(null);
                device.Open();
                device.RestartDevice();
                System.Threading.Thread.Sleep(250);
                device.GetVersion();
                LoadAlternateAir();
                // A missing self-test file is not an error here: LoadSelfTestConfig falls back to
                // default settings and returns false, which Boot ignores.
                LoadSelfTestConfig();
            }
            catch (Exception e)
            {
                lastError = new ErrorDescription()
                {
                    Exception = e,
                    Code = 15
                };
                Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                OnEventTriggered(new InstrumentEventArgs() { Type = Gen2InstrumentEvents.MajorError, Description = e.Message });
                State = Gen2InstrumentStates.MajorError;
                return;
            }

            // Each activity is added to BootActivities before the module boots, so observers can
            // watch its progress while the module's Boot call runs.
            BootModuleActivity pneumatic_activity = new BootModuleActivity();
            bootActivities.Add(pneumatic_activity);
            pneumaticModule.Boot(pneumatic_activity);

            // Thermal and loader are booted only if the pneumatic module reached Ready; a failure
            // here raises MajorError without a Description and without setting lastError.
            if (pneumaticModule.State != PneumaticModuleStates.Ready)
            {
                OnEventTriggered(new InstrumentEventArgs() { Type = Gen2InstrumentEvents.MajorError });
                State = Gen2InstrumentStates.MajorError;
            }
            else
            {
                BootModuleActivity thermal_activity = new BootModuleActivity();
                bootActivities.Add(thermal_activity);
                thermalModule.Boot(thermal_activity);

                if (thermalModule.State != ThermocyclerModuleStates.Ready)
                {
                    OnEventTriggered(new InstrumentEventArgs() { Type = Gen2InstrumentEvents.MajorError });
                    State = Gen2InstrumentStates.MajorError;
                }
                else
                {
                    BootModuleActivity loader_activity = new BootModuleActivity();
                    bootActivities.Add(loader_activity);
                    loaderModule.Boot(loader_activity);

                    // Unlike the other two modules, the loader is accepted in any state except
                    // MajorError, so for example a loader left Ejected still lets the boot finish
                    // as Ready.
                    if (loaderModule.State == LoaderModuleStates.MajorError)
                    {
                        OnEventTriggered(new InstrumentEventArgs() { Type = Gen2InstrumentEvents.MajorError });
                        State = Gen2InstrumentStates.MajorError;
                    }
                    else
                    {
                        try
                        {
                            // Display setup and enabling status monitoring happen only after all
                            // three modules booted; a failure here is logged with code 16 rather
                            // than 15, so the two codes separate setup failures from device-open
                            // failures.
                            Device.SetStatusDisplayMode(1, 4);
                            Device.SetTempDisplayMode(2, 10);
                            thermalModule.IsStatusMonitored = true;
                            pneumaticModule.IsStatusMonitored = true;
                            loaderModule.IsStatusMonitored = true;
                        }
                        catch (Exception e)
                        {
                            lastError = new ErrorDescription()
                            {
                                Exception = e,
                                Code = 16
                            };
                            Gen2Container.CurrentLog.Write(lastError.Exception, lastError.Code);
                            OnEventTriggered(new InstrumentEventArgs() { Type = Gen2InstrumentEvents.MajorError, Description = e.Message });
                            State = Gen2InstrumentStates.MajorError;
                            return;
                        }
                        // Ready is set before BootDone is raised, so BootDone handlers already see
                        // the final state.
                        State = Gen2InstrumentStates.Ready;
                        OnEventTriggered(new InstrumentEventArgs() { Type = Gen2InstrumentEvents.BootDone });
                    }
                }
            }
        }

        /// <summary>
        /// Sets Ready after the modules' Idle calls without checking their outcome, so the
        /// instrument state can read Ready even if a module did not idle.
        /// </summary>
        public void Idle()
        {
            pneumaticModule.Idle();
            loaderModule.Idle();
            thermalModule.Idle();
            State = Gen2InstrumentStates.Ready;
        }

        /// <summary>
        /// Adds a progress row that the update methods below then modify in place.
        /// </summary>
        public void append_boot_activity(string title)
        {
            bootActivities.Add(new BootModuleActivity() { Title = title, Progress = 0 });
        }

        /// <summary>
        /// Only the most recent entry is updated; with an empty list this does nothing.
        /// </summary>
        public void update_last_boot_activity(double progress)
        {
            var last = bootActivities.LastOrDefault();
            if (last != null)
                last.Progress = progress;
        }

        public void update_last_boot_activity(string title, double progress)
        {
            var last = bootActivities.LastOrDefault();
            if (last != null)
            {
                last.Title = title;
                last.Progress = progress;
            }
        }
        
        /// <summary>
        /// Status monitoring is turned off on all modules before any module shuts down, and the
        /// device is told not to restart before that, so no status polling runs against modules
        /// that are going down. No exception is caught, so a failing step leaves the state at
        /// ShuttingDown.
        /// </summary>
        public virtual void Shutdown()
        {
            State = Gen2InstrumentStates.ShuttingDown;
            device.PreventRestart();
            thermalModule.IsStatusMonitored = false;
            pneumaticModule.IsStatusMonitored = false;
            loaderModule.IsStatusMonitored = false;
            thermalModule.Shutdown();
            pneumaticModule.Shutdown();
            loaderModule.Shutdown();
            device.Close();
            OnEventTriggered(new InstrumentEventArgs() { Type = Gen2InstrumentEvents.ShutdownDone });
            State = Gen2InstrumentStates.Off;
        }

        /// <summary>
        /// The loader completes its load call first; only then is the thermocycler set to 25.0 and
        /// switched to Full mode.
        /// </summary>
        public virtual void Load(bool skipVacuum = false, bool skipOrientation = false, bool skipInterface = false, bool keepDoorOpen = false)
        {
            loaderModule.Load(skipVacuum, skipOrientation, skipInterface, keepDoorOpen);
            thermalModule.SetTemperature(25.0);
            thermalModule.SetMode(ThermocyclerModes.Full);
        }

        /// <summary>
        /// The thermocycler is turned off and all valves closed and regulators 1 to 4 set to zero
        /// before the loader ejects, so the plate leaves with heating and pressure removed.
        /// </summary>
        public virtual void Eject(bool withInterfacePlate = true)
        {
            thermalModule.SetMode(ThermocyclerModes.Off);
            device.CloseAllValves();
            device.SetRegulator(1, 0);
            device.SetRegulator(2, 0);
            device.SetRegulator(3, 0);
            device.SetRegulator(4, 0);
            loaderModule.Eject(withInterfacePlate);
        }

        /// <summary>
        /// Order is the reverse of Eject: the loader retracts first and the thermocycler is turned
        /// off afterwards.
        /// </summary>
        public virtual void Retract()
        {
            loaderModule.Retract();
            thermalModule.SetMode(ThermocyclerModes.Off);
        }

        /// <summary>
        /// Turns vacuum on and then sets the loader's state directly to VacuumChecking instead of
        /// going through a loader method.
        /// </summary>
        public virtual void CheckVacuum()
        {
            SetVacuum(true);
            loaderModule.State = LoaderModuleStates.VacuumChecking;
        }

        /// <summary>
        /// Only returns the loader state to Ejected; the vacuum enabled by CheckVacuum is not
        /// switched off here.
        /// </summary>
        public virtual void CheckVacuumCanceled()
        {
            loaderModule.State = LoaderModuleStates.Ejected;
        }

        public virtual void SetVacuum(bool state)
        {
            device.SetVacuum(state);
        }

        /// <summary>
        /// Set by the first "stat" message so the board revision is decided once per instrument
        /// instance.
        /// </summary>
        private bool setBoardType;

        /// <summary>
        /// Message parameters are read by fixed position, so the field order here must match what
        /// the device sends. Any exception while parsing, such as a missing parameter or a wrong
        /// parameter type, is swallowed, and that message then produces no status update and no
        /// StatusChanged.
        /// </summary>
        protected virtual unsafe void device_MessageReceived(object sender, MessageEventArgs e)
        {
            try
            {
                Message message = e.Message;
                if (message.Name == "stat")
                {
                    PneumaticModuleStatus pneumaticStatus = new PneumaticModuleStatus();
                    pneumaticStatus.ElapsedTime = TimeSpan.FromSeconds(message.GetDouble(0));
                    // Vacuum pressure is parameter 1 and tank pressure parameter 2, the reverse of
                    // the order the properties are assigned in.
                    pneumaticStatus.TankPressure = message.GetDouble(2);
                    pneumaticStatus.VacuumPressure = message.GetDouble(1);
                    // Parameters 3 to 6 fill the four pressure sensors and 7 to 11 the five
                    // regulator sensors; for example i = 2 reads parameter 5 in the first loop and
                    // parameter 9 in the second.
                    for (int i = 0; i < 4; ++i)
                        pneumaticStatus.PressureSensors.elements[i] = message.GetDouble(i + 3);
                    for (int i = 0; i < 5; ++i)
                        pneumaticStatus.RegulatorSensors.elements[i] = message.GetDouble(7 + i);
                    // Parameter 12 must be a Hex32Parameter; it is a bit field where value 64 sets
                    // IsCompressorRunning, 128 sets HasCompressorTimeout and 65536 sets
                    // IsVacuumEnabled, and the whole word is also handed to the device as its last
                    // switch state.
                    uint state = (message.Parameters[12] as Hex32Parameter).Value;
                    pneumaticStatus.IsCompressorRunning = ((state & 64u) != 0);
                    pneumaticStatus.HasCompressorTimeout = ((state & 128u) != 0);
                    pneumaticStatus.IsVacuumEnabled = ((state & 65536u) != 0);
                    pneumaticModule.UpdateStatus(pneumaticStatus);

                    LoaderModuleStatus loaderStatus = new LoaderModuleStatus();
                    // The device's door, shuttle, anvil and touch-button values are read after
                    // this assignment, so they reflect this message's switch word.
                    device.LastSwitchState = state;
                    loaderStatus.DoorState = device.LastDoorState;
                    loaderStatus.ShuttleState = device.LastShuttleState;
                    loaderStatus.AnvilState = device.LastAnvilState;
                    loaderStatus.VacuumPressure = pneumaticStatus.VacuumPressure;
                    loaderStatus.IsVacuumEnabled = pneumaticStatus.IsVacuumEnabled;
                    // Older messages with only 13 parameters report an over-temperature status of
                    // 0.
                    if (message.Parameters.Count > 13)
                        loaderStatus.OverTempStatus = (byte)message.GetChar(13);
                    else
                        loaderStatus.OverTempStatus = 0;

                    if (!setBoardType)
                    {
                        setBoardType = true;
                        // A status of 0xFF or 0, which includes the 13-parameter case, marks both
                        // pneumatic and thermal modules as revision A; any other value marks them
                        // as not revision A.
                        if (loaderStatus.OverTempStatus == 0xFF || loaderStatus.OverTempStatus == 0)
                        {
                            pneumaticModule.IsRevABoard = true;
                            thermalModule.IsRevABoard = true;
                        }
                        else
                        {
                            pneumaticModule.IsRevABoard = false;
                            thermalModule.IsRevABoard = false;
                        }
                    }

                    loaderModule.UpdateStatus(loaderStatus);
                    // A pressed touch button raises WakeUp on every stat message that reports it,
                    // not just once per press.
                    if (device.LastTouchButtonState)
                    {
                        OnEventTriggered(new InstrumentEventArgs() { Type = Gen2InstrumentEvents.WakeUp });
                    }
                }
                else if (message.Name == "rtd")
                {
                    ThermocyclerModuleStatus thermalStatus = new ThermocyclerModuleStatus();
                    thermalStatus.ElapsedTime = TimeSpan.FromSeconds(message.GetDouble(0));
                    thermalStatus.CornerChuckTemperature = message.GetDouble(1);
                    thermalStatus.CenterChuckTemperature = message.GetDouble(2);
                    thermalStatus.ShelfChuckTemperature = message.GetDouble(3);
                    thermalStatus.HeatsinkTemperature = message.GetDouble(4);
                    thermalStatus.TECCurrent = message.GetDouble(5);
                    thermalStatus.TECVoltage = message.GetDouble(6);
                    thermalStatus.EdgeHeaterDetectedVoltage = message.GetDouble(7);
                    thermalStatus.EdgeHeaterControlVoltage = message.GetDouble(8);
                    thermalStatus.CornerHeaterDetectedVoltage = message.GetDouble(9);
                    thermalStatus.CornerHeaterControlVoltage = message.GetDouble(10);
                    thermalStatus.ShelfHeaterDetectedVoltage = message.GetDouble(11);
                    thermalStatus.ShelfHeaterControlVoltage = message.GetDouble(12);
                    // Optional trailing fields are tolerated: with fewer than 14 parameters the
                    // chip temperature copies the center chuck value, with fewer than 16 ambient
                    // is fixed at 20, and with fewer than 17 TECValue is 0. Parameter 14 is never
                    // read.
                    if (message.Parameters.Count < 14)
                        thermalStatus.CenterChipTemperature = thermalStatus.CenterChuckTemperature;
                    else
                    {
                        thermalStatus.CenterChipTemperature = message.GetDouble(13);
                        if (message.Parameters.Count < 16)
                        {
                            thermalStatus.AmbientTemperature = 20;
                        }
                        else
                        {
                            thermalStatus.AmbientTemperature = message.GetDouble(15);
                            if (message.Parameters.Count < 17)
                            {
                                thermalStatus.TECValue = 0;
                            }
                            else
                            {
                                thermalStatus.TECValue = message.GetDouble(16);
                            }
                        }
                    }
                    thermalModule.UpdateStatus(thermalStatus);
                }
                // StatusChanged is raised for every message except the one named by
                // Message.DoneName, including names other than "stat" and "rtd" that update no
                // status.
                if (message.Name != Message.DoneName)
                    OnStatusChanged();
            }
            catch {}
        }

        /// <summary>
        /// FileMode.Create overwrites an existing file, so this replaces any saved self-test
        /// settings with defaults; it does not change the in-memory SelfTestConfig.
        /// </summary>
        public virtual void SaveDefaultSelfTestConfig(string fileName = null)
        {
            if (fileName == null)
            {
                fileName = "C:\\Data\\Configuration\\SelfTestConfig.xml";
            }

            SelfTestSettings defaultSettings = new SelfTestSettings();

            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(SelfTestSettings));
            using (var stream = System.IO.File.Open(fileName, System.IO.FileMode.Create))
            {
                serializer.Serialize(stream, defaultSettings);
            }
        }

        /// <summary>
        /// Returns false and installs default settings when the file is absent; a file that exists
        /// but cannot be read or deserialized throws to the caller instead of returning false.
        /// </summary>
        public virtual bool LoadSelfTestConfig(string fileName = null)
        {
            if (fileName == null)
            {
                fileName = "C:\\Data\\Configuration\\SelfTestConfig.xml";
            }

            if (!File.Exists(fileName))
            {
                selfTestConfig = new SelfTestSettings();
                return false;
            }

            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(SelfTestSettings));
            using (var stream = System.IO.File.Open(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                selfTestConfig = (SelfTestSettings)serializer.Deserialize(stream);
            }
            return true;
        }

        /// <summary>
        /// Returns false in this base class regardless of the board revision detected from stat
        /// messages, which is stored on the modules instead.
        /// </summary>
        public virtual bool IsRevABoard()
        {
            return false;
        }
    }
}
