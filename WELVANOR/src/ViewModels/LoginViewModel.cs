/*
 * Signs a user in against the REST login service and, on success, sets up the rest of the app.
 * Login drives the UI state around TryToLogin, which sends the lowercased username and password
 * and checks access permissions. On success it stores the user's IDs and credentials in Settings,
 * and those saved credentials prefill the fields the next time the view model is created.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using WELVANOR.Helpers;
using WELVANOR.Models;
using WELVANOR.Validations;
using WELVANOR.Validations.Rules;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
	/// <summary>
	/// Login view model.
	/// </summary>
	public class LoginViewModel : BaseViewModel
	{
		private string username;
		private string password;

		private string failureLoginText;
		private bool failureLoginvisibility;

		public LoginViewModel()
		{
			if (Settings.IsUserLoggedIn)
			{
				username = Settings.Username;
				password = Settings.Password;
			}

			LoginCommand = new Command(async (sender) => await Login(sender));
		}

		public ICommand LoginCommand { get; set; }

		public string Username
		{
			// The lowercased form is what TryToLogin sends and saves: a typed "AbC" goes out and
			// is stored as "abc", while the backing field keeps the typed case.
			get => username?.ToLower();
			set => SetProperty(ref username, value);
		}

		public string Password
		{
			get => password;
			set => SetProperty(ref password, value);
		}

		public string FailureLoginText
		{
			get => failureLoginText;
			set => SetProperty(ref failureLoginText, value);
		}

		public bool FailureLoginVisibility
		{
			get => failureLoginvisibility;
			set => SetProperty(ref failureLoginvisibility, value);
		}

		#region Private helpers methods

		/// <summary>
		/// Expects the command parameter to be the Button. The button is disabled and IsBusy set
		/// for the whole attempt, and both are restored after either branch.
		/// </summary>
		public async Task Login(object sender)
		{
			var loginButton = sender as Button;
			loginButton.IsEnabled = false;
			IsBusy = true;
			FailureLoginVisibility = false;

			if (!await TryToLogin())
			{
				FailureLoginVisibility = true;
				RA.TrackEvent($"{TextHelper.TRACK_FailureLogin}");
			}
			else
			{
				// The modal login page is closed only after the tabs and side drawer are set up;
				// data requests and event subscriptions start after it closes.
				RaiseDataLoadCompleted();
				MessagingCenter.Send(this, MessagingCenterHelper.LoginCompleted);
				RA.Nav.MainPage.HomePage.AddTabbedPages();
				RA.L.SideDrawerViewModel.Refresh();
				await Navigation.PopModalAsync();
				RA.A.StartRequestingDataAsync();
				RA.A.SubscribeToEvents();
				RA.TrackEvent($"{TextHelper.TRACK_Login}");
			}

			IsBusy = false;
			loginButton.IsEnabled = true;
		}

		private async Task<bool> TryToLogin()
		{
			var dataModel = new UserAuth { Username = Username, Password = Password };
			var userLogin = new UserLoginREST(dataModel);
			var loginResult = await userLogin.Request();
			if (loginResult.IsSuccessDataRetrieved)
			{
				RA.L.LoggedInUser = userLogin.DataModel;
				// Permissions are initialised after RA.L.LoggedInUser is assigned, so that
				// assignment comes first. A user without app access is rejected before any ID or
				// credential is saved.
				RA.AllowedOperations.InitializePermissions();
				if (!RA.AllowedOperations.HasAllowAccess)
				{
					FailureLoginText = Resx.AppResources.DeniedAccessToApp;
					return false;
				}

				Settings.EmployeeID = userLogin.DataModel.ID;
				Settings.CompanyID = userLogin.DataModel.CompanyID;
				Settings.Username = Username;
				Settings.Password = Password;
				Settings.IsUserLoggedIn = true;
				return true;
			}

			// Failure text follows a precedence. A 403 Forbidden shows the invalid-user message;
			// otherwise the exception message is shown if there is one, or else the status code's
			// enum name, e.g. InternalServerError.
			Settings.IsUserLoggedIn = false;
			if (loginResult.StatusCode == HttpStatusCode.Forbidden)
			{
				FailureLoginText = Resx.AppResources.InvalidUser;
			}
			else if (string.IsNullOrEmpty(loginResult.ExceptionMessage))
			{
				FailureLoginText = $"{loginResult.StatusCode}";
			}
			else
			{
				FailureLoginText = loginResult.ExceptionMessage;
			}
			return false;
		}

		#endregion
	}

}
