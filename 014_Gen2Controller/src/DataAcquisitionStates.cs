using Microsoft.Practices.EnterpriseLibrary.Logging;
using System.Windows.Controls;

using System.Windows.Threading;
using Gen2Core;

namespace Gen2Controller
{
    /// <summary>
    /// Represents the state of data acquisition
    /// </summary>
    public enum DataAcquisitionStates
    {
        /// <summary>
        /// Idle is 0, so an unset state reads as Idle.
        /// </summary>
        Idle,
        Recording,
        Error,
    }
}
