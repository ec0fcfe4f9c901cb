using System.Windows.Controls;

namespace Gen2Controller
{
    /// <summary>
    /// The running script: name, state, progress, and pause, resume, abort and reschedule;
    /// reset once the script has ended, eject once it is paused or has ended.
    /// DataContext is the RuntimeContext.
    /// </summary>
    public partial class ScriptRunningControl : UserControl
    {
        public ScriptRunningControl()
        {
            InitializeComponent();
        }
    }
}
