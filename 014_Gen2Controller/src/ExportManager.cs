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
