/*
 * Thermocycler module with an empty boot hook that carries a TimeSpeed value for its callers to
 * read and set.
 */
namespace Gen2Instrument
{
    public class Gen2VariableSpeedThermocyclerModule : Gen2ThermocyclerModuleBase
    {
        double timeSpeed;
        public double TimeSpeed
        {
            get { return timeSpeed; }
            set { timeSpeed = value; }
        }
        public override void TryBoot(BootModuleActivity activity)
        {
        }
    }
}
