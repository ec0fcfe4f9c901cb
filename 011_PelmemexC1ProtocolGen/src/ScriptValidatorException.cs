/*
 * An exception type carrying a message, optionally wrapping the exception that caused it.
 */
using System;

namespace Pelmemex.C1.ProtocolGen
{
    public class ScriptValidatorException : Exception
    {
        public ScriptValidatorException(string msg) : base(msg)
        {
        }

        /// <summary>
        /// The wrapped exception becomes InnerException, preserving the underlying failure for
        /// callers.
        /// </summary>
        public ScriptValidatorException(string msg, Exception ex) : base(msg, ex)
        {
        }
    }
}
