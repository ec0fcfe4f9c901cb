/*
 * Drives a user-switching screen with two modes: a paged list of users and a numeric password pad
 * for the picked user. Update resets it to list mode. In password mode the two bottom buttons are
 * relabelled, and their handlers branch on isPassword so one pair of buttons serves both modes.
 */
using Gen2Core;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;


using Gen2UI;

namespace Gen2Controller
{
    /// <summary>
    /// Interaction logic for SwitchUserControl.xaml
    /// </summary>
    public partial class SwitchUserControl : UserControl
    {
        UIContext ui;

        /// <summary>
        /// True while the password pad is showing.
        /// </summary>
        bool isPassword;
        /// <summary>
        /// Set when a list item is clicked and read by CancelButton_Click to verify the password.
        /// </summary>
        User selectedUser;

        public SwitchUserControl(UIContext ui)
        {
            this.ui = ui;
            InitializeComponent();

            // Links the paging controller to the user list so it can page through it.
            this.UserScrollViewerController.AttachPagingScrollViewer(this.UserScrollViewer);
        }
        public void Update()
        {
            PasswordEditRootGrid.Visibility = System.Windows.Visibility.Hidden;
            UserScrollViewer.Visibility = System.Windows.Visibility.Visible;
            UserScrollViewerController.Visibility = System.Windows.Visibility.Visible;

            PasswordTextBox.Password = "";
            ErrorText.Text = "";

            LogoutButton.Content = "logout";
            CancelButton.Content = "cancel";
            isPassword = false;
            selectedUser = null;
            // NullUser means nobody is logged in, so the logout button is hidden.
            if (ui.Runtime.CurrentUser == User.NullUser)
            {
                TitleTextBlock.Text = "Select a user to login";
                LogoutButton.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                TitleTextBlock.Text = "Select a new user or logout";
                LogoutButton.Visibility = System.Windows.Visibility.Visible;
            }

            // Restarts the click count used by TSButton_Click.
            timesOfClicks = 0;

            ui.Runtime.UserManager.GetActiveUsers(false);
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // In password mode this button reads "login": a correct password logs the selected
            // user in, and a wrong one keeps the pad open with an error.
            if (isPassword)
            {
                if (ui.Runtime.UserManager.VerifyLogin(selectedUser, PasswordTextBox.Password))
                    ui.LoginUser(selectedUser);
                else
                    ErrorText.Text = "Invalid password";
            }
            else
            {
                ui.HideUser();
            }
        }

        private void LogoutButton_Click(object sender, RoutedEventArgs e)
        {
            // In password mode this button reads "cancel" and returns to the list view.
            if (isPassword)
            {
                isPassword = false;
                PasswordTextBox.Password = "";
                ErrorText.Text = "";

                LogoutButton.Content = "logout";
                CancelButton.Content = "cancel";

                PasswordEditRootGrid.Visibility = System.Windows.Visibility.Hidden;
                UserScrollViewer.Visibility = System.Windows.Visibility.Visible;
                UserScrollViewerController.Visibility = System.Windows.Visibility.Visible;
                if (ui.Runtime.CurrentUser == User.NullUser)
                {
                    TitleTextBlock.Text = "Select a user to login";
                    LogoutButton.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    TitleTextBlock.Text = "Select a new user or logout";
                    LogoutButton.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else
            {
                ui.LogoutUser();
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The clicked list item carries its User as DataContext.
            User user = (e.Source as Control).DataContext as User;
            selectedUser = user;

            // A null, empty or whitespace password logs the user in without showing the pad.
            if (string.IsNullOrWhiteSpace(user.Password))
            {
                ui.LoginUser(user);
                return;
            }

            PasswordTextBox.Password = "";
            ErrorText.Text = "";

            LogoutButton.Content = "cancel";
            CancelButton.Content = "login";
            TitleTextBlock.Text = "Enter password";

            isPassword = true;
            PasswordEditRootGrid.Visibility = System.Windows.Visibility.Visible;
            UserScrollViewer.Visibility = System.Windows.Visibility.Hidden;
            UserScrollViewerController.Visibility = System.Windows.Visibility.Hidden;

            // Shown even with nobody logged in, because here it is the way back to the list.
            LogoutButton.Visibility = Visibility.Visible;
        }

        private void KeyButton_Click(object sender, RoutedEventArgs e)
        {
            // Caps input at 15 characters: a press is ignored once the box holds more than 14.
            if (PasswordTextBox.Password.Length > 14)
                return;

            // Each key's Content is its digit as text, and adding '0' turns it back into a
            // character, e.g. 7 gives '7'.
            int key = int.Parse((string)((Button)sender).Content);
            // With focus, the digit is raised as a text-input event for the box to handle itself.
            // Without focus, it is appended to the end.
            if (PasswordTextBox.IsFocused)
            {
                PasswordTextBox.RaiseEvent(
                    new TextCompositionEventArgs(InputManager.Current.PrimaryKeyboardDevice,
                            new TextComposition(InputManager.Current, PasswordTextBox, char.ToString((char)(key + (int)'0')))) { RoutedEvent=TextCompositionManager.TextInputEvent });
            }
            else
                PasswordTextBox.Password += char.ToString((char)(key + (int)'0'));

            ErrorText.Text = "";
        }
        private void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            PasswordTextBox.Password = "";
            ErrorText.Text = "";
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            UserScrollViewerController.UpdateController();
        }

        int timesOfClicks;
        /// <summary>
        /// Six clicks without an Update in between call GetActiveUsers(true) instead of false, then
        /// the count starts over.
        /// </summary>
        private void TSButton_Click(object sender, RoutedEventArgs e)
        {
            ++timesOfClicks;
            if (timesOfClicks >= 6)
            {
                timesOfClicks = 0;
                ui.Runtime.UserManager.GetActiveUsers(true);
            }
        }
    }
}
