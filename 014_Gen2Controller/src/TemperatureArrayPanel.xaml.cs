/*
 * Fills the display with one element per channel, numbered 1 to 16, once the panel has loaded.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for TemperatureArrayPanel.xaml
    /// </summary>
    public partial class TemperatureArrayPanel : UserControl
    {
        public TemperatureArrayPanel()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Channel numbers start at 1, so the loop runs 1 through 16 inclusive and gives 16
            // entries.
            var channels = new List<int>();
            for (int i = 1; i <= 16; ++i)
            {
                channels.Add(i);
            }
            this.Display.CreateElements(channels);
        }
    }
}
