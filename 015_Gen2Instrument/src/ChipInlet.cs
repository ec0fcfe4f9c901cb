/*
 * Defines a pneumatic input for chip inlets that holds a settable functional name and, when asked
 * for a state, creates a chip-inlet state with no members of its own.
 */
namespace Gen2Instrument
{
    public class ChipInletState : PneumaticInputState
    {
    }

    /// <summary>
    /// A device representing a generic chip inlet.
    /// </summary>
    public class ChipInlet : PneumaticInput
    {
        public string FunctionalName
        {
            get { return functionalName; }
            set { functionalName = value; }
        }

        public override PneumaticDeviceState CreateState()
        {
            return new ChipInletState();
        }

        private string functionalName;
    }
}
