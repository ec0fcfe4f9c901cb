namespace Gen2Instrument
{
    /// <summary>
    /// Groups inlets that receive pressure from a single regulator. The regulator stays null until
    /// it is assigned.
    /// </summary>
    public class ChipInletPressureGroup : ChipInletGroup
    {
        /// <summary>
        /// Get or set the pressure source that will supply pressure to the inlets in this group.
        /// </summary>
        public PressureRegulator ParentRegulator
        {
            get { return parentRegulator; }
            set { parentRegulator = value; }
        }

        private PressureRegulator parentRegulator;
    }
}
