/*
 * Shows a modal keypad that builds a number as text and returns it from EditValue. Key buttons
 * append their label to the text box and Clear drops the last character. OK parses the text in the
 * current culture before hiding the window, and hiding ends ShowDialog.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Gen2UI
{
    /// <summary>
    /// A touch keypad for one number. Text that does not parse keeps the value passed in.
    /// </summary>
    public partial class NumericEditWindow : Window
    {
        double newValue;

        public NumericEditWindow()
        {
            Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            InitializeComponent();
        }

        public double EditValue(string valueName, double value)
        {
            // Preset to the caller's value so that Cancel, or text that fails to parse, returns it
            // unchanged.
            newValue = value;
            Title = valueName;
            EditTextBox.Text = value.ToString(CultureInfo.CurrentCulture);
            ShowDialog();
            return newValue;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string key = (string)(sender as Button).Content;
            if (key == ".")
                key = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            EditTextBox.Text += key;
        }

        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            if (EditTextBox.Text.Length > 0)
                EditTextBox.Text = EditTextBox.Text.Remove(EditTextBox.Text.Length - 1);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            double parsed;
            if (double.TryParse(EditTextBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out parsed))
                newValue = parsed;
            Hide();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }
    }
}
