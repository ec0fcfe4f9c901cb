/*
 * Defines the specific LoaderException types thrown by loader hooks, each passing a fixed numeric
 * code and a message to the base. Because they all derive from LoaderException, the module
 * wrappers report them as LoadError with the Unknown state instead of MajorError.
 */
using System;
using FirmwareInterface;

namespace Gen2Instrument
{
    public class InterfacePlateMissingException : LoaderException
    {
        public InterfacePlateMissingException()
            : base(50, "No interface plate could be detected and there is no interface plate already inside the system")
        {
        }
    }

    public class InterfacePlateIncorrectPlacementException : LoaderException
    {
        public InterfacePlateIncorrectPlacementException()
            : base(51, "The interface plate is not properly placed in the shuttle")
        {
        }
    }

    public class CarrierOrientationLoadException : LoaderException
    {
        public CarrierOrientationLoadException()
            : base(46, "The carrier is in the wrong orientation")
        {
        }
    }

    public class CarrierVacuumLoadException : LoaderException
    {
        public CarrierVacuumLoadException()
            : base(47, "Insufficient vacuum")
        {
        }
    }

    public class CarrierPresenceLoadException : LoaderException
    {
        public CarrierPresenceLoadException()
            : base(48, "The carrier was not detected")
        {
        }
    }

    public class MissingBarcodeLoadException : LoaderException
    {
        public MissingBarcodeLoadException()
            : base(49, "The barcode could not be scanned")
        {
        }
    }

    public class NotSupportedBarcodeLoadException : LoaderException
    {
        /// <summary>
        /// Both values are inserted into the message as they are. For example, "X1" and "C1" give
        /// "Barcode X1 is not supported with C1 interface plate".
        /// </summary>
        public NotSupportedBarcodeLoadException(string barcode, string ipstr)
            : base(54, String.Format("Barcode {0} is not supported with {1} interface plate", barcode, ipstr))
        {
        }
    }

    public class HeaterOverTemperatureException : LoaderException
    {
        /// <summary>
        /// The status byte is written as two lowercase hex digits, so a status of 10 appears as
        /// 0x0a. The temperature exceptions below use the same format.
        /// </summary>
        public HeaterOverTemperatureException(byte sts) : base(50, String.Format("Heater is over temperature.Status=0x{0:x2}", sts)) { }
    }

    public class TECOverTemperatureException : LoaderException
    {
        public TECOverTemperatureException(byte sts) : base(51, String.Format("TEC is over temperature,Status=0x{0:x2}", sts)) { }
    }

    public class HeaterNTCNotPresentException : LoaderException
    {
        public HeaterNTCNotPresentException(byte sts) : base(52, String.Format("Heater NTC thermistor is not present. Status=0x{0:x2}", sts)) { }
    }

    public class TECNTCNotPresentException : LoaderException
    {
        public TECNTCNotPresentException(byte sts) : base(53, String.Format("TEC NTC thermistor is not present.Status=0x{0:x2}", sts)) { }
    }
}
