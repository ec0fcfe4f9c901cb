using System.Windows;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for AbortScriptConfirmationWindow.xaml
    /// </summary>
    public partial class AbortScriptConfirmationWindow : Window
    {
        /// <summary>
        /// SizeToContent makes the window fit its description and buttons.
        /// </summary>
        public AbortScriptConfirmationWindow()
        {
            InitializeComponent();
        }
    }
}
