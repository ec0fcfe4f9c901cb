/*
 * Defines event argument types that carry an error and a description, and four Gen2InstrumentBase
 * variants that each wire a device to pneumatic, thermocycler and loader modules. Each constructor
 * passes the modules to the base, calls Create, installs a GranicusNorgrenPneumaticBlock on the
 * pneumatic module and then subscribes to the device's MessageReceived. GranicusInstrument drives
 * the device directly for vacuum, load and eject. The timeless and variable-speed variants
 * override Boot with an empty body and keep an elapsed-time value that StartScriptSimulation
 * resets to zero.
 */
namespace Gen2Instrument
{
    using System;
    using FirmwareInterface;

    public class ModuleEventArgs : EventArgs
    {
        public ErrorDescription Error { get; set; }
        public string Description { get; set; }
    }

    /// <summary>
    /// Adds the instrument event type to the error and description inherited from ModuleEventArgs.
    /// </summary>
    public class InstrumentEventArgs : ModuleEventArgs
    {
        public Gen2InstrumentEvents Type { get; set; }
    }

    public class Gen2InstrumentSimulation : Gen2InstrumentBase
    {
        /// <summary>
        /// Stored as given and exposed read-only through Helper.
        /// </summary>
        private ISimulationHelper helper;
        public ISimulationHelper Helper { get { return this.helper; } }

        public Gen2InstrumentSimulation(IGen2Device device, IGen2PneumaticModule pneumaticModule, IGen2ThermocyclerModule thermocyclerModule, IGen2LoaderModule loaderModule, ISimulationHelper helper)
            : base(device, pneumaticModule, thermocyclerModule, loaderModule)
        {
            this.helper = helper;
            // Create runs after helper is assigned, so anything Create reaches through Helper sees
            // the injected value.
            this.Create();
            pneumaticModule.InstallPneumaticBlock(new GranicusNorgrenPneumaticBlock());
            // Subscribing last means this handler receives messages only after the pneumatic block
            // is installed.
            device.MessageReceived += this.device_MessageReceived;
        }
    }

    public class GranicusInstrument : Gen2InstrumentBase
    {
        public GranicusInstrument(IGen2Device device, IGen2PneumaticModule pneumaticModule, IGen2ThermocyclerModule thermocyclerModule, IGen2LoaderModule loaderModule)
            : base(device, pneumaticModule, thermocyclerModule, loaderModule)
        {
            this.Create();
            pneumaticModule.InstallPneumaticBlock(new GranicusNorgrenPneumaticBlock());
            device.MessageReceived += this.device_MessageReceived;
        }
        /// <summary>
        /// This model does not allow the interface plate to be installed by hand.
        /// </summary>
        public override bool CanManuallyInstallInterfacePlate { get { return false; } }
        /// <summary>
        /// A LoaderException from either step is swallowed, so the loader is marked VacuumChecking
        /// only when SetVacuum succeeds.
        /// </summary>
        public override void CheckVacuum()
        {
            try
            {
                this.SetVacuum(true);
                this.loaderModule.State = LoaderModuleStates.VacuumChecking;
            }
            catch (LoaderException) { }
        }
        /// <summary>
        /// Turns vacuum off and marks the loader Ejected, reversing CheckVacuum; here exceptions
        /// from SetVacuum are not caught.
        /// </summary>
        public override void CheckVacuumCanceled()
        {
            this.SetVacuum(false);
            this.loaderModule.State = LoaderModuleStates.Ejected;
        }
        public override void SetVacuum(bool state)
        {
            this.device.SetVacuum(state);
        }
        /// <summary>
        /// Delegates loading to the loader module, then sets the thermocycler from the resulting
        /// state: Loaded gets a setpoint of 25 and Full mode, and any other state turns it Off.
        /// </summary>
        public override void Load(bool skipVacuum = false, bool skipOrientation = false, bool skipInterface = false, bool keepDoorOpen = false)
        {
            this.loaderModule.Load(skipVacuum, skipOrientation, skipInterface, keepDoorOpen);
            if (this.loaderModule.State == LoaderModuleStates.Loaded)
            {
                this.thermalModule.SetTemperature(25);
                this.thermalModule.SetMode(ThermocyclerModes.Full);
            }
            else
            {
                this.thermalModule.SetMode(ThermocyclerModes.Off);
            }
        }

        /// <summary>
        /// Quiets the instrument before the loader moves: thermocycler off, all valves closed,
        /// regulators 1 to 4 set to 0 and the interface plate cleared with null; only then does the
        /// loader eject.
        /// </summary>
        public override void Eject(bool withInterfacePlate = true)
        {
            this.thermalModule.SetMode(ThermocyclerModes.Off);
            this.device.CloseAllValves();
            this.device.SetRegulator(1, 0);
            this.device.SetRegulator(2, 0);
            this.device.SetRegulator(3, 0);
            this.device.SetRegulator(4, 0);
            this.pneumaticModule.InstallInterfacePlate(null);
            this.loaderModule.Eject(withInterfacePlate);
        }
    }

    public class Gen2TimelessInstrument : Gen2InstrumentBase, ITimelessTimeTracker
    {
        /// <summary>
        /// Simulated clock that changes only through IncrementTime and Sleep, or is reset by
        /// StartScriptSimulation.
        /// </summary>
        TimeSpan elapsedTime;
        public override void Boot()
        {
        }
        public TimeSpan ElapsedTime { get { return this.elapsedTime; } }
        /// <summary>
        /// Resets the clock and forces all three modules straight into ready or loaded states
        /// without running a load sequence.
        /// </summary>
        public void StartScriptSimulation()
        {
            this.elapsedTime = new TimeSpan();
            this.pneumaticModule.State = PneumaticModuleStates.Ready;
            this.thermalModule.State = ThermocyclerModuleStates.Ready;
            this.loaderModule.State = LoaderModuleStates.Loaded;
        }
        public void IncrementTime(TimeSpan amount) { this.elapsedTime += amount; }
        /// <summary>
        /// Adds the seconds to the simulated clock instead of blocking; for example, Sleep(1.5)
        /// moves ElapsedTime from 00:00:10 to 00:00:11.5.
        /// </summary>
        public void Sleep(double seconds) { this.elapsedTime += TimeSpan.FromSeconds(seconds); }

        public Gen2TimelessInstrument(IGen2Device device, IGen2PneumaticModule pneumaticModule, IGen2ThermocyclerModule thermocyclerModule, IGen2LoaderModule loaderModule)
            : base(device, pneumaticModule, thermocyclerModule, loaderModule)
        {
            this.Create();
            pneumaticModule.InstallPneumaticBlock(new GranicusNorgrenPneumaticBlock());
            device.MessageReceived += this.device_MessageReceived;
        }
        /// <summary>
        /// Any device message only raises a status change; the base handler is not called.
        /// </summary>
        protected override void device_MessageReceived(object sender, MessageEventArgs e)
        {
            this.OnStatusChanged();
        }
    }
    
    public class Gen2VariableSpeedInstrument : Gen2InstrumentBase
    {
        /// <summary>
        /// This clock changes only through the ElapsedTime setter or a reset in
        /// StartScriptSimulation.
        /// </summary>
        TimeSpan elapsedTime;
        double timeSpeed;
        public override void Boot()
        {
        }
        public TimeSpan ElapsedTime { get { return this.elapsedTime; } set { this.elapsedTime = value; } }

        /// <summary>
        /// The setter stores the factor and pushes the same value to the pneumatic, loader and
        /// thermocycler modules, cast to their variable-speed types, so all three share one rate.
        /// </summary>
        public double TimeSpeed
        {
            get
            {
                return this.timeSpeed;
            }
            set
            {
                this.timeSpeed = value;
                (this.pneumaticModule as Gen2VariableSpeedPneumaticModule).TimeSpeed = value;
                (this.LoaderModule as Gen2VariableSpeedLoaderModule).TimeSpeed = value;
                (this.thermalModule as Gen2VariableSpeedThermocyclerModule).TimeSpeed = value;
            }
        }
        /// <summary>
        /// Performs the same reset as the timeless variant and leaves TimeSpeed unchanged.
        /// </summary>
        public void StartScriptSimulation()
        {
            this.elapsedTime = new TimeSpan();
            this.pneumaticModule.State = PneumaticModuleStates.Ready;
            this.thermalModule.State = ThermocyclerModuleStates.Ready;
            this.loaderModule.State = LoaderModuleStates.Loaded;
        }
        public Gen2VariableSpeedInstrument(IGen2Device device, IGen2PneumaticModule pneumaticModule, IGen2ThermocyclerModule thermocyclerModule, IGen2LoaderModule loaderModule)
            : base(device, pneumaticModule, thermocyclerModule, loaderModule)
        {
            this.Create();
            pneumaticModule.InstallPneumaticBlock(new GranicusNorgrenPneumaticBlock());
            device.MessageReceived += this.device_MessageReceived;
        }
    }

}
