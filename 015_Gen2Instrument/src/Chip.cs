using System;
using System.Collections.Generic;

namespace Gen2Instrument
{
    /// <summary>
    /// The base for all pneumatic chips.
    /// </summary>
    public class Chip
    {
        /// <summary>
        /// Get the internal name of the chip.
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Get or set the display name of the chip.
        /// </summary>
        public string DisplayName
        {
            // Falls back to the internal name when no display name is set or it is empty, so
            // callers always get the name when nothing else is set.
            get
            {
                if (String.IsNullOrEmpty(displayName))
                {
                    return name;
                }
                else
                {
                    return displayName;
                }
            }
            set
            {
                displayName = value;
            }
        }

        /// <summary>
        /// Get the name of the carrier that the chip plugs into.
        /// </summary>
        public string CarrierName
        {
            get
            {
                return carrierName;
            }
        }

        /// <summary>
        /// The chip's inlet devices.
        /// </summary>
        public List<ChipInlet> Inlets
        {
            get { return inlets; }
        }

        /// <summary>
        /// The groups of inlets on this chip.
        /// </summary>
        public List<ChipInletGroup> Groups
        {
            get { return groups; }
        }

        /// <summary>
        /// This also records the carrier name, which has no other setter. Passing null for either
        /// argument clears that value, and DisplayName then falls back to Name.
        /// </summary>
        public void SetDisplayName(string name, string carrier)
        {
            displayName = name;
            carrierName = carrier;
        }

        protected string name;
        protected string displayName;
        protected string carrierName;

        /// <summary>
        /// Both lists are created here and the getters return the live lists, so derived chips and
        /// callers add inlets and groups directly.
        /// </summary>
        protected List<ChipInlet> inlets = new List<ChipInlet>();
        protected List<ChipInletGroup> groups = new List<ChipInletGroup>();
    }
}
