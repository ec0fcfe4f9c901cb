namespace Gen2Instrument
{
    /// <summary>
    /// A set of chip inlets that are controlled indirectly by an isolation valve on the instrument.
    /// </summary>
    public class ChipInletIsolationGroup : ChipInletGroup
    {
        /// <summary>
        /// Get or set the parent isolation valve of the inlets in the group.
        /// </summary>
        public IsolationValve ParentIsolationValve
        {
            // Null until assigned. This is the only link from the group to the isolation valve.
            get { return parentIsolationValve; }
            set { parentIsolationValve = value; }
        }

        private IsolationValve parentIsolationValve;
    }
}
