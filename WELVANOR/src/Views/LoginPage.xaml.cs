/*
 * A login page that opens with its login button disabled, then, on its first appearance only,
 * either runs the view model's login right away when the stored settings mark the user as logged
 * in, or fills the entries from a stored username and password. The `IsFirstClick` flag keeps
 * later appearances from repeating this. Every appearance then sets the placeholders and button
 * text from resources.
 */
using System;
using WELVANOR.ExtendedControls;
using WELVANOR.Helpers;
using WELVANOR.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#pragma warning disable CA1416 // Validate platform compatibility

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : BasePage
    {
        public LoginPage()
        {
            InitializeComponent();
            loginButton.IsEnabled = false;
        }

        protected override bool OnBackButtonPressed() => false;
        public bool IsFirstClick { get; set; }

        protected override void OnAppearing()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                base.OnAppearing();
                // Set before any await, so a second appearance skips the login and prefill path.
                if (!IsFirstClick)
                {
                    IsFirstClick = true;
                    if (Settings.IsUserLoggedIn)
                    {
                        await (this.BindingContext as LoginViewModel)?.Login(loginButton);
                    }
                    else if (!string.IsNullOrEmpty(Settings.Username) && !string.IsNullOrEmpty(Settings.Password))
                    {
                        // Prefill needs both stored values; if either is empty, both entries stay
                        // untouched.
                        usernameEntry.Text = Settings.Username;
                        passwordEntry.Text = Settings.Password;
                    }
                }
                // These run on every appearance, outside the first-time guard.
                usernameEntry.Placeholder = Resx.AppResources.Username;
                passwordEntry.Placeholder = Resx.AppResources.Password;
                loginButton.Text = Resx.AppResources.Login;
            });
        }

        private void passwordEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
        }
    }
}
#pragma warning restore CA1416 // Validate platform compatibility
