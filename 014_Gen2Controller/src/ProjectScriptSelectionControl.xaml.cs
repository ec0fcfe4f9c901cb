/*
 * Routes the three buttons of the script-selection screen to UIContext: cancel hides the tools,
 * and the two search buttons open the script-management or project-management screens. The
 * UIContext is stored before InitializeComponent runs.
 */
using System.Windows;
using System.Windows.Controls;
using Gen2UI;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for ProjectScriptSelectionControl.xaml
    /// </summary>
    public partial class ProjectScriptSelectionControl : UserControl
    {
        UIContext ui;

        public ProjectScriptSelectionControl(UIContext ui)
        {
            this.ui = ui;
            InitializeComponent();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ui.HideTools();
        }

        private void SearchScriptButton_Click(object sender, RoutedEventArgs e)
        {
            ui.NavigateToScriptManagement();
        }

        private void SearchApplicationButton_Click(object sender, RoutedEventArgs e)
        {
            ui.NavigateToProjectManagement();
        }
    }
}
