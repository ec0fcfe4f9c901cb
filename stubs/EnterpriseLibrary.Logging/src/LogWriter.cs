// Stand-in for Microsoft.Practices.EnterpriseLibrary.Logging.LogWriter (Enterprise Library
// Logging Application Block). Only the members the project calls: Write(message) and
// Write(message, category). Each entry is appended as one line (time, category, message)
// to a plain log file.
using System;
using System.IO;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public class LogWriter : IDisposable
    {
        readonly object sync = new object();

        public LogWriter(string fileName)
        {
            FileName = fileName;
        }

        /// <summary>The file the entries are appended to.</summary>
        public string FileName { get; private set; }

        public void Write(object message)
        {
            Write(message, "General");
        }

        public void Write(object message, string category)
        {
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff}\t{1}\t{2}", DateTime.Now, category, message);
            lock (sync)
            {
                try
                {
                    File.AppendAllText(FileName, line + Environment.NewLine);
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
