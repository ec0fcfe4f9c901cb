using System.Linq;

namespace Gen2Instrument
{
    /// <summary>
    /// Groups inlets tied to one carrier accumulator. The accumulator is null until it is assigned.
    /// </summary>
    public class ChipInletAccumulatorGroup : ChipInletGroup
    {
        /// <summary>
        /// Get or set the accumulator that the valves on this chip will have pressure added to from outside, if available.
        /// </summary>
        public CarrierAccumulator ParentAccumulator
        {
            get { return parentAccumulator; }
            set { parentAccumulator = value; }
        }

        private CarrierAccumulator parentAccumulator;
    }
}
