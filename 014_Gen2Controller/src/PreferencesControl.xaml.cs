/*
 * Preferences screen that shows and toggles the instrument's alternate-air setting, opens
 * date/time editing and returns to the tools view. Each handler resolves the UI context from the
 * Gen2 container instead of using the constructor's argument, and the code sets both radio buttons
 * as an exclusive pair.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Gen2Core;
using Unity;

namespace Gen2Controller
{
    public partial class PreferencesControl : UserControl
    {
        #region Construction

        public PreferencesControl(UIContext ui)
        {
            InitializeComponent();

            DataContext = ui;
        }

        #endregion Construction

        #region Public Methods

        /// <summary>
        /// Call this before showing the screen so that exactly one radio button matches the
        /// instrument's current alternate-air state.
        /// </summary>
        public void ShowPreferences()
        {
            var ui = Gen2Container.Current.Resolve<UIContext>();
            var isAlternateAirEnabled = ui.Runtime.Instrument.IsAlternateAirEnabled;
            AlternateAirEnabledRadioButton.IsChecked = isAlternateAirEnabled;
            AlternateAirDisabledRadioButton.IsChecked = !isAlternateAirEnabled;
        }

        #endregion Public Methods

        #region ButtonClickEvents

        private void EditTimeButton_Click(object sender, RoutedEventArgs e)
        {
            var ui = Gen2Container.Current.Resolve<UIContext>();
            ui.EditDateTime();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            var ui = Gen2Container.Current.Resolve<UIContext>();
            ui.NavigateToTools();
        }

        /// <summary>
        /// Alternate air is turned on in the runtime first, and then both buttons are set so the
        /// pair stays consistent.
        /// </summary>
        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            var ui = Gen2Container.Current.Resolve<UIContext>();
            ui.Runtime.SetAlternateAir(true);
            AlternateAirEnabledRadioButton.IsChecked = true;
            AlternateAirDisabledRadioButton.IsChecked = false;
        }

        /// <summary>
        /// This mirrors the enable handler: it turns alternate air off and swaps which button is
        /// checked.
        /// </summary>
        private void AlternateAirDisabledRadioButton_Click(object sender, RoutedEventArgs e)
        {
             var ui = Gen2Container.Current.Resolve<UIContext>();
            ui.Runtime.SetAlternateAir(false);
            AlternateAirEnabledRadioButton.IsChecked = false;
            AlternateAirDisabledRadioButton.IsChecked = true;
        }

        #endregion ButtonClickEvents
    }
}
