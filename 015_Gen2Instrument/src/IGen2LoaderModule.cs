/*
 * Declares the loader contract for moving, clamping and identifying a carrier, plus its events,
 * states and the status snapshot it takes in. Several enum members are aliases that share another
 * member's value, so code comparing or switching on these enums sees the alias and its target as
 * the same value.
 */
using System;

namespace Gen2Instrument
{
    public interface IGen2LoaderModule
    {
        LoaderModuleStates State { get; set; }
        ErrorDescription LastError { get; set; }
        string LastBarcode { get; set; }
        string DefaultBarcode { get; set; }
        InterfacePlateFlags DefaultInterfacePlate { get; set; }
        bool HasInterfacePlateInside { get; }
        InterfacePlateFlags StoredInterfacePlateType { get; set; }
        bool IsLoaded { get; set; }
        bool IsFullyEjected { get; }
        bool IsRetracting { get; }
        /// <summary>
        /// Reads and writes the carrier detection result, where NoCarrier and Off are the same
        /// value.
        /// </summary>
        CarrierLoadStates CarrierLoadState { get; set; }
        event EventHandler<LoaderModuleEventArgs> EventTriggered;
        event EventHandler StateChanged;

        void Boot( BootModuleActivity activity );
        void Shutdown();
        void Idle();
        void Retract();
        void Eject( bool withInterfacePlate = true );
        void Load( bool skipVacuum = false, bool skipOrientation = false, bool skipInterface = false, bool keepDoorOpen = false );
        bool Raise();
        bool Lower();
        bool LowerWithInterfacePlate();
        void SetClampPressure(double chipCarrierClampPressure);
        /// <summary>
        /// Orientation and plate type come back as nullable values, so callers must handle the case
        /// where either has no value.
        /// </summary>
        void Read( out string barcode, out bool? orientation, out int? interfacePlate );
        /// <summary>
        /// The bool? result allows three outcomes, true, false or null, which callers must treat
        /// separately.
        /// </summary>
        bool? VerifyCarrierPresence();
        bool? VerifyCarrierOrientation();
        void UpdateStatus( LoaderModuleStatus newStatus );
        LoaderModuleStatus Status { get; }
        bool IsStatusMonitored { get; set; }

        event EventHandler<LoaderModuleEventArgs> VacuumError;
        bool SkipInterfacePlate { get; set; }
        bool UiAlwaysKeepDoorOpen { get; set; }
        double VacuumThreshold { get; }
        bool NotAbleToReadBarcode();

        bool NotSupportedBarcode();

        InterfacePlateFlags CheckInterfacePlateType();

        bool SupportIPTypeDetection { get; set; }

        bool SkipPressure { get; set; }
    }

    /// <summary>
    /// Values run from BootDone 0 to MajorError 7; ErrorOccurred, FailedMoving, FailedLocking and
    /// FailedUnlocking all equal LoadError, 6, so a switch cannot list any of them next to
    /// LoadError as separate cases.
    /// </summary>
    public enum LoaderModuleEvents
    {
        BootDone,
        ShutdownDone,
        EjectDone,
        LoadDone,
        LoadDownDone,
        EjectError,
        LoadError,
        MajorError,
        // Names the controller uses for the same events.
        ErrorOccurred = LoadError,
        MajorErrorOccurred = MajorError,
        FullyEjected = EjectDone,
        FullyLoaded = LoadDone,
        FailedMoving = LoadError,
        FailedLocking = LoadError,
        FailedUnlocking = LoadError
    }

    /// <summary>
    /// Values run from Ejected 0 to Off 8; for example ManualMoving and CheckingVacuum both equal
    /// VacuumChecking, 3, and Enum.ToString on a shared value may return any of its names.
    /// </summary>
    public enum LoaderModuleStates
    {
        Ejected,
        Loaded,
        Ejecting,
        VacuumChecking,
        Loading,
        LoadedDown,
        Unknown,
        MajorError,
        Off,
        // Names the controller uses for the same states.
        CheckingVacuum = VacuumChecking,
        ManualMoving = VacuumChecking,
        ErrorOnLoading = Unknown,
        ErrorOnEjecting = Unknown,
        InMajorError = MajorError,
        FailedMoving = MajorError,
        READY = Loaded,
        IdleOpen = Loaded,
        Opening = Ejecting,
        Closing = Loading
    }

    /// <summary>
    /// As a struct it is copied on assignment and when passed to UpdateStatus, so changing a copy's
    /// fields leaves the module's Status untouched.
    /// </summary>
    public struct LoaderModuleStatus
    {
        public TimeSpan ElapsedTime;
        public FirmwareInterface.ShuttleStates ShuttleState;
        public FirmwareInterface.DoorStates DoorState;
        public FirmwareInterface.AnvilStates AnvilState;
        public double VacuumPressure;
        public bool IsVacuumEnabled;
        public byte OverTempStatus;
    }

}
