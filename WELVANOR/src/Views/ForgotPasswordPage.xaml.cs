/*
 * Builds a XAML-compiled page on BasePage whose constructor loads the markup, then sets the
 * displayed title.
 */
using WELVANOR.Templates;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordPage : BasePage
    {
        public ForgotPasswordPage()
        {
            // Loads the XAML-declared controls; it must run before any code touches them.
            InitializeComponent();

            Title = "Forgot password";
        }

        private void resetButton_Clicked(object sender, EventArgs e)
        {
            
        }
    }
}
