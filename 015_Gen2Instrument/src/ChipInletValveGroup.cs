namespace Gen2Instrument
{
    /// <summary>
    /// A set of chip inlets that are controlled indirectly by a valve on the instrument.
    /// </summary>
    public class ChipInletValveGroup : ChipInletGroup
    {
        /// <summary>
        /// Get or set the parent valve of the inlets in the group.
        /// </summary>
        public ThreeWayValve ParentValve
        {
            // Unset until assigned, so code walking the groups must allow for a null valve.
            get { return parentValve; }
            set { parentValve = value; }
        }

        private ThreeWayValve parentValve;
    }
}
