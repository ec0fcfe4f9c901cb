/*
 * Plain mutable container of seven double readings, held in public fields with no logic.
 */
namespace FirmwareInterface
{
    public class HumidificatorStatus
    {
        public double BubblerTemp;
        public double InputBoxTemp;
        public double GlassTemp;
        public double RH;
        public double BoxTemp;
        public double TargetBoxTemp;
        public double OutsideBoxTemp;
    }
}
