/*
 * A WPF control for confirming a script reschedule. Its Apply and Cancel buttons set a flag on the
 * runtime and then ask it to reschedule or to cancel. CancelRescheduleUI and AdjustMinTime walk
 * the items of ParameterEditors and find the HarvestDelayScriptParameterTouchEditor inside each
 * item's container. They then reset that editor or adjust its minimum time. Neither does anything
 * when no script is selected.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for ConfirmationWindowScriptRun.xaml
    /// </summary>
    public partial class ConfirmationWindowScriptRun : UserControl
    {
        private UIContext ui;

        public ConfirmationWindowScriptRun(UIContext gui)
        {
            this.ui = gui;
            this.InitializeComponent();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before the runtime call: true here, false in ApplyButton_Click.
            this.ui.Runtime.IsRescheduleCancelHide = true;
            this.ui.Runtime.CancelRescheduleScriptDelay();
        }

        public void CancelRescheduleUI()
        {
            if (ui.Runtime.SelectedScript != null)
            {
                //adjust values
                foreach (object ob in ParameterEditors.Items)
                {
                    // ContainerFromItem gives null when no container has been generated for the
                    // item yet; FindVisualChild then returns null and the item is skipped.
                    ContentPresenter cp = ParameterEditors.ItemContainerGenerator.ContainerFromItem(ob) as ContentPresenter;
                    HarvestDelayScriptParameterTouchEditor hdspte = FindVisualChild<HarvestDelayScriptParameterTouchEditor>(cp);
                    // Restores the editor from the last delay record; a period of 1 h 30 min is
                    // passed as 90.0 minutes.
                    if (hdspte != null)
                        hdspte.RestoreInit(ui.Runtime.ScriptModule.LastScriptDelayRecord.SliderValue, ui.Runtime.ScriptModule.LastScriptDelayRecord.Period.TotalMinutes);
                }
            }
        }

        public void AdjustMinTime()
        {
            if (ui.Runtime.SelectedScript != null)
            {
                //adjust values
                foreach (object ob in ParameterEditors.Items)
                {
                    ContentPresenter cp = ParameterEditors.ItemContainerGenerator.ContainerFromItem(ob) as ContentPresenter;
                    HarvestDelayScriptParameterTouchEditor hdspte = FindVisualChild<HarvestDelayScriptParameterTouchEditor>(cp);
                    if (hdspte != null)
                        hdspte.AdjustMinTime();
                }
            }
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            this.ui.Runtime.IsRescheduleCancelHide = false;
            this.ui.Runtime.RescheduleScriptDelay();
        }

        /// <summary>
        /// A depth-first search that tests each child before descending into it, so it returns the
        /// first match in visual order, or null for a null root or no match.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        return (T)child;
                    }
                    T childOfChild = FindVisualChild<T>(child);
                    if (childOfChild != null)
                    {
                        return childOfChild;
                    }
                }
            }
            return null;
        }
    }
}
