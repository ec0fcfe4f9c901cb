/*
 * Holds one pressure state as a value (its type, pressure, period, start and end) and compares two
 * states field by field.
 */
using System;

namespace Gen2Instrument
{
    public struct PressureState
    {
        public PressureStateTypes Type;
        public double Pressure;
        public double Period;
        public double Start;
        public double End;

        public static bool operator ==(PressureState left,PressureState right)
        {
            return left.Type == right.Type && left.Pressure == right.Pressure &&
                left.Period == right.Period && left.Start == right.Start &&
                left.End == right.End;
        }

        public static bool operator !=(PressureState left, PressureState right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            // Only a boxed PressureState can match; it is unboxed and compared through ==.
            return obj is PressureState && (PressureState)obj == this;
        }

        public override int GetHashCode()
        {
            // Weighted sum truncated to int, e.g. Pressure 1.5, Start 2, Type 0, Period 3, End 4
            // gives 15000 + 200 + 0 + 30 + 4 = 15234.
            return (int)(Pressure * 10000 + Start * 100 + (int)Type + Period * 10 + End);
        }
    }
}
