/*
 * A touch editor for a time-of-day script parameter, stepped by hour and minute buttons. Each
 * click changes the hour or minute held in an EditTimeHelper and then calls UpdateFromHelper.
 * UpdateFromHelper turns the two counts into a TimeSpan and writes it to the bound
 * ScriptParameter's CurrentValue. The helper is the only state the handlers share, so the value
 * written always reflects the helper and not any earlier CurrentValue.
 */
using Gen2Core;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Gen2Instrument;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for TimeScriptParameterTouchEditor.xaml
    /// </summary>
    public partial class TimeScriptParameterTouchEditor : UserControl
    {


        /// <summary>
        /// Must be set before any button is clicked, because every click handler ends in
        /// UpdateFromHelper, which dereferences this property without a null check.
        /// </summary>
        public TimeScriptParameter ScriptParameter
        {
            get { return (TimeScriptParameter)GetValue(ScriptParameterProperty); }
            set { SetValue(ScriptParameterProperty, value); }
        }
        // Using a DependencyProperty as the backing store for ScriptParameter.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ScriptParameterProperty =
            DependencyProperty.Register("ScriptParameter", typeof(TimeScriptParameter), typeof(TimeScriptParameterTouchEditor), new UIPropertyMetadata(null));




        /// <summary>
        /// The class holds the state of the time edit control
        /// </summary>
        public class EditTimeHelper : ObservableObject
        {

            private int currentHour;
            public int CurrentHour
            {
                get { return currentHour; }
                set
                {
                    currentHour = value;
                    RaisePropertyChanged("CurrentHour");
                }
            }

            private int currentMinute;
            public int CurrentMinute
            {
                get { return currentMinute; }
                set
                {
                    currentMinute = value;
                    RaisePropertyChanged("CurrentMinute");
                }
            }
        }
        /// <summary>
        /// The time helper
        /// </summary>
        private EditTimeHelper helper = new EditTimeHelper();
        /// <summary>
        /// Initializes a new instance of the <see cref="TimeScriptParameterTouchEditor"/> class.
        /// </summary>
        public TimeScriptParameterTouchEditor()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Updates the script parameter from helper.
        /// </summary>
        private void UpdateFromHelper()
        {
            // Converts hours to minutes and adds the minute count, so 2 hours and 30 minutes
            // become 150 minutes, a TimeSpan of 02:30:00.
            ScriptParameter.CurrentValue = TimeSpan.FromMinutes((helper.CurrentHour * 60) + helper.CurrentMinute);
        }
        /// <summary>
        /// Handles the Click event of the HourUpButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void HourUpButton_Click(object sender, RoutedEventArgs e)
        {
            // Clamps to 0 through 12, so a click at 12 writes 12 again and the hour stops there.
            helper.CurrentHour = Math.Max(0, Math.Min(12, helper.CurrentHour + 1));
            UpdateFromHelper();
        }
        /// <summary>
        /// Handles the Click event of the MinuteUpButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void MinuteUpButton_Click(object sender, RoutedEventArgs e)
        {
            // Minutes clamp at 59 and do not carry into the hour, so a click at 59 leaves 59 and
            // the hour unchanged.
            helper.CurrentMinute = Math.Max(0, Math.Min(59, helper.CurrentMinute + 1));
            UpdateFromHelper();
        }
        /// <summary>
        /// Handles the Click event of the HourDownButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void HourDownButton_Click(object sender, RoutedEventArgs e)
        {

            // The lower clamp stops the hour at 0, so it never goes negative and never wraps to
            // 12.
            helper.CurrentHour = Math.Max(0, Math.Min(12, helper.CurrentHour - 1));
            UpdateFromHelper();
        }
        /// <summary>
        /// Handles the Click event of the MinuteDownButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void MinuteDownButton_Click(object sender, RoutedEventArgs e)
        {

            // Stops at 0 without borrowing from the hour, so 1 hour 0 minutes stays 1:00 on this
            // click.
            helper.CurrentMinute = Math.Max(0, Math.Min(59, helper.CurrentMinute - 1));
            UpdateFromHelper();

        }
    }
}
