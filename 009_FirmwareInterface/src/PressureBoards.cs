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
    /// The pressure sensor board (rev 2.5) on an FTDI USB link: every message it sends carries the
    /// channel pressures in channel order. Open throws when the board is not connected.
    /// </summary>
    public class PressureSensorBoardV25 : SensorBoard, IPressureBoard
    {
        const string DeviceFilter = "Pressure";
        readonly FTDIMessageInterface link = new FTDIMessageInterface(DeviceFilter);
        SyncCommandMessageHandler handler;
        volatile bool reading;

        public PressureSensorBoardV25()
        {
            SensorMapping = ChannelNames("P", 8).Select((n, i) => new { n, i }).ToDictionary(x => x.i, x => new PressureSensorChannel() { Name = x.n });
        }

        public event EventHandler<PressurePoint> PressurePointReceived;

        public Dictionary<int, PressureSensorChannel> SensorMapping { get; private set; }

        public bool IsOpen
        {
            get { return link.IsOpen; }
        }

        public bool IsBoardConnected()
        {
            return BoardLink.IsConnected(DeviceFilter);
        }

        public void Open()
        {
            handler = BoardLink.Open(link, (s, e) =>
            {
                if (reading && PressurePointReceived != null)
                    PressurePointReceived(this, new PressurePoint(Now, SensorMapping.Values.Select(c => c.Name).ToList(), Enumerable.Range(0, e.Message.Parameters.Count).Select(e.Message.GetDouble).ToArray()));
            });
        }

        public void Close()
        {
            BoardLink.Close(link, handler);
            handler = null;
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
    public class SimulatedPressureBoard : SensorBoard, IPressureBoard
    {
        Timer timer;

        public SimulatedPressureBoard()
        {
            SensorMapping = ChannelNames("P", 8).Select((n, i) => new { n, i }).ToDictionary(x => x.i, x => new PressureSensorChannel() { Name = x.n });
        }

        public event EventHandler<PressurePoint> PressurePointReceived;

        public Dictionary<int, PressureSensorChannel> SensorMapping { get; private set; }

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
            StopReadTimer();
            IsOpen = false;
        }

        public void StartReadTimer()
        {
            StopReadTimer();
            timer = new Timer(delegate
            {
                if (PressurePointReceived != null)
                    PressurePointReceived(this, new PressurePoint(Now, SensorMapping.Values.Select(c => c.Name).ToList(), new double[SensorMapping.Count]));
            }, null, 0, 100);
        }

        public void StopReadTimer()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }
    }

    /// <summary>
    /// Opening and closing a board's FTDI link with a handler for the messages it sends.
    /// </summary>
    static class BoardLink
    {
        public static bool IsConnected(string filter)
        {
            FTD2XX_NET.FTDI ftdi = new FTD2XX_NET.FTDI();
            uint n = 0;
            ftdi.GetNumberOfDevices(ref n);
            if (n == 0)
                return false;
            FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[] list = new FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[n];
            ftdi.GetDeviceList(list);
            return list.Any(d => d != null && (d.Description ?? "").ToUpperInvariant().Contains(filter.ToUpperInvariant()));
        }

        public static SyncCommandMessageHandler Open(FTDIMessageInterface link, MessageReceivedEventHandler received)
        {
            SyncCommandMessageHandler handler = new SyncCommandMessageHandler(new List<AsyncMessageInterface>() { link });
            handler.MessageReceived += received;
            try
            {
                link.Open();
            }
            catch
            {
                handler.Dispose();
                throw;
            }
            return handler;
        }

        public static void Close(FTDIMessageInterface link, SyncCommandMessageHandler handler)
        {
            link.Close();
            if (handler != null)
                handler.Dispose();
        }
    }
}
