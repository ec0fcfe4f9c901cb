using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Threading;
using System.Collections;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Concurrent;

namespace FirmwareInterface
{
    /// <summary>
    /// Represents a Granicus
    /// </summary>
    public class GranicusDevice : HardwareDevice, IGen2Device
    {
   
        #region Members

        ///// <summary>
        ///// Handles the sync command and response message
        ///// </summary>
        private SyncCommandMessageHandler messageHandler;

        /// <summary>
        /// The normal message interface
        /// </summary>
        private FTDIMessageInterface messageInterface;
     
        /// <summary>
        /// A seperate message interface for the data acquistion (RTD) Peltier board
        /// </summary>
        private FTDIMessageInterface messageInterfaceRTD;

        /// <summary>
        /// True while the device is restarting or restarts are prevented
        /// </summary>
        private bool isRestarting;

        #endregion

        #region Events

        /// <summary>
        /// Event fired when a communication error occurs
        /// </summary>
        public event EventHandler CommunicationError;

        /// <summary>
        /// Event fired when a signal response message is received
        /// </summary>
        public event MessageReceivedEventHandler MessageReceived;

        /// <summary>
        /// Event fired when a message is sent to the device
        /// </summary>
        public event DataTrafficEventHandler TrafficIn;

        /// <summary>
        /// Event fired when a message is received form the device
        /// </summary>
        public event DataTrafficEventHandler TrafficOut;

        /// <summary>
        /// Handles the communication error event
        /// </summary>
        /// <param name="sender">The object that is sending the event</param>
        /// <param name="e">The additional parameters of the event</param>
        void messageHandler_CommunicationError(object sender, EventArgs e)
        {
            if (CommunicationError != null)
                CommunicationError(sender, e);
        }

        #endregion

        #region Board Settings

        /// <summary>
        /// Gets the current board settings
        /// </summary>
        public GranicusBoardSettings Settings
        {
            get { return settings; }
        }

        /// <summary>
        /// Backing field for Settings property
        /// </summary>
        private GranicusBoardSettings settings = new GranicusBoardSettings();       
        #endregion
 
        /// <summary>
        /// Initializes a new instance of the GranicusDevice class
        /// </summary>
        public GranicusDevice()
        {
            messageInterface = new FTDIMessageInterface("granicus");
            // The RTD link uses an explicit interface index 1 at 115200 baud.
            messageInterfaceRTD = new FTDIMessageInterface(1,115200,"granicus");
            LoadDefaultSettings();         
        }


        /// <summary>
        /// Sets the regulator calibration for high and low values
        /// </summary>
        /// <param name="index">The regulator index</param>
        /// <param name="setHighValue">The specified high gauge value</param>
        /// <param name="actualHighValue">The actual high gauge value</param>
        /// <param name="setLowValue">The specified low gauge value</param>
        /// <param name="actualLowValue">The actual low gauge value</param>
        public void SetRegulatorCalibration ( int index , 
            double setHighValue ,
            double actualHighValue,
            double setLowValue ,
            double actualLowValue )
        {
            settings.RegulatorActualHighPressures[index] = actualHighValue;
            settings.RegulatorSetHighPressures[index] = setHighValue;
            settings.RegulatorActualLowPressures[index] = actualLowValue;
            settings.RegulatorSetLowPressures[index] = setLowValue;
        }

        /// <summary>
        /// Loads the default board settings
        /// </summary>
        public void LoadDefaultSettings ()
        {
            // handle the regulator calibration setup
            if ( settings.RegulatorActualHighPressures == null )
                settings.RegulatorActualHighPressures = new double[6];
            if ( settings.RegulatorSetHighPressures == null )
                settings.RegulatorSetHighPressures = new double[6];
            if ( settings.RegulatorActualLowPressures == null )
                settings.RegulatorActualLowPressures = new double[6];
            if ( settings.RegulatorSetLowPressures == null )
                settings.RegulatorSetLowPressures = new double[6];
            // set the transducers to generic calibrations
            for ( int i = 0 ; i < 2 ; i++ )
            {
                settings.RegulatorSetHighPressures[i] = 40;
                settings.RegulatorActualHighPressures[i] = 40;
                settings.RegulatorActualLowPressures[i] = 5.0;
                settings.RegulatorSetLowPressures[i] = 5.0 ;
            }
            for ( int i = 2 ; i < 6 ; i++ )
            {
                settings.RegulatorSetHighPressures[i] = 20;
                settings.RegulatorActualHighPressures[i] = 20;
                settings.RegulatorActualLowPressures[i] = 5.0;
                settings.RegulatorSetLowPressures[i] = 5.0 ;
            }
        }

        /// <summary>
        /// Loads the board settings from the specified path or uses the default
        /// </summary>
        /// <param name="path">The path for the settings file</param>
        /// <returns>Whether the file was loaded</returns>
        public bool LoadSettings ( string path = null )
        {
            // With no path the fixed default is used. A missing file returns false and keeps the
            // current settings. Deserialize errors propagate.
            if (path == null)
                path = "C:\\Data\\Configuration\\BoardSettings.xml";
            // check for existing file,load and return
            if ( File.Exists ( path ) )
            {
                XmlSerializer serializer = new XmlSerializer(typeof(GranicusBoardSettings));
                GranicusBoardSettings newSettings = null;
                using ( FileStream stream = File.Open ( path , FileMode.Open , FileAccess.Read ) )
                {
                    newSettings = (GranicusBoardSettings) serializer.Deserialize(stream);
                }
                // Settings are replaced only by a non-null result.
                if ( newSettings != null )
                    settings = newSettings;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Saves the current board settings to the specified path or uses the default
        /// </summary>
        /// <param name="path">The path to use for the file</param>
        public void SaveSettings ( string path = null )
        {
            if (path == null) 
               path = "C:\\Data\\Configuration\\BoardSettings.xml";
            XmlSerializer serializer = new XmlSerializer(typeof(GranicusBoardSettings));
            // FileMode.Create overwrites any existing file.
            using ( FileStream stream = File.Open ( path , FileMode.Create ) )
                serializer.Serialize ( stream , settings );
        }

        #region Device Handling
        /// <summary>
        /// Opens this device for message communication
        /// </summary>
        public void Open()
        {
            // A second Open is a no-op only when both links are open and a handler exists.
            if (IsOpen && messageHandler != null)
                return;


            List<AsyncMessageInterface> messageInterfaces = new List<AsyncMessageInterface>();
            messageInterfaces.Add(messageInterface);
            messageInterfaces.Add(messageInterfaceRTD);
            messageHandler = new SyncCommandMessageHandler(messageInterfaces);
            messageHandler.CommunicationError += new EventHandler(messageHandler_CommunicationError);
            messageHandler.MessageReceived += new MessageReceivedEventHandler(messageHandler_MessageReceived);
            messageInterface.TrafficIn += new DataTrafficEventHandler(messageInterface_TrafficIn);
            messageInterfaceRTD.TrafficIn+=new DataTrafficEventHandler(messageInterfaceRTD_TrafficIn);
            messageInterface.TrafficOut += new DataTrafficEventHandler(messageInterface_TrafficOut);
            messageInterfaceRTD.TrafficOut += new DataTrafficEventHandler(messageInterfaceRTD_TrafficOut);
            messageInterface.Open();
            messageInterfaceRTD.Open();
        }

        /// <summary>
        /// Handles the TrafficOut event for the RTD interface
        /// </summary>
        /// <param name="sender">The object sending the event</param>
        /// <param name="e">The additional parameters of the event</param>
        private void messageInterfaceRTD_TrafficOut(object sender, DataTrafficEventArgs e)
        {
            if (TrafficOut != null)
                TrafficOut(sender, e);
        }

        /// <summary>
        /// Handles the TrafficOut event for the messageInterface
        /// </summary>
        /// <param name="sender">The object sending the event</param>
        /// <param name="e">The additional parameters of the event</param>
        private void messageInterface_TrafficOut(object sender, DataTrafficEventArgs e)
        {
            if (TrafficOut != null)
                TrafficOut(sender, e);
        }

        /// <summary>
        /// Handles the TrafficIn event for the RTD interface
        /// </summary>
        /// <param name="sender">The object sending the event</param>
        /// <param name="e">The additional parameters of the event</param>
        private void messageInterfaceRTD_TrafficIn(object sender, DataTrafficEventArgs e)
        {
            if (TrafficIn != null)
                TrafficIn(sender, e);
        }

        /// <summary>
        /// Handles the TrafficIn event for the messageInterface
        /// </summary>
        /// <param name="sender">The object sending the event</param>
        /// <param name="e">The additional parameters of the event</param>
        private void messageInterface_TrafficIn(object sender, DataTrafficEventArgs e)
        {
            if (TrafficIn != null)
                TrafficIn(sender, e);
        }

        /// <summary>
        /// Closes communication with the device
        /// </summary>
        public void Close()
        {
            // Links are closed before the handlers are detached and the message handler is
            // disposed.
            messageInterface.Close();
            messageInterfaceRTD.Close();
            messageHandler.CommunicationError -= new EventHandler(messageHandler_CommunicationError);
            messageHandler.MessageReceived -= new MessageReceivedEventHandler(messageHandler_MessageReceived);
            messageInterface.TrafficIn -= new DataTrafficEventHandler(messageInterface_TrafficIn);
            messageInterfaceRTD.TrafficIn -= new DataTrafficEventHandler(messageInterfaceRTD_TrafficIn);
            messageInterface.TrafficOut -= new DataTrafficEventHandler(messageInterface_TrafficOut);
            messageInterfaceRTD.TrafficOut -= new DataTrafficEventHandler(messageInterfaceRTD_TrafficOut); 
            messageHandler.Dispose();
            messageHandler = null;
        }

        /// <summary>
        /// Gets whether this device is open for communication
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return messageInterface.IsOpen && messageInterfaceRTD.IsOpen;
            }
        }
        /// <summary>
        /// Restarts communication with the device and allow it to do a self reset
        /// </summary>
        public void Restart()
        {
            RestartCommunication();
            RestartDevice();
        }

        /// <summary>
        /// Restart the hardware communication
        /// </summary>
        public void RestartCommunication()
        {

            // Close, USB reset and Open must run in this order, so the links are rebuilt on a
            // fresh USB state.
            Close();
            FTDIMessageInterface.ResetUSB();
            Open();
        }

        /// <summary>
        /// Prevent restart of the device
        /// </summary>
        public void PreventRestart()
        {
            isRestarting = true;
        }

   
        /// <summary>
        /// Restart the device using a character command
        /// </summary>
        public void RestartDevice()
        {
            // Restores the state recorded in the last* fields after a reset. Each setter records
            // its value before sending its command, so a command that fails and triggers this
            // restart is replayed with its new value.
            if (isRestarting)
                return;
            try
            {
                isRestarting = true;
                lastRestartTime = DateTime.Now;
                // The reset goes to the main link only. The one-second sleep gives the board time
                // to come back before the restore commands are sent.
                messageInterface.Reset(95);
                Thread.Sleep ( 1000 );
                SetPump(lastPumpState);
                if (lastVacuumState == true)
                    SetVacuum(true);
                // Values equal to the field initial values (25.0 and 5.0) are not sent again.
                if (lastTargetTemp != 25.0)
                    SetTargetTemp(lastTargetTemp);
                if (lastRampRate != 5.0)
                    SetRampRate(lastRampRate);
                // Modes equal to 0 are not sent again.
                if (lastTECMode != 0)
                    SetTECMode(lastTECMode);
                if (lastHeaterMode != 0)
                    SetHeaterMode(lastHeaterMode);
                // put DOs back on if need be
                for ( int i = 0 ; i < lastDOState.Length ; i++ )
                    if ( lastDOState[i] == true )
                        SetDO ( i , true );
                // restore valve state
                if ( lastValveStates != 0 || lastValveRunningStates != 0)
                {
                    SetValvesByMask ( lastValveStates , true );
                    StartValves ( lastValveSetups.Values.ToArray () );
                }
                // Full operation is enabled last, after all restored state has been sent.
                EnableFullOperation();
            }      
            finally
            {
                // The flag is cleared in finally, so an exception during the restore still leaves
                // later restarts allowed.
                isRestarting = false;
            }
        }

        /// <summary>
        /// Executes the specified command and handles any retries or exceptions that occured
        /// </summary>
        /// <param name="cm">The command to execute</param>
        /// <returns>The response from the device</returns>
        protected CommandMessageResult ExecuteCommand ( CommandMessage cm )
        {
            // Retry schedule: failures 1 and 2 retry at once, 3 and 4 restart communication first,
            // and 5 and 6 restart communication and the device. The 7th failure rethrows, so a
            // command is tried at most 7 times.
            int timeoutCounter = 0;
            while ( true )
            {
                timeoutCounter++;
                try
                {
                    return messageHandler.Execute(cm);
                }
                catch ( Exception ex )
                {
                    string serialString = null;
                    // build a readable form of the command for the log
                    
                    {
                        // The log text is built from the command itself, so it shows the link and
                        // the parameters that failed. For example, "set;P;1;" on the main link, or
                        // "RTDcmd temp: ..." on the RTD link.
                        if (cm.MessageInterface.Equals(messageInterfaceRTD))
                        {
                            serialString = "RTDcmd " + cm.Name + ": ";
                        }
                        else
                        {
                            serialString = cm.Name + ";";
                        }
                        foreach (MessageParameter mp in cm.Parameters)
                        {
                            serialString = serialString + mp.ToString() + ";";
                        }

                        Gen2Core.Gen2Container.CurrentLog.Write(
                           string.Format("{0} retries for Command '{1}'", timeoutCounter, serialString),
                           "Warnning");

                         
                    }

                
                
                    // While isRestarting is set, any failure is rethrown at once. This stops a
                    // command issued from RestartDevice from starting a nested restart.
                    if ( timeoutCounter > 6 || isRestarting )
                        throw ex;
                    if ( timeoutCounter > 2 )
                    {
                        if ( timeoutCounter <= 4 )
                            RestartCommunication();
                        else
                        {
                            RestartCommunication();
                            RestartDevice();                               
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Enable full operation of this device
        /// </summary>
        public void EnableFullOperation ()
        {
            // Both links must be enabled: 'F' on the main link and 'O' on the RTD link.
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name = "set";
            cm.Parameters.Add(new CharParameter('F'));
            ExecuteCommand ( cm );
            cm = new CommandMessage ();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "set";
            cm.Parameters.Add ( new CharParameter ( 'O' ) );
            ExecuteCommand ( cm );
        }


        // Forward rtd and stat messages to MessageReceived on the thread pool.
        void messageHandler_MessageReceived(object sender, MessageEventArgs e)
        {
            if (e.Message.Name == "rtd" || e.Message.Name == "stat")
            {
                // Only rtd and stat messages are forwarded. They run on the thread pool, so
                // subscribers do not run on the message handler's thread.
                ThreadPool.QueueUserWorkItem((state) =>
                    {
                        if (MessageReceived != null)
                        {
                            MessageReceived(sender, e);
                        }
                    });
            }
        }

        /// <summary>
        /// Releases the message handler
        /// </summary>
        protected override void Cleanup()
        {
            if (messageHandler == null)
                return;
            messageHandler.CommunicationError -= new EventHandler(messageHandler_CommunicationError);
            messageHandler.MessageReceived -= new MessageReceivedEventHandler(messageHandler_MessageReceived);
            messageHandler.Dispose();
        }

        /// <summary>
        /// Sends an echo command and verifies the echoed values
        /// </summary>
        public void VerifyEcho()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            // Four values are sent but only three are checked in the reply. The call runs without
            // retries, and any mismatch throws error 1.
            cm.Parameters.Add(new IntParameter(34));
            cm.Parameters.Add(new DoubleParameter(0.45));
            cm.Parameters.Add(new CharParameter('Y'));
            cm.Parameters.Add(new Hex32Parameter(7994u));
            cm.Name = "echo";
            CommandMessageResult res = messageHandler.Execute(cm);
            if (res.Parameters.Count != 3)
                throw new HardwareDeviceException(1);
            IntParameter intParam = res.Parameters[0] as IntParameter;
            if (intParam == null || intParam.Value != 34)
                throw new HardwareDeviceException(1);
            DoubleParameter doubleParam = res.Parameters[1] as DoubleParameter;
            if (doubleParam == null || doubleParam.Value != 0.45)
                throw new HardwareDeviceException(1);
            CharParameter charParam = res.Parameters[2] as CharParameter;
            if (charParam == null || charParam.Character != 'Y')
                throw new HardwareDeviceException(1);
        }
        #endregion

        #region Temperature Monitoring And Control
        /// <summary>
        /// Reads the specified thermistor
        /// </summary>
        /// <param name="k">The thermistor number 0-2</param>
        /// <returns>The thermistor measurement</returns>
        public double ReadThermistor(int k)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name = "get";
            cm.Parameters.Add(new CharParameter('T'));
            cm.AppendInteger(k);
            CommandMessageResult res = ExecuteCommand(cm);
            return res.GetDouble(0);
        }

        /// <summary>
        /// Reads the chip temperature
        /// </summary>
        /// <returns>The chip temperature in degrees C</returns>
        public double ReadTemp()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "get";
            cm.Parameters.Add(new CharParameter('T'));
            CommandMessageResult res = ExecuteCommand(cm);
            if (res.Parameters.Count >= 8)
            {
                // A reply with 8 or more values has the chip temperature at index 1 in silicon
                // mode and at index 7 otherwise. Shorter replies always use index 1.
                if (IsForSiliconIHS())
                    return res.GetDouble(1);
                else
                    return res.GetDouble(7);
            }
            return res.GetDouble(1);
        }

        /// <summary>
        /// Reads all the temps
        /// </summary>
        /// <returns>The list of temps</returns>
        public double[] ReadAllTemps()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "get";
            cm.Parameters.Add(new CharParameter('T'));
            CommandMessageResult res = ExecuteCommand(cm);
            double[] results = new double[5];
            for (int i = 0; i < 5; i++)
            {
                results[i] = res.GetDouble(i);
            }
            return results;
        }

        /// <summary>
        /// Reads all voltages and currents and reference
        /// </summary>
        /// <returns>The list of values</returns>
        public double[] ReadAllVI()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "get";
            cm.Parameters.Add(new CharParameter('H'));
            CommandMessageResult res = ExecuteCommand(cm);
            double[] results = new double[8];
            for (int i = 0; i < 8; i++)
            {
                results[i] = res.GetDouble(i);
            }
            return results;
        }

        /// <summary>
        /// Reads all raw temps and references
        /// </summary>
        /// <returns>The list of values</returns>
        public double[] GetRawTemp()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "get";
            cm.Parameters.Add(new CharParameter('R'));
            // This read has no retries.
            CommandMessageResult res = messageHandler.Execute(cm);
            double[] results = new double[3];
            for (int i = 0; i < 3; i++)
            {
                results[i] = res.GetDouble(i);
            }
            return results;
        }

        /// <summary>
        /// Turns the TEC on or off with the specified current
        /// </summary>
        /// <param name="on">True to turn the TEC on</param>
        /// <param name="current">The current, limited to -10 to 10</param>
        public void SetTEC(bool on, double current)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "set";
            cm.Parameters.Add(new CharParameter('T'));
            cm.Parameters.Add(new IntParameter(on ? 1 : 0));
            // Current is clamped to ±10. Example: 12 gives 10 and -15 gives -10.
            cm.Parameters.Add(new DoubleParameter(Math.Max(-10.0, Math.Min(10.0, current))));
            messageHandler.Execute(cm);
        }

        /// <summary>
        /// Sets the voltage of the specified heater
        /// </summary>
        /// <param name="index">The heater index</param>
        /// <param name="voltage">The voltage, limited to 0 to 23</param>
        public void SetHeater(int index, double voltage)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "set";
            cm.Parameters.Add(new CharParameter('H'));
            cm.AppendInteger(index);
            // Voltage is clamped to 0-23. Example: 30 gives 23 and -1 gives 0.
            cm.Parameters.Add(new DoubleParameter(Math.Max(0.0, Math.Min(23.0, voltage))));
            messageHandler.Execute(cm);
        }

        /// <summary>
        /// Sets the heatsink fan duty cycle
        /// </summary>
        /// <param name="dutyCycle">The duty cycle of the fan</param>
        public void SetHeatsinkFan(double dutyCycle)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "set";
            cm.Parameters.Add(new CharParameter('F'));
            cm.Parameters.Add(new DoubleParameter(dutyCycle));
            messageHandler.Execute(cm);
        }

        /// <summary>
        /// Puts the device in the specified TEC mode
        /// </summary>
        /// <param name="mode">0 for off, 1 for Temperature mode, 2 for Current Mode</param>
        public void SetTECMode(int mode)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "set";
            cm.Parameters.Add(new CharParameter('M'));
            cm.Parameters.Add(new IntParameter(mode));
            // Recorded before sending so a restart during the command restores this mode.
            lastTECMode = mode;
            ExecuteCommand(cm);
          
        }

        /// <summary>
        /// Puts the device in the specified Heater mode
        /// </summary>
        /// <param name="mode">0 for off, 1 for Temperature mode, 2 for Voltage Mode</param>
        public void SetHeaterMode(int mode)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "set";
            cm.Parameters.Add(new CharParameter('N'));
            cm.Parameters.Add(new IntParameter(mode));
            lastHeaterMode = mode;
            ExecuteCommand(cm);
        }
        
        /// <summary>
        /// Controls whether the temperature is dipslayed in Farenheit or Celcius
        /// </summary>
        /// <param name="mode">0 F, 1 C</param>
        /// <param name="decimation">How often to send the temperature status</param>
        public void SetTempDisplayMode(int mode , int decimation )
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "set";
            cm.AppendChar('D');
            cm.AppendInteger(mode);
            cm.AppendInteger(decimation);
            messageHandler.Execute(cm);
        }

        /// <summary>
        /// Sets the decimation for the tank status messages
        /// </summary>
        /// <param name="mode">0 for off, 1 for on</param>
        /// <param name="decimation">How often to report the status</param>
        public void SetStatusDisplayMode(int mode, int decimation)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name = "set";
            cm.AppendChar('E');
            cm.AppendInteger(mode);
            cm.AppendInteger(decimation);
            messageHandler.Execute(cm);
        }


        /// <summary>
        /// Sets the target temperature
        /// </summary>
        /// <param name="targetTemp">The temp in degrees C</param>
        public void SetTargetTemp( double targetTemp )
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Parameters.Add(new CharParameter('T'));
            cm.Parameters.Add(new DoubleParameter(targetTemp));
            cm.Name = "temp";
            // Recorded before sending. RestartDevice resends it only when it differs from 25.0.
            lastTargetTemp = targetTemp;
            ExecuteCommand(cm);
        }

        /// <summary>
        /// Sets the ramp rate for speeding up or slowing down the thermal conditioning
        /// </summary>
        /// <param name="rampRate">THe ramp rate</param>
        public void SetRampRate( double rampRate )
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Parameters.Add(new CharParameter('R'));
            cm.Parameters.Add(new DoubleParameter(rampRate));
            cm.Name = "temp";
            lastRampRate = rampRate;
            ExecuteCommand(cm);
        }

        #endregion

        #region Interface Plate Handling

        /// <summary>
        /// Raises the left and right pins
        /// </summary>
        /// <param name="delayTime">The delay in seconds to wait</param>
        public void PinsUp ( double delayTime = 2 )
        {
            // All four pins are marked up and all four pin valves are closed, whichever pins were
            // down.
            lastLeftPinState = false;
            lastRightPinState = false;
            lastBackPinState = false;
            lastFrontPinState = false;
            SetUnmappedValve(20, false);
            SetUnmappedValve(21, false);
            SetUnmappedValve(22, false);
            SetUnmappedValve(30, false);
            Thread.Sleep((int)(delayTime * 1000));
        }

        /// <summary>
        /// Lowers the left and right pins
        /// </summary>
        /// <param name="delayTime">The delay in seconds to wait</param>
        /// <param name="backAndFront">Whether to lower the back and front pins</param>
        public void PinsDown ( double delayTime = 2 , bool backAndFront = false )
        {
            if (backAndFront == false)
            {
                lastLeftPinState = true;
                lastRightPinState = true;
                SetUnmappedValve(20, true);
                SetUnmappedValve(21, true);
            }
            else
            {
                lastBackPinState = true;
                lastFrontPinState = true;
                SetUnmappedValve(22, true);
                SetUnmappedValve(30, true);
            }
            Thread.Sleep((int)(delayTime * 1000));
        }

        /// <summary>
        /// Lowers the specified pin
        /// </summary>
        /// <param name="index">The pin index: 0-Left 1-Right 2-Front 3-Back</param>
        /// <param name="delayTime">The delay in seconds to wait</param>
        public void PinDown(int index, double delayTime = 2 )
        {
            int controlIndex = 0;
            // Left drives valve 21 and Right drives valve 20, while PinsDown sets both together.
            // An unknown index falls through to valve 0.
            if (index == (int)InterfacePlatePinTypes.Left)
            {
                lastLeftPinState = true;
                controlIndex = 21;
            }
            else if (index == (int)InterfacePlatePinTypes.Right)
            {   
                lastRightPinState = true;
                controlIndex = 20;
            }
            else if (index == (int)InterfacePlatePinTypes.Front)
            {
                lastFrontPinState = true;
                controlIndex = 30;
            }
            else if (index == (int)InterfacePlatePinTypes.Back)
            {
                lastBackPinState = true;
                controlIndex = 22;
            }
            SetUnmappedValve(controlIndex, true);
            Thread.Sleep((int)(delayTime * 1000));
        }

        /// <summary>
        /// Raises the specified pin
        /// </summary>
        /// <param name="index">The pin index(0-Left 1-Right 2-Front 3-Back)</param>
        /// <param name="delayTime">The delay in seconds to wait</param>
        public void PinUp ( int index , double delayTime = 2)
        {
            int controlIndex = 0;
            if (index == (int)InterfacePlatePinTypes.Left)
            {
                controlIndex = 21;
                lastLeftPinState = false;
            }
            else if (index == (int)InterfacePlatePinTypes.Right)
            {
                controlIndex = 20;
                lastRightPinState = false;
            }
            else if (index == (int)InterfacePlatePinTypes.Front)
            {
                controlIndex = 30;
                lastFrontPinState = false;
            }
            else if (index == (int)InterfacePlatePinTypes.Back)
            {
                controlIndex = 22;
                lastBackPinState = false;
            }
            SetUnmappedValve(controlIndex, false);
            Thread.Sleep((int)(delayTime * 1000));
        }

        /// <summary>
        /// Sets the valve mapped to the Interface plate control to the specified state
        /// </summary>
        /// <param name="index">The valve index</param>
        /// <param name="state">The state to set the valve</param>
        public void SetUnmappedValve ( int index , bool state )
        {
            SetValve(index, state);
        }

        #endregion

        #region Valves

        /// <summary>
        /// Sets the specified valve to the specified state
        /// </summary>
        /// <param name="index">The valve index</param>
        /// <param name="state">The state to set the valve</param>
        public void SetValve(int index, bool state)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name="v";
            cm.Parameters.Add(new CharParameter('S'));

            cm.Parameters.Add(new IntParameter(index));
            cm.Parameters.Add(new IntParameter(state ? 1 : 0));
            // track the valve states
            UInt64 tstate = 1;
            tstate <<= index;
            if (state == true)
                lastValveStates |= tstate;
            else
                lastValveStates &= ~tstate;
            // A direct set overrides cycling, so the running bit and the cycling setup are both
            // cleared.
            lastValveRunningStates &= ~tstate;
            // removed any cycling
            ValveSetup vsOut;
            lastValveSetups.TryRemove(index, out vsOut);

            ExecuteCommand(cm);
        }
        /// <summary>
        /// Opens or closes valves based on the specified mask
        /// </summary>
        /// <param name="mask">The specified valves to open/close</param>
        /// <param name="state">The state to set the valves</param>
        public void SetValvesByMask(UInt64 mask, bool state)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name = "v";
            cm.Parameters.Add(new CharParameter('M'));
            // The 64-bit mask is split into two 32-bit words, low word first. The high word is cut
            // to 26 bits, so valves 0-57 reach the board. Example: 1UL << 40 gives maskB = 0 and
            // maskA = 0x100.
            uint maskA = (uint)((mask >> 32) & 0x3ffffffU);
            uint maskB = (uint)((mask) & 0xffffffffU);
            cm.Parameters.Add(new Hex32Parameter(maskB));
            cm.Parameters.Add(new Hex32Parameter(maskA));
            // put the state
            cm.Parameters.Add(new IntParameter(state ? 1 : 0));
            // track the valve states
            if (state == true)
                lastValveStates |= mask;
            else
                lastValveStates &= ~mask;
            lastValveRunningStates &= ~mask;
            // The 58-iteration loop matches the 58 valves the mask can carry. Any valve in the
            // mask loses its cycling setup.
            for (int i = 0; i < 58; i++)
            {
                UInt64 tstate = 1;
                tstate <<= i;
                if ((mask & tstate) > 0 )
                {
                    ValveSetup vsOut;
                    lastValveSetups.TryRemove(i, out vsOut);
                }
            }
            ExecuteCommand(cm);
        }

        /// <summary>
        /// Closes all the valves
        /// </summary>
        public void CloseAllValves()
        {
            // Setups are cleared here and the all-ones mask clears every tracked bit. The board
            // receives only the 58 valve bits.
            lastValveSetups.Clear();
            SetValvesByMask(0xffffffffffffffffUL, false);
        }

        /// <summary>
        /// Turns on the given valve index
        /// </summary>
        /// <param name="index">The index of the valve to turn on</param>
        public void ValveOn ( int index )
        {
             SetValve ( index , true );
        }
        /// <summary>
        /// Turns the given valve index off
        /// </summary>
        /// <param name="index">The index to turn off</param>
        public void ValveOff ( int index )
        {
            SetValve ( index , false );
        }

        /// <summary>
        /// Sets the specified valves to the specified state
        /// </summary>
        /// <param name="indexes">The valve indexes to set</param>
        /// <param name="state">The state to set the valves</param>
        public void SetValves ( int[] indexes , bool state )
        {
            UInt64 mask = 0;
            foreach (var index in indexes)
            {
                int tIndex = index;
                UInt64 tstate = 1;
                tstate <<= tIndex;
                mask |= tstate;
            }
            SetValvesByMask(mask, state);
        }

        /// <summary>
        /// Collects the valve indexes from the data directly or recusively if that data is indexible
        /// </summary>
        /// <param name="list">The list of collected values</param>
        /// <param name="data">The data to seek valve indexes</param>
        private void CollectValveIndexes ( List<int> list, object data )
        {
            if ( data is int )
            {
                int value = ( int ) data;
                if ( list.Contains ( value ) == false )
                    list.Add ( value );
                return;
            }
            // Strings are checked before IEnumerable because a string is itself an enumerable of
            // chars. A non-numeric string throws FormatException. Null and other types add
            // nothing, and duplicates are dropped.
            if ( data is string )
            {
                int value = Int32.Parse ( ( string ) data );
                if ( list.Contains ( value ) == false )
                    list.Add ( value );
                return;
            }
            if ( data is IEnumerable )
            {
                foreach ( object value in ( data as IEnumerable ) )
                    CollectValveIndexes ( list , value );
            }
        }
        /// <summary>
        /// Sets the specified valves to the specified state
        /// </summary>
        /// <param name="indexList">The list of valve indexes to set</param>
        /// <param name="on">The state to set the indexes</param>
        public void SetValves ( object indexList , bool on)
        {
            UInt64 mask= 0;
            List<int> list = new List<int> ();
            CollectValveIndexes ( list , indexList );
            foreach (var index in list.ToArray() )
            {
                int tIndex = index;
                UInt64 tstate = 1;
                tstate <<= tIndex;
                mask |= tstate;
            }
            SetValvesByMask(mask, on);

        }

        /// <summary>
        /// Starts the valves and cycles the specified valves
        /// </summary>
        /// <param name="valves">The valves to cycle</param>
        public void StartValves ( ValveSetup[] valves )
        {
            UInt64 mask = 0;
            foreach (ValveSetup setup in valves)
            {
                CommandMessage cm = new CommandMessage();
                cm.MessageInterface = messageInterface;
                cm.Name = "v";
                cm.Parameters.Add(new CharParameter('C'));
                cm.Parameters.Add(new IntParameter(setup.Index));
                cm.Parameters.Add(new IntParameter(setup.Period));
                cm.Parameters.Add(new IntParameter(setup.Start));
                cm.Parameters.Add(new IntParameter(setup.Stop));
                cm.Parameters.Add(new IntParameter(setup.MaxCycles));
                // Each cycle setup is sent without retries. Only the final start ('P') command
                // goes through ExecuteCommand.
                messageHandler.Execute(cm);
                // Bits are collected so one start command starts every valve given. An empty array
                // sends a start with a zero mask.
                mask |= 1UL << setup.Index;
                ValveSetup vsOut;
                // remove first or a duplicate entry might throw an exception
                lastValveSetups.TryRemove(setup.Index, out vsOut);
                lastValveSetups.TryAdd(setup.Index, setup);
            }
            CommandMessage cm2 = new CommandMessage();
            cm2.MessageInterface = messageInterface;
            cm2.Name = "v";
            cm2.Parameters.Add(new CharParameter('P'));
            cm2.Parameters.Add(new Hex32Parameter((uint)(mask &0xffffffff)));
            cm2.Parameters.Add(new Hex32Parameter((uint)(mask >>32 )));
            // Running bits are recorded before sending, so a restart during this command restarts
            // these valves.
            lastValveRunningStates |= mask;
            ExecuteCommand(cm2);

        }

        /// <summary>
        /// Stops the valves and stop any cycling
        /// </summary>
        /// <param name="valves">The valves to stop</param>
        public void StopValves ( ValveSetup[] valves )
        {
            int[] indexes = new int[valves.Length];
            for (int i = 0; i < valves.Length; i++)
                indexes[i] = valves[i].Index;
            StopValves(indexes);
        }

        /// <summary>
        /// Stops the valves and stop any cycling
        /// </summary>
        /// <param name="indexes">The indexes to stop</param>
        public void StopValves ( int[] indexes )
        {
            UInt64 mask = 0;
            foreach (int index in indexes)
            {
                mask |= 1UL << index;
            }
            CommandMessage cm2 = new CommandMessage();
            cm2.MessageInterface = messageInterface;
            cm2.Name = "v";
            cm2.Parameters.Add(new CharParameter('N'));
            cm2.Parameters.Add(new Hex32Parameter((uint)(mask & 0xffffffff)));
            cm2.Parameters.Add(new Hex32Parameter((uint)(mask >> 32)));
            // update the last runner
            lastValveRunningStates &= ~mask;
            lastValveStates &= ~mask;
            foreach (int index in indexes)
            {
                ValveSetup vsOut;
                lastValveSetups.TryRemove(index, out vsOut);
            }
            ExecuteCommand(cm2);
        }
        #endregion

        #region Pump/AHS Vacuum
        /// <summary>
        /// Sets the pump on or off
        /// </summary>
        /// <param name="isActive">True/False for whether the pump is on or off</param>
        public void SetPump(bool isActive)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name = "set";
            cm.Parameters.Add(new CharParameter('P'));
            cm.Parameters.Add(new IntParameter(isActive ? 1 : 0));
            // Recorded before sending so a restart during this command sees the new value.
            lastPumpState = isActive;
            ExecuteCommand(cm);
        }

        /// <summary>
        /// Sets the Anvil Heated Chuck (AHS) vacuum on or off
        /// </summary>
        /// <param name="isActive">True/False for whether the vacuum is on or off</param>
        public void SetVacuum(bool isActive)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name = "set";
            cm.Parameters.Add(new CharParameter('V'));
            cm.Parameters.Add(new IntParameter(isActive ? 1 : 0));
            lastVacuumState = isActive;
            ExecuteCommand(cm);
        }
        #endregion

        #region Pressure Monitoring And Control
        /// <summary>
        /// Reads the vacuum tank pressure sensor (PSI)
        /// </summary>
        /// <returns>The vacuum pressure in PSI</returns>
        public double ReadVacuumPressure()
        {
            return ReadPressureSensor(0);
        }

        /// <summary>
        /// Reads the air tank pressure sensor (PSI)
        /// </summary>
        /// <returns>The air tank pressure in PSI</returns>
        public double ReadTankPressure()
        {
            return ReadPressureSensor(1);
        }

        /// <summary>
        /// Sets the air tank pressure regulator
        /// </summary>
        /// <param name="index">The index of the regulator</param>
        /// <param name="v">The value to set in PSI</param>
        public void SetRegulator(int index, double v)
        {

            
            // The requested pressure is floored at 1.0 PSI. lastRegulatorSet keeps this floored
            // value, not the corrected one. The index must be 0-5, because lastRegulatorSet has 6
            // entries.
            if (v < 1.0)                     
                v = 1.0;
           
            lastRegulatorSet[index] = v;
            // Linear correction is applied only when calibration arrays exist and both actual
            // points are above 0.1. Otherwise the value is sent uncorrected.
            if (index < 6 && settings != null &&
                settings.RegulatorSetHighPressures != null && settings.RegulatorActualHighPressures != null &&
                settings.RegulatorSetLowPressures != null && settings.RegulatorActualLowPressures != null &&
                settings.RegulatorSetHighPressures.Length >= index &&
                settings.RegulatorActualHighPressures[index] > 0.1 &&
                settings.RegulatorSetLowPressures.Length >= index &&
                settings.RegulatorActualLowPressures[index] > 0.1)
            {
                // Correction for non-linearities in regulators
                double slope =
                    (settings.RegulatorSetHighPressures[index] -
                     settings.RegulatorSetLowPressures[index]) /
                    (settings.RegulatorActualHighPressures[index] -
                     settings.RegulatorActualLowPressures[index]);

                // Maps the wanted actual pressure to the set point that produces it. Example: set
                // 40 / actual 38 high and 5 / 5 low give slope 35/33 ≈ 1.061, so v = 20 is sent as
                // 1.061 × 15 + 5 ≈ 20.91. With the default equal set and actual points, the slope
                // is 1 and v is unchanged.
                v = (slope*(v - settings.RegulatorActualLowPressures[index])) +
                    settings.RegulatorSetLowPressures[index];
                
            }

            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name = "set";
            cm.Parameters.Add(new CharParameter('R'));
            cm.Parameters.Add(new IntParameter(index));
            cm.Parameters.Add(new DoubleParameter(v));
            ExecuteCommand(cm);
        }

        /// <summary>
        /// Reads the air tank pressure regulator
        /// </summary>
        /// <param name="index">The index of the regulator</param>
        /// <returns>The value of the regulator in PSI</returns>
        public double ReadRegulator(int index)
        {
            // Regulator readings share the pressure sensor indexes, so index 0 and 1 also read the
            // vacuum and tank sensors.
            return ReadPressureSensor(index);
        }

        /// <summary>
        /// Reads the specified pressure sensor (PSI)
        /// </summary>
        /// <param name="index">The zero based index of the pressure sensor</param>
        /// <returns>The value read in PSI</returns>
        public double ReadPressureSensor(int index)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name = "get";
            cm.Parameters.Add(new CharParameter('P'));
            cm.Parameters.Add(new IntParameter(index));
            CommandMessageResult cmRes = ExecuteCommand(cm);
            return cmRes.GetDouble(0);
        }

     
        #endregion

        #region Misc
        /// <summary>
        /// Reads the over temp status
        /// </summary>
        /// <returns>Returns 00 if there is no over temp so far. else returns other values</returns>
        public string GetOverTempStatus()
        {
            byte rc = 0;
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name = "get";
            cm.Parameters.Add(new CharParameter('O'));
            CommandMessageResult cmRes = ExecuteCommand(cm);
            // The status char is shown as two hex digits. Example: char 0 gives "00".
            rc = (byte)(cmRes.GetChar(0));
            return rc.ToString("X2");
        }
        /// <summary>
        /// Sets the specified DO
        /// </summary>
        /// <param name="index">The DO Index</param>
        /// <param name="v">The DO Value true or false</param>
        public void SetDO(int index, bool v)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name = "set";
            cm.Parameters.Add(new CharParameter('D'));
            cm.Parameters.Add(new IntParameter(index));
            cm.Parameters.Add(new DoubleParameter(v ? 1 : 0));
            // The index must be 0-29 (the lastDOState size). The value goes out as a double 1 or
            // 0.
            lastDOState[index] = v;
            ExecuteCommand(cm);
        }

        /// <summary>
        /// To Set DO specifically for Rev A3 and earlier Smartstackers to enable and disable 24V sub module power channels
        /// </summary>
        /// <param name="index">The DO Index 1-6</param>
        /// <param name="v">The DO Value true or false</param>
        public void SetPowerCtrlRevA3(int index, bool v)
        {
            // Indexes 1-6 map to DOs 24-29. Other indexes are ignored without sending anything.
            if (index >= 1 && index <= 6)
            {
                CommandMessage cm = new CommandMessage();
                cm.MessageInterface = messageInterface;
                cm.Name = "set";
                cm.Parameters.Add(new CharParameter('D'));
                cm.Parameters.Add(new IntParameter(23 + index));
                cm.Parameters.Add(new DoubleParameter(v ? 1 : 0));
                lastDOState[23 + index] = v;
                ExecuteCommand(cm);
            }
        }

        /// <summary>
        /// To Set DO specifically for Rev B2 and later Smartstackers to enable and disable 24V sub module power channels
        /// </summary>
        /// <param name="index">The DO Index 1-6</param>
        /// <param name="v">The DO Value true or false</param>
        public void SetPowerCtrlRevB2(int index, bool v)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name = "set";
            cm.Parameters.Add(new CharParameter('G'));
            cm.Parameters.Add(new IntParameter(index));
            cm.Parameters.Add(new DoubleParameter(v ? 1 : 0));
            ExecuteCommand(cm);
        }

        /// <summary>
        /// Reads the specified DI
        /// </summary>
        /// <param name="index">The DI index</param>
        /// <returns>True if the DI is set</returns>
        public bool ReadDI(int index)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name = "get";
            cm.Parameters.Add(new CharParameter('D'));
            cm.Parameters.Add(new IntParameter(index));
            CommandMessageResult cmRes = ExecuteCommand(cm);
            return (cmRes.GetInteger(0) > 0);
        }

        /// <summary>
        /// Reads the specified ADC
        /// </summary>
        /// <param name="index">The ADC index</param>
        /// <returns>The ADC value</returns>
        public double ReadADC(int index)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name = "get";
            cm.Parameters.Add(new CharParameter('A'));
            cm.Parameters.Add(new IntParameter(index));
            CommandMessageResult cmRes = ExecuteCommand(cm);
            return cmRes.GetDouble(0);
        }
        #endregion

        #region Shuttle Control

        /// <summary>
        /// Start the door opening
        /// </summary>
        private void StartOpenDoor ()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name = "set";
            cm.Parameters.Add(new CharParameter('B'));
            cm.Parameters.Add(new IntParameter(1));
            messageHandler.Execute(cm);
        }

        /// <summary>
        /// Start the door closing
        /// </summary>
        private void StartCloseDoor ()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name = "set";
            cm.Parameters.Add(new CharParameter('B'));
            cm.Parameters.Add(new IntParameter(2));
            messageHandler.Execute(cm);
            
        }

        /// <summary>
        /// Opens the shuttle door
        /// </summary>
        public void OpenDoor()
        {
            if (SkipDoor)
                return;
            StartOpenDoor();
            // Polls up to 6 times, checking before each sleep, so the wait is about 5 s before
            // OpenDoorException.
            for (int i = 0; i < 6; i++)
            {
                GetSwitchStates();
                if (LastDoorState == DoorStates.Opened)
                    break;
                Thread.Sleep(1000);
            }
            if (LastDoorState != DoorStates.Opened)
                throw new OpenDoorException ();
        }

        /// <summary>
        /// Close the shuttle door
        /// </summary>
        public void CloseDoor()
        {
            if (SkipDoor)
                return;
            // Closing is refused unless the shuttle reads Closed. Ejected and Unknown both throw.
            GetSwitchStates();
            if (LastShuttleState == ShuttleStates.Ejected || LastShuttleState == ShuttleStates.Unknown)
                throw new NotSafeToCloseDoorException ();
            StartCloseDoor();
            // The sleep comes before each poll, giving the door about 6 s to close.
            for ( int i = 0 ; i < 6 ; i++ )
            {
                Thread.Sleep(1000);
                GetSwitchStates();
                if ( LastDoorState == DoorStates.Closed )
                    break;
            }
            if ( LastDoorState != DoorStates.Closed )
                throw new CloseDoorException ();
        }
        #endregion

        #region Color LED

        /// <summary>
        /// Sets the LED to a solid color
        /// </summary>
        /// <param name="r">The red value 0-255</param>
        /// <param name="g">The Gren value 0-255</param>
        /// <param name="b">The blue value 0-255</param>
        public void SetColor(byte r, byte g, byte b)
        {
            lastColorStatus = new ColorStatus()
            {
                R1 = r,
                G1 = g,
                B1 = b,
                R2 = r,
                G2 = g,
                B2 = b,
                Mode = ColorModes.Set,
                Speed = 0
            };
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name = "set";
            cm.Parameters.Add(new CharParameter('C'));
            // Packs the color as 0xRRGGBB. Example: r = 0x12, g = 0x34, b = 0x56 gives 0x123456.
            // Both color slots get the same value, with mode 0.
            uint color1 = r;
            color1 <<= 8;
            color1 |= g;
            color1 <<= 8;
            color1 |= b;
            cm.AppendInteger(0);
            cm.Parameters.Add(new Hex32Parameter(color1));
            cm.Parameters.Add(new Hex32Parameter(color1));
            cm.AppendInteger(10);
            messageHandler.Execute(cm);
        }

        /// <summary>
        /// Sets the LED to go to the specified color
        /// </summary>
        /// <param name="r">The target red 0-255</param>
        /// <param name="g">The target green 0-255</param>
        /// <param name="b">The target blue 0-255</param>
        /// <param name="speed">The speed at which it will goto the target color in 2seconds per step</param>
        public void GotoColor(byte r, byte g, byte b, int speed)
        {
            lastColorStatus = new ColorStatus()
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
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name = "set";
            cm.Parameters.Add(new CharParameter('C'));
            uint color1 = r;
            color1 <<= 8;
            color1 |= g;
            color1 <<= 8;
            color1 |= b;
            // Mode 1 moves to the color at the given speed. Both color slots get the target.
            cm.AppendInteger(1);
            cm.Parameters.Add(new Hex32Parameter(color1));
            cm.Parameters.Add(new Hex32Parameter(color1));
            cm.AppendInteger(speed);
            messageHandler.Execute(cm);
        }


        /// <summary>
        /// Makes the LED cycle between two colors
        /// </summary>
        /// <param name="r">The first red value 0-255</param>
        /// <param name="g">The first green value 0-255</param>
        /// <param name="b">The first blue value 0-255</param>
        /// <param name="r2">The second red value 0-255</param>
        /// <param name="g2">The second green value 0-255</param>
        /// <param name="b2">The second blue value 0-255</param>
        /// <param name="speed">The speed of the alternation</param>
        public void AlternateColors ( byte r , byte g , byte b , byte r2 , byte g2 , byte b2 , int speed )
        {
            lastColorStatus = new ColorStatus()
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
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name = "set";
            cm.Parameters.Add(new CharParameter('C'));
            uint color1 = r;
            color1 <<= 8;
            color1 |= g;
            color1 <<= 8;
            color1 |= b;
            uint color2 = r2;
            color2 <<= 8;
            color2 |= g2;
            color2 <<= 8;
            color2 |= b2;
            // Mode 2 alternates between color1 and color2.
            cm.AppendInteger(2);
            cm.Parameters.Add(new Hex32Parameter(color1));
            cm.Parameters.Add(new Hex32Parameter(color2));
            cm.AppendInteger(speed);
            messageHandler.Execute(cm);
        }

        /// <summary>
        /// The last color status sent to the LED
        /// </summary>
        public ColorStatus LastColorStatus
        {
            get { return lastColorStatus; }
        }
        #endregion



        #region Shuttle Boards Flag
        /// <summary>
        /// Geting interface plate Flag.
        /// </summary>
        public ShuttleBoardFlags GetShuttleBoardFlags()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD; 
            cm.Name = "get";
            cm.Parameters.Add(new CharParameter('S'));
            // This read has no retries.
            CommandMessageResult cmRes = messageHandler.Execute(cm);
            int iTmp = cmRes.GetInteger(0);
            uint uiTmp = (uint)iTmp;
            ShuttleBoardFlags returnFlag = ShuttleBoardFlags.None;
            // Presence and type sensor bits are inverted: a clear bit in the reply sets the flag.
            // The scan-done bit is taken as read.
            if ((uiTmp & (uint)ShuttleBoardFlags.InterfacePlatePresenceSensor) == 0)
            {
                returnFlag |= ShuttleBoardFlags.InterfacePlatePresenceSensor;
            }
            if ((uiTmp & (uint)ShuttleBoardFlags.InterfacePlateTypeSensor1) == 0)
            {
                returnFlag |= ShuttleBoardFlags.InterfacePlateTypeSensor1;
            }
            if ((uiTmp & (uint)ShuttleBoardFlags.InterfacePlateTypeSensor2) == 0)
            {
                returnFlag |= ShuttleBoardFlags.InterfacePlateTypeSensor2;
            }
            if ((uiTmp & (uint)ShuttleBoardFlags.InterfacePlateTypeSensor3) == 0)
            {
                returnFlag |= ShuttleBoardFlags.InterfacePlateTypeSensor3;
            }
            if ((uiTmp & (uint)ShuttleBoardFlags.InterfacePlateScanDone) != 0)
            {
                returnFlag |= ShuttleBoardFlags.InterfacePlateScanDone;
            }
            return returnFlag;
        }

        #endregion

        #region Switches
        /// <summary>
        /// Moves the shuttle In / Out
        /// </summary>
        /// <param name="eject">True for out</param>
        /// <param name="dutyCycle">DutyCycle between 0 and 1</param>
        public void MoveShuttle(bool eject , double dutyCycle)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name="set";
            cm.Parameters.Add(new CharParameter ( 'S' ));
            // The board takes 1 to eject, 2 to load, and 0 to stop (see StopShuttle).
            cm.Parameters.Add(new IntParameter( eject ? 1 : 2));
            cm.Parameters.Add(new DoubleParameter ( dutyCycle ));
            messageHandler.Execute(cm);
            // Polls for about 6 s. On timeout the shuttle is stopped before the exception, so the
            // motor is not left driving.
            for (int i = 0; i < 6; i++)
            {
                Thread.Sleep(1000);
                GetSwitchStates();
                if ( eject == true && LastShuttleState == ShuttleStates.Ejected )
                    break;
                if ( eject == false && LastShuttleState == ShuttleStates.Closed )
                    break;
            }
            if ( eject == true && LastShuttleState != ShuttleStates.Ejected )
            {
                StopShuttle ();
                throw new EjectShuttleException();
            }
            if ( eject == false && LastShuttleState != ShuttleStates.Closed)
            {
                StopShuttle ();
                throw new LoadShuttleException();
            }   
        }

        /// <summary>
        /// Lower the anvil
        /// </summary>
        /// <param name="ejectInterfacePlate">Whether to release the interface plate as well</param>
        /// <param name="backAndFront">The mode of releasing the IP</param>
        public void LowerAnvil ( bool ejectInterfacePlate = true, bool backAndFront = true)
        {
            // Pins are lowered before the anvil moves and raised after it is down. Each pin step
            // waits 2 s.
            if (ejectInterfacePlate)
                PinsDown ( 2 , backAndFront );
            StartMoveAnvilDown ();
            WaitAnvilDown ();
            PinsUp(2);
        }

        /// <summary>
        /// Raise the anvil when the shuttle is in
        /// </summary>
        public void RaiseAnvil()
        {
            GetSwitchStates();
            if (LastShuttleState == ShuttleStates.Ejected || LastShuttleState == ShuttleStates.Unknown)
                throw new NotSafeToRaiseAnvilException();
            StartMoveAnvilUp ();
            WaitAnvilUp ();
            Thread.Sleep ( 500 );
        }

        /// <summary>
        /// Start raising the anvil
        /// </summary>
        private void StartMoveAnvilUp ()
        {
            // DO 15 drives the anvil: true raises it and false lowers it. Going through SetDO
            // records the state for restore.
            SetDO ( 15 , true );
        }

        /// <summary>
        /// Start lowering the anvil
        /// </summary>
        private void StartMoveAnvilDown ()
        {
            SetDO ( 15 , false );
        }

        /// <summary>
        /// Wait for the anvil to go all the way up
        /// </summary>
        private void WaitAnvilUp ()
        {
            // Up to 10 polls 500 ms apart, about 5 s in all. The sleep comes first because the
            // move has only just started.
            for ( int i = 0 ; i < 10 ; i++ )
            {
                Thread.Sleep(500);
                GetSwitchStates();
                if (LastAnvilState == AnvilStates.Up)
                    break;
            }
            if (LastAnvilState != AnvilStates.Up)
                throw new RaiseAnvilException();
        }

        /// <summary>
        /// Wait for the anvil to go all the way to down
        /// </summary>
        private void WaitAnvilDown ()
        {
            // The poll comes before the sleep, so an anvil already down returns at once.
            for ( int i = 0 ; i < 10 ; i++ )
            {
                GetSwitchStates();
                if (LastAnvilState == AnvilStates.Down)
                    break;
                Thread.Sleep(500);

            }
            if (LastAnvilState != AnvilStates.Down)
                throw new LowerAnvilException();
        }

        /// <summary>
        /// Perform all shuttle operations to eject the shuttle
        /// </summary>
        public void EjectShuttle ()
        {
            LowerAnvil(false, true);
            OpenDoor();
            MoveShuttle(true , 1);
        }

        /// <summary>
        /// Perform all shuttle operations to move the shuttle into position
        /// </summary>
        /// <param name="keepDoorOpen">Whether to leave the door open afterwards</param>
        public void CloseShuttle ( bool keepDoorOpen = false )
        {
            // The anvil is lowered and the pins are left up before the shuttle moves. The door is
            // opened only when the shuttle is not already closed.
            LowerAnvil(false, true);
            GetSwitchStates();
            if (LastShuttleState != ShuttleStates.Closed)
            {
                OpenDoor();
                MoveShuttle(false, 1);
            }
            if ( keepDoorOpen == false )
                CloseDoor();
        }

        /// <summary>
        /// Stop moving the shuttle
        /// </summary>
        public void StopShuttle ()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name = "set";
            cm.Parameters.Add(new CharParameter('S'));
            cm.Parameters.Add(new IntParameter(0));
            cm.Parameters.Add(new DoubleParameter(0));
            messageHandler.Execute(cm);
        }
        #endregion

        #region Switch And Door Properties
        /// <summary>
        /// True / False for if the door should not do functions
        /// </summary>
        public bool SkipDoor
        {
            get
            {
                return skipDoor;
            }
            set
            {
                skipDoor = value;
            }
        }

        /// <summary>
        /// The last switch state of the board
        /// </summary>
        public UInt32 LastSwitchState
        {
            get { return lastSwitchState; }
            set { lastSwitchState = value; }
        }

        /// <summary>
        /// True/False for if the touch button was on last read
        /// </summary>
        public bool LastTouchButtonState
        {
            // Bit 0x100 of the last switch read; no new read is made here.
            get { return ((lastSwitchState & 0x100) != 0); }
        }

        /// <summary>
        /// True/False for if the vacuum is on
        /// </summary>
        public bool LastVacuumState
        {
            get { return lastVacuumState; }
        }

        /// <summary>
        /// The last anvil state of the system
        /// </summary>
        public AnvilStates LastAnvilState
        {
            get
            {
                // The down bit is checked before the up bit, so if both are set the result is
                // Down.
                if ((lastSwitchState & 0x4) > 0)
                    return AnvilStates.Down;
                if ((lastSwitchState & 0x8) > 0)
                    return AnvilStates.Up;
                return AnvilStates.Unknown;
            }
        }

        /// <summary>
        /// The last shuttle state
        /// </summary>
        public ShuttleStates LastShuttleState
        {
            get
            {
                // Closed (bit 0x1) wins over Ejected (bit 0x2). With neither bit set the state is
                // Unknown, which CloseDoor and RaiseAnvil refuse.
                if ((lastSwitchState & 0x1) > 0)
                    return ShuttleStates.Closed;
                if ((lastSwitchState & 0x2) > 0)
                    return ShuttleStates.Ejected;
                return ShuttleStates.Unknown;
            }
        }

        /// <summary>
        /// The last door state
        /// </summary>
        public DoorStates LastDoorState
        {
            get
            {
                // Order of precedence is Opened, then Closed, then Jammed, from bits 0x400, 0x1000
                // and 0x4000.
                if ((lastSwitchState & 0x400) > 0)
                    return DoorStates.Opened;
                if ((lastSwitchState & 0x1000) > 0)
                    return DoorStates.Closed;
                if ((lastSwitchState & 0x4000) > 0)
                    return DoorStates.Jammed;
                return DoorStates.Unknown;
            }
        }

        /// <summary>
        /// Gets the switch states and stores them in the last switch state value
        /// </summary>
        /// <returns>The switch states</returns>
        public UInt32 GetSwitchStates()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name = "get";
            cm.Parameters.Add(new CharParameter('S'));
            CommandMessageResult cmRes = messageHandler.Execute(cm);
            // This read has no retries. All Last*State properties decode this cached value.
            lastSwitchState = cmRes.GetHex32(0);
            return lastSwitchState;
        }
        #endregion

        #region Calibration

        /// <summary>
        /// Load a saved core A calibration
        /// </summary>
        public void LoadCalibrationCoreA()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name = "cal";
            cm.Parameters.Add(new CharParameter('R'));
            messageHandler.Execute(cm);
        }

        /// <summary>
        /// Test a particular channel for raw and calibrated values
        /// </summary>
        /// <param name="index">The index to test</param>
        /// <param name="rawValue">The measured raw value</param>
        /// <returns>The calibrated value</returns>
        public double TestCalibrationCoreA(int index, double rawValue)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name = "cal";
            cm.Parameters.Add(new CharParameter('T'));
            cm.Parameters.Add(new IntParameter(index));
            cm.Parameters.Add(new DoubleParameter(rawValue));
            CommandMessageResult cmRes = messageHandler.Execute(cm);
            return cmRes.GetDouble(0);
        }

        /// <summary>
        /// Test a particular channel for raw and calibrated values
        /// </summary>
        /// <param name="index">The index to test</param>
        /// <param name="rawValue">The measured raw value</param>
        /// <returns>The calibrated value</returns>
        public double TestCalibrationCoreB(int index, double rawValue)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "cal";
            cm.Parameters.Add(new CharParameter('T'));
            cm.Parameters.Add(new IntParameter(index));
            cm.Parameters.Add(new DoubleParameter(rawValue));
            CommandMessageResult cmRes = messageHandler.Execute(cm);
            return cmRes.GetDouble(0);
        }

        /// <summary>
        /// Save the calibration constraints to flash
        /// </summary>
        public void SaveCalibrationCoreA()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name = "cal";
            cm.Parameters.Add(new CharParameter('W'));
            messageHandler.Execute(cm);
        }

        /// <summary>
        /// Load a saved core B calibration
        /// </summary>
        public void LoadCalibrationCoreB()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "cal";
            cm.Parameters.Add(new CharParameter('R'));
            messageHandler.Execute(cm);
        }

        /// <summary>
        /// Save the calibration constraints to flash
        /// </summary>
        public void SaveCalibrationCoreB()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "cal";
            cm.Parameters.Add(new CharParameter('W'));
            messageHandler.Execute(cm);
        }

        /// <summary>
        /// Prints the debug RTD Calibration
        /// </summary>
        public void PrintDebugRTDCalibration()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface =  messageInterfaceRTD;
            cm.Name = "cal";
            cm.Parameters.Add( new CharParameter('G'));
            cm.Parameters.Add(new IntParameter(0));
            messageHandler.Execute(cm);
        }

        /// <summary>
        /// Save from RAM to the shuttle board flash
        /// </summary>
        public void SaveTemperatureCalibrationToShuttle()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "cal";
            cm.Parameters.Add(new CharParameter('A'));
            CommandMessageResult mRes = messageHandler.Execute(cm);
            // A reply below 1 means the board reported failure.
            if (mRes.GetInteger(0) < 1)
                throw new HardwareDeviceException(Errors.SHUTTLE_TEMPERATURE_CALIBRATION_SAVE_FAILURE);
        }

        /// <summary>
        /// Load from the shuttle board flash to RAM
        /// </summary>
        public void LoadTemperatureCalibrationFromShuttle()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "cal";
            cm.Parameters.Add(new CharParameter('B'));
            CommandMessageResult mRes = messageHandler.Execute(cm);
            // A reply below 1 means the board reported failure.
            if (mRes.GetInteger(0) < 1)
                throw new HardwareDeviceException(Errors.SHUTTLE_TEMPERATURE_CALIBRATION_LOAD_FAILURE);
        }

        /// <summary>
        /// Save the stack calibration to the shuttle flash
        /// </summary>
        public void SaveStackCalibrationToShuttle()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "cal";
            cm.Parameters.Add(new CharParameter('C'));
            CommandMessageResult mRes = messageHandler.Execute(cm);
            // A reply below 1 means the board reported failure.
            if (mRes.GetInteger(0) < 1)
                throw new HardwareDeviceException(Errors.SHUTTLE_TEMPERATURE_CALIBRATION_SAVE_FAILURE);
        }

        /// <summary>
        /// Load the stack calibration from the shuttle flash
        /// </summary>
        public void LoadStackCalibrationFromShuttle()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "cal";
            cm.Parameters.Add(new CharParameter('D'));
            CommandMessageResult mRes = messageHandler.Execute(cm);
            // A reply below 1 means the board reported failure.
            if (mRes.GetInteger(0) < 1)
                throw new HardwareDeviceException(Errors.SHUTTLE_TEMPERATURE_CALIBRATION_LOAD_FAILURE);
        }

        /// <summary>
        /// Sends the factor scaled by 1000. Example: 0.0125 is sent as 12.5.
        /// </summary>
        public void SetCorrectionFactor(double fac6)
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "set";
            cm.AppendChar('C');
            cm.AppendDouble(fac6 * 1000);
            messageHandler.Execute(cm);
        }
        
        /// <summary>
        /// Reads the board temperature sensor calibrations from EEPROM and returns them as a values array
        /// </summary>
        /// <returns>The temperature sensor calibration array</returns>
        public double[] LoadTemperatureCalibration()
        {
            double[] values = new double[8];
            LoadTemperatureCalibrationFromShuttle();
            for (int i = 0; i < 3; i++)
            {

                CommandMessage cm = new CommandMessage();
                cm.MessageInterface = messageInterfaceRTD;
                cm.Name = "cal";
                cm.Parameters.Add(new CharParameter('G'));
                cm.Parameters.Add(new IntParameter(i));
                CommandMessageResult res = messageHandler.Execute(cm);
                // Entries 0 and 1 are overwritten on each pass, so the last channel's temperatures
                // remain. Each channel fills its low and high raw pair at 2 + 2i and 3 + 2i. This
                // matches the SetTemperatureCalibration(double[]) layout.
                values[0] = res.GetDouble(1);
                values[1] = res.GetDouble(3);
                values[(i * 2) + 2] = res.GetDouble(0);
                values[(i * 2) + 3] = res.GetDouble(2);
            }
            return values;
        }

        /// <summary>
        /// Localbacking field for LastStackCalibration property
        /// </summary>
        private double[] lastStackCalibration = new double[11];

        /// <summary>
        /// Gets the last stack calibration loaded or sent to the device
        /// </summary>
        public double[] LastStackCalibration
        {
            get { return lastStackCalibration; }
        }
        
        /// <summary>
        /// Reads the board temperature sensor calibrations from EEPROM and returns them as a values array
        /// </summary>
        /// <returns>The temperature sensor calibration array</returns>
        public double[] LoadStackCalibration()
        {
            double[] values = new double[11];
            LoadStackCalibrationFromShuttle();
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "cal";
            cm.Parameters.Add(new CharParameter('F'));
            CommandMessageResult res = messageHandler.Execute(cm);
            for ( int i = 0 ; i < 11 ; i++ )
                values[i] = res.GetDouble(i);
            // Cached for SetChipIHS, which reads the hardware tag at index 8.
            lastStackCalibration = values;
            hasStackCalibrationLoaded = true;
            return values;
        }


        /// <summary>
        ///  Sets the temperature sensor calibrations.
        /// </summary>
        /// <param name="offset10C">The board temperature sensor offset measured at 10C Input</param>
        /// <param name="offset20C">The board temperature sensor offset measured at 20C Input</param>
        /// <param name="offset50C">The board temperature sensor offset measured at 50C Input</param>
        /// <param name="offset70C">The board temperature sensor offset measured at 70C Input</param>
        /// <param name="offset95C">The board temperature sensor offset measured at 95C Input</param>
        /// <param name="side_frac">The shelf side temperature sensor ratio of false edge measurement (0.0-1.0)</param>
        /// <param name="corner_frac">The shelf sorner temperature sensor ratio of false edge measurement (0.0-1.0)</param>
        /// <param name="shelf_frac">The shelf center temperature sensor ratio of false edge measurement (0.0-1.0)</param>
        /// <param name="hw_ver">The hardware version tag(should be 3)</param>
        /// <param name="ignored0">Unused value</param>
        /// <param name="ignored1">Unused value</param>
        public void SetStackCalibration(
            double offset10C , 
            double offset20C , 
            double offset50C , 
            double offset70C , 
            double offset95C ,
            double side_frac, 
            double corner_frac , 
            double shelf_frac , 
            double hw_ver ,
            double ignored0,
            double ignored1)
        {
            double[] values = new double[11];
            values[0] = offset10C;
            values[1] = offset20C;
            values[2] = offset50C;
            values[3] = offset70C;
            values[4] = offset95C; 
            values[5] = side_frac;
            values[6] = corner_frac;
            values[7] = shelf_frac;
            values[8] = hw_ver;
            values[9] = ignored0;
            values[10] = ignored1;
            SetStackCalibration(values);
        }

        /// <summary>
        /// Updates the board temperature sensors
        /// </summary>
        /// <param name="state">True will enable the calibration to be used in computing the temperatures,
        /// False return identical temperature values which are based on the highly accurate RTD</param>
        public void SetCompensation( bool state )
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "temp";
            cm.Parameters.Add(new CharParameter('C'));
            cm.AppendInteger(state ? 1 : 0);
            messageHandler.Execute(cm);
        }

        /// <summary>
        /// Updates the board temperature sensor calibrations
        /// </summary>
        /// <param name="values">An array of 11 doubles with the offset for 10c,20c,50c,70c,95c,side,corner,shelf,board_version,ignored0,ignored1</param>
        public void SetStackCalibration(double[] values)
        {
            
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "cal";
            cm.Parameters.Add(new CharParameter('E'));
            // The array needs at least 11 entries or this throws. The values are written and then
            // saved to shuttle flash.
            for (int i = 0; i < 11; i++)
            {
                cm.AppendDouble(values[i]);
            }
            messageHandler.Execute(cm);
            SaveStackCalibrationToShuttle();
        }

        /// <summary>
        /// Updates the chip temperature sensor calibration
        /// </summary>
        /// <param name="values">An array of 8 doubles with the lowTemp,highTemp,lowRaw1,highRaw1,lowRaw2,highRaw2,lowRaw3,highRaw3</param>
        public void SetTemperatureCalibration(double[] values)
        {
            SetTemperatureCalibration(values[0], values[1], values[2], values[3], values[4], values[5], values[6], values[7]);
        }

        /// <summary>
        /// Updates the chip temperature sensor calibration
        /// </summary>
        /// <param name="lowTemp">The low chip temperature calibration point</param>
        /// <param name="highTemp">The high chip temperature calibration point</param>
        /// <param name="lowRaw1">The low raw value for calibration point 1</param>
        /// <param name="highRaw1">The high raw value for calibration point 1</param>
        /// <param name="lowRaw2">The low raw value for calibration point 2</param>
        /// <param name="highRaw2">The high raw value for calibration point 2</param>
        /// <param name="lowRaw3">The low raw value for calibration point 3</param>
        /// <param name="highRaw3">The high raw value for calibration point 3</param>
        public void SetTemperatureCalibration(double lowTemp, double highTemp,
                                              double lowRaw1, double highRaw1,
                                              double lowRaw2, double highRaw2,
                                              double lowRaw3, double highRaw3)
        {
            
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "cal";
            cm.Parameters.Add(new CharParameter('S'));
            cm.Parameters.Add(new IntParameter(0));
            // Each channel is sent as low raw, low temp, high raw, high temp. The same temperature
            // pair is used for all three channels before the save.
            cm.Parameters.Add(new DoubleParameter(lowRaw1));
            cm.Parameters.Add(new DoubleParameter(lowTemp));
            cm.Parameters.Add(new DoubleParameter(highRaw1));
            cm.Parameters.Add(new DoubleParameter(highTemp));
            messageHandler.Execute(cm);
            cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "cal";
            cm.Parameters.Add(new CharParameter('S'));
            cm.Parameters.Add(new IntParameter(1));
            cm.Parameters.Add(new DoubleParameter(lowRaw2));
            cm.Parameters.Add(new DoubleParameter(lowTemp));
            cm.Parameters.Add(new DoubleParameter(highRaw2));
            cm.Parameters.Add(new DoubleParameter(highTemp));
            messageHandler.Execute(cm);
            cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "cal";
            cm.Parameters.Add(new CharParameter('S'));
            cm.Parameters.Add(new IntParameter(2));
            cm.Parameters.Add(new DoubleParameter(lowRaw3));
            cm.Parameters.Add(new DoubleParameter(lowTemp));
            cm.Parameters.Add(new DoubleParameter(highRaw3));
            cm.Parameters.Add(new DoubleParameter(highTemp));
            messageHandler.Execute(cm);
            SaveTemperatureCalibrationToShuttle();
        }
        #endregion

        #region Chip IHS
        /// <summary>
        /// Returns true if chip temperature is ramping.
        /// </summary>
        /// <returns>True while ramping</returns>
        public bool IsChuckTemperatureRamping()
        {
            if(IsForSiliconIHS())
            {
                CommandMessage cm = new CommandMessage();
                cm.MessageInterface = messageInterfaceRTD;
                cm.Name = "get";
                cm.Parameters.Add(new CharParameter('F'));
                CommandMessageResult res = ExecuteCommand(cm);
                // Any nonzero status byte means ramping. When not in silicon mode this always
                // returns true without asking the board.
                if ((byte)res.GetChar(0) > 0)
                    return true;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true when current IHS mode is Silicon IHS mode.
        /// </summary>
        /// <returns>True for silicon IHS</returns>
        public bool IsForSiliconIHS()
        {
            if (LastChipIHSMode == ChipIHSMode.SiliconIHS)
                return true;
            return false;
        }

        /// <summary>
        /// The last chip IHS mode read or set
        /// </summary>
        private ChipIHSMode LastChipIHSMode = ChipIHSMode.GlassIHS;

        /// <summary>
        /// Sets the chip to use the specified ihs
        /// </summary>
        /// <param name="mode">0 for Glass, 1 for Silicon</param>
        public void SetChipIHS(int mode)
        {
            // Reads the current mode first, so a matching request sends nothing.
            GetChipIHS();
            // already there
            if ((int)LastChipIHSMode == mode)
                return;

            // insure we have the calibrations
            if (hasStackCalibrationLoaded == false)
                LoadStackCalibration();

            // don't let older tc have too high power states
            if (LastStackCalibration[8] < 2 && mode == (int)ChipIHSMode.ChipRun)
                throw new Exception("Chip run is not supported by current thermal module");

            int target = mode;
            // The modes are saved before the two calls below, because those calls overwrite
            // lastHeaterMode and lastTECMode with 0.
            int lastHeater = lastHeaterMode;
            int lastTec = lastTECMode;
            // Heater and TEC are turned off around the IHS switch, then restored to their saved
            // modes.
            SetHeaterMode(0);
            SetTECMode(0);
            
            CommandMessage cm = new CommandMessage ();
            cm.MessageInterface = messageInterfaceRTD;            cm.Name = "set";
            cm.AppendChar('K');
            cm.AppendInteger(target);
            messageHandler.Execute(cm);
            LastChipIHSMode = (ChipIHSMode)mode;

            SetHeaterMode(lastHeater);
            SetTECMode(lastTec);
            Gen2Core.Gen2Container.CurrentLog.Write(string.Format("Set Chip to {0}",LastChipIHSMode.ToString ()),"Info");
        }

        /// <summary>
        /// Gets the glass / silicon IHS mode used
        /// </summary>
        /// <returns>The current IHS mode</returns>
        public ChipIHSMode GetChipIHS()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "get";
            cm.Parameters.Add(new CharParameter('K'));
            CommandMessageResult cmRes = ExecuteCommand(cm);
            LastChipIHSMode = (ChipIHSMode)cmRes.GetInteger ( 0 );
            return LastChipIHSMode;
        }
        #endregion

        #region Misc

        /// <summary>
        /// Backing field for LastVersion
        /// </summary>
        int[] versions = new int[4];

        /// <summary>
        /// Backing field for lastTargetTemp
        /// </summary>
        private double lastTargetTemp = 25.0;

        /// <summary>
        /// Backing field for lastRampRate
        /// </summary>
        private double lastRampRate = 5.0;
        /// <summary>
        /// Gets the last read version or the version used to create this instance
        /// </summary>
        public string LastVersion
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < 4; i++)
                {
                    // Each version int is shown as high nibble "." low nibble. Example: 35 (0x23)
                    // gives "2.3". The four parts are joined with "-".
                    sb.AppendFormat("{0}.{1}", versions[i] >> 4, versions[i] & 0xf);
                    if (i < 3)
                        sb.Append("-");
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Backing field for LastValveSetups
        /// </summary>
        private ConcurrentDictionary<int, ValveSetup> lastValveSetups = new ConcurrentDictionary<int, ValveSetup>();

        /// <summary>
        /// The last pump state that was set
        /// </summary>
        private bool lastPumpState = true;

        /// <summary>
        /// The last regulator values that were set
        /// </summary>
        private double[] lastRegulatorSet = new double[6];

        /// <summary>
        /// Backing field for lastHeaterMode
        /// </summary>
        private int lastHeaterMode = 0;
        /// <summary>
        /// Backing filed for lastTECMode
        /// </summary>
        private int lastTECMode = 0;

        /// <summary>
        /// Backing field True/False for if the left side IP pin is raised
        /// </summary>
        private bool lastLeftPinState;
        /// <summary>
        /// Backing field True/False for if the right side IP pin is raised
        /// </summary>
        private bool lastRightPinState;
        /// <summary>
        /// Backing field True/False for if the back side IP pin is raised
        /// </summary>
        private bool lastBackPinState;
        /// <summary>
        /// Backing field True/False for if the front side IP pin is raised
        /// </summary>
        private bool lastFrontPinState;

        /// <summary>
        /// Backing field for the valve states as 1 bit per valve
        /// </summary>
        private ulong lastValveStates;

        /// <summary>
        /// Backing field for the valve running states as 1 bit per valve
        /// </summary>
        private ulong lastValveRunningStates;

        /// <summary>
        /// Backing field for the DO states
        /// </summary>
        private bool[] lastDOState = new bool[30];

        /// <summary>
        /// Backing field for LastVacuumState
        /// </summary>
        private bool lastVacuumState = false;

        /// <summary>
        /// Backing field for the LastColorStatus property
        /// </summary>
        private ColorStatus lastColorStatus;

        /// <summary>
        /// Backing field for the SkipDoor property
        /// </summary>
        private bool skipDoor;
        /// <summary>
        /// Backing field for the LastSwitchState property 
        /// </summary>
        private UInt32 lastSwitchState;

        /// <summary>
        /// The time of the last successful restart using restart device (not hardware connection reset)
        /// </summary>
        private DateTime lastRestartTime = DateTime.Now;

        /// <summary>
        /// Whether the stack calibration has been loaded
        /// </summary>
        private bool hasStackCalibrationLoaded = false;

        /// <summary>
        /// Whether the firmware versions have been read
        /// </summary>
        private bool readBaseboardFirmwareVersion = false;

        /// <summary>
        /// Reads two version values from each link and caches them. Entries 0-1 come from the main
        /// link and 2-3 from the RTD link.
        /// </summary>
        public void GetVersion()
        {
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterface;
            cm.Name = "get";
            cm.Parameters.Add(new CharParameter('V'));
            CommandMessageResult cmRes = messageHandler.Execute(cm);
            versions[0] = cmRes.GetInteger(0);
            versions[1] = cmRes.GetInteger(1);
            cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "get";
            cm.Parameters.Add(new CharParameter('V'));
            cmRes = messageHandler.Execute(cm);
            versions[2] = cmRes.GetInteger(0);
            versions[3] = cmRes.GetInteger(1);
            readBaseboardFirmwareVersion = true;
        }


        public bool IsShuttleBoardSupportIPDetection()
        {
            bool bSupportIP = false;

            // Versions are read once and then reused from the cache.
            if (readBaseboardFirmwareVersion == false)
            {
                GetVersion();
            }

            // 32 is 0x20, which LastVersion shows as "2.0". Lower RTD versions skip the scan.
            if (versions[3] >= 32)
            {
                bSupportIP = true;
            }

            return bSupportIP;
        }
        /// <summary>
        /// Issues an interface plate scan 
        /// </summary>
        public void ScanInterfacePlate()
        {
            // Returns without scanning on boards whose firmware lacks interface plate detection.
            if (IsShuttleBoardSupportIPDetection() == false)
                return;
            CommandMessage cm = new CommandMessage();
            cm.MessageInterface = messageInterfaceRTD;
            cm.Name = "set";
            cm.Parameters.Add ( new CharParameter('L') );
            messageHandler.Execute(cm);
        }
        #endregion
    }
}
