/*
 * Defines carrier wells and reservoirs as pneumatic inputs; reservoirs reuse the well's state type
 * and behaviour unchanged.
 */
namespace Gen2Instrument
{
    public class CarrierWell : PneumaticInput
    {
        public override PneumaticDeviceState CreateState()
        {
            return new CarrierWellState();
        }
    }

    public class CarrierReservoir : CarrierWell
    {
    }

    public class CarrierWellState : PneumaticInputState
    {
    }

}
