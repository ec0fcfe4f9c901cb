/*
 * WPF user control whose run button is disabled while a busy state is shown and enabled again once
 * it is cleared.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for ScriptConfirmationControl.xaml
    /// </summary>
    public partial class ScriptConfirmationControl : UserControl
    {       
        bool isShowingBusy = false;

        public ScriptConfirmationControl()
        {
            InitializeComponent();
        }

        public void ShowBusy(bool state)
        {
            // Repeated calls with the current state change nothing.
            if (state != isShowingBusy)
            {
                isShowingBusy = state;
                RunButton.IsEnabled = !state;
            }
        }
    }
}
