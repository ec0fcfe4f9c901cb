/*
 * Shows one protocol synchronization step in a WPF control and passes the user's choice to the
 * protocol manager, which it reaches through the shared UIContext. A caller drives the display by
 * passing a SynchronizeState to UpdateScreen. UpdateScreen fills the name, date and description
 * from the manager's active step, then shows or hides the prompt buttons, the info grid and the
 * busy indicator for that state. The Yes, Skip and Cancel handlers hand control back to the
 * manager through StartSynchronize or GoNextSyn. The check box keeps the manager's DoNotAskAgain
 * flag in step with the control.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for SynchronizeProtocolStepControl.xaml
    /// </summary>
    public partial class SynchronizeProtocolStepControl : UserControl
    {
        /// <summary>
        /// Holds the runtime whose PclManager supplies the step data and receives every button
        /// action.
        /// </summary>
        private UIContext ui;
        /// <summary>
        /// Serializes UpdateScreen calls on this instance; the click handlers never take this lock.
        /// </summary>
        private object readLock = new object();

        public SynchronizeProtocolStepControl(UIContext ui)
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
                if (ui.Runtime.PclManager.ActiveSynStep != null)
                {
                    NameTextBlock.Text = ui.Runtime.PclManager.ActiveSynStep.DesName;
                    DateTextBlock.Text = ui.Runtime.PclManager.ActiveSynStep.LastModifyDate;
                    DesTextBlock.Text = ui.Runtime.PclManager.ActiveSynStep.DesDescription;
                    // Reading the flag on each refresh keeps the check box matching the manager's
                    // value, even if that value was changed elsewhere.
                    NotAskCheckBox.IsChecked = ui.Runtime.PclManager.DoNotAskAgain;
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
                            StatusText.Text = "The following protocol exists. Do you want to overwrite it?";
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

                            StatusText.Text = "Copying following protocol in progress...";
                            BusySprocket.IsIndeterminate = true;
                            BusySprocket.Visibility = Visibility.Visible;
                            CancelButton.Visibility = Visibility.Hidden;
                            ScriptInfoGrid.Visibility = Visibility.Visible;

                            break;
                        }
                    // Unlike Copying, Updating also hides the info grid, so the step's name, date
                    // and description are not shown.
                    case SynchronizeState.Updateing:
                        {
                            YesButton.Visibility = Visibility.Hidden;
                            SkipButton.Visibility = Visibility.Hidden;
                            NotAskCheckBox.Visibility = Visibility.Hidden;

                            StatusText.Text = "Protocol updating in progress...";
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
                // the protocol display mode.
                ui.Runtime.PclManager.ActiveSynStep.WillOverwrite = false;

            ui.Runtime.PclManager.StartSynchronize(ui.Runtime.DisplayProtocolMode);

        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel calls GoNextSyn with the first argument false and the second true, the
            // reverse of the Skip path when steps remain.
            ui.Runtime.PclManager.GoNextSyn(false, true, ui.Runtime.DisplayProtocolMode);
        }

        private void NotAskCheckBox_Clicked(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate (null) check box is stored as
            // false.
            if (NotAskCheckBox.IsChecked == true)
            {
                ui.Runtime.PclManager.DoNotAskAgain = true;
            }
            else
            {
                ui.Runtime.PclManager.DoNotAskAgain = false;
            }
        }

        private void SkipButton_Click(object sender, RoutedEventArgs e)
        {
            GotoNextStep();
        }

        /// <summary>
        /// Drops the first queued step if there is one, then calls GoNextSyn with the first
        /// argument true when the list's Count reads zero and false otherwise; for example, a list
        /// of three steps leads to the false call, and an empty list skips the removal and leads to
        /// the true call.
        /// </summary>
        private void GotoNextStep()
        {
            List<ItemFileSyncStep> CurrentSteps = ui.Runtime.PclManager.CurrentSynSteps;
            if (CurrentSteps.Count > 0)
            {
                ui.Runtime.PclManager.CurrentSynSteps.RemoveAt(0);
            }
            if (CurrentSteps.Count == 0)
            {
                ui.Runtime.PclManager.GoNextSyn(true, false, ui.Runtime.DisplayProtocolMode);
            }
            else
            {
                ui.Runtime.PclManager.GoNextSyn(false, false, ui.Runtime.DisplayProtocolMode);
            }
        }

    }
}
