using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for CarrierViewPanel.xaml
    /// </summary>
    public partial class CarrierViewPanel : UserControl
    {
        /// <summary>
        /// View model
        /// </summary>
        CarrierViewModel vm;
     
        /// <summary>
        /// Last rotated angle
        /// </summary>
        double lastRotateAngle;

        /// <summary>
        /// Constructor
        /// </summary>
        public CarrierViewPanel(CarrierViewModel vm)
        {
            // Initialize the window
            InitializeComponent();
            
            // Store the context
            this.vm = vm;

            // Set the context
            this.DataContext = vm;
        }

        #region Rotate

        /// <summary>
        /// Rotate the view
        /// </summary>
        private void Rotate(double angle)
        {
            // Update last rotated angle
            lastRotateAngle += angle;
            lastRotateAngle = lastRotateAngle % 360;

            // C# remainder keeps the sign of the left operand, so the angle stays between -270 and
            // 270. Four left presses give -360 % 360 = 0, and left then right returns to 0.
            carrierViewer.LayoutTransform = new RotateTransform(lastRotateAngle);            
        }

        #endregion

        #region Events

        /// <summary>
        /// Zoom in by 50%
        /// </summary>
        private void ZoomIn_Click(object sender, RoutedEventArgs e)
        {
            // Scales from the current rendered size and then fixes it, so zooming in then out
            // returns to the start, for example 400 to 600 to 400. A zero size before the first
            // layout stays zero.
            carrierViewer.Width = carrierViewer.ActualWidth * 1.5;
            carrierViewer.Height = carrierViewer.ActualHeight * 1.5;
        }

        /// <summary>
        /// Zoom out by 50%
        /// </summary>
        private void ZoomOut_Click(object sender, RoutedEventArgs e)
        {
            carrierViewer.Width = carrierViewer.ActualWidth / 1.5;
            carrierViewer.Height = carrierViewer.ActualHeight / 1.5;
        }


        /// <summary>
        /// Rotate counter clock wise
        /// </summary>
        private void RotateCounterClockWise_Click(object sender, RoutedEventArgs e)
        {
            Rotate(-90);
        }

        /// <summary>
        /// Rotate clock wise
        /// </summary>
        private void RotateClockWise_Click(object sender, RoutedEventArgs e)
        {
            Rotate(90);
        }

        #endregion

    }
}
