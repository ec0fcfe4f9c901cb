/*
 * Serializable holder of four regulator pressure arrays: set and actual values for high and low
 * pressure.
 */
using System;

namespace FirmwareInterface
{
    [Serializable]
    public class GranicusBoardSettings
    {
        public double[] RegulatorSetHighPressures { get; set; }

        public double[] RegulatorActualHighPressures { get; set; }

        public double[] RegulatorSetLowPressures { get; set; }

        public double[] RegulatorActualLowPressures { get; set; }
    }
}
