/*
 * Declares the instrument-level contract that groups the pneumatic, thermocycler and loader
 * modules and the device with boot activities, error reporting, self-test settings and events.
 * Carrier handling (load, vacuum, eject, retract) is exposed here alongside the loader module's
 * own operations of the same names.
 */
using System;
using Gen2Core;
using FirmwareInterface;

namespace Gen2Instrument
{
	public interface IGen2Instrument
	{
        ObservableCollectionEx<BootModuleActivity> BootActivities { get; }
		Gen2InstrumentStates State { get; set; }
		IGen2PneumaticModule PneumaticModule { get; }
		IGen2ThermocyclerModule ThermalModule { get; }
		IGen2LoaderModule LoaderModule { get; }
        IGen2Device Device { get; }

		ErrorDescription LastError { get; }
        SelfTestSettings SelfTestConfig { get; set; }

        event EventHandler<ModuleEventArgs> EventTriggered;
		event EventHandler StateChanged;
        event EventHandler StatusChanged;

		void Boot( );
		void Shutdown( );
		/// <summary>
		/// Every flag defaults to false, so a bare Load() requests no skips and does not keep the
		/// door open.
		/// </summary>
		void Load( bool skipVacuum = false, bool skipOrientation = false, bool skipInterface = false, bool keepDoorOpen = false );
        void CheckVacuum();
		void CheckVacuumCanceled();
        void SetVacuum(bool state);
		/// <summary>
		/// With no argument the interface plate comes out with the carrier, since
		/// withInterfacePlate defaults to true.
		/// </summary>
		void Eject( bool withInterfacePlate = true );
		void Retract( );
		void Idle( );
        void SetAlternateAir(bool state);
        bool IsAlternateAirEnabled { get; }
        bool CanManuallyInstallInterfacePlate { get; }
        void SaveDefaultSelfTestConfig(string fileName);
        bool LoadSelfTestConfig(string fileName);

        bool IsRevABoard();
    }
}
