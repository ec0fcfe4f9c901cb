using Gen2Core;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Gen2Controller
{
    /// <summary>
    /// User to add or edit a user
    /// </summary>
    public partial class AddEditUserControl : UserControl
    {
        /// <summary>
        /// The ui context
        /// </summary>
        private UIContext ui;

        /// <summary>
        /// The user being edited. I will be null if adding a user
        /// </summary>
        private User user;

        /// <summary>
        /// The last password that was set by the user by clicking 'change password'
        /// </summary>
        private string userPassword;

        /// <summary>
        /// Backing store for User Password properties
        /// </summary>
        public string UserPassword
        {
            get { return userPassword; }
            set { userPassword = value; }
        }

        /// <summary>
        /// Username
        /// </summary>
        public static readonly DependencyProperty UsernameProperty =
            DependencyProperty.Register("Username", typeof(string), typeof(AddEditUserControl), new UIPropertyMetadata(null));

        /// <summary>
        /// Username
        /// </summary>
        public string Username
        {
            get { return (string)GetValue(UsernameProperty); }
            set { SetValue(UsernameProperty, value); }
        }

        /// <summary>
        /// CanEditUsername
        /// </summary>
        public static readonly DependencyProperty CanEditUsernameProperty =
            DependencyProperty.Register("CanEditUsername", typeof(bool), typeof(AddEditUserControl), new UIPropertyMetadata(true));
        
        /// <summary>
        /// CanEditUsername
        /// </summary>
        public bool CanEditUsername
        {
            get { return (bool)GetValue(CanEditUsernameProperty); }
            set { SetValue(CanEditUsernameProperty, value); }
        }
                       
        /// <summary>
        /// CanEditUserType
        /// </summary>
        public static readonly DependencyProperty CanEditUserTypeProperty =
            DependencyProperty.Register("CanEditUserType", typeof(bool), typeof(AddEditUserControl), new UIPropertyMetadata(true));
        
        /// <summary>
        /// CanEditUserType
        /// </summary>
        public bool CanEditUserType
        {
            get { return (bool)GetValue(CanEditUserTypeProperty); }
            set { SetValue(CanEditUserTypeProperty, value); }
        }
            
        /// <summary>
        /// UserType
        /// </summary>
        public static readonly DependencyProperty UserTypeProperty =
            DependencyProperty.Register("UserType", typeof(UserTypes), typeof(AddEditUserControl), new UIPropertyMetadata(UserTypes.Normal));

        /// <summary>
        /// UserType
        /// </summary>
        public UserTypes UserType
        {
            get { return (UserTypes)GetValue(UserTypeProperty); }
            set { SetValue(UserTypeProperty, value); }
        }

        /// <summary>
        /// HasFullAccess
        /// </summary>
        public static readonly DependencyProperty HasFullAccessProperty =
            DependencyProperty.Register("HasFullAccess", typeof(bool), typeof(AddEditUserControl), new UIPropertyMetadata(false));

        /// <summary>
        /// HasFullAccess
        /// </summary>
        public bool HasFullAccess
        {
            get { return (bool)GetValue(HasFullAccessProperty); }
            set { SetValue(HasFullAccessProperty, value); }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public AddEditUserControl(UIContext ui)
        {
            // Store context
            this.ui = ui;

            // Initialize the component
            InitializeComponent();

            // Set the data context
            DataContext = this;
        }

        /// <summary>
        /// Edit the given user
        /// </summary>
        public void EditUser(User u)
        {
            // A null user switches the control into add mode, and Save checks this field to choose
            // between AddUser and UpdateUser.
            user = u;

            if(user != null)
            {
                Username = user.Name;
                // The saved password comes from UserPassword, not from the PasswordBox, which is
                // disabled and only displays it. An account whose password is never changed is
                // saved with the value loaded here.
                UserPassword = user.Password;
                EditPasswordTextBox.Password = UserPassword;
                UserType = user.Type;

                // Built-in accounts, matched by GUID against FullAccessUser and DefaultUser, keep
                // their name and type. The Edit name button is bound to CanEditUsername and is
                // disabled for them.
                CanEditUsername = 
                    user.GUID != User.FullAccessUser.GUID && 
                    user.GUID != User.DefaultUser.GUID;
                
                CanEditUserType = 
                    user.GUID != User.FullAccessUser.GUID && 
                    user.GUID != User.DefaultUser.GUID;
            }
            else
            {
                // Every field is reset so nothing from an earlier EditUser call carries into the
                // new account.
                Username = null;
                UserPassword = null;
                EditPasswordTextBox.Password = null;
                UserType = UserTypes.Normal;

                CanEditUsername = true;
                CanEditUserType = true;
            }

            // Recomputed on every call from the user who is logged in now, not from the user being
            // edited.
            HasFullAccess = ui.Runtime.CurrentUser.Type == UserTypes.Full;
        }

        /// <summary>
        /// Cancel
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            ui.NavigateToUserManagement();
        }

        /// <summary>
        /// Add or save user
        /// </summary>
        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            string error = "";

            // If user is null, add a user
            if (user == null)
            {
                // If we can add a user
                if (ui.Runtime.UserManager.CanAddUser(Username, UserType, out error))
                {
                    // Add user
                    user = new User { Name = Username, Password = UserPassword, Type = UserType };
                    // From here the field is no longer null, so a further Save on this control
                    // would take the edit path.
                    ui.Runtime.UserManager.AddUser(user);

                    // Go to the usser management page
                    ui.NavigateToUserManagement();
                    return;
                }

                // Show error message
                ui.ShowMessage(error);
                return;
            }
            else
            {
                // If we can edit the user
                if (ui.Runtime.UserManager.CanEditUser(user, Username, UserType, out error))
                {
                    // Update user
                    User newUser = new User { Name = Username, Password = UserPassword, Type = UserType, GUID = user.GUID };
                    // The new object carries the original GUID so UpdateUser replaces that record
                    // rather than adding another.
                    ui.Runtime.UserManager.UpdateUser(newUser);

                    // Go to the usser management page
                    ui.NavigateToUserManagement();
                    return;
                }
            }

            // Show error message
            ui.ShowMessage(error);
        }

        /// <summary>
        /// Edit the user name
        /// </summary>
        private void EditNameButton_Click(object sender, RoutedEventArgs e)
        {
            // The callback is queued on this control's dispatcher because dependency properties
            // may only be set from its thread. Surrounding spaces are trimmed before CanAddUser or
            // CanEditUser see the name.
            ui.EditText("Enter a new user name", Username,
                (v) => Dispatcher.BeginInvoke(new Action(() => { Username = v.Trim(); })));
        }

        /// <summary>
        /// Edit the user password
        /// </summary>
        private void EditPasswordButton_Click(object sender, RoutedEventArgs e)
        {
            // The stored value and the masked display are updated together so they stay in step.
            // The password is not trimmed.
            ui.EditPassword("Enter a new password",
               (v) => Dispatcher.BeginInvoke(new Action(() => { UserPassword = v; EditPasswordTextBox.Password = v; })));
        }

        /// <summary>
        /// Clear the user password 
        /// </summary>
        private void ClearPasswordButton_Click(object sender, RoutedEventArgs e)
        {
            // Clearing stores an empty string, whereas a new account whose password was never set
            // is saved with null.
            UserPassword = "";
            EditPasswordTextBox.Password = UserPassword;
        }
    }
}
