/*
 * Code-behind for a user control that shows an error text inside ErrorBorder and hides it again by
 * collapsing the border, which also frees its layout space.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Gen2Controller
{
    public partial class EjectLoadControl : UserControl
    {
        public EjectLoadControl()
        {
            InitializeComponent();
        }

        public void ShowEjectLoadError(string errorMessage)
        {
            this.ErrorMessage.Text = errorMessage;
            this.ErrorBorder.Visibility = Visibility.Visible;
        }

        public void HideEjectLoadError()
        {
            this.ErrorBorder.Visibility = Visibility.Collapsed;
        }
    }
}
