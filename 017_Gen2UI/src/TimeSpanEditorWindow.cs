/*
 * A modal keypad dialog that edits a TimeSpan as text, reused through the static Edit method.
 * EditValue formats the incoming value into NumericValue, shows the dialog, and returns newValue.
 * The digit, colon and delete buttons change the text box the same way as the string editor:
 * through synthetic input when the box is focused, otherwise at the end of the text. OK parses the
 * text into newValue, and IDataErrorInfo reports empty or unparseable text for NumericValue.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.ComponentModel;
using System.Globalization;

namespace Gen2UI
{
    public partial class TimeSpanEditorWindow : Window, IDataErrorInfo
    {
        public static readonly DependencyProperty NumericValueProperty = DependencyProperty.Register("NumericValue", typeof(string), typeof(TimeSpanEditorWindow), new UIPropertyMetadata(""));

        public string NumericValue
        {
            get { return (string)GetValue(NumericValueProperty); }
            set { SetValue(NumericValueProperty, value); }
        }

        public TimeSpanEditorWindow()
        {
            Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);

            InitializeComponent();

            // Captured after InitializeComponent, once the text box binding exists. UpdateSource
            // pushes keypad edits to the source immediately.
            textBinding = EditTextBox.GetBindingExpression(TextBox.TextProperty);
            DataContext = this;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Input stops once the text exceeds 14 characters.
            if (EditTextBox.Text.Length > 14)
                return;
            // Each digit button's Content is its digit as a string, turned back into a character.
            // For example, "7" becomes 7 and then '0' + 7, which is '7'.
            var number = int.Parse((string)(sender as Button).Content);
            if (EditTextBox.IsFocused)
            {
                EditTextBox.RaiseEvent(new TextCompositionEventArgs(InputManager.Current.PrimaryKeyboardDevice, new TextComposition(InputManager.Current, EditTextBox, char.ToString((char)('0' + number)))) { RoutedEvent = TextCompositionManager.TextInputEvent });
                textBinding.UpdateSource();
            }
            else
                EditTextBox.Text += char.ToString((char)('0' + number));
        }

        /// <summary>
        /// Inserts the ':' separator between the days, hours, minutes and seconds fields, with the
        /// same 14-character limit.
        /// </summary>
        private void DotButton_Click(object sender, RoutedEventArgs e)
        {
            if (EditTextBox.Text.Length <= 14)
            {
                if (EditTextBox.IsFocused)
                {
                    EditTextBox.RaiseEvent(new TextCompositionEventArgs(InputManager.Current.PrimaryKeyboardDevice, new TextComposition(InputManager.Current, EditTextBox, ":")) { RoutedEvent = TextCompositionManager.TextInputEvent });
                    textBinding.UpdateSource();
                }
                else
                    EditTextBox.Text += ":";
            }
        }

        /// <summary>
        /// Deletes one character, like a backspace, rather than clearing all the text.
        /// </summary>
        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            if (EditTextBox.IsFocused)
            {
                EditTextBox.RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(EditTextBox), 0, Key.Back) { RoutedEvent = Keyboard.KeyDownEvent });
                textBinding.UpdateSource();
            }
            else if (EditTextBox.Text.Length > 0)
                EditTextBox.Text = EditTextBox.Text.Remove(EditTextBox.Text.Length - 1);
        }

        System.Windows.Data.BindingExpression textBinding;
        /// <summary>
        /// Holds the value passed to EditValue until OK replaces it.
        /// </summary>
        TimeSpan newValue;

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Blank or whitespace-only text is taken as a zero TimeSpan.
            if (String.IsNullOrWhiteSpace(EditTextBox.Text))
                newValue = new TimeSpan();
            else
            {
                // For example, "1:30" gives one hour thirty minutes, and "2:0:15:00" gives two
                // days and fifteen minutes.
                TimeSpan timeParse;
                // Accepts d:h:m:s, h:m:s, h:m, or hours only. Text that does not parse leaves newValue
                // unchanged, which is the value passed in.
                if (TimeSpan.TryParseExact(EditTextBox.Text, new[] { @"d\:h\:m\:s", @"h\:m\:s", @"h\:m", @"%h" }, CultureInfo.CurrentCulture, TimeSpanStyles.None, out timeParse))
                    newValue = timeParse;
            }

            Hide();
        }

        /// <summary>
        /// Leaves newValue as the incoming value, so Edit returns it unchanged.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        /// <summary>
        /// Blocks in ShowDialog until OK or Cancel hides the window, then returns the result.
        /// </summary>
        public TimeSpan EditValue(string valueName, TimeSpan value)
        {
            newValue = value;
            Title = valueName;
            // The value is shown zero-padded, for example 1:05:00 is shown as 01:05:00. Whole days,
            // when present, are shown as a leading d: part.
            NumericValue = value.Days > 0 ? value.ToString(@"d\:hh\:mm\:ss") : value.ToString(@"hh\:mm\:ss");
            ShowDialog();

            return newValue;
        }

        private static TimeSpanEditorWindow editor;

        /// <summary>
        /// Creates the shared window on first use. Every later call reuses it through EditValue.
        /// </summary>
        public static TimeSpan Edit(string valueName, TimeSpan value)
        {
            if (editor == null)
            {
                editor = new TimeSpanEditorWindow();
            }
            return editor.EditValue(valueName, value);
        }

        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        /// <summary>
        /// Only NumericValue is checked. Its error is "This cannot be empty" when blank and "This
        /// is not a valid time" when the text box text matches none of the formats OK accepts. Any
        /// other name returns no error.
        /// </summary>
        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "NumericValue":
                        if (string.IsNullOrWhiteSpace(NumericValue))
                            return "This cannot be empty";
                        TimeSpan timeParse;
                        if (!TimeSpan.TryParseExact(EditTextBox.Text, new[] { @"d\:h\:m\:s", @"h\:m\:s", @"h\:m", @"%h" }, CultureInfo.CurrentCulture, TimeSpanStyles.None, out timeParse))
                            return "This is not a valid time";
                        break;
                }
                return null;
            }
        }

        /// <summary>
        /// Focus and a full selection let the first keypad entry replace the displayed value.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            EditTextBox.Focus();
            EditTextBox.SelectAll();
        }
    }
}
