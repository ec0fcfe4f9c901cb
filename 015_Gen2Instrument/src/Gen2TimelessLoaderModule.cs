namespace Gen2Instrument
{
    /// <summary>
    /// Loader with no hardware; every operation returns at once.
    /// </summary>
    public class Gen2TimelessLoaderModule : Gen2LoaderModuleBase
    {
        /// <summary>
        /// Construct a new Gen2TimelessLoaderModule and initialize it.
        /// </summary>
        public Gen2TimelessLoaderModule()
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
