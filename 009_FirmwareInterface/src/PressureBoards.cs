using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gen2Data;

namespace FirmwareInterface
{
    /// <summary>
    /// One reading of all the channels of a pressure board, stamped with the time since the
    /// board's time reference.
    /// </summary>
    public class PressurePoint : IMultiFloatItemConverter
    {
        readonly List<string> names;
        readonly double[] values;

        public PressurePoint()
            : this(TimeSpan.Zero, new List<string>(), new double[0])
        {
        }

        public PressurePoint(TimeSpan time, List<string> names, double[] values)
        {
            Tick = time.Ticks;
            this.names = names;
            this.values = values;
        }

        public string Name
        {
            get { return "Pressure"; }
        }

        public long Tick { get; private set; }

        public List<string> GetNames()
        {
            return new List<string>(names);
        }

        public float[] GetValues()
        {
            return values.Select(v => (float)v).ToArray();
        }

        /// <summary>
        /// The pressure of the named sensor; a name the board does not have reads 0.
        /// </summary>
        public double this[string name]
        {
            get
            {
                int i = names.IndexOf(name);
                return i < 0 ? 0 : values[i];
            }
        }
    }

    /// <summary>
    /// A board channel and the name of the sensor on it.
    /// </summary>
    public class PressureSensorChannel
    {
        public string Name { get; set; }
    }

    public interface IPressureBoard
    {
        event EventHandler<PressurePoint> PressurePointReceived;
        bool IsOpen { get; }
        void Open();
        void Close();
        bool IsBoardConnected();
        void ResetTimeReference(TimeSpan time);
        void StartReadTimer();
        void StopReadTimer();
        Dictionary<int, PressureSensorChannel> SensorMapping { get; }
    }

    /// <summary>
    /// What the pressure and temperature boards share: the channel names, the time reference,
    /// and raising a point.
    /// </summary>
    public abstract class SensorBoard
    {
        protected DateTime reference = DateTime.Now;

        protected static List<string> ChannelNames(string prefix, int count)
        {
            return Enumerable.Range(1, count).Select(i => prefix + i).ToList();
        }

        /// <summary>
        /// The board time is the given time from now on.
        /// </summary>
        public void ResetTimeReference(TimeSpan time)
        {
            reference = DateTime.Now - time;
        }

        protected TimeSpan Now
        {
            get { return DateTime.Now - reference; }
        }
    }

    /// <summary>
    /// The pressure sensor board (rev 2.5) on an FTDI USB link.
    /// </summary>
    public class PressureSensorBoardV25 : FtdiSensorBoard, IPressureBoard
    {
        volatile bool reading;

        public PressureSensorBoardV25()
            : base("Pressure")
        {
            SensorMapping = ChannelNames("P", 8).Select((n, i) => new { n, i }).ToDictionary(x => x.i, x => new PressureSensorChannel() { Name = x.n });
        }

        public event EventHandler<PressurePoint> PressurePointReceived;

        public Dictionary<int, PressureSensorChannel> SensorMapping { get; private set; }

        protected override void OnMessage(MessageEventArgs e)
        {
            if (reading && PressurePointReceived != null)
                PressurePointReceived(this, new PressurePoint(Now, SensorMapping.Values.Select(c => c.Name).ToList(), Values(e)));
        }

        public void StartReadTimer()
        {
            reading = true;
        }

        public void StopReadTimer()
        {
            reading = false;
        }
    }

    /// <summary>
    /// A pressure board without hardware: while its read timer runs it delivers a point of
    /// ambient (0) pressures every 100 ms.
    /// </summary>
    public class SimulatedPressureBoard : SimulatedSensorBoard, IPressureBoard
    {
        public SimulatedPressureBoard()
        {
            SensorMapping = ChannelNames("P", 8).Select((n, i) => new { n, i }).ToDictionary(x => x.i, x => new PressureSensorChannel() { Name = x.n });
        }

        public event EventHandler<PressurePoint> PressurePointReceived;

        public Dictionary<int, PressureSensorChannel> SensorMapping { get; private set; }

        protected override void OnTick()
        {
            if (PressurePointReceived != null)
                PressurePointReceived(this, new PressurePoint(Now, SensorMapping.Values.Select(c => c.Name).ToList(), new double[SensorMapping.Count]));
        }

        public void StartReadTimer()
        {
            StartTimer();
        }

        public void StopReadTimer()
        {
            StopTimer();
        }
    }

    /// <summary>
    /// A sensor board without hardware: always connected, open at once, and while its timer
    /// runs OnTick is called every 100 ms.
    /// </summary>
    public abstract class SimulatedSensorBoard : SensorBoard
    {
        Timer timer;

        public bool IsOpen { get; private set; }

        public bool IsBoardConnected()
        {
            return true;
        }

        public void Open()
        {
            IsOpen = true;
        }

        public void Close()
        {
            StopTimer();
            IsOpen = false;
        }

        protected abstract void OnTick();

        protected void StartTimer()
        {
            StopTimer();
            timer = new Timer(delegate { OnTick(); }, null, 0, 100);
        }

        protected void StopTimer()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }
    }

    /// <summary>
    /// A sensor board on an FTDI USB link: every message it sends carries the channel values in
    /// channel order. Open throws when the board is not connected.
    /// </summary>
    public abstract class FtdiSensorBoard : SensorBoard
    {
        readonly string deviceFilter;
        readonly FTDIMessageInterface link;
        SyncCommandMessageHandler handler;

        protected FtdiSensorBoard(string deviceFilter)
        {
            this.deviceFilter = deviceFilter;
            link = new FTDIMessageInterface(deviceFilter);
        }

        /// <summary>
        /// A message the board sent.
        /// </summary>
        protected abstract void OnMessage(MessageEventArgs e);

        /// <summary>
        /// The channel values a message carries.
        /// </summary>
        protected static double[] Values(MessageEventArgs e)
        {
            return Enumerable.Range(0, e.Message.Parameters.Count).Select(e.Message.GetDouble).ToArray();
        }

        public bool IsOpen
        {
            get { return link.IsOpen; }
        }

        public bool IsBoardConnected()
        {
            FTD2XX_NET.FTDI ftdi = new FTD2XX_NET.FTDI();
            uint n = 0;
            ftdi.GetNumberOfDevices(ref n);
            if (n == 0)
                return false;
            FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[] list = new FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[n];
            ftdi.GetDeviceList(list);
            return list.Any(d => d != null && (d.Description ?? "").ToUpperInvariant().Contains(deviceFilter.ToUpperInvariant()));
        }

        public void Open()
        {
            SyncCommandMessageHandler opened = new SyncCommandMessageHandler(new List<AsyncMessageInterface>() { link });
            opened.MessageReceived += (s, e) => OnMessage(e);
            try
            {
                link.Open();
            }
            catch
            {
                opened.Dispose();
                throw;
            }
            handler = opened;
        }

        public void Close()
        {
            link.Close();
            if (handler != null)
                handler.Dispose();
            handler = null;
        }
    }
}
