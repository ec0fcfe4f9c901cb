/*
 * Numeric keypad dialog that takes a password in a PasswordBox and passes it to a caller's
 * callback. EditPassword sets the title and callback and resets the box for each use. Digit and
 * clear buttons edit the box, and OK hides the dialog through the injected UIContext before
 * handing the entered text to the callback on a background task.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Gen2Core;
using Gen2UI;
using Gen2Data;
using Unity;
using System.Threading.Tasks;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for EditPasswordControl.xaml
    /// </summary>
    public partial class EditPasswordControl : System.Windows.Controls.UserControl
    {

        UIContext ui;
        public EditPasswordControl(UIContext ui)
        {
            this.ui = ui;
            InitializeComponent();
            this.DataContext = this;
        }

        private System.Action<string> okAction;

        public void EditPassword(string title, System.Action<string> okAction)
        {
            this.TitleTextBlock.Text = title;
            this.okAction = okAction;
            // Set to null on every call, which is how the box is reset between uses.
            this.PasswordTextBox.Password = null;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Same 15-character cap and digit-only Content rule as the number keypad. With focus,
            // a synthetic TextInput event inserts the digit at the caret.
            if (this.PasswordTextBox.Password.Length > 14)
                return;
            Button bt = sender as Button;

            string btNum = bt.Content as string;

            int btNumInt = int.Parse(btNum);
            if (PasswordTextBox.IsFocused)
            {
                RoutedEventArgs key = new TextCompositionEventArgs(System.Windows.Input.InputManager.Current.PrimaryKeyboardDevice, new TextComposition(System.Windows.Input.InputManager.Current, this.PasswordTextBox, (((Char)(btNumInt + 48))).ToString()))
                {
                    RoutedEvent = TextCompositionManager.TextInputEvent
                };
                this.PasswordTextBox.RaiseEvent(key);
            }
            else
            {

                PasswordTextBox.Password = PasswordTextBox.Password + ((Char)(btNumInt + 48)).ToString();
            }
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            if (PasswordTextBox.IsFocused)
            {
                RoutedEventArgs key = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(PasswordTextBox), 0, System.Windows.Input.Key.Back)
                {
                    RoutedEvent = Keyboard.KeyDownEvent
                };

                this.PasswordTextBox.RaiseEvent(key);
            }
            else
            {
                // Without focus, the last character is removed; an empty box is left unchanged.
                if (PasswordTextBox.Password.Length > 0)
                    PasswordTextBox.Password = PasswordTextBox.Password.Remove(PasswordTextBox.Password.Length - 1);
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            ui.HideEditPasswordDialog();
            if (this.okAction != null)
            {
                // Read into a local on the UI thread before the task starts, because WPF controls
                // may only be accessed from the thread that created them. The task therefore gets
                // the value as it was when OK was pressed.
                string password = PasswordTextBox.Password;
                System.Threading.Tasks.Task.Factory.StartNew(() => okAction(password));
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ui.HideEditPasswordDialog();
        }
    }
}
