/*
 * Shows the eject options. Each button hides the dialog first, and the eject buttons then execute
 * the matching runtime command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;


namespace Gen2Controller
{
	/// <summary>
	/// Interaction logic for EjectChoiceControl.xaml
	/// </summary>
	public partial class EjectChoiceControl : UserControl
	{
		public EjectChoiceControl(UIContext ui)
		{
			this.ui = ui;
			InitializeComponent();
		}

		public UIContext ui;

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			ui.HideEjectChoiceDialog();

		}

		/// <summary>
		/// Hiding comes before Execute, so the dialog is already closed when the command runs.
		/// </summary>
		private void EjectWithInterfacePlateButton_Click(object sender, RoutedEventArgs e)
		{
			ui.HideEjectChoiceDialog();
			ui.Runtime.EjectWithInterfacePlateCommand.Execute(null);
		}

		private void EjectWithoutInterfacePlateButton_Click(object sender, RoutedEventArgs e)
		{
			ui.HideEjectChoiceDialog();
			ui.Runtime.EjectWithoutInterfacePlateCommand.Execute(null);
		}

	}
}
