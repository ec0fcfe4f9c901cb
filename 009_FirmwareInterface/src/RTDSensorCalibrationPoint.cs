/*
 * Pairs one temperature with its measured values. AllValues formats those values as a single
 * string for display.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace FirmwareInterface
{
    [Serializable]
    public class RTDSensorCalibrationPoint
    {
        public double Temperature
        {
            get;
            set;
        }
        public double[] Values
        {
            get;
            set;
        }

        public string AllValues
        {
            get
            {
                // Each value gets a leading space and two decimals in the current culture, so
                // {1.5, 2} gives " 1.50 2.00".
                return Values.Aggregate("", (s, next) => s += String.Format(" {0:F2}", next));
            }
        }
    }
}
