using System.Windows;
using System.Windows.Controls;

namespace Gen2Controller
{
    /// <summary>
    /// Represents the tools control
    /// </summary>
    public partial class ToolsControl : UserControl
    {
        /// <summary>
        /// The UI context
        /// </summary>
        private UIContext ui;
        /// <summary>
        /// Initializes a new instance of the <see cref="ToolsControl"/> class.
        /// </summary>
        /// <param name="ui">The UI.</param>
        public ToolsControl(UIContext ui)
        {
            // Assigned before InitializeComponent, so handlers raised while the XAML loads already
            // have the context.
            this.ui = ui;
            InitializeComponent();
        }
        /// <summary>
        /// Handles the Click event of the CancelButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closes the tools view through the shared UI context; this control keeps no
            // navigation state of its own.
            ui.HideTools();
        }

        /// <summary>
        /// Handles the Click event of the DiagnosticsButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void DiagnosticsButton_Click(object sender, RoutedEventArgs e)
        {
            // Each button only delegates to UIContext, which owns which page is shown.
            ui.NavigateToDiagnostics();
        }

        /// <summary>
        /// Handles the Click event of the ManageUsersButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void ManageUsersButton_Click(object sender, RoutedEventArgs e)
        {
            // This control does not check user rights before navigating.
            ui.NavigateToUserManagement();
        }

        /// <summary>
        /// Handles the Click event of the PreferencesButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void PreferencesButton_Click(object sender, RoutedEventArgs e)
        {
            ui.NavigateToPreferences();
        }
        /// <summary>
        /// Handles the Click event of the ScriptManagmentButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void ScriptManagmentButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the script operation choice, not a specific script.
            ui.NavigateToSelectScriptOperation();
        }
        /// <summary>
        /// Handles the Click event of the ProtocolManagmentButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void ProtocolManagmentButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the protocol operation choice, not a specific protocol.
            ui.NavigateToSelectProtocolOperation();
        }
    }
}
