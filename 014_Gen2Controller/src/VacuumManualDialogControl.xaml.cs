/*
 * Manual vacuum dialog that loads the instrument's last vacuum state into two radio buttons and
 * sends on, off, cancel and load commands to the runtime. Each handler resolves UIContext from
 * Gen2Container on every call instead of keeping a reference.
 */
using Gen2Core;
using Gen2Instrument;
using Unity;
using System.Windows;
using System.Windows.Controls;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for VacuumManualDialogControl.xaml
    /// </summary>
    public partial class VacuumManualDialogControl : UserControl
    {
        public VacuumManualDialogControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Setting IsChecked here can raise a Checked handler, which then sends OnVacuum or
        /// OffVacuum for the state just read.
        /// </summary>
        public void InitVacuumControl()
        {
            bool state = Gen2Container.Current.Resolve<UIContext>().Runtime.Instrument.Device.LastVacuumState;
            VacuumOffRadioButton.IsChecked = !state;
            VacuumOnRadioButton.IsChecked = state;
        }

        private void VacuumOnRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            Gen2Container.Current.Resolve<UIContext>().Runtime.OnVacuum();
        }

        private void VacuumOffRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            Gen2Container.Current.Resolve<UIContext>().Runtime.OffVacuum();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Vacuum checking is cancelled before the dialog is hidden. LoadButton_Click follows
            // the same order after calling LoadAfterVacuumChecking.
            Gen2Container.Current.Resolve<UIContext>().Runtime.CancelVacuumChecking();
            Gen2Container.Current.Resolve<UIContext>().HideVacuumManualDialog();
        }

        private void LoadButton_Click(object sender, RoutedEventArgs e)
        {
            Gen2Container.Current.Resolve<UIContext>().Runtime.LoadAfterVacuumChecking();
            Gen2Container.Current.Resolve<UIContext>().HideVacuumManualDialog();
        }
    }
}
