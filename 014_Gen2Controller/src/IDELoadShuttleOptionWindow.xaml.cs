/*
 * Shows a modal dialog that collects options for loading a shuttle: skipping vacuum, orientation
 * or interface plate checks, keeping the door open, an optional barcode and an interface plate
 * kind. AskLoadOptions presets and locks controls from the runtime context, blocks on ShowDialog,
 * then reads the controls back into its out parameters. The ok flag, set by the button handlers,
 * decides whether a barcode and plate flags are returned. The barcode handlers keep OK enabled
 * only while the barcode is unused or the context accepts it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for IDELoadShuttleOptionWindow.xaml
    /// </summary>
    public partial class IDELoadShuttleOptionWindow : Window
    {
        /// <summary>
        /// Stays false unless OK is clicked, so closing the window any other way counts as cancel.
        /// </summary>
        bool ok;

        /// <summary>
        /// Set by AskLoadOptions before the dialog is shown; ValidateBarcode reads it.
        /// </summary>
        RuntimeContext context;
        public IDELoadShuttleOptionWindow()
        {
            InitializeComponent();

        }
        /// <summary>
        /// Returns true only after OK. The four check flags are read even after cancel, while
        /// barcode is then null and ipFlags None.
        /// </summary>
        public static bool AskLoadOptions(RuntimeContext context, out bool skipVacuum, out bool skipOrientation, out bool skipInterface, out bool keepDoorOpen, out string barcode, out Gen2Instrument.InterfacePlateFlags ipFlags)
        {
            IDELoadShuttleOptionWindow w = new IDELoadShuttleOptionWindow();
            w.context = context;
            if (context.SkipBarcodeAndOrientation)
            {
                w.SkipOrientationCheckBox.IsChecked = true;
                w.SkipOrientationCheckBox.IsEnabled = false;
            }
            if (context.SkipInterfacePlate)
            {
                w.SkipInterfaceCheckBox.IsChecked = true;
                w.SkipInterfaceCheckBox.IsEnabled = false;
            }
            if (!context.SwSettings.SupportMultipleIPs)
            {
                w.ipSelectionPanel.Visibility = Visibility.Hidden;
                w.SkipInterfaceCheckBox.Content = "Skip Interface Plate checking";
            }

            // Overrides the panel state left by earlier steps: it starts enabled only when the
            // context forces the interface skip.
            w.ipSelectionPanel.IsEnabled = context.SkipInterfacePlate;

            w.ShowDialog();
            skipVacuum = w.SkipVacuumCheckBox.IsChecked.Value;
            skipOrientation = w.SkipOrientationCheckBox.IsChecked.Value;
            skipInterface = w.SkipInterfaceCheckBox.IsChecked.Value;
            keepDoorOpen = w.KeepDoorOpenCheckBox.IsChecked.Value;
            // The barcode is trimmed the same way as in ValidateBarcode, so the returned text
            // matches what was validated.
            if (w.ok && w.SkipBarcodeCheckBox.IsChecked == true)
                barcode = w.BarcodeTextBox.Text.Trim();
            else
                barcode = null;
            ipFlags = Gen2Instrument.InterfacePlateFlags.None;
            if (w.ok)
            {
                if (skipInterface)
                {
                    // The first checked option wins, in the order C1IP, HXIP, AXMXIP, RXIP; if
                    // none is checked, ipFlags stays None.
                    if (w.C1IP.IsChecked != null && w.C1IP.IsChecked.Value == true)
                        ipFlags = Gen2Instrument.InterfacePlateFlags.DecappingSeriesIDs;
                    else if (w.HXIP.IsChecked != null && w.HXIP.IsChecked.Value == true)
                        ipFlags = Gen2Instrument.InterfacePlateFlags.AddingSeriesIDs;
                    else if (w.AXMXIP.IsChecked != null && w.AXMXIP.IsChecked.Value == true)
                        ipFlags = Gen2Instrument.InterfacePlateFlags.DecappingAndAddingSeriesIDs;
                    else if (w.RXIP.IsChecked != null && w.RXIP.IsChecked.Value == true)
                        ipFlags = Gen2Instrument.InterfacePlateFlags.MovingBack;
                }
            }
            return w.ok;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.ok = false;
            this.Close();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.ok = true;
            this.Close();
        }

        void ValidateBarcode()
        {
            string barcode = this.BarcodeTextBox.Text.Trim();
            // A null result from the context means the barcode is valid. While the barcode is used,
            // OK stays disabled as long as any error is returned.
            this.OKButton.IsEnabled = this.SkipBarcodeCheckBox.IsChecked != true || context.ValidateBarcode(barcode) == null;
        }

        private void BarcodeTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ValidateBarcode();
        }

        private void SkipBarcodeCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            ValidateBarcode();
        }

        private void SkipBarcodeCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // With the barcode unused, nothing is validated, so OK is enabled at once.
            this.OKButton.IsEnabled = true;
        }

        private void SkipInterfaceCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            this.ipSelectionPanel.IsEnabled = true;
            // Selects the first plate option so that a plate is chosen whenever the panel becomes
            // enabled.
            C1IP.IsChecked = true;
        }

        private void SkipInterfaceCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.ipSelectionPanel.IsEnabled = false;
        }
    }
}
