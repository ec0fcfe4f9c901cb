/*
 * Pairs an exception with a numeric error code and adds a LogWriter extension that writes such a
 * pair in one call. The thermocycler modules store these pairs as their last error and attach them
 * to error events.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using Gen2Core;

namespace Gen2Instrument
{
    public class ErrorDescription
    {
        int code;
        public int Code
        {
            get { return code; }
            set { code = value; }
        }

        Exception exception;
        public Exception Exception
        {
            get { return exception; }
            set { exception = value; }
        }
    }

    public static class LogWriterExtension
    {
        public static void Write(this LogWriter logger, ErrorDescription error)
        {
            // Unwraps the description and passes its exception and code to the logger's Write
            // overload that takes an exception and an integer code.
            logger.Write(error.Exception, error.Code);
        }

        /// <summary>
        /// The same as the Gen2Core extension logger.Write(exception, code), called by name.
        /// </summary>
        public static void Write(LogWriter logger, Exception exception, int code)
        {
            LogWriterExceptionExtension.Write(logger, exception, code);
        }
    }
}
