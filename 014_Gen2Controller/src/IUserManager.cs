using Gen2Core;
using System.Collections.ObjectModel;

namespace Gen2Controller
{
    /// <summary>
    /// Users are keyed by GUID. UpdateUser matches on it and DeleteUser takes it directly.
    /// VerifyLogin only answers yes or no for the given user and password.
    /// </summary>
    public interface IUserManager
    {
        /// <summary>
        /// The user collection
        /// </summary>
        ObservableCollection<User> Users { get; }

        /// <summary>
        /// Refresh the user collection
        /// </summary>
        void Refresh();

        /// <summary>
        /// Update the <paramref>user</paramref> information to the user list
        /// </summary>
        /// <param name="user">The user to update (by GUID)</param>
        void UpdateUser(User user);

        /// <summary>
        /// Delete the user from the user list
        /// </summary>
        /// <param name="guid">The GUID of the user to delete</param>
        void DeleteUser(string guid);

        /// <summary>
        /// Add a new user
        /// </summary>
        /// <param name="user">The user</param>
        void AddUser(User user);

        /// <summary>
        /// Verify the user login using the specified password
        /// </summary>
        /// <param name="user">The user to validate</param>
        /// <param name="password">Password</param>
        bool VerifyLogin(User user, string password);
    }
}
