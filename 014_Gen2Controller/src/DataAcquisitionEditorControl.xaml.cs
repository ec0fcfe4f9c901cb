/*
 * Code-behind for a view that builds one Gen2Graph and places it into the GraphContainer element
 * once the control has loaded. Its toolbar buttons set the graph's scrolling mode and zoom its
 * time axis. The graph exists from construction, so callers can fill it before the view is shown.
 */
using Direct2D;
using Gen2UI;
using System.Windows;
using System.Windows.Controls;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for DataAcquisitionEditorControl.xaml
    /// </summary>
    public partial class DataAcquisitionEditorControl : UserControl
    {
        public Gen2Graph Graph { get; private set;}

        public DataAcquisitionEditorControl()
        {
            InitializeComponent();

            Graph = new Gen2Graph()
            {
                SnapsToDevicePixels = true,
                MinWidth = 100,
                MinHeight = 100,
            };

            Graph.ScrollingMode = GraphScrollingMode.Auto;
            Graph.VerticalAxisFontFamily = "Calibri";
            // Opaque dark grey: alpha 1 and each color channel 0.2 in scRGB.
            Graph.Background = System.Windows.Media.Color.FromScRgb(1f, 0.2f, 0.2f, 0.2f);

            this.Loaded += DataAcquisitionEditorControl_Loaded;
        }

        void DataAcquisitionEditorControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Until the first Loaded event, the graph is not part of the visual tree.
            GraphContainer.Content = Graph;
        }

        #region Eventhandlers
        
        #region Scroll / Zoom
        private void FollowModeButton_Click(object sender, RoutedEventArgs e)
        {
            Graph.ScrollingMode = GraphScrollingMode.Follow;
        }

        private void AutoModeButton_Click(object sender, RoutedEventArgs e) 
        {
            Graph.ScrollingMode = GraphScrollingMode.Auto;
        }

        private void Zoom2XButton_Click(object sender, RoutedEventArgs e)
        {
            Graph.ZoomTime(2);
        }

        private void Unzoom2XButton_Click(object sender, RoutedEventArgs e)
        {
            // Zoom factor 0.5, the inverse of the 2x button.
            Graph.ZoomTime(1/2.0);
        }

        private void FreeModeButton_Click(object sender, RoutedEventArgs e)
        {
            Graph.ScrollingMode = GraphScrollingMode.Free;
        }

        
        #endregion

        #endregion
    }
}
