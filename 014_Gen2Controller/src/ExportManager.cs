using System;
using System.IO;
using Gen2Core;
using System.Threading.Tasks;
using System.Windows;

#if VERIFY_TIMING_INTERVAL
using NotificationTask = System.Threading.Tasks.Task<int>;
#else
using NotificationTask = Gen2Core.FakeTask<int>;
#endif

namespace Gen2Controller
{
    /// <summary>
    /// The state of the export manager
    /// </summary>
    public enum ExportState
    {
        None,
        ExportingLog,
        CompletedExportingLog,
        GeneratingKey,
        CompletedGeneratingKey,
        ExportLogError,
        GenerateKeyError,
    }

    /// <summary>
    /// Interesting events happening with the export manager
    /// </summary>
    public enum ExportManagerEvents
    {
        ExportingLog,
        ExportingLogDone,
        GeneratingKey,
        GeneratingKeyDone,
        ExporingIOError,
    }
}

namespace Gen2Controller
{
    public class ExportManagerEventArgs : EventArgs
    {
        public ExportManagerEvents Type { get; set; }
    }

    /// <summary>
    /// Writes to the removable drive the diagnostics screen chose (usbDrive): the log files, and
    /// the system key file C1SystemKey.txt (one line per instrument, naming it) that goes with a
    /// licence request. State and the events report progress to the UI.
    /// </summary>
    public class ExportManager
    {
        private readonly RuntimeContext runtime;

        public DriveInfo usbDrive;

        public ExportState State { get; set; }

        public SystemKeyFileState UpdateKey { get; private set; }

        public event EventHandler<ExportManagerEventArgs> EventTriggered;

        public ExportManager(RuntimeContext runtime)
        {
            this.runtime = runtime;
            State = ExportState.None;
            UpdateKey = SystemKeyFileState.None;
        }

        private void OnEventTriggered(ExportManagerEvents type)
        {
            if (EventTriggered != null)
                EventTriggered(this, new ExportManagerEventArgs { Type = type });
        }

        /// <summary>
        /// Copies the program's *.log files to Logs\&lt;system id&gt;_&lt;date-time&gt; on the drive.
        /// </summary>
        public void ExportLog()
        {
            State = ExportState.ExportingLog;
            OnEventTriggered(ExportManagerEvents.ExportingLog);
            try
            {
                string dest = Path.Combine(usbDrive.RootDirectory.FullName, "Logs",
                    runtime.SystemID + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss"));
                Directory.CreateDirectory(dest);
                foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.log"))
                {
                    // The log may be open for writing, so it is read shared.
                    using (var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (var target = File.Create(Path.Combine(dest, Path.GetFileName(file))))
                    {
                        source.CopyTo(target);
                    }
                }
                State = ExportState.CompletedExportingLog;
                OnEventTriggered(ExportManagerEvents.ExportingLogDone);
            }
            catch (Exception ex)
            {
                Gen2Container.CurrentLog.Write(ex, 0);
                State = ExportState.ExportLogError;
                OnEventTriggered(ExportManagerEvents.ExporingIOError);
            }
        }

        /// <summary>
        /// Adds this instrument's line, system id and MAC address as the licence reads them
        /// (INSTRUMENT1,01-58-FD-3E-1D-0A), to C1SystemKey.txt at the root of the drive: New when
        /// the file is created, Update when the line is added, None when it is there already.
        /// </summary>
        public void CreateSystemKey()
        {
            State = ExportState.GeneratingKey;
            OnEventTriggered(ExportManagerEvents.GeneratingKey);
            try
            {
                string file = Path.Combine(usbDrive.RootDirectory.FullName, "C1SystemKey.txt");
                string id = runtime.SystemID + "," + runtime.InstrumentMac;
                if (!File.Exists(file))
                {
                    File.WriteAllText(file, id + Environment.NewLine);
                    UpdateKey = SystemKeyFileState.New;
                }
                else if (Array.Exists(File.ReadAllLines(file), l => string.Compare(l.Trim(), id, true) == 0))
                {
                    UpdateKey = SystemKeyFileState.None;
                }
                else
                {
                    File.AppendAllText(file, id + Environment.NewLine);
                    UpdateKey = SystemKeyFileState.Update;
                }
                State = ExportState.CompletedGeneratingKey;
                OnEventTriggered(ExportManagerEvents.GeneratingKeyDone);
            }
            catch (Exception ex)
            {
                Gen2Container.CurrentLog.Write(ex, 0);
                State = ExportState.GenerateKeyError;
                OnEventTriggered(ExportManagerEvents.ExporingIOError);
            }
        }
    }
}
