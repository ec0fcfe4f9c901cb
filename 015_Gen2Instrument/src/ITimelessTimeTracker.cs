/*
 * Exposes elapsed time together with a method that advances it by a given amount.
 */
using System;

namespace Gen2Instrument
{
    public interface ITimelessTimeTracker
    {
         TimeSpan ElapsedTime { get; }

        void IncrementTime(TimeSpan amount);
    }
}
