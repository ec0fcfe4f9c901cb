/*
 * Starts script management in one of two directions. One path reads scripts from a USB key so they
 * can be installed; the other reads the device's own scripts so they can be copied out. Each path
 * sets DisplayScriptMode and Read mode on ui.Runtime before it triggers the read, so later screens
 * and the step builder know which way data flows.
 */
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;

using System.Windows;
using System.Windows.Controls;

using Gen2UI;
using Gen2Core;

namespace Gen2Controller
{
    public partial class ScriptOperationControl : UserControl
    {
        private UIContext ui;

        public ScriptOperationControl(UIContext ui)
        {
            this.ui = ui;
            InitializeComponent();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel only hides the tools; it changes no runtime mode or state.
            ui.HideTools();
        }

        private void AddScriptButton_Click(object sender, RoutedEventArgs e)
        {
            if (FolderManager.SearchForThumbdrive())
            {
                string scriptFolderPath = FolderManager.ExternalScript;
                if (Directory.Exists(scriptFolderPath))
                {
                    // The "*.py*" pattern matches any extension that begins with .py, in all
                    // subfolders. The mode switch and the read happen only when at least one such
                    // file exists.
                    string[] externalScripts = Directory.GetFiles(scriptFolderPath, "*.py*", SearchOption.AllDirectories);
                    if (externalScripts.Count() == 0)
                    {
                        ui.ShowMessage("No valid script found on USB key");
                    }
                    else
                    {
                        ui.Runtime.DisplayScriptMode = ListItemMode.External;
                        ui.Runtime.ScriptManager.OperationMode = ScriptOperationMode.Read;
                        ui.Runtime.ReadScriptsNProjects();
                    }
                }
                else
                {
                    ui.ShowMessage("No valid script folder found on USB key");
                }
            }
            else
                ui.ShowMessage("USB key is not available");
        }

        private void CopyScriptButton_Click(object sender, RoutedEventArgs e)
        {
            // Normal mode marks the device's own scripts as the source, which later sends copies
            // to USB.
            ui.Runtime.DisplayScriptMode = ListItemMode.Normal;
            ui.Runtime.ScriptManager.OperationMode = ScriptOperationMode.Read;
            ui.Runtime.ReadScripts();
        }
    }
}
