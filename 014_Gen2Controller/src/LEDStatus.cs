namespace Gen2Controller
{
    /// <summary>
    /// LED statuses
    /// </summary>
    public enum LEDStatus
    {
        /// <summary>
        /// Declaration order fixes the values, so Sleep is 0 and Unknown is 4.
        /// </summary>
        Sleep,
        Normal,
        SoftError,
        MajorError,
        Unknown
    }
}
