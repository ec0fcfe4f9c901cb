/*
 * Code-behind for a manual control panel: each button click forwards to a matching Try method on
 * the instrument view model, which queues the work and logs the outcome, so the handlers return at
 * once. Text box contents are passed on as raw strings, and parsing and clamping happen in the
 * view model. The fixed arguments here select the regulator index, the TEC and heater modes, and
 * the anvil lowering options.
 */
using Gen2Instrument;
using System.Windows.Controls;
namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for InstrumentPanel.xaml
    /// </summary>
    public partial class InstrumentPanel : UserControl
    {
        InstrumentViewModel vm;
        /// <summary>
        /// The view model becomes the DataContext for the XAML bindings and is also kept for the
        /// click handlers.
        /// </summary>
        public InstrumentPanel(InstrumentViewModel vm)
        {
            InitializeComponent();
            this.vm = vm;
            DataContext = vm;
        }
        #region Triggered States

        private void PumpOn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            vm.TrySetPump(true);
        }

        private void PumpOff_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            vm.TrySetPump(false);
        }

        private void VacuumOn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            vm.TrySetVacuum(true);
        }

        private void VacuumOff_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            vm.TrySetVacuum(false);
        }

        private void Eject_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            vm.TryEject();
        }

        private void Close_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            vm.TryClose();
        }
        #endregion

        #region Regulators
        private void SetAnvil_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Regulator indexes follow the buttons: 0 for the anvil and 1 to 4 for P0 to P3. A
            // value such as "85" is clamped to 70 in the view model.
            vm.TrySetRegulator(0, SetAnvilText.Text);
        }

        private void SetP0_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            vm.TrySetRegulator(1, SetP0Text.Text);
        }

        private void SetP1_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            vm.TrySetRegulator(2, SetP1Text.Text);
        }

        private void SetP2_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            vm.TrySetRegulator(3, SetP2Text.Text);
        }

        private void SetP3_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            vm.TrySetRegulator(4, SetP3Text.Text);
        }
        #endregion

        #region TEC and Heater
        /// <summary>
        /// The first argument is the TEC mode and the second the heater mode; this button sends 0
        /// to both.
        /// </summary>
        private void AllOff_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            vm.TrySetTECHeater(0, 0);
        }

        private void AllAuto_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            vm.TrySetTECHeater(2, 2);
        }

        private void TECAuto_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Sets the TEC to 2 and also sends 0 to the heater, unlike the manual buttons, which
            // leave the other unit alone.
            vm.TrySetTECHeater(2, 0);
        }

        private void TECManual_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // A -1 makes the view model skip that unit, so this changes only the TEC mode, and
            // HeaterManual changes only the heater mode.
            vm.TrySetTECHeater(1, -1);
        }

        private void HeaterManual_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            vm.TrySetTECHeater(-1, 1);
        }

        private void SetTargetTemp_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            vm.TrySetTargetTemp(TargetTempText.Text);
        }
        #endregion

        private void EnableFullOperation_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            vm.TryEnableFullOperation();
        }

        private void RestartCommunication_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            vm.TryRestartCommunication();
        }

        private void RestartBoard_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            vm.TryRestartBoard();
        }

        private void OpenDoor_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            vm.TryOpenDoor();
        }

        private void CloseDoor_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            vm.TryCloseDoor();
        }

        private void RaiseAnvil_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            vm.TryRaiseAnvil();
        }

        private void LowerAnvilNoEject_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The arguments are eject and back-and-front; with eject false, the second flag is
            // still passed on to LowerAnvil.
            vm.TryLowerAnvil(false, false);
        }

        private void LowerAnvilEjectBackAndFront_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            vm.TryLowerAnvil(true, true);
        }

        private void LowerAnvilEjectLeftAndRight_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Ejects with back-and-front set to false; that flag is the only difference from the
            // back-and-front button.
            vm.TryLowerAnvil(true, false);
        }

        private void DetectAndScanBarcode_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            vm.TryDetectAndScanBarcode();
        }
    }
}
