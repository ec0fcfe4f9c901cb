/*
 * Handles the project-management screen's cancel and install actions. Cancel puts the runtime's
 * script mode, operation mode and manager state back to their idle values and returns to
 * script-operation selection. Both install handlers require a thumb drive and gather scripts,
 * dropping duplicates by case-insensitive StorageReference. They then build sync steps and hand
 * them to the script manager in CopyAll mode before CopyAllScripts starts the copy.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Gen2UI;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for ProjectManagementControl.xaml
    /// </summary>
    public partial class ProjectManagementControl : UserControl
    {
        UIContext ui;

        public ProjectManagementControl(UIContext ui)
        {
            InitializeComponent();
            this.ui = ui;
        }

        /// <summary>
        /// Only calls the base implementation.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ui.Runtime.DisplayScriptMode = ListItemMode.Normal;
            ui.Runtime.ScriptManager.OperationMode = ScriptOperationMode.None;
            ui.Runtime.ScriptManager.State = ScriptManagerState.Ready;
            ui.NavigateToSelectScriptOperation();
        }

        private void InstallAllButton_Click(object sender, RoutedEventArgs e)
        {
            if (FolderManager.SearchForThumbdrive())
            {
                // Only the first entry in AllScriptProjects is read; when there is none the click
                // does nothing and shows no message.
                if (ui.Runtime.AllScriptProjects == null || ui.Runtime.AllScriptProjects.Count == 0)
                {
                    return;
                }
                List<ScriptInformation> allScripts = new List<ScriptInformation>();
                foreach (ProjectInfo pi in ui.Runtime.AllScriptProjects[0].Projects)
                {
                    // Scripts of projects whose IsValid is false are not installed.
                    if (pi.IsValid)
                    {
                        foreach (ScriptInformation si in pi.Scripts)
                        {
                            // The first script seen for a storage reference wins; with "A.scr" and
                            // then "a.scr", only the first is kept, because the comparison ignores
                            // case.
                            if (allScripts.FirstOrDefault(item => string.Compare(item.Script.StorageReference, si.Script.StorageReference, true) == 0) == null)
                            {
                                allScripts.Add(si);
                            }
                        }
                    }
                }
                // The order matters: steps are built, CopyAll mode is set, DoNotAskAgain is reset
                // so prompts appear again, and the step list and active step are set before
                // CopyAllScripts runs.
                List<ScriptSyncStep> steps = ScriptSynStepManager.CreateScriptSynStpes(ui, allScripts);
                // When no steps are produced, the script manager's mode and steps are left
                // unchanged.
                if (steps.Count == 0)
                {
                    return;
                }
                ui.Runtime.ScriptManager.OperationMode = ScriptOperationMode.CopyAll;
                ui.Runtime.ScriptManager.DoNotAskAgain = false;
                ui.Runtime.ScriptManager.CurrentSynSteps = steps;
                ui.Runtime.ScriptManager.ActiveSynStep = steps[0];
                ui.Runtime.CopyAllScripts();


            }
            else
            {
                // Shown when no thumb drive is found; no script manager state is changed in this
                // case.
                ui.ShowMessage("USB key is not available");
            }
        }

        private void InstallButton_Click(object sender, RoutedEventArgs e)
        {
            if (FolderManager.SearchForThumbdrive())
            {
                // The project comes from the DataContext of the clicked control, so the button
                // belongs to a row bound to a ProjectInfo.
                ProjectInfo pi = (sender as Control).DataContext as ProjectInfo;
            
                List<ScriptInformation> allScripts = new List<ScriptInformation>();

                // Duplicates within the one project are removed with the same case-insensitive
                // StorageReference check as in Install All.
                foreach (ScriptInformation si in pi.Scripts)
                {
                    if (allScripts.FirstOrDefault(item => string.Compare(item.Script.StorageReference, si.Script.StorageReference, true) == 0) == null)
                    {
                        allScripts.Add(si);
                    }
                }

                List<ScriptSyncStep> steps = ScriptSynStepManager.CreateScriptSynStpes(ui, allScripts);
                ui.Runtime.ScriptManager.OperationMode = ScriptOperationMode.CopyAll;
                ui.Runtime.ScriptManager.DoNotAskAgain = false;
                ui.Runtime.ScriptManager.CurrentSynSteps = steps;
                ui.Runtime.ScriptManager.ActiveSynStep = steps[0];
                ui.Runtime.CopyAllScripts();

            }
            else
            {
                ui.ShowMessage("USB key is not available");
            }
        }
    }
}
