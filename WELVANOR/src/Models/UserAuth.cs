using WELVANOR.Base;
using WELVANOR.Helpers;
using WELVANOR.Main;
using WELVANOR.Services;
using Xamarin.Forms;

namespace WELVANOR.Models
{
    /// <summary>
    /// Credentials for the backend's basic authentication, and the logout that ends a session.
    /// </summary>
    public class UserAuth
    {
        public string Username { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// The stored credentials, read on each use.
        /// </summary>
        public static UserAuth Default => new UserAuth { Username = Settings.Username, Password = Settings.Password };

        public static void LogOut()
        {
            Settings.Username = string.Empty;
            Settings.Password = string.Empty;
            LogoutButKeepUserData();
        }

        /// <summary>
        /// Ends the session: connections and cached objects go, the main page is rebuilt and shows
        /// the login page; the stored user name and password stay to fill it.
        /// </summary>
        public static void LogoutButKeepUserData()
        {
            Settings.IsUserLoggedIn = false;
            Settings.LoggedInUser = string.Empty;
            BaseObjectLocator.CleanInstance();
            RA.A = new AppInitializer();
            RA.AllowedOperations = new AllowedOperations();
            Application.Current.MainPage = new AppMainPage();
        }
    }
}
