/*
 * Code-behind for a user control that only loads its XAML content.
 */
using System.Windows.Controls;

namespace Gen2Controller
{
    public partial class SelfTestRunningControl : UserControl
    {
        public SelfTestRunningControl()
        {
            InitializeComponent();
        }
    }
}
