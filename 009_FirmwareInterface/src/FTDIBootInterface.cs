/*
 * Implements the bootloader transport on an FTDI USB serial chip through the FTD2XX_NET driver.
 * Open selects a device and configures the port, and it must run before any other member because
 * device stays null until then. Boot uses bit-bang mode on two pins to shift out a mode value,
 * then returns the chip to serial operation. Reads skip 0xC0, which the code also writes as a
 * filler or stop byte. Command completion is taken from a pin state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FTD2XX_NET;

namespace FirmwareInterface
{
    public class FTDIBootInterface : BootInterface
    {
        private int speed;
        private string filter;
        /// <summary>
        /// An index into the list of matching devices built in Open, not into all connected
        /// devices.
        /// </summary>
        private int deviceNumber;
        private FTDI device;
        public FTDI Device
        {
            get
            {
                return device;
            }
        }
        /// <summary>
        /// Scratch buffers shared by every read and write, so calls on one instance must not
        /// overlap.
        /// </summary>
        private byte[] readBuffer = new byte[512];
        private byte[] writeBuffer = new byte[512];

        public FTDIBootInterface(int deviceNumber, int speed, string filter)
        {
            this.speed = speed;
            this.filter = filter;
            this.deviceNumber = deviceNumber;
        }

        public bool IsOpen
        {
            get
            {
                return device != null && device.IsOpen;
            }
        }

        public override void SetReadTimeout(int timeout)
        {
            // Applies the same value, in milliseconds, to both the read and the write timeout.
            device.SetTimeouts((uint)timeout, (uint)timeout);
        }

        public override void Open()
        {
            base.Open();
            uint n = 0;
            FTDI.FT_STATUS status = FTDI.FT_STATUS.FT_OK;

            device = new FTDI();

            // Determine the number of FTDI devices connected to the machine
            status = device.GetNumberOfDevices(ref n);
            if (status != FTDI.FT_STATUS.FT_OK || n <= 0)
            {
                throw new Exception("Failed to get number of devices (error " + status.ToString() + ")");
            }

            // Get the device information list
            FTDI.FT_DEVICE_INFO_NODE[] deviceList = new FTDI.FT_DEVICE_INFO_NODE[n];
            status = device.GetDeviceList(deviceList);

            // Build list of all devices with the fiven name
            List<string> devices = new List<string>();
            if (status == FTDI.FT_STATUS.FT_OK)
            {
                for (uint i = 0; i < n; i++)
                {
                    // With a filter, only devices whose description contains it, ignoring case,
                    // are kept, and a null or empty filter keeps them all. Serial numbers are
                    // collected because the device is opened by serial number.
                    if (!String.IsNullOrEmpty(filter))
                    {
                        if (deviceList[i].Description.ToUpperInvariant().Contains(filter.ToUpperInvariant()))
                        {
                            devices.Add(deviceList[i].SerialNumber);
                        }
                    }
                    else
                    {
                        devices.Add(deviceList[i].SerialNumber);
                    }
                }
            }
            else
            {
                throw new Exception("Failed to get device list (error " + status.ToString() + ")");
            }

            if (devices.Count == 0)
            {
                throw new Exception("Failed to find any devices (error " + status.ToString() + ")");
            }

            // If deviceNumber is outside the filtered list, the list indexer throws
            // ArgumentOutOfRangeException.
            status = device.OpenBySerialNumber(devices[deviceNumber]);
            if (status != FTDI.FT_STATUS.FT_OK)
            {
                throw new Exception("Failed to open device");
            }
            status = device.SetBaudRate((uint)speed);
            if (status != FTDI.FT_STATUS.FT_OK)
            {
                throw new Exception("Failed to set baud rate");
            }
            // In the driver's constants this means 8 data bits, one stop bit and no parity. Flow
            // control is turned off below.
            status = device.SetDataCharacteristics(8, 0, 0);
            if (status != FTDI.FT_STATUS.FT_OK)
            {
                throw new Exception("Failed to set data characteristics");
            }
            status = device.SetFlowControl(0, 0, 0);
            if (status != FTDI.FT_STATUS.FT_OK)
            {
                throw new Exception("Failed to set flow control");
            }
            // A 500 ms timeout bounds each driver Read, and the retry counts in ReadByte and
            // ReadBytes multiply it.
            status = device.SetTimeouts(500, 500);
            if (status != FTDI.FT_STATUS.FT_OK)
            {
                throw new Exception("Failed to set timeouts");
            }
            // A 1 ms latency timer lets small reads, such as single echoed bytes, return quickly.
            status = device.SetLatency(1);
            if (status != FTDI.FT_STATUS.FT_OK)
            {
                throw new Exception("Failed to set latency");
            }
            status = device.InTransferSize(64);
            if (status != FTDI.FT_STATUS.FT_OK)
            {
                throw new Exception("Failed to set transfer size");
            }
        }

        public override void Close()
        {
            base.Close();
            device.Close();
        }

        public override void Purge()
        {
            // The value 3 combines the receive (1) and transmit (2) purge flags.
            device.Purge(3);
        }

        // mode is represented by 7 bits - five of them specify mode, one specify to use jump to configuration (NOT CURRENTLY USED), last one specify if to use test mode or not
        public override void Boot(int mode)
        {
            // Mode 1 is asynchronous bit-bang with mask 0x0C, which makes bits 2 (0x04) and 3
            // (0x08) outputs. Both are driven high and held there for 300 ms.
            FTDI.FT_STATUS status = device.SetBitMode(0x0C, 1);
            if (status != FTDI.FT_STATUS.FT_OK)
            {
                throw new Exception();
            }

            byte[] w = new byte[1];
            uint writed = 0;
            w[0] = 0x0C;
            status = device.Write(w, 1, ref writed);
            if (status != FTDI.FT_STATUS.FT_OK)
            {
                throw new Exception();
            }

            Thread.Sleep(300);

            {
                byte b;
                // Shifts out the seven low bits of mode, most significant first. Bit 0x04 carries
                // each bit inverted (cleared for a 1), and bit 0x08 is pulsed low then high, with
                // 2 ms per step. For mode 5, the 0x04 line is high for bits 6 to 3, low for bit 2,
                // high for bit 1 and low for bit 0.
                for (int i = 6; i >= 0; i--)
                {
                    b = 0x0C; //0x08 | 0x04

                    if ((mode & (1 << i)) > 0)
                    {
                        b &= 0xFB;
                    }
                    w[0] = b;
                    status = device.Write(w, 1, ref writed);
                    if (status != FTDI.FT_STATUS.FT_OK)
                    {
                        throw new Exception();
                    }
                    Thread.Sleep(2);
                    b &= 0xF7;
                    w[0] = b;
                    status = device.Write(w, 1, ref writed);
                    if (status != FTDI.FT_STATUS.FT_OK)
                    {
                        throw new Exception();
                    }
                    Thread.Sleep(2);
                    b |= 0x08;
                    w[0] = b;
                    status = device.Write(w, 1, ref writed);
                    if (status != FTDI.FT_STATUS.FT_OK)
                    {
                        throw new Exception();
                    }
                    Thread.Sleep(2);
                }
            }

            // Afterwards both outputs are driven low and bit-bang mode is reset with mode 0, so
            // the port acts as a serial line again. Then RTS is cleared.
            Thread.Sleep(200);
            w[0] = 0;
            status = device.Write(w, 1, ref writed);

            status = device.SetBitMode(0, 0);
            if (status != FTDI.FT_STATUS.FT_OK)
            {
                throw new Exception();
            }

            device.SetRTS(false);
        }

        public override void WriteByte(byte c)
        {
            writeBuffer[0] = c;
            uint nBytesWritten = 0;
            device.Write(writeBuffer, 1, ref nBytesWritten);
        }

        /// <summary>
        /// Makes one driver read without checking the count. On a timeout it returns whatever byte
        /// the buffer held before, and AutoBaudLock compares that byte with its probe.
        /// </summary>
        public override byte SimpleReadByte()
        {
            uint nBytesRead = 0;
            device.Read(readBuffer, 1, ref nBytesRead);
            return readBuffer[0];

        }

        /// <summary>
        /// Accepts only a byte whose top two bits are clear, that is a 6-bit value from 0 to 63. If
        /// no data arrives, or a byte other than 0xC0 has those bits set, it sends 0xC0 and tries
        /// again. A received 0xC0 triggers no resend. After 10 attempts, about 5 s with 500 ms
        /// timeouts, it throws TimeoutException.
        /// </summary>
        public override byte ReadByte()
        {
            uint nBytesRead = 0;
            int timeoutRetry = 0;
            do
            {
                readBuffer[0] = 0;
                nBytesRead = 0;
                device.Read(readBuffer, 1, ref nBytesRead);
                if (nBytesRead == 1 && (readBuffer[0] & 0xC0) == 0)
                {
                    return readBuffer[0];
                }
                else if (nBytesRead == 0 || (nBytesRead == 1 && readBuffer[0] != 0xC0))
                {
                    WriteByte(0xC0);
                }
                timeoutRetry++;
            }
            while (timeoutRetry < 10);
            throw new TimeoutException();
        }

        /// <summary>
        /// Collects length bytes over up to 10 driver reads, dropping every 0xC0 and appending the
        /// rest in order. length must fit the 512-byte readBuffer, and WriteWords asks for at most
        /// 48 bytes when Program calls it.
        /// </summary>
        public override byte[] ReadBytes(int length)
        {
            byte[] ret = new byte[length];
            int readed = 0;
            int timeoutRetry = 0;
            uint nBytesRead = 0;
            do
            {
                for (int i = 0; i < length; i++)
                {
                    readBuffer[i] = 0;
                }
                nBytesRead = 0;
                // Each read requests only the bytes still missing and places them at the start of
                // readBuffer.
                device.Read(readBuffer, (uint)(length - readed), ref nBytesRead);
                for (int i = 0; i < nBytesRead; i++)
                {
                    if (readBuffer[i] != 0xC0)
                    {
                        ret[readed] = readBuffer[i];
                        readed++;
                    }
                }
                if (readed >= length)
                {
                    return ret;
                }
                // Send stop command
                WriteByte(0xC0);
                timeoutRetry++;
            }
            while (timeoutRetry < 10);
            throw new TimeoutException();
        }

        /// <summary>
        /// Returns true while bit 0x20 of the current pin state is high. WaitForResponse polls
        /// this.
        /// </summary>
        public override bool HasCommandCompleted()
        {
            byte state = 0;
            device.GetPinStates(ref state);
            return (state & 0x20) > 0;
        }
    }
}
