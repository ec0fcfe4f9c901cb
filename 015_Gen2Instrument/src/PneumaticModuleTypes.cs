using System;
using System.Collections.Generic;

namespace Gen2Instrument
{
    public class PneumaticModuleEventArgs : ModuleEventArgs
    {
        public PneumaticModuleEvents Type { get; set; }
    }

    /// <summary>
    /// Codes logged with the pneumatic module's errors.
    /// </summary>
    public enum ErrorCode
    {
        BootPneumaticsError = 60,
        ShutdownPneumaticsError = 61,
        IdlePneumaticsError = 62,
        InstallInterfacePlateError = 63,
        CompressorTimeout = 64,
        ExternalAirPressureOutOfRange = 65
    }

    /// <summary>
    /// The compressor ran for 90 seconds without a break.
    /// </summary>
    public class CompressorTimeoutException : Exception
    {
        public CompressorTimeoutException()
            : base("Compressor timeout")
        {
        }
    }

    /// <summary>
    /// Without a pump, the external air supply is outside 75 to 95 psi.
    /// </summary>
    public class ExternalAirPressureOutOfRangeException : Exception
    {
        public ExternalAirPressureOutOfRangeException()
            : base("External air pressure out of range")
        {
        }
    }

    /// <summary>
    /// Board regulator indexes outside the pneumatic block: 0 is the positive clamp.
    /// </summary>
    public static class RegulatorRotaryValveSource
    {
        public const int PositiveClamp = 0;
    }

    /// <summary>
    /// One pumped valve: its pulse period and the start and end of the open phase within it
    /// (ms), and how many cycles to run (0 without end).
    /// </summary>
    public class PumpStateElement
    {
        public string Name { get; set; }
        public ThreeWayValve Valve { get; set; }
        public int Period { get; set; }
        public int Start { get; set; }
        public int End { get; set; }
        public int MaxCycles { get; set; }
    }

    /// <summary>
    /// The valves to pump together, by name.
    /// </summary>
    public class PumpState
    {
        public Dictionary<string, PumpStateElement> elements = new Dictionary<string, PumpStateElement>();

        public void Append(string name, int period, int start, int end, int maxCycles)
        {
            elements.Add(name, new PumpStateElement() { Name = name, Period = period, Start = start, End = end, MaxCycles = maxCycles });
        }
    }
}
