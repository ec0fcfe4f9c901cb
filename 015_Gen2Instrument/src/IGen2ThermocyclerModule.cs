/*
 * Declares the thermocycler contract for booting, setting temperature, mode and ramp rate, taking
 * status updates and reporting state changes and events. Its enums carry aliases that share values
 * with other members.
 */
using System;
using FirmwareInterface;

namespace Gen2Instrument
{
    public interface IGen2ThermocyclerModule
    {
        ThermocyclerModuleStates State { get; set; }
        ErrorDescription LastError { get; set; }
        event EventHandler StateChanged;
		event EventHandler<ThermocyclerModuleEventArgs> EventTriggered;

        void Boot( BootModuleActivity activity );
        void Shutdown();
        void Idle();

        double GetTemperatureDifference(double target);

        void SetTemperature( double temp );
		/// <summary>
		/// delta defaults to 1.0 when omitted; the single-argument overload takes no wait flag.
		/// </summary>
		void SetTemperature( double temp, bool wait, double delta = 1.0 );
        void SetMode( ThermocyclerModes mode );
        void SetRampRate( double rampRate );

        void UpdateStatus( ThermocyclerModuleStatus newStatus );
        bool IsStatusMonitored { get; set; }
        bool NoThermal { get; set; }

        ThermocyclerModuleStatus Status { get; }
        bool IsRevABoard { get; set; }
    }

    public enum ThermocyclerModuleEvents
    {
        BootDone,
        ShutdownDone,
        Ready,
        MajorError
    }

    /// <summary>
    /// Error and FailedUnknown both equal MajorError, 1.
    /// </summary>
    public enum ThermocyclerModuleStates
    {
        Ready,
        MajorError,
		Off,
        // Names the controller uses for the same states.
        Error = MajorError,
        FailedUnknown = MajorError
    }

	/// <summary>
	/// Running equals Full, 1, so only Off, 0, differs.
	/// </summary>
	public enum ThermocyclerModes
	{
		Off,
		Full,
		Running = Full
	}
}
