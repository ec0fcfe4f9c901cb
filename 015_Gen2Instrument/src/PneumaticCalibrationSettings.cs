/*
 * Stores regulator calibration data as four arrays of set and measured values for low and high
 * regulators. Array lengths and pairing are left to callers.
 */
using System;
using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Security.Cryptography;

namespace Gen2Instrument
{
    [Serializable()]
    public class PneumaticCalibrationSettings
    {
        public double[] LowRegulatorSetValues { get; set; }
        public double[] HighRegulatorSetValues { get; set; }
        public double[] LowRegulatorActualValues { get; set; }
        public double[] HighRegulatorActualValues { get; set; }
    }
}
