/*
 * Shows an eject or load error message. OK hides the dialog and clears the barcode-not-supported
 * flag on the shared UI context.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;


namespace Gen2Controller
{
	/// <summary>
	/// Interaction logic for EjectLoadErrorControl.xaml
	/// </summary>
	public partial class EjectLoadErrorControl : UserControl
	{
		public EjectLoadErrorControl(UIContext ui)
		{
			this.ui = ui;
			InitializeComponent();
		}

		private UIContext ui;
		
		/// <summary>
		/// Only sets the message text. Showing the dialog is left to the caller.
		/// </summary>
		public void ShowError(string errorMessage)
		{
			this.ErrorTextBlock.Text = errorMessage;			
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			ui.HideEjectLoadErrorDialog();
			// hide barcode eject error
			ui.ShowBarcodeNotSupportError = false;
		}

	}
}
