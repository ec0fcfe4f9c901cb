using System;

using Gen2Data;
using Gen2Instrument;
using Gen2Core;

namespace Gen2Controller
{
    /// <summary>
    /// Used to notify the driver about events it needs to know about
    /// </summary>
    public class ScriptModuleEventArgs : ModuleEventArgs
    {
        /// <summary>
        /// Specifies which event occoured
        /// </summary>
        public ScriptModuleEvents Type
        { get; set; }
    }

    /// <summary>
    /// For all script driver operations
    /// </summary>
    public class ScriptException : Exception
    { }

    /// <summary>
    /// Used to indicate a script was aborted
    /// </summary>
    public class ScriptAbortException : ScriptException
    { }

    /// <summary>
    /// Used to indicate the script attempted to execute a blocked function
    /// </summary>
    public class ScriptInvalidCallException : ScriptException
    { }

    /// <summary>
    /// Used to indicate a script was started that didn't have a Main function
    /// </summary>
    public class ScriptMissingMainFunctionException : ScriptException
    { }

    /// <summary>
    /// Used to indicate a script was started that did't have an info function
    /// </summary>
    public class ScriptMissingInfoFunctionException : ScriptException
    { }

    /// <summary>
    /// Used to handle exceptions encountered when starting a script
    /// </summary>
    public class ScriptMissingRequiredFileException : Exception
    {
        /// <summary>
        /// Derives from Exception rather than ScriptException, so a handler that catches
        /// ScriptException does not catch this one. The message goes unchanged to the base
        /// Exception.
        /// </summary>
        public ScriptMissingRequiredFileException(string msg)
            : base(msg) { }
    }

    /// <summary>
    /// Used to associate script delayes in real minutes with slider ticks
    /// </summary>
    public class ScriptDelayRecord
    {
        public TimeSpan Period;

        public double SliderValue;

        /// <summary>
        /// A new record pairs a zero delay with slider position zero. Both fields are public and
        /// mutable, so the pairing holds only as long as callers update them together.
        /// </summary>
        public ScriptDelayRecord()
        {
            Period = TimeSpan.Zero;
            SliderValue = 0.0;
        }
    }
}
