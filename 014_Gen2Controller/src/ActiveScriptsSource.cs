using System.Linq;

namespace Gen2Controller
{
    /// <summary>
    /// The source from which current scripts are loaded
    /// </summary>
    public enum ActiveScriptsSource
    {
        /// <summary>
        /// From the internal loaded scripts
        /// </summary>
        Internal,

        /// <summary>
        /// From the loaded project file
        /// </summary>
        External,

        /// <summary>
        /// From the internal script - because the project file is invalid
        /// </summary>
        InternalWithInvalidExternal,

        /// <summary>
        /// From unknown
        /// </summary>
        Unknown,
    }
}
