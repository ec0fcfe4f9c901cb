/*
 * A user control whose buttons select the script bound as their DataContext on the runtime. A
 * valid script then starts simulating; an invalid one is unselected and its description is shown
 * as an error.
 */
using System.Windows;
using System.Windows.Controls;

namespace Gen2Controller
{
	public partial class ScriptSelectionControl : UserControl
	{
		private UIContext ui;

		public ScriptSelectionControl(UIContext ui)
		{
			this.InitializeComponent();
            this.ui = ui;
		}

		#region Methods
		#region Event Handling

		private void Button_Click(object sender, RoutedEventArgs e)
		{
            // We set here the selected script based on the clicked control's DataContext
			this.ui.Runtime.SelectedScript = (e.Source as Control).DataContext as ScriptInformation;
			// The description is read into a local before UnSelectScript, so the message is taken
			// from the script that was clicked.
			if (!this.ui.Runtime.SelectedScript.IsValid)
			{
				var errorMessage = this.ui.Runtime.SelectedScript.Description;
				this.ui.Runtime.UnSelectScript();
				this.ui.ShowError(errorMessage);
				return;
			}
			this.ui.Runtime.RunScriptSimulation();
		}

		#endregion
		#endregion
	}
}
