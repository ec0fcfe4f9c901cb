/*
 * A modal dialog that asks which data to record during acquisition and which file to write it to.
 * AskOptions shows the window and returns whatever Options holds when it closes. The OK handler
 * fills Options from the four check boxes and the trimmed file name, then closes only if the path
 * parses and at least one item is checked. Cancel stores options with OK false.
 */
using Microsoft.Win32;
using System.IO;
using System.Windows;

namespace Gen2Controller {

    public partial class StartDataAcquisitionWindow : Window {

        /// <summary>
        /// Set only by the OK and Cancel handlers.
        /// </summary>
        public StartDataAcquisitionOptions Options;

        public StartDataAcquisitionWindow() {
            this.InitializeComponent();
        }

        /// <summary>
        /// Blocks until the window closes. Closing from the title bar runs neither button handler,
        /// so the options come back as the struct's default, with OK false.
        /// </summary>
        public static StartDataAcquisitionOptions AskOptions() {
            var window = new StartDataAcquisitionWindow();
            window.ShowDialog();
            return window.Options;
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e) {
            var dialog = new SaveFileDialog {
                CheckPathExists = true,
                DefaultExt = ".acqdb",
                OverwritePrompt = true,
                Title = "Select Data Acquisition Destination File",
                AddExtension = true,
                Filter = "(*.acqdb) Data Acquisition Files|*.acqdb|(*.*) All Files|*.*"
            };
            var result = dialog.ShowDialog();
            // ShowDialog returns a nullable bool, and only true means the user chose a file.
            if (result.HasValue && result.Value)
                FileNameTextBox.Text = dialog.FileName;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e) {

            this.Options = new StartDataAcquisitionOptions
            {
                OK = true,
                RecordPressures = this.RecordPressuresCheckBox.IsChecked.GetValueOrDefault(),
                RecordInstrument = this.RecordInstrumentStatusCheckBox.IsChecked.GetValueOrDefault(),
                RecordTemperatures = this.RecordTemperaturesCheckBox.IsChecked.GetValueOrDefault(),
                RecordCarrierStates = this.RecordPneumaticStatesCheckBox.IsChecked.GetValueOrDefault(),
                DestinationFile = this.FileNameTextBox.Text.Trim(),
            };

            // The full path is discarded, and the call only rejects names it cannot parse. When it
            // throws, the window stays open.
            try { Path.GetFullPath(this.Options.DestinationFile); }
            catch { MessageBox.Show("The destination file is not valid"); return; }

            // With all four record flags false there is nothing to record, so the dialog stays
            // open.
            if (!this.Options.RecordCarrierStates && !this.Options.RecordInstrument && !this.Options.RecordPressures && !this.Options.RecordTemperatures)
                { MessageBox.Show("At least one item must be recorded"); return; }

            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e) {

            this.Options = new StartDataAcquisitionOptions
            {
                OK = false,
            };

            this.Close();
        }
    }
}
