using System;

namespace FirmwareInterface
{
    /// <summary>
    /// Errors of the board links.
    /// </summary>
    public enum HardwareDeviceError
    {
        /// <summary>The echo came back different from what was sent.</summary>
        DeviceIncorrectCRC = 1,
        /// <summary>No board of the kind asked for is connected.</summary>
        DeviceNotFound = 2
    }

    /// <summary>
    /// Error codes the board reports back.
    /// </summary>
    public static class Errors
    {
        public const int SHUTTLE_TEMPERATURE_CALIBRATION_SAVE_FAILURE = 10;
        public const int SHUTTLE_TEMPERATURE_CALIBRATION_LOAD_FAILURE = 11;
    }

    public class HardwareDeviceException : Exception
    {
        public HardwareDeviceException(int errorCode)
            : base(string.Format("Hardware device error {0}", errorCode))
        {
            ErrorCode = errorCode;
        }

        public HardwareDeviceException(HardwareDeviceError error)
            : base(string.Format("Hardware device error: {0}", error))
        {
            ErrorCode = (int)error;
        }

        public int ErrorCode { get; private set; }
    }
}
