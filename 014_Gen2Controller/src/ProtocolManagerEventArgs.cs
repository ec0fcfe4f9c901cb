/*
 * Defines the event arguments for protocol manager events, which add an event kind to
 * ModuleEventArgs. It also defines ItemFileSyncStep, a plain record for one file in a sync,
 * holding a source name, destination name and description, a modified date kept as text, and an
 * overwrite flag.
 */
#define Gen2

using System;
using Gen2Core;
using Gen2Data;
using Gen2Instrument;
using ProtocolEditor;
using Microsoft.Practices.EnterpriseLibrary.Logging;
namespace Gen2Controller
{
    public class ProtocolManagerEventArgs : ModuleEventArgs
    {
        public ProtocolManagerEvents Type { get; set; }
    }

    public class ItemFileSyncStep
    {
        public string SourceFileName;
        /// <summary>
        /// The destination and date fields start as empty strings rather than null, but
        /// SourceFileName starts as null.
        /// </summary>
        private string desName = "";
        public string DesName
        {
            get { return desName; }
            set { desName = value; }
        }

        private string desDescription = "";
        public string DesDescription
        {
            get { return desDescription; }
            set { desDescription = value; }
        }

        private string lastModifyDate = "";
        public string LastModifyDate
        {
            get { return lastModifyDate; }
            set { lastModifyDate = value; }
        }

        /// <summary>
        /// False unless a caller sets it, so a new step reports that it will not overwrite.
        /// </summary>
        private bool willOverwrite = false;
        public bool WillOverwrite
        {
            get { return willOverwrite; }
            set { willOverwrite = value; }
        }

    }
}
