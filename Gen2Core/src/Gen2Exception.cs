using System;

namespace Gen2Core
{
    /// <summary>
    /// An exception that carries the numeric error code shown to the user and written to the log.
    /// </summary>
    public class Gen2Exception : Exception
    {
        public Gen2Exception(int errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; private set; }
    }
}
