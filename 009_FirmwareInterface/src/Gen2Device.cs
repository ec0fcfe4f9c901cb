/*
 * Drives a two-link device controller by turning each method call into a named CommandMessage with
 * typed parameters and sending it through one SyncCommandMessageHandler that serves both
 * FTDIMessageInterface links. Valve, pressure, DAC, digital and analog I/O, pump, vacuum,
 * humidifier, echo and core A calibration commands go over messageInterface. Temperature, TEC,
 * heater, fan, shuttle motor, interface-plate and core B calibration commands go over
 * messageInterfaceRTD. Open must run before any command, Close, Restart or Cleanup, because they
 * all use the handler that Open creates. Valve indexes become a board number and a bit mask: 20
 * channels per board by default, or 9 channels per board with a separate index table after
 * SetEastern.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using System.Threading;

namespace FirmwareInterface
{
    /// <summary>
    /// Implements IGen2Device on top of HardwareDevice. Inherited teardown reaches this class
    /// through the Cleanup override further down.
    /// </summary>
    public class Gen2Device : HardwareDevice, IGen2Device
    {
        /// <summary>
        /// Created by Open and replaced by Restart. It is null until Open runs, so any command
        /// method, Close, Restart or Cleanup called before then throws NullReferenceException at
        /// its first use of the handler.
        /// </summary>
        SyncCommandMessageHandler messageHandler = null;
        /// <summary>
        /// Main link. Valves, pressures, DAC, digital and analog I/O, pump, vacuum, humidifier, the
        /// echo check and core A calibration are sent here.
        /// </summary>
        AsyncMessageInterface messageInterface;
        /// <summary>
        /// Second link. Temperature reads and setpoints, TEC, heater, fan, shuttle motor, switch
        /// states, interface-plate scan and core B calibration are sent here. It is built with two
        /// extra numeric arguments ahead of the same "rtd" string that the main link gets.
        /// </summary>
        AsyncMessageInterface messageInterfaceRTD;

        /// <summary>
        /// Re-raised synchronously from the handler's CommunicationError. It carries the handler's
        /// sender and arguments and runs on whatever thread the handler raises it on.
        /// </summary>
        public event EventHandler CommunicationError;

        /// <summary>
        /// Raised on a thread-pool thread, and only for messages whose Name is "rtd"; see
        /// messageHandler_MessageReceived.
        /// </summary>
        public event MessageReceivedEventHandler MessageReceived;
        public event DataTrafficEventHandler TrafficIn;
        public event DataTrafficEventHandler TrafficOut;

        /// <summary>
        /// Both links are created once here and kept for the object's lifetime. Open, Close and
        /// Restart open and close these same two instances rather than building new ones.
        /// </summary>
        public Gen2Device() : base()
        {
            this.messageInterface = new FTDIMessageInterface("rtd");
            this.messageInterfaceRTD = new FTDIMessageInterface(1, 57600, "rtd");
        }

        public void PreventRestart()
        {

        }

        /// <summary>
        /// Fixed answer of None; the device is not queried.
        /// </summary>
        public ShuttleBoardFlags GetShuttleBoardFlags()
        {
            return ShuttleBoardFlags.None;
        }


        /// <summary>
        /// Always returns null, so callers reading Settings from this class must handle a null
        /// object.
        /// </summary>
        public GranicusBoardSettings Settings
        {
            get { return null; }
        }

        public void LoadDefaultSettings()
        {

        }

        /// <summary>
        /// Returns false without reading any file.
        /// </summary>
        public bool LoadSettings(string path = null)
        {
            return false;
        }

        public void SaveSettings(string path = null)
        {

        }


        /// <summary>
        /// Drives digital output 15 off through SetDO, which sends it as the double 0.0. RaiseAnvil
        /// sets the same output on with 1.0.
        /// </summary>
        public void LowerAnvil(bool ejectInterfacePlate = true, bool backAndFront = true)
        {
            this.SetDO(15, false);
        }

        public void RaiseAnvil()
        {
            this.SetDO(15, true);
        }

        public AnvilStates LastAnvilState
        {
            get { return AnvilStates.Unknown; }
        }

        /// <summary>
        /// Fixed at true; no vacuum reading is taken.
        /// </summary>
        public bool LastVacuumState
        {
            get { return true; }
        }

        public void GetVersion()
        {

        }

        /// <summary>
        /// Fixed string. GetVersion sends nothing, so this value never changes.
        /// </summary>
        public string LastVersion
        {
            get { return "0.1-0.1-0.1-0.1"; }
        }

        /// <summary>
        /// Returns a new array of eight zeros on each call. No command is sent, and changes made to
        /// the array are not kept.
        /// </summary>
        public double[] LoadTemperatureCalibration()
        {
            return new double[8];
        }

        public void SetStackCalibration(double[] values)
        {
        }

        public void SetCompensation(bool state)
        { 
        }

        /// <summary>
        /// Builds the handler over both links and hooks its two events, then opens the main link
        /// and the RTD link in that order, so the handler and its subscriptions exist before either
        /// link opens. If the RTD link's Open throws, the main link stays open and IsOpen reports
        /// false because it needs both.
        /// </summary>
        public void Open()
        {
            // The handler is given both links, and each command picks one of them through its
            // MessageInterface property.
            List<AsyncMessageInterface> interfaces = new List<AsyncMessageInterface>();
            interfaces.Add(this.messageInterface);
            interfaces.Add(this.messageInterfaceRTD);

            this.messageHandler = new SyncCommandMessageHandler(interfaces);
            this.messageHandler.CommunicationError += new EventHandler(messageHandler_CommunicationError);
            this.messageHandler.MessageReceived += new MessageReceivedEventHandler(messageHandler_MessageReceived);

            this.messageInterface.Open();
            this.messageInterfaceRTD.Open();
        }
        /// <summary>
        /// Closes both links first, then detaches and disposes the handler. The field keeps the
        /// disposed handler, so a command issued after Close reaches that disposed object until
        /// Open or Restart assigns a new one.
        /// </summary>
        public void Close()
        {
            this.messageInterface.Close();
            this.messageInterfaceRTD.Close();

            // Removing a freshly created delegate works because C# delegates compare equal when
            // they wrap the same method on the same object, so this detaches the handlers that
            // Open attached.
            this.messageHandler.CommunicationError -= new EventHandler(messageHandler_CommunicationError);
            this.messageHandler.MessageReceived -= new MessageReceivedEventHandler(messageHandler_MessageReceived);
            this.messageHandler.Dispose();
        }

        public void RestartCommunication()
        {
        }

        public void RestartDevice()
        {
        }

        /// <summary>
        /// Performs Close's teardown and then Open's setup inline on the same two link objects,
        /// which leaves a fresh handler with fresh subscriptions. Like Close, it needs a prior
        /// Open: the links close fine, but the next line dereferences the handler, which is null
        /// before Open.
        /// </summary>
        public void Restart()
        {
            this.messageInterface.Close();
            this.messageInterfaceRTD.Close();
            this.messageHandler.CommunicationError -= new EventHandler(messageHandler_CommunicationError);
            this.messageHandler.MessageReceived -= new MessageReceivedEventHandler(messageHandler_MessageReceived);
            this.messageHandler.Dispose();

            List<AsyncMessageInterface> interfaces = new List<AsyncMessageInterface>();
            interfaces.Add(this.messageInterface);
            interfaces.Add(this.messageInterfaceRTD);

            this.messageHandler = new SyncCommandMessageHandler(interfaces);
            this.messageHandler.CommunicationError += new EventHandler(messageHandler_CommunicationError);
            this.messageHandler.MessageReceived += new MessageReceivedEventHandler(messageHandler_MessageReceived);

            this.messageInterface.Open();
            this.messageInterfaceRTD.Open();
        }

        /// <summary>
        /// True only when both links report open. One link open on its own counts as closed.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return this.messageInterface.IsOpen && this.messageInterfaceRTD.IsOpen;
            }
        }

        /// <summary>
        /// Drops every message whose Name is not "rtd". Matching messages are handed to the thread
        /// pool, so subscribers run off the handler's thread and a slow subscriber does not hold it
        /// up. Work items queued this way have no ordering guarantee, so two messages arriving
        /// close together can reach subscribers in either order.
        /// </summary>
        void messageHandler_MessageReceived(object sender, MessageEventArgs e)
        {
            if (e.Message.Name == "rtd")
            {
                System.Threading.ThreadPool.QueueUserWorkItem(delegate
                                                       {
                                                           if (MessageReceived != null)
                                                           {
                                                               MessageReceived(sender, e);
                                                           }
                                                       });
        
            }
        }

        /// <summary>
        /// Sends "get" with 'T' on the RTD link and returns the reply's first value as a double.
        /// The same letter under "set" on this link is the TEC command.
        /// </summary>
        public double ReadTemp()
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterfaceRTD;
            command.Name = "get";

            command.Parameters.Add(new CharParameter('T'));

            CommandMessageResult result = this.messageHandler.Execute(command);

            return result.GetDouble(0);
        }

        /// <summary>
        /// Forwards the handler's sender rather than this device, so subscribers see the handler as
        /// the source of the error.
        /// </summary>
        void messageHandler_CommunicationError(object sender, EventArgs e)
        {
            if (this.CommunicationError != null)
            {
                this.CommunicationError(sender, e);
            }
        }

        /// <summary>
        /// Detaches and disposes the handler but, unlike Close, leaves both links in whatever state
        /// they are in. It needs Open to have run; otherwise messageHandler is null and the first
        /// line throws.
        /// </summary>
        protected override void Cleanup()
        {
            this.messageHandler.CommunicationError -= new EventHandler(messageHandler_CommunicationError);
            this.messageHandler.MessageReceived -= new MessageReceivedEventHandler(messageHandler_MessageReceived);
            this.messageHandler.Dispose();
        }


        /// <summary>
        /// Sends an int, a double and a char under "echo" on the main link and expects them back
        /// unchanged, in the same order and with the same types. Any mismatch in count, type or
        /// value throws HardwareDeviceException carrying DeviceIncorrectCRC. On success the method
        /// simply returns.
        /// </summary>
        public void VerifyEcho()
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;

            command.Parameters.Add(new IntParameter(34));
            command.Parameters.Add(new DoubleParameter(0.45));
            command.Parameters.Add(new CharParameter('Y'));

            command.Name = "echo";

            CommandMessageResult result = this.messageHandler.Execute(command);

            // A reply with two or four values fails here, before any type is inspected.
            if (result.Parameters.Count != 3)
                throw new HardwareDeviceException(HardwareDeviceError.DeviceIncorrectCRC);

            // The type test comes before the value test, so a DoubleParameter holding 34.0 in this
            // slot still fails.
            if (result.Parameters[0] is IntParameter)
            {
                if ((result.Parameters[0] as IntParameter).Value != 34)
                    throw new HardwareDeviceException(HardwareDeviceError.DeviceIncorrectCRC);
            }
            else
                throw new HardwareDeviceException(HardwareDeviceError.DeviceIncorrectCRC);

            if (result.Parameters[1] is DoubleParameter)
            {
                // Exact double comparison. The reply must round-trip to the very same double as
                // the 0.45 sent above; for example, 0.4500001 fails.
                if ((result.Parameters[1] as DoubleParameter).Value != 0.45)
                    throw new HardwareDeviceException(HardwareDeviceError.DeviceIncorrectCRC);
            }
            else
                throw new HardwareDeviceException(HardwareDeviceError.DeviceIncorrectCRC);


            if (result.Parameters[2] is CharParameter)
            {
                if ((result.Parameters[2] as CharParameter).Character != 'Y')
                    throw new HardwareDeviceException(HardwareDeviceError.DeviceIncorrectCRC);
            }
            else
                throw new HardwareDeviceException(HardwareDeviceError.DeviceIncorrectCRC);
        }

        /// <summary>
        /// Written only by AlternateColors, GotoColor and SetColor. None of them sends a command,
        /// so this holds the last request made through this object, not state read from the device.
        /// </summary>
        ColorStatus lastColorStatus;
        public ColorStatus LastColorStatus
        {
            get { return this.lastColorStatus; }
        }

        /// <summary>
        /// Records both colors and the speed, with Mode Alternate.
        /// </summary>
        public void AlternateColors(Byte r, Byte g, Byte b, Byte r2, Byte g2, Byte b2, int speed)
        {
            this.lastColorStatus = new ColorStatus()
            {
                R1 = r,
                G1 = g,
                B1 = b,
                R2 = r2,
                G2 = g2,
                B2 = b2,
                Mode = ColorModes.Alternate,
                Speed = speed
            };
        }
        /// <summary>
        /// Copies the single color into both the first and second slots, so R2/G2/B2 equal
        /// R1/G1/B1, and sets Mode Goto.
        /// </summary>
        public void GotoColor(Byte r, Byte g, Byte b, int speed)
        {
            this.lastColorStatus = new ColorStatus()
            {
                R1 = r,
                G1 = g,
                B1 = b,
                R2 = r,
                G2 = g,
                B2 = b,
                Mode = ColorModes.Goto,
                Speed = speed
            };
        }
        /// <summary>
        /// Same layout as GotoColor, but with Mode Set and Speed fixed at 0.
        /// </summary>
        public void SetColor(byte r, byte g, byte b)
        {
            this.lastColorStatus = new ColorStatus()
            {
                R1 = r,
                G1 = g,
                B1 = b,
                R2 = r,
                G2 = g,
                B2 = b,
                Mode = ColorModes.Set,
                Speed = 0,
            };
        }

        public void SetTemperatureCalibration(double[] values)
        {
        }
        /// <summary>
        /// Returns a new array of eleven zeros on each call. Changes made to it are not kept.
        /// </summary>
        public double[] LoadStackCalibration()
        {
            return new double[11];
        }
        /// <summary>
        /// A new zeroed array on every read, so two reads never return the same instance.
        /// </summary>
        public double[] LastStackCalibration
        {
            get { return new double[11]; }
        }


        /// <summary>
        /// Sends "set" 'T' on the RTD link with on as 1 or 0, a fixed 0, and the level limited to
        /// -1..1.
        /// </summary>
        public void SetTEC(bool on, double level)
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterfaceRTD;
            command.Name = "set";

            command.Parameters.Add(new CharParameter('T'));
            command.Parameters.Add(new IntParameter(on ? 1 : 0));
            command.Parameters.Add(new IntParameter(0));
            // Clamp example: 1.7 becomes Math.Min(1.0, 1.7) = 1.0, and -2.5 becomes Math.Max(-1.0,
            // -2.5) = -1.0. Values inside the range pass unchanged.
            command.Parameters.Add(new DoubleParameter(Math.Max(-1.0, Math.Min(1.0, level))));

            this.messageHandler.Execute(command);
        }

        /// <summary>
        /// Sends "set" 'H' on the RTD link with the level limited to 0..1. For example, -0.2
        /// becomes 0.0 and 1.4 becomes 1.0.
        /// </summary>
        public void SetHeater(int index, double level)
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterfaceRTD;
            command.Name = "set";

            command.Parameters.Add(new CharParameter('H'));
            command.Parameters.Add(new DoubleParameter(Math.Max(0.0, Math.Min(1.0, level))));

            this.messageHandler.Execute(command);
        }

        /// <summary>
        /// Same shape as SetHeater with letter 'F' and the same 0..1 limit.
        /// </summary>
        public void SetHeatsinkFan(double level)
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterfaceRTD;
            command.Name = "set";

            command.Parameters.Add(new CharParameter('F'));
            command.Parameters.Add(new DoubleParameter(Math.Max(0.0, Math.Min(1.0, level))));

            this.messageHandler.Execute(command);
        }

        /// <summary>
        /// Mode 2 becomes the TempControllerMode value 10, and every other mode, including 0 and 1,
        /// becomes 0. The int-to-enum cast accepts 10 whether or not the enum names that value.
        /// </summary>
        public void SetTECMode(int mode)
        {
            this.SetTempControllerMode((TempControllerMode)(mode == 2 ? 10 : 0));
        }

        /// <summary>
        /// Mode 2 enables the heater and any other value disables it, the same mode-2 rule that
        /// SetTECMode applies.
        /// </summary>
        public void SetHeaterMode(int mode)
        {
            this.EnableHeater(mode == 2 ? true : false);
        }

        /// <summary>
        /// The "temp" commands on the RTD link pick their setting by letter: 'K' here, 'U' for
        /// compensation, 'M' for mode, 'D' for display, 'T' for target and 'G' for ramp rate. Each
        /// is followed by one value, except the two-value display overload.
        /// </summary>
        public void EnableHeater(bool isEnabled)
        {
            CommandMessage command = new CommandMessage();

            command.MessageInterface = this.messageInterfaceRTD;
            command.Name = "temp";

            command.Parameters.Add(new CharParameter('K'));
            command.Parameters.Add(new IntParameter(isEnabled ? 1 : 0));

            this.messageHandler.Execute(command);
        }

        /// <summary>
        /// Same shape as EnableHeater, with letter 'U'.
        /// </summary>
        public void EnableCompensation(bool isEnabled)
        {
            CommandMessage command = new CommandMessage();

            command.MessageInterface = this.messageInterfaceRTD;
            command.Name = "temp";

            command.Parameters.Add(new CharParameter('U'));
            command.Parameters.Add(new IntParameter(isEnabled ? 1 : 0));

            this.messageHandler.Execute(command);
        }

        /// <summary>
        /// Sends the enum's integer value, so the 10 produced by SetTECMode goes out as 10.
        /// </summary>
        public void SetTempControllerMode(TempControllerMode mode)
        {
            CommandMessage command = new CommandMessage();

            command.MessageInterface = this.messageInterfaceRTD;
            command.Parameters.Add(new CharParameter('M'));
            command.Parameters.Add(new IntParameter((int)mode));
            command.Name = "temp";

            this.messageHandler.Execute(command);
        }


        /// <summary>
        /// Sends 'D' with the mode alone. The overload below sends 'D' with mode and decimation, so
        /// the device receives either two or three parameters under the same letter.
        /// </summary>
        public void SetTempControllerDisplayMode(int mode)
        {
            CommandMessage command = new CommandMessage();

            command.MessageInterface = this.messageInterfaceRTD;
            command.Parameters.Add(new CharParameter('D'));
            command.Parameters.Add(new IntParameter(mode));
            command.Name = "temp";

            this.messageHandler.Execute(command);
        }

        public void SetStatusDisplayMode(int mode, int decimation)
        {
 
        }

        /// <summary>
        /// Forwards both values to the two-argument display-mode overload on the RTD link.
        /// </summary>
        public void SetTempDisplayMode(int mode, int decimation)
        {
            this.SetTempControllerDisplayMode(mode, decimation);
        }


        /// <summary>
        /// Three parameters: 'D', the mode, then the decimation, in that order.
        /// </summary>
        public void SetTempControllerDisplayMode(int mode, int decimation)
        {
            CommandMessage command = new CommandMessage();

            command.MessageInterface = this.messageInterfaceRTD;
            command.Parameters.Add(new CharParameter('D'));
            command.Parameters.Add(new IntParameter(mode));
            command.Parameters.Add(new IntParameter(decimation));
            command.Name = "temp";

            this.messageHandler.Execute(command);
        }

        /// <summary>
        /// Sends the target as given. Unlike the TEC, heater and fan levels, no clamping is
        /// applied.
        /// </summary>
        public void SetTargetTemp(double targetTemp)
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterfaceRTD;

            command.Parameters.Add(new CharParameter('T'));
            command.Parameters.Add(new DoubleParameter(targetTemp));
            command.Name = "temp";

            this.messageHandler.Execute(command);
        }


        /// <summary>
        /// Also sent as given, under letter 'G'.
        /// </summary>
        public void SetRampRate(double rampRate)
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterfaceRTD;

            command.Parameters.Add(new CharParameter('G'));
            command.Parameters.Add(new DoubleParameter(rampRate));
            command.Name = "temp";

            this.messageHandler.Execute(command);
        }


        /// <summary>
        /// Addresses a raw channel with no mapping table. The board is index / 20 and the mask has
        /// the single bit index % 20; for example, index 45 gives board 2 and mask 1 &lt;&lt; 5 =
        /// 32. The fourth value switches the masked channels on (1) or off (0).
        /// </summary>
        public void SetSmcValve(int index, bool on)
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;
            command.Name = "v";

            command.Parameters.Add(new CharParameter('S'));
            command.Parameters.Add(new IntParameter(index/20));
            command.Parameters.Add(new IntParameter(1<<(index%20)));
            command.Parameters.Add(new IntParameter(on ? 1 : 0));
            command.Parameters.Add(new IntParameter(0));//valve command val

            this.messageHandler.Execute(command);
        }

        /// <summary>
        /// Sends one off command to each of boards 0, 1 and 2 with mask 1048575, which is 2^20 - 1.
        /// That sets every one of the twenty bits that index % 20 can select, so one message clears
        /// a whole board.
        /// </summary>
        public void CloseAllSmcValves()
        {
            for (int i = 0; i < 3; i++)
            {
                CommandMessage command = new CommandMessage();
                command.MessageInterface = this.messageInterface;
                command.Name = "v";

                command.Parameters.Add(new CharParameter('S'));
                command.Parameters.Add(new IntParameter(i));
                command.Parameters.Add(new IntParameter(1048575));
                command.Parameters.Add(new IntParameter(0));
                command.Parameters.Add(new IntParameter(0)); //valve command val

                this.messageHandler.Execute(command);
            }
        }

        public void SmcValveOn(int index)
        {
            this.SetSmcValve(index, true);
        }
        public void SmcValveOff(int index)
        {
            this.SetSmcValve(index, false);
        }
        /// <summary>
        /// Groups channels by board before sending, so each board gets a single command carrying
        /// all its bits. For example, indexes {1, 8, 21} give masks[0] = 2 | 256 = 258 and masks[1]
        /// = 2, so two commands go out. Only three boards exist here, so an index of 60 or more
        /// gives board 3 and throws IndexOutOfRangeException before anything is sent.
        /// </summary>
        public void SetSmcValves(int[] indexes, bool on)
        {
            int[] masks = new int[3];
            foreach (int index in indexes)
            {
                int boardIndex = index / 20;
                masks[boardIndex] |= 1 << (index % 20);
            }

            for (int boardIndex = 0; boardIndex < 3; boardIndex++)
            {
                // Boards with no requested channel are skipped. A mask can only be zero or
                // positive here because the highest bit ever set is bit 19.
                if (masks[boardIndex] > 0)
                {
                    CommandMessage command = new CommandMessage();
                    command.MessageInterface = this.messageInterface;
                    command.Name = "v";

                    command.Parameters.Add(new CharParameter('S'));
                    command.Parameters.Add(new IntParameter(boardIndex));
                    command.Parameters.Add(new IntParameter(masks[boardIndex]));
                    command.Parameters.Add(new IntParameter(on ? 1 : 0));
                    command.Parameters.Add(new IntParameter(0));//valve command val

                    this.messageHandler.Execute(command);
                }
            }
        }

        /// <summary>
        /// Takes a ready board number and mask; for example, board 1 with mask 3 switches channels
        /// 0 and 1 of that board.
        /// </summary>
        public void SmcValveOn(int boardAddress, int mask)
        {
            this.SetSmcValves(boardAddress, mask, true);
        }
        public void SmcValveOff(int boardAddress, int mask)
        {
            this.SetSmcValves(boardAddress, mask, false);
        }

        /// <summary>
        /// Sends the board and mask exactly as given, with no range checks, so the caller owns both
        /// values.
        /// </summary>
        public void SetSmcValves(int boardAddress, int mask, bool on)
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;
            command.Name = "v";

            command.Parameters.Add(new CharParameter('S'));
            command.Parameters.Add(new IntParameter(boardAddress));
            command.Parameters.Add(new IntParameter(mask));
            command.Parameters.Add(new IntParameter(on ? 1 : 0));
            command.Parameters.Add(new IntParameter(0));//valve command val

            this.messageHandler.Execute(command);
        }

        /// <summary>
        /// Works in three stages. First, one 'C' command per valve with its board, its channel
        /// within the board, and its Period, Start and Stop. Second, one 'S' command per used board
        /// with the collected mask followed by 1 and 1. Third, a single 'P' command with no values.
        /// Each valve's 'C' goes out before the next valve is examined, so an index of 60 or more
        /// partway through the array throws after the earlier valves were already sent.
        /// </summary>
        public void StartSmcValves(ValveSetup[] valves)
        {
            int[] masks = new int[3];
            //schedule the valves to open and close
            foreach (ValveSetup valve in valves)
            {
                int index = valve.Index;
                int boardIndex = index / 20;
                masks[boardIndex] |= 1 << (index % 20);

                CommandMessage command = new CommandMessage();
                command.MessageInterface = this.messageInterface;
                command.Name = "v";

                // 'C' carries the channel number as index % 20, not a mask; for example, index 45
                // sends board 2 and channel 5.
                command.Parameters.Add(new CharParameter('C'));
                command.Parameters.Add(new IntParameter(boardIndex));
                command.Parameters.Add(new IntParameter(index % 20));
                command.Parameters.Add(new IntParameter(valve.Period));
                command.Parameters.Add(new IntParameter(valve.Start));
                command.Parameters.Add(new IntParameter(valve.Stop));

                this.messageHandler.Execute(command);
            }

            // turn all of the boards on before executing the commands. e.g Board 0 Mask 258 Board 1 Mask 3, Board 2: 0
            for (int boardIndex = 0; boardIndex < 3; boardIndex++)
            {
                if (masks[boardIndex] > 0)
                {
                    CommandMessage command = new CommandMessage();
                    command.MessageInterface = this.messageInterface;
                    command.Name = "v";

                    command.Parameters.Add(new CharParameter('S'));
                    command.Parameters.Add(new IntParameter(boardIndex));
                    command.Parameters.Add(new IntParameter(masks[boardIndex]));
                    // Plain switching sends 0 in the last slot, but this stage sends 1 there.
                    command.Parameters.Add(new IntParameter(1));
                    command.Parameters.Add(new IntParameter(1));

                    this.messageHandler.Execute(command);
                }
            }

            // The 'P' command goes out once, after every board's 'S' command, even when the valve
            // array is empty and nothing else was sent.
            CommandMessage eCommand = new CommandMessage();
            eCommand.MessageInterface = this.messageInterface;
            eCommand.Name = "v";

            eCommand.Parameters.Add(new CharParameter('P'));

            this.messageHandler.Execute(eCommand);
        }

        /// <summary>
        /// Extracts Index from each ValveSetup and passes the list on. Period, Start and Stop play
        /// no part in stopping.
        /// </summary>
        public void StopSmcValves(ValveSetup[] valves)
        {
            int[] indexes = new int[valves.Length];

            for (int i = 0; i < valves.Length; i++)
            {
                indexes[i] = valves[i].Index;
            }
            this.StopSmcValves(indexes);
        }

        /// <summary>
        /// Mirrors StartSmcValves with fixed values. Each channel gets a 'C' with 256, 0, 256 in
        /// the Period, Start and Stop positions. Each used board then gets 'S' with its mask, 0 and
        /// 1, and a final 'P' follows.
        /// </summary>
        public void StopSmcValves(int[] indexes)
        {
            int[] masks = new int[3];
            foreach (int index in indexes)
            {
                int boardIndex = index / 20;
                masks[boardIndex] |= 1 << (index % 20);

                CommandMessage command = new CommandMessage();
                command.MessageInterface = this.messageInterface;
                command.Name = "v";

                command.Parameters.Add(new CharParameter('C'));
                command.Parameters.Add(new IntParameter(boardIndex));
                command.Parameters.Add(new IntParameter(index % 20));
                command.Parameters.Add(new IntParameter(256));
                command.Parameters.Add(new IntParameter(0));
                command.Parameters.Add(new IntParameter(256));

                this.messageHandler.Execute(command);
            }

            for (int boardIndex = 0; boardIndex < 3; boardIndex++)
            {
                if (masks[boardIndex] > 0)
                {
                    CommandMessage command = new CommandMessage();
                    command.MessageInterface = this.messageInterface;
                    command.Name = "v";

                    command.Parameters.Add(new CharParameter('S'));
                    command.Parameters.Add(new IntParameter(boardIndex));
                    command.Parameters.Add(new IntParameter(masks[boardIndex]));
                    // 0 switches the masked channels off where the start sequence sends 1. The
                    // trailing 1 matches the start sequence.
                    command.Parameters.Add(new IntParameter(0));
                    command.Parameters.Add(new IntParameter(1));

                    this.messageHandler.Execute(command);
                }
            }

            CommandMessage eCommand = new CommandMessage();
            eCommand.MessageInterface = this.messageInterface;
            eCommand.Name = "v";

            eCommand.Parameters.Add(new CharParameter('P'));

            this.messageHandler.Execute(eCommand);
        }

        /// <summary>
        /// Schedules indexes 0 and 20 through StartValves, so they pass through whichever mapping
        /// is active. Without SetEastern, the table sends 0 to raw 40 and 20 to raw 42, both on
        /// board 2, giving one 'S' with mask 1 | 4 = 5. After SetEastern, 0 maps to 0 (board 0, bit
        /// 0) and 20 to 18 (board 2, bit 0), giving two 'S' commands.
        /// </summary>
        public void StartTest1()
        {
            ValveSetup[] valves = new ValveSetup[2];
            valves[0].Index = 0;
            valves[0].Period = 1000;
            valves[0].Start = 300;
            valves[0].Stop = 500;
            valves[1].Index = 20;
            valves[1].Period = 1000;
            valves[1].Start = 500;
            valves[1].Stop = 700;
            this.StartValves(valves);
        }
        public void StopTest1()
        {
            // Stops mapped valves 0 and 20. Element 0 stays at its default of 0.
            int[] indexes = new int[2];
            indexes[1] = 20;
            // Goes through StopValves, so the same mapping choice as StartTest1 applies.
            this.StopValves(indexes);
        }

        public void OpenDoor()
        { }
        public void CloseDoor()
        { }

        /// <summary>
        /// Set by SetEastern and never cleared in this class. Once it is true, SetValve, SetValves,
        /// StartValves, StopValves, ValveOn, ValveOff, SetUnmappedValve and CloseAllValves switch
        /// to the 9-channel layout with up to seven boards, and SelectAlternateAir refuses to run.
        /// </summary>
        bool isEastern = false;

        //Eastern Plastics specifc
        public void SetEastern()
        {
            // Cannot be turned off through this class, so returning to the 20-channel layout needs
            // a new instance.
            this.isEastern = true;
        }

        /// <summary>
        /// Maps the index through GetEasternValveMapping, then splits the raw channel into board
        /// index / 9 and bit index % 9. For example, index 39 maps to 59, giving board 6 and mask 1
        /// &lt;&lt; 5 = 32. An index missing from the table throws KeyNotFoundException before any
        /// command is built.
        /// </summary>
        public void SetEasternValve(int index, bool on)
        {
            index = this.GetEasternValveMapping(index);
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;
            command.Name = "v";

            command.Parameters.Add(new CharParameter('S'));
            command.Parameters.Add(new IntParameter(index / 9));
            command.Parameters.Add(new IntParameter(1 << (index % 9)));
            command.Parameters.Add(new IntParameter(on ? 1 : 0));
            command.Parameters.Add(new IntParameter(0));//valve command val

            this.messageHandler.Execute(command);
        }

        public void EasternValveOn(int index)
        {
            this.SetEasternValve(index, true);
        }
        public void EasternValveOff(int index)
        {
            this.SetEasternValve(index, false);
        }
        /// <summary>
        /// Builds one mask per board across seven boards before sending, so an unmapped index
        /// throws before anything goes out. For example, indexes {0, 18, 19} map to 0, 62 and 61,
        /// giving masks[0] = 1 and masks[6] = 256 | 128 = 384.
        /// </summary>
        public void SetEasternValves(int[] indexes, bool on)
        {
            int[] masks = new int[7];
            foreach (int idx in indexes)
            {
                int index = this.GetEasternValveMapping(idx);
                int boardIndex = index / 9;
                masks[boardIndex] |= 1 << (index % 9);
            }

            // turn all of the boards on or off
            for (int boardIndex = 0; boardIndex < 7; boardIndex++)
            {
                if (masks[boardIndex] > 0)
                {
                    CommandMessage command = new CommandMessage();
                    command.MessageInterface = this.messageInterface;
                    command.Name = "v";

                    command.Parameters.Add(new CharParameter('S'));
                    command.Parameters.Add(new IntParameter(boardIndex));
                    command.Parameters.Add(new IntParameter(masks[boardIndex]));
                    command.Parameters.Add(new IntParameter(on ? 1 : 0));
                    command.Parameters.Add(new IntParameter(0));//valve command val

                    this.messageHandler.Execute(command);
                }
            }
        }

        /// <summary>
        /// Same three stages as StartSmcValves, but each index is mapped first and then split by 9
        /// instead of 20. For example, valve index 40 maps to 36, which is board 4, channel 0.
        /// </summary>
        public void StartEasternValves(ValveSetup[] valves)
        {
            int[] masks = new int[7];
            //schedule the valves to open and close
            foreach (ValveSetup valve in valves)
            {
                int index = this.GetEasternValveMapping(valve.Index);
                int boardIndex = index / 9;
                masks[boardIndex] |= 1 << (index % 9);

                CommandMessage command = new CommandMessage();
                command.MessageInterface = this.messageInterface;
                command.Name = "v";

                command.Parameters.Add(new CharParameter('C'));
                command.Parameters.Add(new IntParameter(boardIndex));
                command.Parameters.Add(new IntParameter(index % 9));
                command.Parameters.Add(new IntParameter(valve.Period));
                command.Parameters.Add(new IntParameter(valve.Start));
                command.Parameters.Add(new IntParameter(valve.Stop));

                this.messageHandler.Execute(command);
            }

            // turn all of the boards on before executing the commands. e.g Board 0 Mask 258 Board 1 Mask 3, Board 2: 0
            for (int boardIndex = 0; boardIndex < 7; boardIndex++)
            {
                if (masks[boardIndex] > 0)
                {
                    CommandMessage command = new CommandMessage();
                    command.MessageInterface = this.messageInterface;
                    command.Name = "v";

                    command.Parameters.Add(new CharParameter('S'));
                    command.Parameters.Add(new IntParameter(boardIndex));
                    command.Parameters.Add(new IntParameter(masks[boardIndex]));
                    command.Parameters.Add(new IntParameter(1));
                    command.Parameters.Add(new IntParameter(1));

                    this.messageHandler.Execute(command);
                }
            }

            CommandMessage eCommand = new CommandMessage();
            eCommand.MessageInterface = this.messageInterface;
            eCommand.Name = "v";

            eCommand.Parameters.Add(new CharParameter('P'));

            this.messageHandler.Execute(eCommand);
        }

        /// <summary>
        /// Extracts the indexes and hands them to the int[] overload, which applies the eastern
        /// mapping.
        /// </summary>
        public void StopEasternValves(ValveSetup[] valves)
        {
            int[] indexes = new int[valves.Length];

            for (int i = 0; i < valves.Length; i++)
            {
                indexes[i] = valves[i].Index;
            }
            this.StopEasternValves(indexes);
        }

        /// <summary>
        /// Same fixed stop sequence as StopSmcValves, with the eastern mapping and a split by 9
        /// across seven boards.
        /// </summary>
        public void StopEasternValves(int[] indexes)
        {
            int[] masks = new int[7];
            foreach (int idx in indexes)
            {
                int index = this.GetEasternValveMapping(idx);
                int boardIndex = index / 9;
                masks[boardIndex] |= 1 << (index % 9);

                CommandMessage command = new CommandMessage();
                command.MessageInterface = this.messageInterface;
                command.Name = "v";

                command.Parameters.Add(new CharParameter('C'));
                command.Parameters.Add(new IntParameter(boardIndex));
                command.Parameters.Add(new IntParameter(index % 9));
                command.Parameters.Add(new IntParameter(256));
                command.Parameters.Add(new IntParameter(0));
                command.Parameters.Add(new IntParameter(256));

                this.messageHandler.Execute(command);
            }

            for (int boardIndex = 0; boardIndex < 7; boardIndex++)
            {
                if (masks[boardIndex] > 0)
                {
                    CommandMessage command = new CommandMessage();
                    command.MessageInterface = this.messageInterface;
                    command.Name = "v";

                    command.Parameters.Add(new CharParameter('S'));
                    command.Parameters.Add(new IntParameter(boardIndex));
                    command.Parameters.Add(new IntParameter(masks[boardIndex]));
                    command.Parameters.Add(new IntParameter(0));
                    command.Parameters.Add(new IntParameter(1));

                    this.messageHandler.Execute(command);
                }
            }

            CommandMessage eCommand = new CommandMessage();
            eCommand.MessageInterface = this.messageInterface;
            eCommand.Name = "v";

            eCommand.Parameters.Add(new CharParameter('P'));

            this.messageHandler.Execute(eCommand);
        }

        /// <summary>
        /// Both tables are built on the first lookup and then kept for the life of the object.
        /// </summary>
        private Dictionary<int, int> easternValveMapping = null;
        
        private Dictionary<int, int> leeValveMapping = null;

        private bool skipDoor = false;

        //Hide all valve configuration in this class - only map Ports, not ValveNumbers
        private int GetEasternValveMapping(int index)
        {
            if (this.easternValveMapping == null)
            {
                this.easternValveMapping = new Dictionary<int, int>();

                for (int i = 0; i < 18; i++)
                {
                    this.easternValveMapping.Add(i, i);
                }
                for (int i = 20; i < 38; i++)
                {
                    this.easternValveMapping.Add(i, i - 2);
                }
                for (int i = 40; i < 58; i++)
                {
                    this.easternValveMapping.Add(i, i - 4);
                }

                this.easternValveMapping.Add(39, 59);
                this.easternValveMapping.Add(38, 60);
                this.easternValveMapping.Add(19, 61);
                this.easternValveMapping.Add(18, 62);
            }
            return this.easternValveMapping[index];
        }

           //Hide all valve configuration in this class - only map Ports, not ValveNumbers
        private int GetLeeValveMapping(int index)
        {
            if (this.leeValveMapping == null)
            {
                this.leeValveMapping = new Dictionary<int, int>();

                //#Manifld1
                this.leeValveMapping.Add(21, 0);
                this.leeValveMapping.Add(22, 1);
                this.leeValveMapping.Add(23, 2);
                this.leeValveMapping.Add(24, 3);
                this.leeValveMapping.Add(25, 4);
                this.leeValveMapping.Add(26, 5);
                this.leeValveMapping.Add(27, 6);
                this.leeValveMapping.Add(28, 7);
                this.leeValveMapping.Add(29, 8);
                this.leeValveMapping.Add(30, 9);
                this.leeValveMapping.Add(31, 10);
                this.leeValveMapping.Add(32, 11);
                this.leeValveMapping.Add(33, 12);
                this.leeValveMapping.Add(34, 13);
                this.leeValveMapping.Add(35, 14);
                this.leeValveMapping.Add(16, 15);

                this.leeValveMapping.Add(1, 20);
                this.leeValveMapping.Add(2, 21);
                this.leeValveMapping.Add(3, 22);
                this.leeValveMapping.Add(4, 23);
                this.leeValveMapping.Add(5, 24);
                this.leeValveMapping.Add(6, 25);
                this.leeValveMapping.Add(7, 26);
                this.leeValveMapping.Add(8, 27);
                this.leeValveMapping.Add(9, 28);
                this.leeValveMapping.Add(10, 29);
                this.leeValveMapping.Add(11, 30);
                this.leeValveMapping.Add(12, 31);
                this.leeValveMapping.Add(13, 32);
                this.leeValveMapping.Add(14, 33);
                this.leeValveMapping.Add(15, 34);
                this.leeValveMapping.Add(37, 35);

                //Pump
                this.leeValveMapping.Add(0, 40);
                this.leeValveMapping.Add(40, 41);
                this.leeValveMapping.Add(20, 42);
                this.leeValveMapping.Add(41, 43);
                //Wafer
                this.leeValveMapping.Add(36, 44);
                this.leeValveMapping.Add(17, 45);

                //#Manifld2
                this.leeValveMapping.Add(-1, 46);
                this.leeValveMapping.Add(-2, 47);
                this.leeValveMapping.Add(46, 48);
                this.leeValveMapping.Add(47, 49);

                this.leeValveMapping.Add(-3, 50);
                this.leeValveMapping.Add(-4, 51);
                this.leeValveMapping.Add(50, 52);
                this.leeValveMapping.Add(51, 53);
                //Shunt
                this.leeValveMapping.Add(48, 54);
                this.leeValveMapping.Add(49, 55);

                //#VacReg
                //#VacReg1
                //#Optional Vent Valves
                this.leeValveMapping.Add(39, 60);
                this.leeValveMapping.Add(54, 61);
                this.leeValveMapping.Add(-5, 62);
                this.leeValveMapping.Add(42, 63);
                this.leeValveMapping.Add(43, 64);
                this.leeValveMapping.Add(52, 65);
                this.leeValveMapping.Add(38, 66);
                this.leeValveMapping.Add(55, 67);
                this.leeValveMapping.Add(56, 68);
                this.leeValveMapping.Add(19, 69);
                this.leeValveMapping.Add(53, 70);
                this.leeValveMapping.Add(44, 71);
                this.leeValveMapping.Add(45, 72);
                this.leeValveMapping.Add(-6, 73);
                this.leeValveMapping.Add(57, 74);
                this.leeValveMapping.Add(18, 75);
            }
            return this.leeValveMapping[index];
        }

        /// <summary>
        /// The default path maps through GetLeeValveMapping and splits by 20. For example, index 18
        /// maps to 75, giving board 3 and mask 1 &lt;&lt; 15 = 32768.
        /// </summary>
        public void SetValve(int index, bool on)
        {
            if (this.isEastern)
            {
                this.SetEasternValve(index, on);
                return;
            }

            index = this.GetLeeValveMapping(index);
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;
            command.Name = "v";

            command.Parameters.Add(new CharParameter('S'));
            command.Parameters.Add(new IntParameter(index / 20));
            command.Parameters.Add(new IntParameter(1 << (index % 20)));
            command.Parameters.Add(new IntParameter(on ? 1 : 0));
            command.Parameters.Add(new IntParameter(0));//valve command val

            this.messageHandler.Execute(command);
        }

        /// <summary>
        /// Skips both tables, so the index must already be a raw channel. It is split by 9 when
        /// isEastern is set and by 20 otherwise; for example, 56 gives board 2 and mask 1 &lt;&lt;
        /// 16 = 65536 in the default layout.
        /// </summary>
        public void SetUnmappedValve(int index, bool on)
        {
            if (this.isEastern)
            {
                this.SetUnmappedEasternValve(index, on);
                return;
            }
            
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;
            command.Name = "v";

            command.Parameters.Add(new CharParameter('S'));
            command.Parameters.Add(new IntParameter(index / 20));
            command.Parameters.Add(new IntParameter(1 << (index % 20)));
            command.Parameters.Add(new IntParameter(on ? 1 : 0));
            command.Parameters.Add(new IntParameter(0));//valve command val

            this.messageHandler.Execute(command);
        }

        /// <summary>
        /// Splits a raw channel by 9 with no table; for example, 59 gives board 6 and mask 32.
        /// </summary>
        public void SetUnmappedEasternValve(int index, bool on)
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;
            command.Name = "v";

            command.Parameters.Add(new CharParameter('S'));
            command.Parameters.Add(new IntParameter(index / 9));
            command.Parameters.Add(new IntParameter(1 << (index % 9)));
            command.Parameters.Add(new IntParameter(on ? 1 : 0));
            command.Parameters.Add(new IntParameter(0));//valve command val

            this.messageHandler.Execute(command);
        }

        /// <summary>
        /// Sends an off command with the full twenty-bit mask 1048575 to boards 0-3, or to boards
        /// 0-6 after SetEastern. The same mask is used in both layouts, although the eastern split
        /// only ever sets bits 0-8.
        /// </summary>
        public void CloseAllValves()
        {
            for (int i = 0; i < (this.isEastern ? 7 : 4); i++)
            {
                CommandMessage command = new CommandMessage();
                command.MessageInterface = this.messageInterface;
                command.Name = "v";

                command.Parameters.Add(new CharParameter('S'));
                command.Parameters.Add(new IntParameter(i));
                command.Parameters.Add(new IntParameter(1048575));
                command.Parameters.Add(new IntParameter(0));
                command.Parameters.Add(new IntParameter(0));//valve command val

                this.messageHandler.Execute(command);
            }
        }

        /// <summary>
        /// Switches one of four raw channels chosen by regulator index. Regulators 0 and 1 go to 56
        /// and 57 (board 2, bits 16 and 17), and 2 and 3 go to 76 and 77 (board 3, bits 16 and 17).
        /// The isEastern check runs first, so in that mode nothing is sent for any index.
        /// </summary>
        public void SelectAlternateAir(int regulatorIndex, bool useAlternate)
        {
            if (this.isEastern)
                throw new ArgumentOutOfRangeException("Unsupported with eastern plastics valve block");

            switch (regulatorIndex)
            {
                case 0: SetUnmappedValve(56, useAlternate); break;
                case 1: SetUnmappedValve(57, useAlternate); break;
                case 2: SetUnmappedValve(76, useAlternate); break;
                case 3: SetUnmappedValve(77, useAlternate); break;
                default:
                    throw new ArgumentOutOfRangeException("Invalid regulator index - must be between 0 and 3");
            }
        }

        /// <summary>
        /// The isEastern branch reaches the same SetEasternValve call that SetValve would make on
        /// its own, so both paths send the same command.
        /// </summary>
        public void ValveOn(int index)
        {
            if (this.isEastern)
            {
                this.SetEasternValve(index, true);
                return;
            }
            this.SetValve(index, true);
        }
        public void ValveOff(int index)
        {
            if (this.isEastern)
            {
                this.SetEasternValve(index, false);
                return;
            }
            this.SetValve(index, false);
        }
        /// <summary>
        /// On the default path, all indexes are mapped and grouped before sending, over four boards
        /// of twenty channels. For example, {16, 37} map to 15 and 35, giving masks[0] = 32768 and
        /// masks[1] = 32768, so two commands go out.
        /// </summary>
        public void SetValves(int[] indexes, bool on)
        {
            if (this.isEastern)
            {
                this.SetEasternValves(indexes, on);
                return;
            }
            int[] masks = new int[4];
            foreach (int idx in indexes)
            {
                int index = this.GetLeeValveMapping(idx);
                int boardIndex = index / 20;
                masks[boardIndex] |= 1 << (index % 20);
            }

            for (int boardIndex = 0; boardIndex < 4; boardIndex++)
            {
                if (masks[boardIndex] > 0)
                {
                    CommandMessage command = new CommandMessage();
                    command.MessageInterface = this.messageInterface;
                    command.Name = "v";

                    command.Parameters.Add(new CharParameter('S'));
                    command.Parameters.Add(new IntParameter(boardIndex));
                    command.Parameters.Add(new IntParameter(masks[boardIndex]));
                    command.Parameters.Add(new IntParameter(on ? 1 : 0));
                    command.Parameters.Add(new IntParameter(0));//valve command val

                    this.messageHandler.Execute(command);
                }
            }
        }
        /// <summary>
        /// The default path follows the three stages of StartSmcValves (a 'C' per valve, an 'S' per
        /// used board with 1 and 1, then one 'P'). Each index is mapped first, and four boards are
        /// used instead of three. An unmapped index throws after the earlier valves' 'C' commands
        /// were already sent.
        /// </summary>
        public void StartValves(ValveSetup[] valves)
        {
            if (this.isEastern)
            {
                this.StartEasternValves(valves);
                return;
            }
            int[] masks = new int[4];
            //schedule the valves to open and close
            foreach (ValveSetup valve in valves)
            {
                int index = this.GetLeeValveMapping(valve.Index);
                int boardIndex = index / 20;
                masks[boardIndex] |= 1 << (index % 20);

                CommandMessage command = new CommandMessage();
                command.MessageInterface = this.messageInterface;
                command.Name = "v";

                command.Parameters.Add(new CharParameter('C'));
                command.Parameters.Add(new IntParameter(boardIndex));
                command.Parameters.Add(new IntParameter(index % 20));
                command.Parameters.Add(new IntParameter(valve.Period));
                command.Parameters.Add(new IntParameter(valve.Start));
                command.Parameters.Add(new IntParameter(valve.Stop));

                this.messageHandler.Execute(command);
            }

            // turn all of the boards on before executing the commands. e.g Board 0 Mask 258 Board 1 Mask 3, Board 2: 0
            for (int boardIndex = 0; boardIndex < 4; boardIndex++)
            {
                if (masks[boardIndex] > 0)
                {
                    CommandMessage command = new CommandMessage();
                    command.MessageInterface = this.messageInterface;
                    command.Name = "v";

                    command.Parameters.Add(new CharParameter('S'));
                    command.Parameters.Add(new IntParameter(boardIndex));
                    command.Parameters.Add(new IntParameter(masks[boardIndex]));
                    command.Parameters.Add(new IntParameter(1));
                    command.Parameters.Add(new IntParameter(1));

                    this.messageHandler.Execute(command);
                }
            }

            CommandMessage eCommand = new CommandMessage();
            eCommand.MessageInterface = this.messageInterface;
            eCommand.Name = "v";

            eCommand.Parameters.Add(new CharParameter('P'));

            this.messageHandler.Execute(eCommand);
        }
        /// <summary>
        /// Both branches end in an index-based stop routine. The eastern branch passes the
        /// ValveSetup array so that the eastern overload extracts the indexes itself.
        /// </summary>
        public void StopValves(ValveSetup[] valves)
        {
            if (this.isEastern)
            {
                this.StopEasternValves(valves);
                return;
            }
            int[] indexes = new int[valves.Length];

            for (int i = 0; i < valves.Length; i++)
            {
                indexes[i] = valves[i].Index;
            }
            this.StopValves(indexes);
        }
        /// <summary>
        /// The default stop sequence: a 'C' with 256, 0, 256 for each mapped channel, then an off
        /// 'S' with a trailing 1 for each used board, then 'P'.
        /// </summary>
        public void StopValves(int[] indexes)
        {
            if (this.isEastern)
            {
                this.StopEasternValves(indexes);
                return;
            }
            int[] masks = new int[4];
            foreach (int idx in indexes)
            {
                int index = this.GetLeeValveMapping(idx);
                int boardIndex = index / 20;
                masks[boardIndex] |= 1 << (index % 20);

                CommandMessage command = new CommandMessage();
                command.MessageInterface = this.messageInterface;
                command.Name = "v";

                command.Parameters.Add(new CharParameter('C'));
                command.Parameters.Add(new IntParameter(boardIndex));
                command.Parameters.Add(new IntParameter(index % 20));
                command.Parameters.Add(new IntParameter(256));
                command.Parameters.Add(new IntParameter(0));
                command.Parameters.Add(new IntParameter(256));

                this.messageHandler.Execute(command);
            }

            for (int boardIndex = 0; boardIndex < 4; boardIndex++)
            {
                if (masks[boardIndex] > 0)
                {
                    CommandMessage command = new CommandMessage();
                    command.MessageInterface = this.messageInterface;
                    command.Name = "v";

                    command.Parameters.Add(new CharParameter('S'));
                    command.Parameters.Add(new IntParameter(boardIndex));
                    command.Parameters.Add(new IntParameter(masks[boardIndex]));
                    command.Parameters.Add(new IntParameter(0));
                    command.Parameters.Add(new IntParameter(1));

                    this.messageHandler.Execute(command);
                }
            }

            CommandMessage eCommand = new CommandMessage();
            eCommand.MessageInterface = this.messageInterface;
            eCommand.Name = "v";

            eCommand.Parameters.Add(new CharParameter('P'));

            this.messageHandler.Execute(eCommand);
        }


        /// <summary>
        /// Sends "set" 'P' with 1 or 0 on the main link. The same letter under "get" with an index
        /// reads a pressure sensor instead.
        /// </summary>
        public void SetPump(bool isActive)
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;
            command.Name = "set";

            command.Parameters.Add(new CharParameter('P'));
            command.Parameters.Add(new IntParameter(isActive ? 1 : 0));

            this.messageHandler.Execute(command);
        }

        /// <summary>
        /// Sends "set" 'V' with 1 or 0 on the main link. Reading back is a separate "get" 'V' call,
        /// and LastVacuumState does not reflect it.
        /// </summary>
        public void SetVacuum(bool isActive)
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;
            command.Name = "set";

            command.Parameters.Add(new CharParameter('V'));
            command.Parameters.Add(new IntParameter(isActive ? 1 : 0));

            this.messageHandler.Execute(command);
        }

        /// <summary>
        /// Sends "get" 'V' and returns the reply's first value as a double.
        /// </summary>
        public double ReadVacuumPressure()
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;
            command.Name = "get";
            command.Parameters.Add(new CharParameter('V'));

            CommandMessageResult result = this.messageHandler.Execute(command);
            return result.GetDouble(0);
        }

        /// <summary>
        /// Reads pressure sensor 4 through ReadPressureSensor.
        /// </summary>
        public double ReadTankPressure()        
        {
            return this.ReadPressureSensor(4);
        }

        public void EnableFullOperation()
        {
        }

        /// <summary>
        /// The getter returns 0 and the setter discards its value.
        /// </summary>
        public uint LastSwitchState
        {
            get
            {
                return 0;
            }
            set
            {

            }
        }

        public ShuttleStates LastShuttleState
        {
            get { return ShuttleStates.Unknown; }
        }

        public DoorStates LastDoorState
        {
            get { return DoorStates.Unknown; }
        }

        /// <summary>
        /// Stores the flag in skipDoor and returns it unchanged.
        /// </summary>
        public bool SkipDoor { 
            get
            {
                return this.skipDoor;
            }
            set
            {
                this.skipDoor = value;
            }
        }

        /// <summary>
        /// Sends the channel and the value as given, with no range check or clamping.
        /// </summary>
        public void SetDAC(int index, double v)
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;
            command.Name = "set";

            command.Parameters.Add(new CharParameter('A'));
            command.Parameters.Add(new IntParameter(index));
            command.Parameters.Add(new DoubleParameter(v));

            this.messageHandler.Execute(command);
        }

        /// <summary>
        /// Letter 'R' with the regulator index. Reading back goes through ReadRegulator, which
        /// reads the pressure sensor with the same index.
        /// </summary>
        public void SetRegulator(int index, double v)
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;
            command.Name = "set";

            command.Parameters.Add(new CharParameter('R'));
            command.Parameters.Add(new IntParameter(index));
            command.Parameters.Add(new DoubleParameter(v));

            this.messageHandler.Execute(command);
        }


        /// <summary>
        /// Reads pressure sensor number index, so regulator n and pressure sensor n return the same
        /// reading.
        /// </summary>
        public double ReadRegulator(int index)
        {
            return this.ReadPressureSensor(index);
        }
        
        /// <summary>
        /// Sends "get" 'P' with the sensor index on the main link and returns the reply's first
        /// value as a double.
        /// </summary>
        public double ReadPressureSensor(int index)
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;
            command.Name = "get";

            command.Parameters.Add(new CharParameter('P'));
            command.Parameters.Add(new IntParameter(index));

            CommandMessageResult result = this.messageHandler.Execute(command);
            return result.GetDouble(0);
        }

        /// <summary>
        /// Sends true as 1.0 and false as 0.0, in the same double slot the duty-cycle overload
        /// uses, so SetDO(i, true) and SetDO(i, 1.0) produce identical commands.
        /// </summary>
        public void SetDO(int index, bool v)
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;
            command.Name = "set";

            command.Parameters.Add(new CharParameter('D'));
            command.Parameters.Add(new IntParameter(index));
            command.Parameters.Add(new DoubleParameter(v?1.0:0.0));

            this.messageHandler.Execute(command);
        }

        /// <summary>
        /// The duty cycle is passed through without clamping.
        /// </summary>
        public void SetDO(int index, double dutyCycle)
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;
            command.Name = "set";

            command.Parameters.Add(new CharParameter('D'));
            command.Parameters.Add(new IntParameter(index));
            command.Parameters.Add(new DoubleParameter(dutyCycle));

            this.messageHandler.Execute(command);
        }

        /// <summary>
        /// Any positive integer counts as true; 0 and negative values count as false.
        /// </summary>
        public bool ReadDI(int index)
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;
            command.Name = "get";

            command.Parameters.Add(new CharParameter('D'));
            command.Parameters.Add(new IntParameter(index));

            CommandMessageResult result = this.messageHandler.Execute(command);
            return result.GetInteger(0) > 0;
        }

        /// <summary>
        /// Sends "get" 'A' with the channel index and returns the reply's first value as a double.
        /// </summary>
        public double ReadADC(int index)
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;
            command.Name = "get";

            command.Parameters.Add(new CharParameter('A'));
            command.Parameters.Add(new IntParameter(index));

            CommandMessageResult result = this.messageHandler.Execute(command);
            return result.GetDouble(0);
        }

        /// <summary>
        /// Sends "set" 'M' on the RTD link, with action 9 when direction is true and 10 when it is
        /// false.
        /// </summary>
        public void MoveShuttle(bool direction, double dutyCycle)
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterfaceRTD;
            command.Name = "set";

            command.Parameters.Add(new CharParameter('M'));
            command.Parameters.Add(new IntParameter(direction?9:10));

            this.messageHandler.Execute(command);
        }

        /// <summary>
        /// Direction true, which is the 9 action.
        /// </summary>
        public void EjectShuttle()
        {
            this.MoveShuttle(true, 1.0);
        }
        /// <summary>
        /// Direction false, which is the 10 action.
        /// </summary>
        public void CloseShuttle(bool keepDoorOpen = false)
        {
            this.MoveShuttle(false, 1.0);
        }

        public void StopShuttle()
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterfaceRTD;
            command.Name = "set";

            command.Parameters.Add(new CharParameter('M'));
            command.Parameters.Add(new IntParameter(20));//MotorActions STOP = 20, SwitchesState = 30

            this.messageHandler.Execute(command);
        }

        /// <summary>
        /// Sends action 30 under the same 'M' letter used for motor moves and reads the reply's
        /// first integer. The cast to byte keeps only the low eight bits before widening to uint;
        /// for example, 0x1A5 becomes 0xA5 and -1 becomes 255.
        /// </summary>
        public uint GetSwitchStates()
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterfaceRTD;
            command.Name = "set";

            command.Parameters.Add(new CharParameter('M'));
            command.Parameters.Add(new IntParameter(30));//MotorActions STOP = 20, SwitchesState = 30

            CommandMessageResult result = this.messageHandler.Execute(command);
            return (byte)result.GetInteger(0);
        }
        
    
        /// <summary>
        /// Sends the same "get" 'H' request as ReadHumidificator but returns only the first value,
        /// which ReadHumidificator stores as BubblerTemp.
        /// </summary>
        public double ReadHumidificatorTemp()
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;
            command.Name = "get";
            command.Parameters.Add(new CharParameter('H'));

            CommandMessageResult result = this.messageHandler.Execute(command);
            return result.GetDouble(0);
        }

        /// <summary>
        /// Fills the status by reply position: 0 bubbler, 1 outside box, 2 glass, 3 input box, 5
        /// box, 6 RH and 7 target box temperature. Note that 5 and 6 are not in field order.
        /// </summary>
        public HumidificatorStatus ReadHumidificator()
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;
            command.Name = "get";
            command.Parameters.Add(new CharParameter('H'));

            CommandMessageResult result = this.messageHandler.Execute(command);
            return new HumidificatorStatus()
            {
                BubblerTemp = result.GetDouble(0),
                OutsideBoxTemp = result.GetDouble(1),
                GlassTemp = result.GetDouble(2),
                InputBoxTemp = result.GetDouble(3),

                RH = result.GetDouble(6),
                BoxTemp = result.GetDouble(5),
                TargetBoxTemp = result.GetDouble(7)
            };
        }

        /// <summary>
        /// Sends eleven parameters in a fixed order: 'H', the two enable flags as 1 or 0, temp,
        /// humidity, boxTemp, the auto mask, boxTemp a second time, glassTemp, inputBoxTemp and a
        /// fixed 25. Reordering these lines changes what each value is read as on the other side.
        /// </summary>
        public void SetHumidificator(bool isEnabled, bool isHeaterEnabled, double temp, double humidity, double boxTemp, double inputBoxTemp, double glassTemp)
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;
            command.Name = "set";

            command.Parameters.Add(new CharParameter('H'));
            command.Parameters.Add(new IntParameter(isEnabled ? 1 : 0));
            command.Parameters.Add(new IntParameter(isHeaterEnabled ? 1 : 0));
            command.Parameters.Add(new DoubleParameter(temp));
            command.Parameters.Add(new DoubleParameter(humidity));
            command.Parameters.Add(new DoubleParameter(boxTemp));

            /// bit 0 = MFC
            /// bit 1 = Pump
            /// bit 2 = Heater
            uint autoMask = 0x00;
            // The mask is 0x07 when isEnabled is true and 0 otherwise. isHeaterEnabled travels in
            // its own slot and does not change the mask.
            if (isEnabled)
            {
                autoMask |= 0x01;//mfc
                autoMask |= 0x02;//pump
                autoMask |= 0x04;//heater
            }
            //RTD.AutoMask
            command.Parameters.Add(new IntParameter((int)autoMask));

            //RTD.BoxSetTemp
            command.Parameters.Add(new DoubleParameter(boxTemp));
            //RTD.GlassSetTemp
            command.Parameters.Add(new DoubleParameter(glassTemp));
            //RTD.InputBoxSetTemp
            command.Parameters.Add(new DoubleParameter(inputBoxTemp));
            
            //RTD.BubblerSetTemp
            command.Parameters.Add(new DoubleParameter(25));
            this.messageHandler.Execute(command);
        }

        /// <summary>
        /// Sends "conf" 'B' with the two values as given.
        /// </summary>
        public void ConfigureHumidificator(double rh_P, double temp_P)
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;
            command.Name = "conf";

            command.Parameters.Add(new CharParameter('B'));
            command.Parameters.Add(new DoubleParameter(rh_P));
            command.Parameters.Add(new DoubleParameter(temp_P));

            this.messageHandler.Execute(command);
        }


        /// <summary>
        /// Calibration commands share the name "cal" and pick their action by letter: 'R' here, 'W'
        /// to save, 'T' to test, 'S' to set and 'G' to print. Core A methods use the main link and
        /// core B methods use the RTD link.
        /// </summary>
        public void LoadCalibrationCoreA()
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;
            command.Name = "cal";

            command.Parameters.Add(new CharParameter('R'));

            this.messageHandler.Execute(command);
        }

        /// <summary>
        /// Sends a raw value for calibration slot index on the main link and returns the reply's
        /// first value as a double.
        /// </summary>
        public double TestCalibrationCoreA(int index, double rawValue)
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;
            command.Name = "cal";

            command.Parameters.Add(new CharParameter('T'));
            command.Parameters.Add(new IntParameter(index));
            command.Parameters.Add(new DoubleParameter(rawValue));

            CommandMessageResult result = this.messageHandler.Execute(command);
            return result.GetDouble(0);
        }

        /// <summary>
        /// Same as TestCalibrationCoreA, but on the RTD link.
        /// </summary>
        public double TestCalibrationCoreB(int index, double rawValue)
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterfaceRTD;
            command.Name = "cal";

            command.Parameters.Add(new CharParameter('T'));
            command.Parameters.Add(new IntParameter(index));
            command.Parameters.Add(new DoubleParameter(rawValue));

            CommandMessageResult result = this.messageHandler.Execute(command);
            return result.GetDouble(0);
        }

        public void SaveCalibrationCoreA()
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;
            command.Name = "cal";

            command.Parameters.Add(new CharParameter('W'));
            this.messageHandler.Execute(command);
        }


        public void LoadCalibrationCoreB()
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterfaceRTD;
            command.Name = "cal";

            command.Parameters.Add(new CharParameter('R'));
            this.messageHandler.Execute(command);
        }

        public void SaveCalibrationCoreB()
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterfaceRTD;
            command.Name = "cal";

            command.Parameters.Add(new CharParameter('W'));
            this.messageHandler.Execute(command);
        }

        /// <summary>
        /// Accepts regulatorIndex from 0 to 10 and shifts it up by 11 into the slot numbering of
        /// the 'S' command, the same command SetPressureSensorCalibration uses for slots 0 to 10.
        /// For example, regulator 2 goes out as slot 13. An index outside 0-10 throws before
        /// anything is sent.
        /// </summary>
        public void SetRegulatorCalibration(int regulatorIndex, double lowInput, double lowOutput, double highInput, double highOutput)
        {
            if (regulatorIndex < 0 || regulatorIndex >= 11)
                throw new ArgumentOutOfRangeException("regulatorIndex", "Must be in range 0-3");

            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;
            command.Name = "cal";

            command.Parameters.Add(new CharParameter('S'));
            command.Parameters.Add(new IntParameter(regulatorIndex + 11)); //CalRegulator0 = 11
            command.Parameters.Add(new DoubleParameter(lowInput));
            command.Parameters.Add(new DoubleParameter(lowOutput));
            command.Parameters.Add(new DoubleParameter(highInput));
            command.Parameters.Add(new DoubleParameter(highOutput));

            this.messageHandler.Execute(command);
        }

        /// <summary>
        /// Applies the same range check and +11 shift as SetRegulatorCalibration, with letter 'G'
        /// and no calibration values.
        /// </summary>
        public void PrintDebugRegulatorCalibration(int regulatorIndex)
        {
            if (regulatorIndex < 0 || regulatorIndex >= 11)
                throw new ArgumentOutOfRangeException("regulatorIndex", "Must be in range 0-3");

            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;
            command.Name = "cal";

            command.Parameters.Add(new CharParameter('G'));
            command.Parameters.Add(new IntParameter(regulatorIndex + 11)); //CalRegulator0 = 11
            this.messageHandler.Execute(command);
        }

        /// <summary>
        /// Sends 'G' with slot 0 on the RTD link, the slot that SetTemperatureCalibration writes.
        /// </summary>
        public void PrintDebugRTDCalibration()
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterfaceRTD;
            command.Name = "cal";

            command.Parameters.Add(new CharParameter('G'));
            command.Parameters.Add(new IntParameter(0));
            this.messageHandler.Execute(command);
        }

        /// <summary>
        /// Uses slots 0-10 on the main link; the regulator slots begin right after them at 11.
        /// </summary>
        public void SetPressureSensorCalibration(int sensorIndex, double lowInput, double lowOutput, double highInput, double highOutput)
        {
            if (sensorIndex < 0 || sensorIndex >= 11)
                throw new ArgumentOutOfRangeException("sensorIndex", "Must be in range 0-10");

            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterface;
            command.Name = "cal";

            command.Parameters.Add(new CharParameter('S'));
            command.Parameters.Add(new IntParameter(sensorIndex));
            command.Parameters.Add(new DoubleParameter(lowInput));
            command.Parameters.Add(new DoubleParameter(lowOutput));
            command.Parameters.Add(new DoubleParameter(highInput));
            command.Parameters.Add(new DoubleParameter(highOutput));

            this.messageHandler.Execute(command);
        }

        /// <summary>
        /// Forwards the four values to the overload below, which writes slot 0 on the RTD link.
        /// </summary>
        public void SetTemperatureCalibration(int index, double lowInput, double lowOutput, double highInput, double highOutput)
        {
            this.SetTemperatureCalibration(lowInput, lowOutput, highInput, highOutput);
        }
        /// <summary>
        /// The four values go out in the order low input, low output, high input, high output,
        /// after slot 0.
        /// </summary>
        public void SetTemperatureCalibration(double lowInput, double lowOutput, double highInput, double highOutput)
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterfaceRTD;
            command.Name = "cal";

            command.Parameters.Add(new CharParameter('S'));
            command.Parameters.Add(new IntParameter(0));
            command.Parameters.Add(new DoubleParameter(lowInput));
            command.Parameters.Add(new DoubleParameter(lowOutput));
            command.Parameters.Add(new DoubleParameter(highInput));
            command.Parameters.Add(new DoubleParameter(highOutput));

            this.messageHandler.Execute(command);
        }


        /// <summary>
        /// Sends "set" 'L' on the RTD link with no further parameters; nothing is read back.
        /// </summary>
        public void ScanInterfacePlate()
        {
            CommandMessage command = new CommandMessage();
            command.MessageInterface = this.messageInterfaceRTD;
            command.Name = "set";

            command.Parameters.Add(new CharParameter('L'));
            
            this.messageHandler.Execute(command);
        }



        /// <summary>
        /// Fixed answers follow; none of these queries the device.
        /// </summary>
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

        /// <summary>
        /// Fixed at GlassIHS, and SetChipIHS does not change it.
        /// </summary>
        public ChipIHSMode GetChipIHS()
        {
            return ChipIHSMode.GlassIHS;
        }

        public bool LastTouchButtonState
        {
            get
            {
                return false;
            }
        }
    }
}
