/*
 * Fills in the message box title and text, and hides the box on OK. ShowMessage and ShowError
 * differ only in the title used when none is given and in the title colour, black or dark red.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Gen2Controller
{
    /// <summary>
    /// The touch UI's message and error box. DataContext is the UIContext; OK hides the dialog.
    /// </summary>
    public partial class MessageDialogControl : UserControl
    {
        public MessageDialogControl()
        {
            InitializeComponent();
        }

        public void ShowMessage(string title, string msg)
        {
            Set(title ?? "Message", msg, Brushes.Black);
        }

        public void ShowError(string title, string msg)
        {
            Set(title ?? "Error", msg, Brushes.DarkRed);
        }

        private void Set(string title, string msg, Brush titleBrush)
        {
            TitleTextBlock.Text = title;
            TitleTextBlock.Foreground = titleBrush;
            MessageTextBlock.Text = msg;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // OK does nothing unless DataContext is a UIContext, so the dialog stays shown until
            // one is set.
            UIContext ui = DataContext as UIContext;
            if (ui != null)
                ui.HideMessage();
        }
    }
}
