/*
 * Gives carrier outputs their own state type while keeping the inherited pass-through simulation.
 */
namespace Gen2Instrument
{
    public class CarrierOutput : PneumaticOutput
    {
        public override PneumaticDeviceState CreateState()
        {
            return new CarrierOutputState();
        }
    }

    public class CarrierOutputState : PneumaticOutputState
    {
    }
}
