using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.IO;
using Unity;
using Gen2Controller;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

namespace Gen2Core
{
    /// <summary>
    /// Represents a destop user
    /// </summary>
    [Serializable]
    public class User
    {
        private string guid;
        private string name;
        private UserTypes type;
        private string password;
        public string GUID { get { return guid; } set { guid = value; } }
        public string Name { get { return name; } set { name = value; } }
        public UserTypes Type { get { return type; } set { type = value; } }
        public string Password { get { return password; } set { password = value; } }
        /// <summary>
        /// A special user that marks no user
        /// </summary>
        [NonSerialized]

        public static User NullUser = new User { Type = UserTypes.Normal, Name = "Default", GUID = "6ED982F8-536E-47DD-A0A6-A6325A09121B" };
           
        /// <summary>
        /// A special user that represents a user created by default
        /// </summary>
        [NonSerialized]

        public static User DefaultUser = new User
        {
            Type = UserTypes.Administrator,
            Name = "Admin",
            GUID = "40DCECE0-5009-4A15-B341-DD1E2E29C37D"
        };
        [NonSerialized]
        /// <summary>
        /// A special user that can access a special menu
        /// </summary>
        public static User FullAccessUser = new User
        {
            Type = UserTypes.Full,
            Name = "Full Access",
            Password = "<FULL_ACCESS_PASSWORD>",
            GUID = "717E6D93-8D8C-4438-BE8F-4B404FC97F07"
        };
        public bool CanEditPreferences
        {
            get
            {
                return this.Type == UserTypes.Full || this.Type == UserTypes.Administrator;
            }
        }
        /// <summary>
        /// Gets a value indicating whether this instance can manage users.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can manage users; otherwise, <c>false</c>.
        /// </value>
        public bool CanManageUsers
        {
            get
            {
                return this.Type == UserTypes.Full || this.Type == UserTypes.Administrator;
            }
        }
        /// <summary>
        /// Gets a value indicating whether this instance can be edited.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can be edited; otherwise, <c>false</c>.
        /// </value>
        public bool CanBeEdited
        {
            get
            {
                return this.GUID != User.FullAccessUser.GUID;
            }
        }
        /// <summary>
        /// Gets a value indicating whether this instance can be deleted.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can be deleted; otherwise, <c>false</c>.
        /// </value>
        public bool CanBeDeleted
        {
            get
            {
                return this.GUID != User.FullAccessUser.GUID && this.GUID != User.DefaultUser.GUID
                    && this.GUID != Gen2Container.Current.Resolve<RuntimeContext>().CurrentUser.GUID;
            }
        }
        /// <summary>
        /// Gets a value indicating whether this instance has full control.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has full control; otherwise, <c>false</c>.
        /// </value>
        public bool HasFullControl
        {
            get { return this.Type == UserTypes.Full; }
        }
    }
    /// <summary>
    /// Represents a user manager that allows users to be managed
    /// </summary>
    public class UserManager : IUserManager
    {
        /// <summary>
        /// Gets the users.
        /// </summary>
        /// <value>The users.</value>
        public ObservableCollection<User> Users { get { return users; } }
        /// <summary>
        /// Gets the active users.
        /// </summary>
        /// <value>The active users.</value>
        public ObservableCollection<User> ActiveUsers { get { return activeUsers; } }

        /// <summary>
        /// The users
        /// </summary>
        ObservableCollection<User> users = new ObservableCollection<User>();
        /// <summary>
        /// The active users
        /// </summary>
        ObservableCollection<User> activeUsers = new ObservableCollection<User>();
        /// <summary>
        /// The file path
        /// </summary>
        private string filePath;
        /// <summary>
        /// The runtime context
        /// </summary>
        private RuntimeContext runtime;
        /// <summary>
        /// Initializes a new instance of the <see cref="UserManager"/> class.
        /// </summary>
        public UserManager(RuntimeContext context)
        {
            filePath = System.IO.Path.Combine(FolderManager.UserFolder, "db.bin");
            users.Add(User.DefaultUser);
            users.Add(User.FullAccessUser);
            this.runtime = context;
        }

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        public void Refresh()
        {
            if (!File.Exists(filePath))
            {
                Save();
                // The default users are listed from the first start on.
                GetActiveUsers(false);
                return;
            }
            User[] readusers = null;
            using (var stream = File.Open(filePath, FileMode.Open))
            {
                BinaryFormatter bin = new BinaryFormatter();
                bin.Binder = new UserBinder();
                readusers = (User[])bin.Deserialize(stream);
            }
            users.Clear();
            foreach (var user in readusers)
            {
                users.Add(user);
            }
            // A list kept with plain passwords is stored again with their hashes.
            if (users.Any(u => !String.IsNullOrWhiteSpace(u.Password) && !u.Password.StartsWith(HashPrefix)))
            {
                Save();
            }
            GetActiveUsers(false);
        }
        /// <summary>
        /// Determines whether this instance  has the user name specified.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="type">The type.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can add user] the specified name; otherwise, <c>false</c>.
        /// </returns>
        public bool CanAddUser(string name, UserTypes type, out string error)
        {
            error = "";
            name = name.Trim();
            if (String.IsNullOrWhiteSpace(name))
            {
                error = "The user name cannot be empty";
                return false;
            }
            if (users.FirstOrDefault(u => String.Compare(name, u.Name, true) == 0) != null)
            {
                error = "There is already a user with the same name";
                return false;
            }
            return true;
        }
        /// <summary>
        /// Adds the user.
        /// </summary>
        /// <param name="user">The user.</param>
        public void AddUser(User user)
        {
            user.GUID = Guid.NewGuid().ToString();
            users.Add(user);
            Save();
            GetActiveUsers(runtime.CurrentUser.Type == UserTypes.Full);
        }
        /// <summary>
        /// Deletes the user.
        /// </summary>
        /// <param name="guid">The unique user id.</param>
        public void DeleteUser(string guid)
        {
            if (guid ==  User.FullAccessUser.GUID)
            {
                return;
            }
            var user = users.First(u => u.GUID == guid);
            if (user.Type == UserTypes.Administrator)
            {
                bool allow = false;
                foreach (var suser in users)
                {
                    if (suser != user)
                    {
                        if (suser.Type == UserTypes.Administrator)
                        {
                            allow = true;
                            break;
                        }
                    }
                }
                if (!allow)
                {
                    throw new CannotDeleteUserException();
                }
            }
            users.Remove(user);
            Save();
            GetActiveUsers(runtime.CurrentUser.Type == UserTypes.Full);
        }
        /// <summary>
        /// Determines whether this instance can edit the specified user.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="newName">The new name.</param>
        /// <param name="newType">The new type.</param>
        /// <returns><c>true</c> if this instance [can edit user] the specified user; otherwise, <c>false</c>.</returns>
        public bool CanEditUser(User user, string newName, UserTypes newType, out string error)
        {
            if (String.IsNullOrWhiteSpace(newName))
            {
                error = "The user name cannot be empty";
                return false;
            }
            newName = newName.Trim();
            if (users.FirstOrDefault(u => String.Compare(u.Name, newName, true) == 0 && user.GUID != u.GUID) != null)
            {
                error = "There is already another user with the same name";
                return false;
            }
            error = "";
            return true;
        }
        /// <summary>
        /// Updates the user information.
        /// </summary>
        /// <param name="user">The user.</param>
        public void UpdateUser(User user)
        {
            User editUser = users.First(u => u.GUID == user.GUID);
            editUser.Name = user.Name == null ? null :user.Name.Trim();
            editUser.Password = user.Password == null ? null : user.Password.Trim();
            editUser.Type = user.Type;
            Save();
            GetActiveUsers(runtime.CurrentUser.Type == UserTypes.Full);
        }
        /// <summary>
        /// Logins the with the specified user.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="password">The password.</param>
        public bool VerifyLogin(User user, string password)
        {
            if (user.Password != null && user.Password.StartsWith(HashPrefix))
            {
                return user.Password == HashPassword(password, Convert.FromBase64String(user.Password.Split('$')[1]));
            }
            return user.Password == password;
        }
        /// <summary>
        /// Passwords are kept as PBKDF2$salt$hash (Base64), never as the password itself.
        /// </summary>
        private const string HashPrefix = "PBKDF2$";
        private static string HashPassword(string password, byte[] salt)
        {
            using (var kdf = new Rfc2898DeriveBytes(password, salt, 10000))
            {
                return HashPrefix + Convert.ToBase64String(salt) + "$" + Convert.ToBase64String(kdf.GetBytes(32));
            }
        }
        /// <summary>
        /// Saves this instance.
        /// </summary>
        private void Save()
        {
            // A password that is set and not yet hashed (new, changed or read from an older list)
            // is replaced by its hash; an empty one still means no password.
            foreach (var user in users.Where(u => !String.IsNullOrWhiteSpace(u.Password) && !u.Password.StartsWith(HashPrefix)))
            {
                byte[] salt = new byte[16];
                using (var random = new RNGCryptoServiceProvider())
                {
                    random.GetBytes(salt);
                }
                user.Password = HashPassword(user.Password, salt);
            }
            using (var stream = File.Open(filePath, FileMode.Create))
            {
                BinaryFormatter bin = new BinaryFormatter();
                bin.Serialize(stream, this.users.ToArray());
            }
        }
        /// <summary>
        /// Gets the active users.
        /// </summary>
        /// <param name="showFullAccessControlUsers">if set to <c>true</c> [show full access control users].</param>
        public void GetActiveUsers(bool showFullAccessControlUsers)
        {
            activeUsers.Clear();
            foreach (var user in users)
            {
                if (showFullAccessControlUsers || user.Type != UserTypes.Full)
                {
                    activeUsers.Add(user);
                }
            }
        }
        /// <summary>
        /// Restricts the user database to the user types only
        /// </summary>
        private sealed class UserBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(User).FullName)
                {
                    return typeof(User);
                }
                if (typeName == typeof(User[]).FullName)
                {
                    return typeof(User[]);
                }
                if (typeName == typeof(UserTypes).FullName)
                {
                    return typeof(UserTypes);
                }
                throw new SerializationException("Unexpected type in the user database: " + typeName);
            }
        }
    }
    /// <summary>
    /// Represents the exception will be thown when deleting the last adm user
    /// </summary>
    public class CannotDeleteUserException : Exception
    {
    }
}
