/*
 * A WPF window lets the user enter a number on an on-screen keypad and then hands the result to a
 * callback. A caller sets it up with EditNumber, giving a title, integer or floating mode, an
 * optional start value and an action. The digit, separator and clear buttons edit EditTextBox. OK
 * parses the bound Text in the chosen mode, shows any failure through LastError, hides the dialog
 * via the UIContext and runs the action with the parsed value on a background task; Cancel only
 * hides it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Threading.Tasks;
using Gen2UI;


namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for CalloutEditNumberControl.xaml
    /// </summary>
    public partial class CalloutEditNumberControl : Window
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(CalloutEditNumberControl), new UIPropertyMetadata(""));
        public static readonly DependencyProperty LastErrorProperty = DependencyProperty.Register("LastError", typeof(string), typeof(CalloutEditNumberControl), new UIPropertyMetadata(null));
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public string LastError 
        {
            get { return (string)GetValue(LastErrorProperty); }
            set { SetValue(LastErrorProperty, value); }
        }
        UIContext ui;
        bool floating;
        /// <summary>
        /// The bound value is moved between Text and the box by hand at two points: EditNumber
        /// pushes it to the box, and OK pulls it back before parsing.
        /// </summary>
        private BindingExpression textBinding;
        private Action<double> okAction;
        double lastValue;

        public CalloutEditNumberControl(UIContext ui)
        {
            this.ui = ui;
            
            InitializeComponent();
            this.DataContext = this;
            textBinding = EditTextBox.GetBindingExpression(TextBox.TextProperty);

        }

        /// <summary>
        /// A null v leaves Text and lastValue as the previous use left them. Integer mode truncates
        /// the start value, so 3.7 becomes 3.
        /// </summary>
        public void EditNumber(string title, bool floating, double? v, Action<double> okAction, FrameworkElement element=null)
        {
            TitleTextBlock.Text = title;
            this.okAction = okAction;
            // Hidden rather than Collapsed keeps the separator button's space in the layout in
            // integer mode.
            CommaButton.Visibility = floating ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            this.floating = floating;
            if (floating)
            {
                if (v.HasValue)
                {
                    lastValue = v.Value;
                    Text = lastValue.ToString();
                }
            }

            else
            {
                if (v.HasValue)
                {
                    lastValue = (int)v.Value;
                    Text = lastValue.ToString();
                }

            }
            // Copies Text into EditTextBox so the box shows the new start value.
            textBinding.UpdateTarget();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Input is ignored once the box already holds more than 14 characters.
            if (EditTextBox.Text.Length > 14)
                return;
            // Each digit button's Content must be a single digit string, or int.Parse throws. A
            // Content of "7" gives '0' + 7, which is the character '7'.
            int value = int.Parse((string)((Button)sender).Content);
            // While the box is focused, raising TextInput inserts at the caret the way real typing
            // does; otherwise the digit is appended at the end.
            if (EditTextBox.IsFocused)
                EditTextBox.RaiseEvent(new TextCompositionEventArgs(InputManager.Current.PrimaryKeyboardDevice, new TextComposition(InputManager.Current, EditTextBox, ((char)('0' + value)).ToString())) { RoutedEvent = TextCompositionManager.TextInputEvent });
            else
                EditTextBox.Text += ((char)('0' + value)).ToString();
            LastError = null;
        }

        private void ButtonComma_Click(object sender, RoutedEventArgs e)
        {
            if (EditTextBox.Text.Length > 14)
                return;
            
            // The separator comes from the current culture, the same culture double.TryParse uses
            // on OK.
            if (EditTextBox.IsFocused)
                EditTextBox.RaiseEvent(new TextCompositionEventArgs(InputManager.Current.PrimaryKeyboardDevice, new TextComposition(InputManager.Current, EditTextBox, CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)) { RoutedEvent = TextCompositionManager.TextInputEvent });
            else
                EditTextBox.Text += CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            LastError = null;
        }

        /// <summary>
        /// Holds the start value after EditNumber and the parsed value after a successful OK.
        /// </summary>
        public double LastValue
        {
            get { return lastValue; }
            set { lastValue = value; }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Pulls the box's current text into Text so parsing sees exactly what is shown.
            textBinding.UpdateSource();
            if (floating)
            {
                double parsed;
                if (!double.TryParse(Text, out parsed))
                {
                    LastError = "This is not a valid number";
                    return;
                }
                // An empty string clears the error shown after a failed OK.
                LastError = "";
                lastValue = parsed;
            }
            else
            {
                int value;
                if (!Int32.TryParse(Text, out value))
                {
                    LastError = "This is not a valid number";
                    return;
                }
                LastError = "";
                lastValue = value;
            }
            // The dialog is hidden before the action runs. The action then runs on a thread-pool
            // thread, so any work it does on WPF objects must go through their Dispatcher.
            ui.HideCalloutEditNumberDialog();
            if (okAction != null)
            {
                Task tsk = Task.Factory.StartNew(() => 
                {
                    okAction(lastValue);
                });
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ui.HideCalloutEditNumberDialog();
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            // When focused, a Backspace key event deletes at the caret; otherwise the last
            // character is dropped, and an empty box is left unchanged.
            if (EditTextBox.IsFocused)
                EditTextBox.RaiseEvent( new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(EditTextBox), 0, Key.Back) { RoutedEvent = Keyboard.KeyDownEvent } );
            else if (EditTextBox.Text.Length > 0)
                EditTextBox.Text = EditTextBox.Text.Remove(EditTextBox.Text.Length - 1);
            LastError = null;
        }
    }
}
