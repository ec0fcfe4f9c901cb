// Stand-in for FTD2XX_NET.FTDI, the .NET wrapper of the FTDI D2XX USB driver. Only the members
// the project calls. No FTDI device is ever present: the device count is 0, the device list is
// empty, and every call on a device answers FT_DEVICE_NOT_OPENED.
namespace FTD2XX_NET
{
    /// <summary>
    /// No D2XX driver is loaded or called: IsOpen is always false, and GetDeviceList leaves the
    /// array it is given as it was, where the wrapper fills one node per attached device.
    /// </summary>
    public class FTDI
    {
        public enum FT_STATUS
        {
            FT_OK = 0,
            FT_DEVICE_NOT_FOUND = 2,
            FT_DEVICE_NOT_OPENED = 3,
        }

        public class FT_DEVICE_INFO_NODE
        {
            public string SerialNumber;
            public string Description;
        }

        public bool IsOpen
        {
            get { return false; }
        }

        public FT_STATUS GetNumberOfDevices(ref uint devcount)
        {
            devcount = 0;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist)
        {
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS OpenBySerialNumber(string serialnumber)
        {
            return FT_STATUS.FT_DEVICE_NOT_FOUND;
        }

        public FT_STATUS Rescan()
        {
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Close()
        {
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS SetBaudRate(uint BaudRate)
        {
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS SetDataCharacteristics(byte DataBits, byte StopBits, byte Parity)
        {
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS SetFlowControl(ushort FlowControl, byte Xon, byte Xoff)
        {
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS SetTimeouts(uint ReadTimeout, uint WriteTimeout)
        {
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS SetLatency(byte Latency)
        {
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS InTransferSize(uint InTransferSize)
        {
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS Purge(uint purgemask)
        {
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS SetBitMode(byte Mask, byte BitMode)
        {
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS SetRTS(bool Enable)
        {
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS GetPinStates(ref byte BitMode)
        {
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS Write(byte[] dataBuffer, uint numBytesToWrite, ref uint numBytesWritten)
        {
            numBytesWritten = 0;
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead)
        {
            numBytesRead = 0;
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }
    }
}
