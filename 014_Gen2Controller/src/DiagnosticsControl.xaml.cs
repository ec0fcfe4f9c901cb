/*
 * Code-behind for a diagnostics view bound to the runtime. Each of its two export buttons scans
 * the system drives for a removable one and hands it to the runtime's log export manager. One
 * button then exports the logs, and the other writes a system key file. If no removable drive is
 * found, both show an error. The OK button returns to the tools screen.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for DiagnosticsControl.xaml
    /// </summary>
    public partial class DiagnosticsControl : UserControl
    {
        UIContext ui;

        public DiagnosticsControl(UIContext ui)
        {
            this.ui = ui;

            InitializeComponent();

            // Bindings in the view resolve against the runtime object rather than this control.
            DataContext = ui.Runtime;
        }

        private void ExportLogButton_Click(object sender, RoutedEventArgs e)
        {
            // Set the usbDrive in UIRuntime
            DriveInfo usb = null;

            // Any exception while listing drives ends the handler silently, without showing the
            // error message below.
            try
            {
                DriveInfo[] drives = DriveInfo.GetDrives();

                // When several removable drives are present, the last one listed is used.
                foreach (DriveInfo d in drives)
                {
                    if (d.DriveType == DriveType.Removable)
                    {
                        usb = d;
                    }
                }
            }
            catch
            {
                // no drive connected
                return;
            }

            // Save log file to drive
            if (usb != null)
            {   // copy log files to drive
                ui.Runtime.LogExportManager.usbDrive = usb;
                ui.Runtime.ExportLogs();
            }
            else
            {   // report to user no drive attached
                ui.ShowError("Unable to find any connected removable storage device. Please insert a USB drive or equivalent to export system log.");
                return;
            }
        }

        private void SystemKeyButton_Click(object sender, RoutedEventArgs e)
        {
            // Set the usbDrive in UIRuntime
            DriveInfo usb = null;

            try
            {
                DriveInfo[] drives = DriveInfo.GetDrives();

                foreach (DriveInfo d in drives)
                {
                    if (d.DriveType == DriveType.Removable)
                    {
                        usb = d;
                    }
                }
            }
            catch
            {
                // no drive connected
                return;
            }

            // Save System Key file to drive
            if (usb != null)
            {   // write system key file to drive
                ui.Runtime.LogExportManager.usbDrive = usb;
                // Uses the same drive hand-off as the log export, then asks the manager for the
                // key file.
                ui.Runtime.LogExportManager.CreateSystemKey();
            }
            else
            {   // report to user no drive attached
                ui.ShowError("Unable to find any connected removable storage device. Please insert a USB drive or equivalent to export system log.");
                return;
            }
        }

        /// <summary>
        /// Copies in 4 KB chunks until Read returns 0 at the end of the source; neither stream is
        /// closed here.
        /// </summary>
        private void CopyStream(Stream source, Stream target)
        {
            byte[] buf = new byte[4096];
            int size = 0;
            while ((size = source.Read(buf, 0, 4096)) > 0)
            {
                target.Write(buf, 0, size);
            }
        }
                       
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            ui.NavigateToTools();
        }
    }
}
