using System.Windows.Controls;

namespace Gen2Controller
{
    /// <summary>
    /// The running script: name, state, progress, and pause, resume, abort and reschedule.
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
