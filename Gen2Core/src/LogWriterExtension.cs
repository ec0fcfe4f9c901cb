using System;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace Gen2Core
{
    public static class LogWriterExceptionExtension
    {
        /// <summary>
        /// Writes an error: its code and the exception (type, message and stack) in the "Error"
        /// category.
        /// </summary>
        public static void Write(this LogWriter logger, Exception exception, int code)
        {
            logger.Write(string.Format("Error {0}: {1}", code, exception), "Error");
        }
    }
}
