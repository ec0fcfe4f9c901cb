/*
 * Exception types for hex parsing and bootloader failures. All boot errors derive from
 * BootInterfaceException, so callers can catch them in one place.
 */
using System;

namespace FirmwareInterface
{
    public class HexParserException : Exception
    {
    }

    // baseException
    public class BootInterfaceException : Exception
    {
    }

    public class BootInterfaceCommandException : BootInterfaceException
    {
        public BootInterface.BootCommandResponse Response { get; set; }
        public int ErrorCode { get; set; }

        /// <summary>
        /// Keeps the mapped response together with the device's raw detail byte for the caller.
        /// </summary>
        public BootInterfaceCommandException(BootInterface.BootCommandResponse response, int errorCode)
        {
            Response = response;
            ErrorCode = errorCode;
        }
    }

    public class TimeoutBootInterfaceException : BootInterfaceException
    {
    }

    public class UnexceptedResponseException : BootInterfaceException
    {
    }

    public class AutoBaudLockException : BootInterfaceException
    {
    }
}
