using System.Windows;

namespace Gen2UI
{
    /// <summary>
    /// A touch message box: OK, and Cancel when asking.
    /// </summary>
    public partial class MessageWindow : Window
    {
        bool result;

        public MessageWindow()
        {
            Resources.MergedDictionaries.Add(SharedDictionaryManager.SharedDictionary);
            InitializeComponent();
        }

        /// <summary>
        /// Returns true for OK; with showCancel a Cancel button is offered and returns false.
        /// </summary>
        public static bool ShowMessage(string message, bool showCancel)
        {
            MessageWindow window = new MessageWindow();
            window.MessageText.Text = message;
            window.CancelButton.Visibility = showCancel ? Visibility.Visible : Visibility.Collapsed;
            window.ShowDialog();
            return window.result;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            result = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            result = false;
            Close();
        }
    }
}
