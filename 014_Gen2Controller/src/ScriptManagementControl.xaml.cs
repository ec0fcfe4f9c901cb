/*
 * Runs the script management screen. Each button handler reads or writes shared state on
 * ui.Runtime and its ScriptManager, then passes control to the runtime or the UI context. The copy
 * handlers first check for a thumb drive and build a list of sync steps through
 * ScriptSynStepManager. They store that list with its first step as the active one, and only then
 * call CopyAllScripts. Delete records the chosen script and mode before it opens the operation
 * dialog, and Cancel resets the mode and state before it navigates back. Two template selectors
 * pick the tab header and tab content templates for ScriptTagInfo items.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

using System.Windows;
using System.Windows.Controls;

using Gen2UI;
using Gen2Core;

namespace Gen2Controller
{
    public partial class ScriptManagementControl : UserControl
    {
        /// <summary>
        /// Shared context passed in by the constructor; every handler reaches the runtime and the
        /// script manager through it.
        /// </summary>
        UIContext ui;

        public ScriptManagementControl(UIContext ui)
        {
            InitializeComponent();
            
            this.ui = ui;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Undoes the display mode, operation mode and manager state set by the read, copy or
            // delete paths, so the selection screen starts again from Normal, None and Ready.
            ui.Runtime.DisplayScriptMode = ListItemMode.Normal;
            ui.Runtime.ScriptManager.OperationMode = ScriptOperationMode.None;
            ui.Runtime.ScriptManager.State = ScriptManagerState.Ready;
            ui.NavigateToSelectScriptOperation();
        }

        private void CopyAllButton_Click(object sender, RoutedEventArgs e)
        {
            if (FolderManager.SearchForThumbdrive())
            {
                // Copy All works on the first entry of AllScripts. With no entries, or with no
                // valid scripts and so no steps, the click does nothing.
                if (ui.Runtime.AllScripts != null && ui.Runtime.AllScripts.Count > 0)
                {
                    List<ScriptSyncStep> steps;
                    steps = ScriptSynStepManager.CreateAllScriptSynStpes(ui);
                    if (steps.Count == 0)
                        return;
                    // The step list and its first active step must be in place before
                    // CopyAllScripts runs. DoNotAskAgain is cleared so that each run starts with
                    // it false.
                    ui.Runtime.ScriptManager.OperationMode = ScriptOperationMode.CopyAll;
                    ui.Runtime.ScriptManager.DoNotAskAgain = false;
                    ui.Runtime.ScriptManager.CurrentSynSteps = steps;
                    ui.Runtime.ScriptManager.ActiveSynStep = steps[0];
                    ui.Runtime.CopyAllScripts();
                }
            }
            else
                ui.ShowMessage("USB key is not available");
        }

        private void CopyToUSBButton_Click(object sender, RoutedEventArgs e)
        {
            if (FolderManager.SearchForThumbdrive())
            {
                // The row's DataContext is the script shown in that row. It is wrapped in a
                // one-element list so that the step builder can add the library scripts and
                // required files it depends on.
                ScriptInformation scriptInfo = (sender as Control).DataContext as ScriptInformation;
                List<ScriptInformation> scripts = new List<ScriptInformation>();
                scripts.Add(scriptInfo);
                List<ScriptSyncStep> steps;
                steps = ScriptSynStepManager.CreateScriptSynStpes(ui, scripts);
                // A single-script copy reuses CopyAll mode and the same setup order as Copy All.
                ui.Runtime.ScriptManager.OperationMode = ScriptOperationMode.CopyAll;
                ui.Runtime.ScriptManager.DoNotAskAgain = false;
                ui.Runtime.ScriptManager.CurrentSynSteps = steps;
                ui.Runtime.ScriptManager.ActiveSynStep = steps[0];
                ui.Runtime.CopyAllScripts();
            }
            else
                ui.ShowMessage("USB key is not available");

        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // CurrentScriptInfo and Delete mode are set before the dialog opens, so the dialog has
            // the script and the operation it acts on.
            ScriptInformation scriptInfo = (sender as Control).DataContext as ScriptInformation;
            ui.Runtime.ScriptManager.CurrentScriptInfo = scriptInfo;
            ui.Runtime.ScriptManager.OperationMode = ScriptOperationMode.Delete;
            ui.ShowScriptOperationDialog(scriptInfo);
        }

        /// <summary>
        /// Sets the label from the copy direction. External mode installs scripts from the USB key
        /// into the device; otherwise the device's scripts are copied to USB.
        /// </summary>
        public void SetCopyAllButton()
        {
            if (ui.Runtime.DisplayScriptMode == ListItemMode.External)
                CopyAllButton.Content = "Install All";
            else
                CopyAllButton.Content = "Copy All to USB";

            // Counts only valid scripts in the first AllScripts entry. For example, three scripts
            // of which one is valid give a count of 1, so the button is shown.
            int usbScriptCount = 0;
            foreach (ScriptInformation si in ui.Runtime.AllScripts[0].Scripts)
            {
                if (si.IsValid == true)
                {
                    usbScriptCount++;
                }
            }
            if (usbScriptCount == 0)
            {
                // Hidden, unlike Collapsed, keeps the button's layout space.
                CopyAllButton.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                CopyAllButton.Visibility = System.Windows.Visibility.Visible;
            }

        }
    }

    /// <summary>
    /// Returns the tab header template only for a ScriptTagInfo item inside a FrameworkElement; any
    /// other item or container gets null from this selector.
    /// </summary>
    public class ScriptManagmentTabItemDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (element != null && item != null && item is ScriptTagInfo)
            {
                    return element.FindResource("ScriptManagmentTabItemTemplate") as DataTemplate;
            }
            return null;
        }
    }

    /// <summary>
    /// Same test as the header selector, but looks up the tab content template by its resource key.
    /// </summary>
    public class ScriptManagmentTabContentDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (element != null && item != null && item is ScriptTagInfo)
            {
                    return element.FindResource("ScriptManagmentTabContentTemplate") as DataTemplate;
            }
            return null;
        }
    }
}
