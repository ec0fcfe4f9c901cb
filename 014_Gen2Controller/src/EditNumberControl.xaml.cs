/*
 * Numeric keypad dialog that collects an integer or a decimal, validates it and passes it to a
 * caller's callback. EditNumber sets up each use with a title, decimal mode, starting value,
 * optional inclusive range and callback, then pushes Text into the text box through the stored
 * binding expression. Digit, decimal point and clear buttons edit the box, either by raising input
 * events on it when it has focus or by changing its text directly. OK pulls the box back into Text
 * and parses it in the chosen mode. On failure it shows an error in LastError and stays open; on
 * success it hides the dialog through the injected UIContext and runs the callback on a background
 * task.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Gen2Core;
using Gen2UI;
using Gen2Data;
using Unity;
using System.Threading.Tasks;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for EditNumberControl.xaml
    /// </summary>
    public partial class EditNumberControl : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// Registered under the name Text, which is the name bindings use; the field's own name
        /// does not affect binding.
        /// </summary>
        public static readonly DependencyProperty BarcodeProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(EditNumberControl),
                new UIPropertyMetadata(""));

        public string Text
        {
            get { return (string)GetValue(BarcodeProperty); }
            set { SetValue(BarcodeProperty, value); }
        }

        /// <summary>
        /// Null clears the message; OK sets it to an empty string on success.
        /// </summary>
        public static readonly DependencyProperty LastErrorProperty =
            DependencyProperty.Register("LastError", typeof(string), typeof(EditNumberControl),
                                        new UIPropertyMetadata(null));

        public string LastError
        {
            get { return (string)GetValue(LastErrorProperty); }
            set { SetValue(LastErrorProperty, value); }
        }

        UIContext ui;
        public EditNumberControl(UIContext ui)
        {
            this.ui = ui;
            InitializeComponent();
            this.DataContext = this;
            // Must follow InitializeComponent, which creates EditTextBox and its binding. The
            // stored expression pushes Text into the box and pulls typed text back.
            this.textBinding = this.EditTextBox.GetBindingExpression(TextBox.TextProperty);
        }

        private bool floating;
        private System.Action<double> okAction;
        private bool shouldCheckRange;
        private double minValue;
        private double maxValue;
        private BindingExpression textBinding;
        private double lastValue = 0;

        public void EditNumber(string title, bool floating, double? v, System.Action<double> okAction, double minv =100, double maxv= 0)
        {
            this.TitleTextBlock.Text = title;
            // Range checking is on only when minv is strictly below maxv, so the defaults of 100
            // and 0, or equal bounds, turn it off.
            if (minv < maxv)
            {
                this.shouldCheckRange = true;
                this.minValue = minv;
                this.maxValue = maxv;
            }
            else
            {
                this.shouldCheckRange = false;
            }
            this.okAction = okAction;
            // Hidden keeps the button's layout space, so the keypad does not shift between modes.
            this.CommaButton.Visibility = floating ? Visibility.Visible : Visibility.Hidden;
            this.floating = floating;
            if (floating)
            {
                // With no starting value, Text and lastValue keep whatever the previous use left.
                if (v.HasValue)
                {
                    lastValue = v.Value;
                    this.Text = lastValue.ToString();
                }
            }
            else
            {
                if (v.HasValue)
                {
                    // Integer mode truncates toward zero: 3.7 becomes 3 and -3.7 becomes -3.
                    lastValue = (int)v.Value;
                    this.Text = lastValue.ToString();
                }
            }
            // Refreshes the text box from Text so it shows the value just loaded.
            this.textBinding.UpdateTarget();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Input is refused once the box holds more than 14 characters, so these buttons can
            // fill it to at most 15.
            if (this.EditTextBox.Text.Length > 14)
                return;
            Button bt = sender as Button;

            string btNum = bt.Content as string;

            // Every button wired to this handler must have a digit string as Content, or int.Parse
            // throws. Adding 48 turns 0–9 into the characters '0'–'9'.
            int btNumInt = int.Parse(btNum);

            if (EditTextBox.IsFocused)
            {
                // With focus, a synthetic TextInput event lets the TextBox insert at its caret as
                // if the digit were typed. Without focus, the digit is appended at the end.
                RoutedEventArgs key = new TextCompositionEventArgs(System.Windows.Input.InputManager.Current.PrimaryKeyboardDevice, new TextComposition(System.Windows.Input.InputManager.Current, this.EditTextBox, (((Char)(btNumInt + 48))).ToString()))
                {
                    RoutedEvent = TextCompositionManager.TextInputEvent
                };
                this.EditTextBox.RaiseEvent(key);
            }
            else
            {

                EditTextBox.Text = EditTextBox.Text + ((Char)(btNumInt + 48)).ToString();
            }
            // Any input clears the previous error message.
            this.LastError = null;
        }

        private void ButtonComma_Click(object sender, RoutedEventArgs e)
        {
            if (EditTextBox.Text.Length > 14)
                return;

            if (EditTextBox.IsFocused)
            {
                RoutedEventArgs key = new TextCompositionEventArgs(System.Windows.Input.InputManager.Current.PrimaryKeyboardDevice, new TextComposition(System.Windows.Input.InputManager.Current, this.EditTextBox,"."))
                {
                    RoutedEvent = TextCompositionManager.TextInputEvent
                };
                this.EditTextBox.RaiseEvent(key);
            }
            else
            {
                EditTextBox.Text = EditTextBox.Text + ".";
            }
            this.LastError = null;
        }

        public double LastValue
        {
            get { return lastValue;  }
            set 
            {
                lastValue = value; 
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Pulls the text box's content into Text before parsing, so the value checked is the
            // one on screen.
            this.textBinding.UpdateSource();
            if (floating)
            {
                double parsed;
                // Decimal path: the bounds are inclusive, so with 0 and 10, 10 passes and 10.01
                // fails. On any failure the dialog stays open and lastValue keeps its old value.
                if (double.TryParse(Text, out parsed))
                {
                    if (this.shouldCheckRange)
                    {
                        if (parsed < minValue || parsed > maxValue)
                        {
                            this.LastError = "Input value is out of range";
                            return;
                        }
                        else
                        {
                            this.LastError = "";
                            lastValue = parsed;
                        }
                    }
                    else
                    {
                        this.LastError = "";
                        lastValue = parsed;
                    }
                }
                else
                {
                    this.LastError = "This is not a valid number";
                    return;
                }
            }
            else
            {
                int parsed;
                // Integer path: text with a decimal point, such as 12.5, fails int.TryParse and is
                // reported as not a valid number.
                if (int.TryParse(Text, out parsed))
                {
                    if (this.shouldCheckRange)
                    {
                        if (parsed < minValue || parsed > maxValue)
                        {
                            this.LastError = "Input value is out of range";
                            return;
                        }
                        else
                        {
                            this.LastError = "";
                            lastValue = parsed;
                        }
                    }
                    else
                    {
                        this.LastError = "";
                        lastValue = parsed;
                    }
                }
                else
                {
                    this.LastError = "This is not a valid number";
                    return;
                }
            }

            ui.HideEditNumberDialog();
            if (this.okAction != null)
            {
                // The callback runs on a thread-pool task after the dialog is hidden, so its
                // exceptions stay in the task and do not reach this handler. The lambda reads the
                // lastValue field when it runs, not when it is queued.
                System.Threading.Tasks.Task.Factory.StartNew(() => okAction(lastValue));
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ui.HideEditNumberDialog();
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            // With focus, a synthetic Backspace key press is raised on the box. Without focus, the
            // last character is dropped, and an empty box is left as is.
            if (EditTextBox.IsFocused)
            {
                RoutedEventArgs key = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(EditTextBox), 0, System.Windows.Input.Key.Back)
                {
                    RoutedEvent = Keyboard.KeyDownEvent
                };

                this.EditTextBox.RaiseEvent(key);
            }
            else
            {
                if (EditTextBox.Text.Length > 0)
                    EditTextBox.Text = EditTextBox.Text.Remove(EditTextBox.Text.Length - 1);
            }
            this.LastError = null;
        }
    }
}
