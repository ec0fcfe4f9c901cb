using System.Windows.Controls;

namespace Gen2Controller
{
    /// <summary>
    /// Result of a failed self-test, with the error summary and Ignore. DataContext is the
    /// RuntimeContext.
    /// </summary>
    public partial class SelfTestResultControl : UserControl
    {
        public SelfTestResultControl()
        {
            InitializeComponent();
        }
    }
}
