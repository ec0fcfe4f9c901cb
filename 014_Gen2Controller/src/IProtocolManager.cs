using ProtocolEditor;

namespace Gen2Controller
{
    /// <summary>
    /// Holds the protocol list and the protocol currently active on the runtime.
    /// </summary>
    public interface IProtocolManager
    {
        /// <summary>
        /// Observable, so bound views follow additions and removals without polling.
        /// </summary>
        Gen2Core.IObservableCollectionEx<Protocol>  Protocols {get;}

        /// <summary>
        /// Refresh protocols
        /// </summary>
        void Refresh();

        /// <summary>
        /// Load a protocol file
        /// </summary>
        /// <param name="path">File path</param>
        /// <param name="IsAbsoluted">Is <paramref>path</paramref> an absolute path?</param>
        /// <returns>Loaded protocol</returns>
        Protocol LoadProtocol(string path, bool IsAbsoluted = false);

        /// <summary>
        /// Create a protocol control with <paramref>protocol</paramref> being its data context
        /// </summary>
        // ProtocolManager.CreateProtocolRunningView(Protocol) is kept out of the interface: a WPF type in an
        // interface member stops the implementing class from loading where WPF is absent (Mono).

        /// <summary>
        /// The currently active protocol on the runtime
        /// </summary>
        Protocol CurrentProtocol { get; set; }
    }
}
