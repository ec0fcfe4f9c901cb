using System.Collections.Generic;

namespace Gen2Instrument
{
    /// <summary>
    /// Base for a named set of chip inlets. Subclasses attach the instrument part that drives the
    /// set: a regulator, valve, isolation valve or accumulator.
    /// </summary>
    public class ChipInletGroup
    {
        /// <summary>
        /// Get or set the name of the inlet group.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Get the list of inlets in the group.
        /// </summary>
        public List<ChipInlet> Inlets
        {
            // The live list is returned, so members are added through this property. It is never
            // null.
            get { return inlets; }
        }

        private string name;
        private List<ChipInlet> inlets = new List<ChipInlet>();
    }
}
