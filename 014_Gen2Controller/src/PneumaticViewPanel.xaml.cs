/*
 * Hosts the pneumatic view for a given view model, which becomes the DataContext for its bindings,
 * and zooms the viewer by a factor of 1.5 per click.
 */
using System.Windows;
using System.Windows.Controls;
using Gen2UI;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for PneumaticViewPanel.xaml
    /// </summary>
    public partial class PneumaticViewPanel : UserControl
    {
        PneumaticViewModel vm;

        public PneumaticViewPanel(PneumaticViewModel vm)
        {
            InitializeComponent();
            this.vm = vm;
            this.DataContext = vm;
        }


        private void ZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // Zoom starts from the rendered size, so each click compounds: a 400 by 300 viewer
            // becomes 600 by 450, and zooming out returns it to 400 by 300.
            pneumaticViewer.Width = pneumaticViewer.ActualWidth * 1.5;
            pneumaticViewer.Height = pneumaticViewer.ActualHeight * 1.5;
        }

        private void ZoomOut_Click(object sender, RoutedEventArgs e)
        {
            pneumaticViewer.Width = pneumaticViewer.ActualWidth / 1.5;
            pneumaticViewer.Height = pneumaticViewer.ActualHeight / 1.5;
        }

    }
}
