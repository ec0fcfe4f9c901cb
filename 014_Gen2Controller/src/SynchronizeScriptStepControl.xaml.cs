/*
 * Shows one script synchronization step in a WPF control and passes the user's choice to the
 * script manager, which it reaches through the shared UIContext. A caller drives the display by
 * passing a SynchronizeState to UpdateScreen. UpdateScreen fills the name, date and description
 * from the manager's active step, sets visibility for that state, and words the prompt and
 * progress text by the step's IsRelatedFile kind. The Yes, Skip and Cancel handlers hand control
 * back to the manager through StartSynchronize or GoNextSyn. The check box keeps the manager's
 * DoNotAskAgain flag in step with the control.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for SynchronizeScriptStepControl.xaml
    /// </summary>
    public partial class SynchronizeScriptStepControl : UserControl
    {
        /// <summary>
        /// Holds the runtime whose ScriptManager supplies the step data and receives every button
        /// action.
        /// </summary>
        private UIContext ui;
        /// <summary>
        /// Serializes UpdateScreen calls on this instance; the click handlers never take this lock.
        /// </summary>
        private object readLock = new object();

        public SynchronizeScriptStepControl(UIContext ui)
        {
            this.ui = ui;
            this.InitializeComponent();
        }

        public void UpdateScreen(SynchronizeState State)
        {
            lock (readLock)
            {



                // The text fields are refreshed only when there is an active step; otherwise they
                // keep what an earlier call wrote, while the state switch below still runs.
                if (ui.Runtime.ScriptManager.ActiveSynStep != null)
                {
                    NameTextBlock.Text = ui.Runtime.ScriptManager.ActiveSynStep.DesName;
                    DateTextBlock.Text = ui.Runtime.ScriptManager.ActiveSynStep.LastModifyDate;
                    DesTextBlock.Text = ui.Runtime.ScriptManager.ActiveSynStep.DesDescription;
                    // Reading the flag on each refresh keeps the check box matching the manager's
                    // value, even if that value was changed elsewhere.
                    NotAskCheckBox.IsChecked = ui.Runtime.ScriptManager.DoNotAskAgain;
                }

                switch (State)
                {
                    // Confirming is the only state that shows the Yes, Skip and Cancel buttons and
                    // the check box, and it stops the busy animation while waiting for a choice.
                    case SynchronizeState.Confirming:
                        {
                            YesButton.Visibility = Visibility.Visible;
                            SkipButton.Visibility = Visibility.Visible;
                            NotAskCheckBox.Visibility = Visibility.Visible;
                            CancelButton.Visibility = Visibility.Visible;
                            // The prompt wording depends on the step's IsRelatedFile value: Lib
                            // and RequiredFile each get their own question, and every other value
                            // falls through to the plain script question.
                            switch (ui.Runtime.ScriptManager.ActiveSynStep.IsRelatedFile)
                            {
                                case ScriptRelateFileType.Lib:
                                    StatusText.Text = "The following related library script exists. Do you want to overwrite it?";
                                    break;
                                case ScriptRelateFileType.RequiredFile:
                                    StatusText.Text = "The following script required file exists. Do you want to overwrite it?";
                                    break;
                                default:
                                    StatusText.Text = "The following script exists. Do you want to overwrite it?";
                                    break;
                            }



                            BusySprocket.IsIndeterminate = false;
                            BusySprocket.Visibility = Visibility.Hidden;
                            ScriptInfoGrid.Visibility = Visibility.Visible;
                            break;
                        }
                    case SynchronizeState.Copying:
                        {
                            YesButton.Visibility = Visibility.Hidden;
                            SkipButton.Visibility = Visibility.Hidden;
                            NotAskCheckBox.Visibility = Visibility.Hidden;

                            // Makes the same three-way choice as the prompt, so the progress text
                            // names related libraries, required files or the script itself to
                            // match the step being copied.
                            switch (ui.Runtime.ScriptManager.ActiveSynStep.IsRelatedFile)
                            {
                                case ScriptRelateFileType.Lib:
                                    StatusText.Text = "Copying related library scripts in progress...";
                                    break;
                                case ScriptRelateFileType.RequiredFile:
                                    StatusText.Text = "Copying script required files in progress...";
                                    break;
                                default:
                                    StatusText.Text = "Copying following script in progress...";
                                    break;
                            }



                            BusySprocket.IsIndeterminate = true;
                            BusySprocket.Visibility = Visibility.Visible;
                            CancelButton.Visibility = Visibility.Hidden;
                            ScriptInfoGrid.Visibility = Visibility.Visible;
                            break;
                        }
                    // Updating uses one fixed message whatever the step kind, and it hides the
                    // info grid, so the name, date and description are not shown.
                    case SynchronizeState.Updateing:
                        {
                            YesButton.Visibility = Visibility.Hidden;
                            SkipButton.Visibility = Visibility.Hidden;
                            NotAskCheckBox.Visibility = Visibility.Hidden;

                            StatusText.Text = "Script updating in progress...";
                            BusySprocket.IsIndeterminate = true;
                            BusySprocket.Visibility = Visibility.Visible;
                            CancelButton.Visibility = Visibility.Hidden;
                            ScriptInfoGrid.Visibility = Visibility.Hidden;
                            break;
                        }
                    // Any other state only stops and hides the busy indicator; the buttons, the
                    // status text and the grid keep whatever visibility the last matched state
                    // gave them.
                    default:
                        {
                            BusySprocket.IsIndeterminate = false;
                            this.BusySprocket.Visibility = Visibility.Hidden;
                            break;
                        }
                }


            }
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
                // Clears WillOverwrite on the active step before StartSynchronize is called with
                // the script display mode.
                ui.Runtime.ScriptManager.ActiveSynStep.WillOverwrite = false;

            ui.Runtime.ScriptManager.StartSynchronize(ui.Runtime.DisplayScriptMode);

        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel calls GoNextSyn with the first argument false and the second true, the
            // reverse of the Skip path when steps remain.
            ui.Runtime.ScriptManager.GoNextSyn(false, true, ui.Runtime.DisplayScriptMode);
        }

        private void NotAskCheckBox_Clicked(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate (null) check box is stored as
            // false.
            if (NotAskCheckBox.IsChecked == true)
            {
                ui.Runtime.ScriptManager.DoNotAskAgain = true;
            }
            else
            {
                ui.Runtime.ScriptManager.DoNotAskAgain = false;
            }
        }

        private void SkipButton_Click(object sender, RoutedEventArgs e)
        {
            GotoNextStep();
        }

        /// <summary>
        /// Drops the first queued step if there is one, then calls GoNextSyn with the first
        /// argument true when the list's Count reads zero and false otherwise; for example, a list
        /// of two steps leads to the false call, and an empty list skips the removal and leads to
        /// the true call.
        /// </summary>
        private void GotoNextStep()
        {
            List<ScriptSyncStep> CurrentSteps = ui.Runtime.ScriptManager.CurrentSynSteps;
            if (CurrentSteps.Count > 0)
            {
                ui.Runtime.ScriptManager.CurrentSynSteps.RemoveAt(0);
            }
            if (CurrentSteps.Count == 0)
            {
                ui.Runtime.ScriptManager.GoNextSyn(true, false, ui.Runtime.DisplayScriptMode);
            }
            else
            {
                ui.Runtime.ScriptManager.GoNextSyn(false, false, ui.Runtime.DisplayScriptMode);
            }
        }

    }
}
