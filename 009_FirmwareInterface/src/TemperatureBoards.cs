/*
 * Turns readings from a temperature board into time-stamped eight-channel points, from hardware or
 * a simulation, behind one interface. The hardware board converts each message its link delivers
 * into a point, but only after SetDataStreamOff(false); until then it drops them. The simulated
 * board instead starts its 100 ms timer when the stream is turned on and stops it when turned off.
 * Both stamp points with Now, the time since the reference set by ResetTimeReference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gen2Data;

namespace FirmwareInterface
{
    /// <summary>
    /// One reading of all the channels of a temperature board.
    /// </summary>
    public class TemperaturePoint : IMultiFloatItemConverter
    {
        /// <summary>
        /// GetNames always returns this many names, T1 to T8. A hardware point carries as many
        /// values as its message had parameters.
        /// </summary>
        public const int ChannelCount = 8;

        public TemperaturePoint()
            : this(TimeSpan.Zero, new double[ChannelCount])
        {
        }

        public TemperaturePoint(TimeSpan time, double[] temperatures)
        {
            // Tick counts 100 ns units: a point taken 1.5 s after the reference has Tick
            // 15,000,000.
            Tick = time.Ticks;
            // The caller's array is stored as is, so later changes to it show through Temperatures
            // and GetValues.
            Temperatures = temperatures;
        }

        public string Name
        {
            get { return "Temperature"; }
        }

        public long Tick { get; private set; }

        public double[] Temperatures { get; private set; }

        public List<string> GetNames()
        {
            return Enumerable.Range(1, ChannelCount).Select(i => "T" + i).ToList();
        }

        public float[] GetValues()
        {
            return Temperatures.Select(v => (float)v).ToArray();
        }
    }

    /// <summary>
    /// The board's identity and calibration, saved with recorded data.
    /// </summary>
    public class TemperatureBoardConfiguration
    {
        public string SerialNumber { get; set; }
        public DateTime CalibrationDate { get; set; }
        public string SensorType { get; set; }
    }

    public interface ITemperatureBoard
    {
        event EventHandler<TemperaturePoint> TemperaturePointReceived;
        bool IsOpen { get; }
        void Open();
        void Close();
        bool IsBoardConnected();
        void LoadConfiguration();
        TemperatureBoardConfiguration Configuration { get; }
        void SetDataStreamOff(bool off);
        void ResetTimeReference(TimeSpan time);
    }

    /// <summary>
    /// The temperature board on an FTDI USB link.
    /// </summary>
    public class TemperatureBoard : FtdiSensorBoard, ITemperatureBoard
    {
        /// <summary>
        /// Starts true, so a freshly opened board raises no points until SetDataStreamOff(false).
        /// It is volatile because it is set by callers and read in OnMessage.
        /// </summary>
        volatile bool streamOff = true;

        public TemperatureBoard()
            : base("Temperature")
        {
        }

        public event EventHandler<TemperaturePoint> TemperaturePointReceived;

        public TemperatureBoardConfiguration Configuration { get; private set; }

        protected override void OnMessage(MessageEventArgs e)
        {
            // Values(e) reads every message parameter as a double, in channel order.
            if (!streamOff && TemperaturePointReceived != null)
                TemperaturePointReceived(this, new TemperaturePoint(Now, Values(e)));
        }

        /// <summary>
        /// The board reports no identity over its link: the configuration is blank.
        /// </summary>
        public void LoadConfiguration()
        {
            Configuration = new TemperatureBoardConfiguration();
        }

        public void SetDataStreamOff(bool off)
        {
            streamOff = off;
        }
    }

    /// <summary>
    /// A temperature board without hardware: while open with its data stream on it delivers a
    /// point of room temperatures (25 C) every 100 ms.
    /// </summary>
    public class SimulatedTemperatureBoard : SimulatedSensorBoard, ITemperatureBoard
    {
        public event EventHandler<TemperaturePoint> TemperaturePointReceived;

        public TemperatureBoardConfiguration Configuration { get; private set; }

        public void LoadConfiguration()
        {
            Configuration = new TemperatureBoardConfiguration() { SerialNumber = "Simulated", CalibrationDate = DateTime.Today, SensorType = "Simulated" };
        }

        public void SetDataStreamOff(bool off)
        {
            // StartTimer disposes any running timer first, so repeated calls with false still
            // leave one timer.
            if (off)
                StopTimer();
            else
                StartTimer();
        }

        protected override void OnTick()
        {
            if (TemperaturePointReceived != null)
                TemperaturePointReceived(this, new TemperaturePoint(Now, Enumerable.Repeat(25.0, TemperaturePoint.ChannelCount).ToArray()));
        }
    }
}
