/*
 * Declares the pneumatic contract: installing the block, interface plate, chip carrier and naming
 * convention, driving valves, regulators, accumulators and pumps, and reporting per-device states,
 * status and errors. Operations come in two forms, one taking typed lists of devices and one
 * taking names.
 */
using System;
using System.Collections.Generic;
using FirmwareInterface;
using Gen2Core;

namespace Gen2Instrument
{
    public interface IGen2PneumaticModule
    {
        PneumaticModuleStates State { get; set; }
        PneumaticBlock PneumaticBlock { get; }
        InterfacePlate InterfacePlate { get; }
        ChipCarrier ChipCarrier { get; }
        /// <summary>
        /// Maps each pneumatic device to its current state; CurrentStatesChanged is the matching
        /// notification.
        /// </summary>
        Dictionary<PneumaticDevice, PneumaticDeviceState> CurrentStates { get; }

        ErrorDescription LastError { get; set; }
        event EventHandler StateChanged;

        event EventHandler<PneumaticModuleEventArgs> EventTriggered;
        event EventHandler CurrentStatesChanged;

        void UpdateStatus( PneumaticModuleStatus newStatus );
        PneumaticModuleStatus Status { get; }
        bool IsStatusMonitored { get; set; }

        bool Nopump { get; set; }

        bool IsRevABoard { get; set; }

        void Boot( BootModuleActivity activity );
        void Idle( );
		void Shutdown();

        void InstallPneumaticBlock( PneumaticBlock block );

        void InstallInterfacePlate( InterfacePlate p );
        /// <summary>
        /// This overload takes a plate type flag and a collection of plates instead of a single
        /// plate instance.
        /// </summary>
        void InstallInterfacePlate(InterfacePlateFlags ipflag, IObservableCollectionEx<InterfacePlate> ips);
		void InstallChipCarrier( ChipCarrier cc );
        void InstallChipCarrierNamingConvention(NamingConvention nc);

        void SetIsolationValves(List<IsolationValve> valves, bool isActive);
        void SetValves(List<ThreeWayValve> valves, bool isActive);
        void SetPressureRegulators(List<PressureRegulator> allRegs, double pressure);
        /// <summary>
        /// Same as the overload above with an added ramp rate for the pressure change.
        /// </summary>
        void SetPressureRegulators(List<PressureRegulator> allRegs, double pressure, double rampRate);
        void StartValves(PumpState pumpState);

        /// <summary>
        /// The names parameter is typed object, so the compiler checks nothing about what is passed
        /// in these name-based calls.
        /// </summary>
        void SetStateByNames(object names, bool state);
        void SetIsolationByNames(object names, bool state);
        void SetPressureByNames(object names, double pressure);
        void SetPressureByNames(object names, double pressure, double rampRate);
        void SetAccumulatorByNames(object names, bool state);

        double FindChipInletAccumulatorGroupPreloadPressure(string name);
        double FindChipInletIsolationGroupPreloadPressure(string name);

        /// <summary>
        /// starts, ends and maxcycles are also typed object, and maxcycles may be left out, in
        /// which case null is passed.
        /// </summary>
        void StartPumpByNames(object  names, double period, object starts, object ends, object maxcycles= null);

        bool SkipPressure { get; set; }
    }

    /// <summary>
    /// Values are explicit, 0 to 4, so they stay fixed if members are reordered.
    /// </summary>
    public enum PressureStateTypes
    {
        Regulated = 0,
        Accumulated = 1,
        Isolated = 2,
        Pulsed = 3,
        /// <summary>
        /// A measured pressure.
        /// </summary>
        None = 4
    }

    /// <summary>
    /// ErrorOccurred equals MajorError, 2, and CarrierPlugStateChanged equals ConfigurationChanged,
    /// 3, so each pair compares equal.
    /// </summary>
    public enum PneumaticModuleEvents
    {
        BootDone,
        ShutdownDone,
        MajorError,
        ConfigurationChanged,
        InstallIPError,
        /// <summary>
        /// The vacuum is too low.
        /// </summary>
        FailedLowVacuum,
        // Names the controller uses for the same events.
        ErrorOccurred = MajorError,
        CarrierPlugStateChanged = ConfigurationChanged
    }

    /// <summary>
    /// Idle equals Ready, 0, and Failed equals MajorError, 2.
    /// </summary>
    public enum PneumaticModuleStates
    {
        Ready,
        InstallingIP,
        MajorError,
        Off,
        // Names the controller uses for the same states.
        Idle = Ready,
        Failed = MajorError
    }
}
