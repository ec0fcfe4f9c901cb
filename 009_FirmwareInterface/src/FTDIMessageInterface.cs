using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using FTD2XX_NET;

namespace FirmwareInterface
{
    /// <summary>
    /// A message link over an FTDI USB serial device: the deviceIndex-th device whose description
    /// contains the filter text, at the given baud rate. Each message is one line of its wire form
    /// (see Message). Open throws a HardwareDeviceException when no such device is present.
    /// </summary>
    public class FTDIMessageInterface : AsyncMessageInterface
    {
        readonly int deviceIndex;
        readonly int speed;
        readonly string filter;
        FTDI device;
        Thread worker;
        volatile bool running;

        public FTDIMessageInterface(string filter)
            : this(0, 115200, filter)
        {
        }

        public FTDIMessageInterface(int deviceIndex, int speed, string filter)
        {
            this.deviceIndex = deviceIndex;
            this.speed = speed;
            this.filter = filter;
        }

        public override bool IsOpen
        {
            get { return running; }
        }

        /// <summary>
        /// Has the driver look again for devices on the bus.
        /// </summary>
        public static void ResetUSB()
        {
            new FTDI().Rescan();
        }

        public override void Open()
        {
            FTDI ftdi = new FTDI();
            uint n = 0;
            ftdi.GetNumberOfDevices(ref n);
            List<string> serials = new List<string>();
            if (n > 0)
            {
                FTDI.FT_DEVICE_INFO_NODE[] list = new FTDI.FT_DEVICE_INFO_NODE[n];
                ftdi.GetDeviceList(list);
                foreach (FTDI.FT_DEVICE_INFO_NODE node in list)
                {
                    if (node != null && (node.Description ?? "").ToUpperInvariant().Contains(filter.ToUpperInvariant()))
                        serials.Add(node.SerialNumber);
                }
            }
            if (serials.Count <= deviceIndex)
                throw new HardwareDeviceException(HardwareDeviceError.DeviceNotFound);

            if (ftdi.OpenBySerialNumber(serials[deviceIndex]) != FTDI.FT_STATUS.FT_OK
                || ftdi.SetBaudRate((uint)speed) != FTDI.FT_STATUS.FT_OK
                || ftdi.SetTimeouts(50, 500) != FTDI.FT_STATUS.FT_OK)
                throw new HardwareDeviceException(HardwareDeviceError.DeviceNotFound);

            device = ftdi;
            ClearQueues();
            running = true;
            worker = new Thread(Run) { IsBackground = true };
            worker.Start();
        }

        public override void Close()
        {
            if (!running)
                return;
            running = false;
            txEvent.Set();
            worker.Join();
            device.Close();
            device = null;
        }

        /// <summary>
        /// Sends a command at once.
        /// </summary>
        public override void Send(Message message)
        {
            string line = message.ToString();
            byte[] bytes = Encoding.ASCII.GetBytes(line + "\r\n");
            uint written = 0;
            device.Write(bytes, (uint)bytes.Length, ref written);
            OnTrafficOut(line);
        }

        /// <summary>
        /// Pulses the board's reset line (RTS) for mode milliseconds.
        /// </summary>
        public override void Reset(int mode)
        {
            device.SetRTS(true);
            Thread.Sleep(mode);
            device.SetRTS(false);
        }

        /// <summary>
        /// Sends what is queued and turns each received line into a received message.
        /// </summary>
        void Run()
        {
            StringBuilder line = new StringBuilder();
            byte[] buffer = new byte[256];
            while (running)
            {
                Message message;
                while ((message = TryDequeue()) != null)
                    Send(message);

                uint read = 0;
                device.Read(buffer, (uint)buffer.Length, ref read);
                for (int i = 0; i < read; i++)
                {
                    char c = (char)buffer[i];
                    if (c == '\n' || c == '\r')
                    {
                        if (line.Length > 0)
                        {
                            OnTrafficIn(line.ToString());
                            Receive(Message.Parse(line.ToString()));
                            line.Clear();
                        }
                    }
                    else
                    {
                        line.Append(c);
                    }
                }
                if (read == 0)
                    txEvent.WaitOne(10);
            }
        }
    }
}
