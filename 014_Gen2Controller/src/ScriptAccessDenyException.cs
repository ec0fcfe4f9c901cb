using System;

namespace Gen2Controller
{
    /// <summary>
    /// This exception is thrown to notify the Script Access denied event.
    /// </summary>
    public class ScriptAccessDenyException : Exception
    {
        /// <summary>
        /// Creates the exception.
        /// </summary>
        public ScriptAccessDenyException()
            : base("Script access is not allowed")
        {
        }
    }
}
