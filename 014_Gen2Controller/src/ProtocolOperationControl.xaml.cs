/*
 * Lets the user choose where protocols are loaded from. The add button checks a USB key for
 * protocol files and loads them in External list mode. The copy button loads the Normal list, and
 * cancel hides the tools panel. Both load paths set the runtime's DisplayProtocolMode and the Read
 * operation mode before calling LoadProtocols on the shared UIContext.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Gen2UI;
using System.IO;


namespace Gen2Controller
{
    public partial class ProtocolOperationControl : UserControl
    {
        /// <summary>
        /// Shared context given to the constructor; it supplies messages, tool hiding and the
        /// runtime whose protocol modes are switched.
        /// </summary>
        private UIContext ui;

        public ProtocolOperationControl(UIContext ui)
        {
            this.ui = ui;
            InitializeComponent();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ui.HideTools();
        }

        private void AddProtocolButton_Click(object sender, RoutedEventArgs e)
        {
            // Three checks run in order: a USB key is present, the external protocol folder
            // exists, and at least one file with the protocol extension is in it or any subfolder.
            // Each failure shows its own message and leaves the runtime modes unchanged.
            if (FolderManager.SearchForThumbdrive() == false)
            {
                ui.ShowMessage("USB key is not available");
            }
            else
            {
                string sourcePath = FolderManager.ExternalProtocol;
                if (!Directory.Exists(sourcePath))
                {
                    ui.ShowMessage("No valid protocol folder found on USB key");
                }
                else
                {
                    string[] pclArray = Directory.GetFiles(sourcePath, "*" + FolderManager.ProtocolFileExtenson, SearchOption.AllDirectories);
                    if (pclArray.Count() == 0)
                    {
                        ui.ShowMessage("No valid protocol found on USB key");
                    }
                    else
                    { 
                        ui.Runtime.DisplayProtocolMode = ListItemMode.External;
                        ui.Runtime.PclManager.OperationMode = ProtocolOperationMode.Read;
                        ui.Runtime.LoadProtocols(); 
                    }
                }  
            }
        }

        private void CopyProtocolButton_Click(object sender, RoutedEventArgs e)
        {
            // Same mode setup as the USB path, but with the Normal list mode and no drive or
            // folder checks.
            ui.Runtime.DisplayProtocolMode = ListItemMode.Normal;
            ui.Runtime.PclManager.OperationMode = ProtocolOperationMode.Read;
            ui.Runtime.LoadProtocols();
        }

    }
}
