namespace Gen2Controller
{
    /// <summary>
    /// Full screen size constants
    /// </summary>
    public enum FullScreenSize
    {
        /// <summary>
        /// Screen size for 16:9 screens
        /// </summary>
        Screen169 = 600,

        /// <summary>
        /// Screen size for 4:3 screens
        /// </summary>
        Screen43 = 768,
    }
}
