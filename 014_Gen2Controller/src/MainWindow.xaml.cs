/*
 * Hosts the main window and, when the window starts closing, calls TriggerExit on the running App
 * instance.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This handler never sets e.Cancel itself.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            (App.Current as App).TriggerExit();
        }
   }
}
