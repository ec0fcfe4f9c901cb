using Gen2Core;

namespace Gen2Instrument
{
    /// <summary>
    /// Loader with no hardware. TimeSpeed is stored but not used by any of the operations shown.
    /// </summary>
    public class Gen2VariableSpeedLoaderModule : Gen2LoaderModuleBase
    {
        #region Fields

        /// <summary>
        /// Get/Set time speed.
        /// </summary>
        private double timeSpeed;
        /// <summary>
        /// Any value is accepted; no range check is made.
        /// </summary>
        public double TimeSpeed { get { return timeSpeed; } set { timeSpeed = value; } }

        #endregion

        /// <summary>
        /// Construct a new Gen2VariableSpeedLoaderModule and initialize it.
        /// </summary>
        public Gen2VariableSpeedLoaderModule()
        {
            // Empty function.
        }

        /// <summary>
        /// Power-up the loader.
        /// </summary>
        public override void Boot( BootModuleActivity activity )
        {
            // Empty function.
        }

        /// <summary>
        /// Load the chip.
        /// </summary>
        /// <param name="skipVacuum">skip Vacuum</param>
        /// <param name="skipOrientation">skip Orientation</param>
        public override void Load(bool skipVacuum = false, bool skipOrientation = false,
            bool skipInterface = false, bool keepDoorOpen = false)
        {
            // Empty function.
        }

        /// <summary>
        /// Eject the loaded cartridge if any.
        /// </summary>
        public override void Eject(bool withInterfacePlate = true)
        {
            // Empty function.
        }

    }
}
