/*
 * Confirms deletion of one user: AskUser stores the user and shows its name, and the delete button
 * removes that user by GUID through the runtime's UserManager before closing the dialog.
 */
using Gen2Core;
using System.Windows;
using System.Windows.Controls;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for ConfirmUserDeletionControl.xaml
    /// </summary>
    public partial class ConfirmUserDeletionControl : UserControl
    {
        User user;
        UIContext ui;
        public ConfirmUserDeletionControl(UIContext ui)
        {
            this.ui = ui;
            InitializeComponent();
        }

        public void AskUser(User u)
        {
            user = u;
            NameTextBlock.Text = string.Format("Are you sure you want to delete user '{0}'?", user.Name);
        }

        private void DeleteUserButton_Click(object sender, RoutedEventArgs e)
        {
            // Relies on AskUser having set user; Cancel closes without touching the user list.
            ui.Runtime.UserManager.DeleteUser(user.GUID);
            ui.HideUserDeletionDialog();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ui.HideUserDeletionDialog();
        }
    }
}
