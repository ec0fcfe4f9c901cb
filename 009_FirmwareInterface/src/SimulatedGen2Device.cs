/*
 * Simulates a Gen2 device in memory: commands update private flags and arrays for shuttle, door,
 * anvil, pressures, regulators and temperature, and reads return those values or fixed defaults.
 * Commands that change status or temperature call UpdateStatus or UpdateTemp. These build a "stat"
 * or "rtd" Message and raise MessageReceived synchronously on the calling thread, but only while
 * the matching display mode has been switched on through SetStatusDisplayMode or
 * SetTempDisplayMode. Time stamps in those messages are seconds since referenceTime, which Open
 * and the restart methods reset. Many interface members are empty or return constants.
 */
using System;

namespace FirmwareInterface
{
    public class SimulatedGen2Device : IGen2Device
    {
        #region IGen2Device Members

        public event DataTrafficEventHandler TrafficIn;
        public event DataTrafficEventHandler TrafficOut;

        public GranicusBoardSettings Settings { get { return null; } }

        public void LoadDefaultSettings()
        {
        }

        public bool LoadSettings(string path = null)
        {
            return false;
        }

        public void SaveSettings(string path = null)
        {
        }

        /// <summary>
        /// Reports InterfacePlatePresenceSensor only while the anvil is down and no plate is
        /// recorded inside; either condition alone gives None.
        /// </summary>
        public ShuttleBoardFlags GetShuttleBoardFlags()
        {
            return (isAnvilUp || hasInterfacePlateInside) ? ShuttleBoardFlags.None : ShuttleBoardFlags.InterfacePlatePresenceSensor;
        }
        #endregion

        /// <summary>
        /// These flags drive GetSwitchStates, LastShuttleState, LastDoorState and LastAnvilState.
        /// All start false: shuttle closed, door closed, anvil down.
        /// </summary>
        private bool isShuttleOut = false;
        private bool isAnvilUp = false;
        private bool isDoorUp = false;

        private double currentTemp = 25;
        private double targetTemp = 25;

        /// <summary>
        /// Six pressure slots and five regulator slots, all zero at start. SetVacuum writes index
        /// 0, SetPump writes index 1, and UpdateStatus sends every slot in order.
        /// </summary>
        private double[] pressures = new double[6];
        private double[] regulators = new double[5];

        private bool isVacuumOn = false;
        private bool isPumpOn = false;

        /// <summary>
        /// A tecMode of 2 is the only value that makes temperature reads and rtd messages follow
        /// targetTemp; any other value reports 25.
        /// </summary>
        private int tecMode = 0;
        private int heaterMode = 0;

        /// <summary>
        /// A display mode of 0 suppresses the matching messages.
        /// </summary>
        private int statusDisplayMode = 0;
        private int tempDisplayMode = 0;

        public SimulatedGen2Device()
        {
            currentTemp = 25;
            targetTemp = 25;
            statusDisplayMode = 0;
            tempDisplayMode = 0;
        }

        public void PreventRestart()
        {
        }

        public void EnableFullOperation()
        {
        }

        /// <summary>
        /// Incremented once per valve command call, whether the call names one valve or many.
        /// </summary>
        private int nbValveCommandCalls = 0;

        public void CloseAllValves()
        {
            nbValveCommandCalls++;
        }

        public event EventHandler CommunicationError;

        public void SetHeaterMode(int mode)
        {
            heaterMode = mode;

            UpdateTemp();
        }

        /// <summary>
        /// Recomputed from the current flags on each read; the setter discards its value.
        /// </summary>
        public uint LastSwitchState { get { return GetSwitchStates(); } set {} }

        public bool LastVacuumState { get { return isVacuumOn; } }

        /// <summary>
        /// Builds a word with one bit for the shuttle state and one for the door state. Shuttle out
        /// sets 0x0002, otherwise 0x0001; door up sets 0x0400, otherwise 0x1000. With all start
        /// values the result is 0x1001.
        /// </summary>
        public uint GetSwitchStates()
        {
            uint retVal = 0;

            if (isShuttleOut)
                retVal |= 0x0002;
            else
                retVal |= 0x0001;

            if (isDoorUp)
                retVal |= 0x0400;
            else
                retVal |= 0x1000;

            return retVal;
        }

        private bool skipDoor = false;
        public bool SkipDoor { get { return skipDoor; } set {skipDoor = value; } }

        /// <summary>
        /// Derived only from the boolean flags, so each returns one of the two states named here
        /// and never Unknown.
        /// </summary>
        public ShuttleStates LastShuttleState { get { return (isShuttleOut ? ShuttleStates.Ejected : ShuttleStates.Closed); } }
        public DoorStates LastDoorState { get { return (isDoorUp ? DoorStates.Opened : DoorStates.Closed); } }
        public AnvilStates LastAnvilState { get { return (isAnvilUp ? AnvilStates.Up : AnvilStates.Down); } }


        public void LoadCalibrationCoreA()
        {
        }

        public void LoadCalibrationCoreB()
        {
        }

        public event MessageReceivedEventHandler MessageReceived;

        /// <summary>
        /// Start point for the elapsed-seconds time stamps in stat and rtd messages.
        /// </summary>
        protected DateTime referenceTime = DateTime.Now;
        /// <summary>
        /// Emits only when statusDisplayMode is exactly 1, so a mode of 2 sends nothing even though
        /// SetStatusDisplayMode calls this method. The layout is elapsed seconds, the six
        /// pressures, the five regulators, then the switch word as 32-bit hex, which makes thirteen
        /// fields after the tag.
        /// </summary>
        protected void UpdateStatus()
        {
            if (statusDisplayMode == 1)
            {
                Message message = new Message("stat");
                message.AppendDouble((DateTime.Now - referenceTime).TotalSeconds);

                for (int i = 0; i < 6; i++)
                    message.AppendDouble(pressures[i]);

                for (int i = 0; i < 5; i++)
                    message.AppendDouble(regulators[i]);

                message.AppendHex32(GetSwitchStates());

                OnMessageReceived(message);
            }
        }

        /// <summary>
        /// Emits for any tempDisplayMode above 0. With tecMode 2 and targetTemp 45, the first
        /// values are 45, 45, 45, 25, then (45-25)/10 = 2 and (45-25)/4 = 5. With any other tecMode
        /// they are 25, 25, 25, 25, 0, 0. In every case six zeros, 25, integer 0 and 23 follow.
        /// </summary>
        protected void UpdateTemp()
        {
            if (tempDisplayMode > 0)
            {
                Message message = new Message("rtd");
                message.AppendDouble((DateTime.Now - referenceTime).TotalSeconds);

                for (int i = 0; i < 3; i++)
                    message.AppendDouble(tecMode == 2 ? targetTemp : 25);

                message.AppendDouble(25);
                message.AppendDouble((tecMode == 2 ? (targetTemp - 25) / 10 : 0));
                message.AppendDouble((tecMode == 2 ? (targetTemp - 25) / 4 : 0));

                for (int i = 0; i < 3; i++)
                {
                    message.AppendDouble(0);
                    message.AppendDouble(0);
                }

                message.AppendDouble(25);

                message.AppendInteger(0);

                message.AppendDouble(23);

                OnMessageReceived(message);
            }
        }

        /// <summary>
        /// Handlers run synchronously inside the command that changed state; with no subscribers
        /// the message is dropped.
        /// </summary>
        protected void OnMessageReceived(Message m)
        {
            if (MessageReceived != null)
                MessageReceived(this, new MessageEventArgs(m));
        }

        /// <summary>
        /// Throws before changing any state when the shuttle is already out and a plate is recorded
        /// inside. Otherwise any move, eject or close, is accepted, and dutyCycle is ignored.
        /// </summary>
        public void MoveShuttle(bool eject, double dutyCycle)
        {
            if (isShuttleOut && hasInterfacePlateInside)
                throw new InterfacePlateConflictShuttleException();

            isShuttleOut = eject;

            UpdateStatus();
        }

        public void StopShuttle()
        {
        }

        public bool ReadDI(int index)
        {
            return false;
        }

        /// <summary>
        /// Indexes 6 and above return 0; a negative index reaches the array and throws
        /// IndexOutOfRangeException.
        /// </summary>
        public double ReadPressureSensor(int index)
        {
            if (index < 6)
                return pressures[index];
            else
                return 0;
        }

        public double ReadVacuumPressure()
        {
            return ReadPressureSensor(0);
        }

        public double ReadTankPressure()
        {
            return ReadPressureSensor(1);
        }

        /// <summary>
        /// Reports targetTemp at once in TEC mode 2, with no ramp, and 25 otherwise.
        /// </summary>
        public double ReadTemp()
        {
            return (tecMode == 2 ? targetTemp : 25);
        }

        public double[] ReadAllTemps()
        {
            return new double[5];
        }

        public bool IsOpen
        {
            get { return true; }
        }

        /// <summary>
        /// Resets the time base, so later message time stamps start again near zero.
        /// </summary>
        public void Open()
        {
            referenceTime = DateTime.Now;
        }

        public void Close()
        {
        }

        public void Restart()
        {
            referenceTime = DateTime.Now;
        }

        public void RestartDevice()
        {
            referenceTime = DateTime.Now;
        }

        public void RestartCommunication()
        {
        }

        public void SaveCalibrationCoreA()
        {
        }

        public void SaveCalibrationCoreB()
        {
        }

        /// <summary>
        /// Only digital output 15 has an effect. It sets the anvil flag and, with status display
        /// mode 1, sends a stat message; other indexes are ignored.
        /// </summary>
        public void SetDO(int index, bool v)
        {
            if (index == 15)
            {
                isAnvilUp = v;
                UpdateStatus();
            }
        }

        public void SetHeater(int index, double voltage)
        {
        }

        public void SetHeatsinkFan(double dutyCycle)
        {
        }

        public void SetPressureSensorCalibration(int sensorIndex, double lowInput, double lowOutput, double highInput, double highOutput)
        {
        }

        /// <summary>
        /// Pump on puts 95.0 in pressure slot 1, which ReadTankPressure reads; pump off puts 0.
        /// </summary>
        public void SetPump(bool isActive)
        {
            isPumpOn = isActive;
            pressures[1] = (isActive ? 95.0 : 0);
            UpdateStatus();
        }

        public void SetRampRate(double rampRate)
        {
        }

        /// <summary>
        /// The index must be 0 to 4; any other index throws IndexOutOfRangeException from the
        /// array.
        /// </summary>
        public void SetRegulator(int index, double v)
        {
            regulators[index] = v;
            UpdateStatus();
        }

        public double ReadRegulator(int index)
        {
            return regulators[index];
        }

        public void SetRegulatorCalibration(int regulatorIndex, double lowInput, double lowOutput, double highInput, double highOutput)
        {
        }

        public void SetTargetTemp(double targetTemp)
        {
            this.targetTemp = targetTemp;
            UpdateTemp();
        }

        public void SetTEC(bool on, double current)
        {
        }

        public void SetTemperatureCalibration(double[] values)
        {
        }

        public double[] LoadTemperatureCalibration()
        {
            return new double[8];
        }

        public double[] LoadStackCalibration()
        {
            return new double[11];
        }

        public void SetStackCalibration(double[] values)
        {
        }

        public double[] LastStackCalibration { get { return new double[11]; } }

        /// <summary>
        /// Vacuum on puts 4 in pressure slot 0, which ReadVacuumPressure reads; vacuum off puts
        /// 14.68. The slot stays 0 until the first call.
        /// </summary>
        public void SetVacuum(bool isActive)
        {
            isVacuumOn = isActive;
            pressures[0] = (isActive ? 4 : 14.68);
            UpdateStatus();
        }

        public void SetValve(int index, bool on)
        {
            nbValveCommandCalls++;
        }

        public void SetValves(int[] indexes, bool on)
        {
            nbValveCommandCalls++;
        }

        public void StartValves(ValveSetup[] valves)
        {
            nbValveCommandCalls++;
        }

        public void StopAll()
        {
        }

        public void StopValves(ValveSetup[] valves)
        {
            nbValveCommandCalls++;
        }

        public void StopValves(int[] indexes)
        {
            nbValveCommandCalls++;
        }

        public void ValveOff(int index)
        {
            SetValve(index, false);
        }

        public void ValveOn(int index)
        {
            SetValve(index, true);
        }

        public void VerifyEcho()
        {
        }

        public void SetTECMode(int mode)
        {
            tecMode = mode;
            UpdateTemp();
        }

        /// <summary>
        /// With ejectInterfacePlate true, the plate flag is cleared and the anvil lowered, which
        /// leaves GetShuttleBoardFlags reporting the presence sensor; backAndFront is ignored.
        /// </summary>
        public void LowerAnvil(bool ejectInterfacePlate = true, bool backAndFront = true)
        {
            if (ejectInterfacePlate)
            {
                hasInterfacePlateInside = false;
            }
            SetDO(15, false);
        }

        /// <summary>
        /// Throws NotSafeToRaiseAnvilException while the shuttle is out, because LastShuttleState
        /// is then Ejected; otherwise raises the anvil through digital output 15.
        /// </summary>
        public void RaiseAnvil()
        {
            GetSwitchStates();
            if ((LastShuttleState == ShuttleStates.Ejected) || (LastShuttleState == ShuttleStates.Unknown))
            {
                throw new NotSafeToRaiseAnvilException();
            }
            SetDO(15, true);
        }

        /// <summary>
        /// Both shuttle moves go through MoveShuttle with duty cycle 1, so both share its plate
        /// check. CloseShuttle ignores keepDoorOpen and leaves the door flag unchanged.
        /// </summary>
        public void EjectShuttle()
        {
            MoveShuttle(true, 1);
        }

        public void CloseShuttle(bool keepDoorOpen = false)
        {
            MoveShuttle(false, 1);
        }

        public void OpenDoor()
        {
            isDoorUp = true;
            UpdateStatus();
        }

        public void CloseDoor()
        {
            isDoorUp = false;
            UpdateStatus();
        }

        /// <summary>
        /// Decimation is ignored. Turning the mode on sends one rtd message at once instead of
        /// waiting for the next temperature command.
        /// </summary>
        public void SetTempDisplayMode(int mode, int decimation)
        {
            tempDisplayMode = mode;
            if (tempDisplayMode > 0)
                UpdateTemp();
        }

        /// <summary>
        /// Decimation is ignored. Any mode above 0 triggers an immediate UpdateStatus, but only
        /// mode 1 actually produces a stat message.
        /// </summary>
        public void SetStatusDisplayMode(int mode, int decimation)
        {
            statusDisplayMode = mode;
            if (statusDisplayMode > 0)
                UpdateStatus();
        }

        public void SetTemperatureCalibration(int index, double lowInput, double lowOutput, double highInput, double highOutput)
        {
        }


        public void SetCompensation(bool state)
        {
        }

        #region Lights

        /// <summary>
        /// Null until the first light command; each light command replaces it with a new
        /// ColorStatus.
        /// </summary>
        private ColorStatus lastColorStatus = null;
        public ColorStatus LastColorStatus { get { return lastColorStatus; } }

        public void AlternateColors(byte r, byte g, byte b, byte r2, byte g2, byte b2, int speed)
        {
            lastColorStatus = new ColorStatus() { R1 = r, G1 = g, B1 = b, R2 = r2, G2 = g2, B2 = b2, Mode = ColorModes.Alternate, Speed = speed };
        }

        /// <summary>
        /// GotoColor and SetColor copy their single colour into both colour slots, and SetColor
        /// also forces Speed to 0.
        /// </summary>
        public void GotoColor(byte r, byte g, byte b, int speed)
        {
            lastColorStatus = new ColorStatus() { R1 = r, G1 = g, B1 = b, R2 = r, G2 = g, B2 = b, Mode = ColorModes.Goto, Speed = speed };
        }

        public void SetColor(byte r, byte g, byte b)
        {
            lastColorStatus = new ColorStatus() { R1 = r, G1 = g, B1 = b, R2 = r, G2 = g, B2 = b, Mode = ColorModes.Set, Speed = 0 };
        }

        #endregion

        #region Version

        public void GetVersion()
        {
        }

        /// <summary>
        /// A fixed string, independent of GetVersion, which does nothing here.
        /// </summary>
        public string LastVersion { get { return "1.0-1.0-1.0-1.0"; } }

        #endregion

        #region Interface Plate

        /// <summary>
        /// The plate flag is read by MoveShuttle and GetShuttleBoardFlags and cleared by
        /// LowerAnvil.
        /// </summary>
        private bool hasInterfacePlateInside = false;
        private int interfacePlateType = 0;

        public void ScanInterfacePlate()
        {
        }

        public bool IsShuttleBoardSupportIPDetection()
        {
            return false;
        }

        public bool IsForSiliconIHS()
        {
            return false;
        }

        public bool IsChuckTemperatureRamping()
        {
            return false;
        }

        public void SetChipIHS(int mode)
        {
        }

        public ChipIHSMode GetChipIHS()
        {
            return ChipIHSMode.GlassIHS;
        }
        #endregion

        public bool LastTouchButtonState
        {
            get { return false; }
        }
    }
}
