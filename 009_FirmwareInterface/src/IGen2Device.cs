/*
 * Only the signatures are fixed here. Timing, threading and the meaning of the plain int modes and
 * indexes belong to each implementation.
 */
using System;

namespace FirmwareInterface
{
    /// <summary>
    /// The instrument board: link, loader (shuttle, door, anvil, interface plate), pneumatics,
    /// thermal control, LEDs, and the "stat"/"rtd" status messages.
    /// </summary>
    public interface IGen2Device
    {
        event MessageReceivedEventHandler MessageReceived;
        event DataTrafficEventHandler TrafficIn;
        event DataTrafficEventHandler TrafficOut;

        bool IsOpen { get; }
        void Open();
        void Close();
        void Restart();
        void RestartCommunication();
        void RestartDevice();
        void PreventRestart();
        void EnableFullOperation();
        /// <summary>
        /// The path is optional. What a null path loads is decided by the implementation.
        /// </summary>
        bool LoadSettings(string path = null);
        void GetVersion();
        string LastVersion { get; }
        void SetStatusDisplayMode(int mode, int decimation);
        void SetTempDisplayMode(int mode, int decimation);

        bool SkipDoor { get; set; }
        /// <summary>
        /// This is the only Last property with a setter, so callers can overwrite the stored switch
        /// state.
        /// </summary>
        uint LastSwitchState { get; set; }
        uint GetSwitchStates();
        DoorStates LastDoorState { get; }
        ShuttleStates LastShuttleState { get; }
        AnvilStates LastAnvilState { get; }
        bool LastTouchButtonState { get; }
        bool LastVacuumState { get; }
        void OpenDoor();
        void CloseDoor();
        void EjectShuttle();
        /// <summary>
        /// By default the door is not kept open when the shuttle closes.
        /// </summary>
        void CloseShuttle(bool keepDoorOpen = false);
        /// <summary>
        /// Both flags default to true when omitted.
        /// </summary>
        void LowerAnvil(bool ejectInterfacePlate = true, bool backAndFront = true);
        void RaiseAnvil();
        void ScanInterfacePlate();
        bool IsShuttleBoardSupportIPDetection();
        /// <summary>
        /// Masking the result with ShuttleBoardFlags.IPType leaves the three type sensor bits.
        /// </summary>
        ShuttleBoardFlags GetShuttleBoardFlags();
        bool ReadDI(int index);
        void SetDO(int index, bool v);

        void CloseAllValves();
        void SetValves(int[] indexes, bool on);
        void StartValves(ValveSetup[] valves);
        void SetRegulator(int index, double v);
        void SetPump(bool isActive);
        void SetVacuum(bool isActive);
        double ReadVacuumPressure();

        double ReadTemp();
        void SetTargetTemp(double targetTemp);
        void SetRampRate(double rampRate);
        void SetTECMode(int mode);
        void SetHeaterMode(int mode);
        void SetCompensation(bool state);
        double[] LoadStackCalibration();
        double[] LastStackCalibration { get; }
        bool IsForSiliconIHS();
        bool IsChuckTemperatureRamping();
        /// <summary>
        /// The mode is a plain int, so this signature checks no enum range.
        /// </summary>
        void SetChipIHS(int mode);

        /// <summary>
        /// The parameters match ColorStatus's R1 to B2 and Speed for the Alternate mode.
        /// </summary>
        void AlternateColors(byte r, byte g, byte b, byte r2, byte g2, byte b2, int speed);
        void GotoColor(byte r, byte g, byte b, int speed);
    }
}
