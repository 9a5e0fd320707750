/*
 * Lets the logged-in user pick an employee state and enter custom text, then submits the change
 * and closes the modal page on success. The page creates a private view model and binds to it. The
 * picker handler writes the chosen state into that model, and the save handler reads the state and
 * text from it to build an EmployeeStateREST request.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using WELVANOR.ViewModels;
using WELVANOR.Converters;
using WELVANOR.Resx;
using WELVANOR.Models;
using WELVANOR.Services;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeStateSpecifierPage : BasePage
    {
        private EmployeeStateSpecifyViewModel viewModel;

        public EmployeeStateSpecifierPage()
        {
            InitializeComponent();

            viewModel = new EmployeeStateSpecifyViewModel();
            this.BindingContext = viewModel;

            RA.TrackEvent("SpecifyEmployeeStatePage");
        }

        private async void labelStatePicker_Clicked(object sender, EventArgs e)
        {
            // The options are the state strings the view model loaded at construction, and the
            // action sheet has no title, cancel or destruction button.
            var result = await this.viewModel.MainPage.DisplayActionSheet(null, null, null, this.viewModel.EmployeeStates);

            var converter = new EmployeeStateTextConverter();
            // Converting the chosen label back into an EmployeeState lets the bound property keep
            // the enum value rather than display text.
            viewModel.EmployeeState = (EmployeeState)converter.ConvertBack(result,typeof(EmployeeState), null,null);
        }

        private async void Save_Clicked(object sender, EventArgs e)
        {
            // The button is disabled during the request so it cannot be sent twice, and it is
            // re-enabled after either outcome.
            saveButton.IsEnabled = false;

            EmployeeStateREST req = new EmployeeStateREST(this.viewModel.EmployeeState, this.viewModel.CustomText);
            DataResponseResult res = await req.RequestChange();
            if (res.IsSuccessDataRetrieved)
            {
                await viewModel.PopModalAsync();
                RA.T.Show(res.ExtraMessage); //confirm message
            }
            else
                await viewModel.MainPage.DisplayAlert("Uncompleted action !", res.ExtraMessage, AppResources.Ok);

            saveButton.IsEnabled = true;
        }

        //========================================================================================
        //================================ INNER CLASSES /VM =====================================
        //========================================================================================
        private class EmployeeStateSpecifyViewModel : BaseViewModel
        {
            public string[] EmployeeStates { get; set; }

            string customtext;
            public string CustomText { get { return customtext; } set { SetProperty(ref customtext, value); } }

            /// <summary>
            /// The field initializer starts the state at the logged-in contact's current state.
            /// </summary>
            EmployeeState employeestate = RA.L.LoggedInContact.EmployeeState;
            public EmployeeState EmployeeState { get { return employeestate; } set { SetProperty(ref employeestate, value); } }

            public EmployeeStateSpecifyViewModel()
            { EmployeeStates = EmployeeStateCollection.GetEmployeeStatesAsStrings(); }
        }
    }
}
