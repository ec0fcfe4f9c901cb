/*
 * Shows the user list and passes add, edit, delete and cancel actions to the shared UIContext,
 * which is also the XAML binding source. Edit and delete take the User from the clicked button's
 * DataContext, and add passes null.
 */
using Gen2Core;
using System.Windows;
using System.Windows.Controls;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for UserManagementControl.xaml
    /// </summary>
    public partial class UserManagementControl : UserControl
    {
        private UIContext ui;

        public UserManagementControl(UIContext ui)
        {
            this.ui = ui;
            this.InitializeComponent();

            this.DataContext = this.ui;

            // The paging controller is attached once here and refreshed in UserControl_Loaded.
            UserScrollViewerController.AttachPagingScrollViewer(this.UserScrollViewer);
        }

        private void AddUserButton_Click(object sender, RoutedEventArgs e)
        {
            this.ui.NavigateToAddEditUser(null);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.ui.HideTools();
        }

        private void EditUserButton_Click(object sender, RoutedEventArgs e)
        {
            // If the button's DataContext is not a User, the cast yields null, the same value
            // AddUserButton_Click passes.
            this.ui.NavigateToAddEditUser((sender as Control).DataContext as User);
        }

        private void DeleteUserButton_Click(object sender, RoutedEventArgs e)
        {
            this.ui.ShowUserDeletionDialog((sender as Control).DataContext as User);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.UserScrollViewerController.UpdateController();
        }
    }
}
