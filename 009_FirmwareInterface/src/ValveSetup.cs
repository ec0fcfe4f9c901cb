/*
 * A plain value type grouping a valve index with its period, start, stop and cycle-limit settings.
 * MaxCycles is 0 unless the constructor is given a value.
 */
using System;
using System.Xml.Serialization;

namespace FirmwareInterface
{
    public struct ValveSetup
    {
        public int Index;
        public int Period;
        public int Start;
        public int Stop;
        public int MaxCycles;

        public ValveSetup(int index, int period, int start, int stop, int maxcycles = 0)
        {
            Index = index;
            Period = period;
            Start = start;
            Stop = stop;
            MaxCycles = maxcycles;
        }
    }
}
