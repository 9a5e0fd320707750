/*
 * Code-behind for an employee header view that shows the employee's state, name, job title and
 * image. It forwards bindable settings such as clickability, image size and colours to the named
 * child views defined in XAML. It also handles taps on the state and the image with action sheets.
 * Each handler works through the view model taken from the XAML-set binding context, which also
 * supplies the page for dialogs. When the header sits in a Shell flyout, the handlers reopen the
 * flyout after each sheet.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeHeaderTemplate
    {
        /// <summary>
        /// Read from the binding context in the constructor and used by both handlers for the
        /// dialog page, the contact data and the photo and modal actions.
        /// </summary>
        ViewModels.EmployeeHeaderViewModel viewModel = null;

        public EmployeeHeaderTemplate()
        {
            InitializeComponent();
            // The XAML must set the BindingContext to an EmployeeHeaderViewModel by the end of
            // InitializeComponent, because the cast uses 'as' and the next line dereferences the
            // result without a null check.
            viewModel = this.BindingContext as ViewModels.EmployeeHeaderViewModel;

            viewModel.Navigation = this.Navigation;
        }

        #region Public properties

        /// <summary>
        /// The callback runs only when the value actually changes, so at the default of false the
        /// three child views keep whatever their XAML sets until IsClickable is assigned a
        /// different value.
        /// </summary>
        public static readonly BindableProperty IsClickableProperty = BindableProperty.Create(
            nameof(IsClickable), typeof(bool), typeof(EmployeeHeaderTemplate), defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: EmployeeHeaderTemplate.IsClickablePropertyChanged);
        public bool IsClickable
        {
            get { return (bool)GetValue(IsClickableProperty); }
            set { SetValue(IsClickableProperty, value); }
        }
        /// <summary>
        /// Pushes the same flag to the state icon, the state text and the image, so one setter
        /// enables or disables all three tap targets together.
        /// </summary>
        static void IsClickablePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (EmployeeHeaderTemplate)bindable;
            view.employeeStateIcon.IsClickable = (bool)newValue;
            view.employeeStateText.IsClickable = (bool)newValue;
            view.employeeImage.IsClickable = (bool)newValue;
        }

        /// <summary>
        /// Has no change callback; it is only read by the two tap handlers to decide whether to
        /// reopen the Shell flyout after an action sheet closes.
        /// </summary>
        public static readonly BindableProperty IsShellHeaderProperty = BindableProperty.Create(
            nameof(IsShellHeader), typeof(bool), typeof(EmployeeHeaderTemplate), defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay);
        public bool IsShellHeader
        {
            get { return (bool)GetValue(IsShellHeaderProperty); }
            set { SetValue(IsShellHeaderProperty, value); }
        }

        public static readonly BindableProperty IsImageVisibleProperty = BindableProperty.Create(
            nameof(IsImageVisible), typeof(bool), typeof(EmployeeHeaderTemplate), defaultValue: true,
            defaultBindingMode: BindingMode.TwoWay, propertyChanged: IsImageVisiblePropertyChanged);
        public bool IsImageVisible
        {
            get { return (bool)GetValue(IsImageVisibleProperty); }
            set { SetValue(IsImageVisibleProperty, value); }
        }

        static void IsImageVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
          => ((EmployeeHeaderTemplate)bindable).employeeImage.IsVisible = (bool)newValue;

        public static readonly BindableProperty ImageSizeProperty = BindableProperty.Create(
            nameof(ImageSize), typeof(double), typeof(EmployeeHeaderTemplate), defaultValue: 100.0,
            defaultBindingMode: BindingMode.TwoWay, propertyChanged: ImageSizePropertyChanged);
        public double ImageSize
        {
            get { return (double)GetValue(ImageSizeProperty); }
            set { SetValue(ImageSizeProperty, value); }
        }

        /// <summary>
        /// Uses one value for both dimensions, so the image is always requested as a square, for
        /// example ImageSize 64 gives 64 by 64.
        /// </summary>
        static void ImageSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (EmployeeHeaderTemplate)bindable;
            view.employeeImage.HeightRequest = (double)newValue;
            view.employeeImage.WidthRequest = (double)newValue;
        }

        public static readonly BindableProperty NameColorProperty = BindableProperty.Create(
            nameof(NameColor), typeof(Color), typeof(EmployeeHeaderTemplate), defaultValue: Color.White,
            defaultBindingMode: BindingMode.TwoWay, propertyChanged: NameColorPropertyChanged);
        public Color NameColor
        {
            get { return (Color)GetValue(NameColorProperty); }
            set { SetValue(NameColorProperty, value); }
        }
        static void NameColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
          => ((EmployeeHeaderTemplate)bindable).nameLabel.TextColor = (Color)newValue;

        public static readonly BindableProperty JobTitleColorProperty = BindableProperty.Create(
            nameof(JobTitleColor), typeof(Color), typeof(EmployeeHeaderTemplate), defaultValue: Color.White,
            defaultBindingMode: BindingMode.TwoWay, propertyChanged: JobTitleColorPropertyChanged);
        public Color JobTitleColor
        {
            get { return (Color)GetValue(JobTitleColorProperty); }
            set { SetValue(JobTitleColorProperty, value); }
        }
        static void JobTitleColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
          => ((EmployeeHeaderTemplate)bindable).jobtitleLabel.TextColor = (Color)newValue;

        public static readonly BindableProperty EmployeeStateColorProperty = BindableProperty.Create(
           nameof(EmployeeStateColor), typeof(Color), typeof(EmployeeHeaderTemplate), defaultValue: Color.LightGray,
           defaultBindingMode: BindingMode.TwoWay, propertyChanged: EmployeeStateColorPropertyChanged);
        public Color EmployeeStateColor
        {
            get { return (Color)GetValue(EmployeeStateColorProperty); }
            set { SetValue(EmployeeStateColorProperty, value); }
        }
        static void EmployeeStateColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
            => ((EmployeeHeaderTemplate)bindable).employeeStateText.TextColor = (Color)newValue;

        public static readonly BindableProperty CustomDescriptionStateColorProperty = BindableProperty.Create(
            nameof(CustomDescriptionStateColor), typeof(Color), typeof(EmployeeHeaderTemplate), defaultValue: RA.C.SecondaryTextColor,
            defaultBindingMode: BindingMode.TwoWay, propertyChanged: CustomDescriptionStateColorPropertyChanged);
        public Color CustomDescriptionStateColor
        {
            get { return (Color)GetValue(CustomDescriptionStateColorProperty); }
            set { SetValue(CustomDescriptionStateColorProperty, value); }
        }
        static void CustomDescriptionStateColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
            => ((EmployeeHeaderTemplate)bindable).customDescriptionLabel.TextColor = (Color)newValue;

        public static readonly BindableProperty NameFontSizeProperty = BindableProperty.Create(
         nameof(NameFontSize), typeof(double), typeof(EmployeeHeaderTemplate), defaultValue: 18.0,
         defaultBindingMode: BindingMode.TwoWay, propertyChanged: NameFontSizePropertyChanged);
        public double NameFontSize
        {
            get { return (double)GetValue(NameFontSizeProperty); }
            set { SetValue(NameFontSizeProperty, value); }
        }
        static void NameFontSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
            => ((EmployeeHeaderTemplate)bindable).nameLabel.FontSize = (double)newValue;

        #endregion

        #region Event handlers

        /// <summary>
        /// Offers the states as strings and maps the chosen string back to an EmployeeState.
        /// Specify opens a separate page, and any other known state is sent as a change request
        /// whose message is shown on success or failure.
        /// </summary>
        async void LabelStatePicker_Clicked(object sender, EventArgs e)
        {
            var list = ViewModels.EmployeeStateCollection.GetEmployeeStatesAsStringsWithSpecify();
            var newState = await viewModel.MainPage.DisplayActionSheet(null, Resx.AppResources.Cancel, null, list);

            // Runs before the Cancel check, so the flyout is reopened even when the user cancels.
            if (IsShellHeader)
                Shell.Current.FlyoutIsPresented = true;

            // The sheet result is compared as the localized display text, so Cancel is detected by
            // matching the resource string.
            if (newState == Resx.AppResources.Cancel)
                return;

            var converter = new Converters.EmployeeStateTextConverter();
            var state = (Models.EmployeeState)converter.ConvertBack(newState, typeof(Models.EmployeeState), null, null);
            // Unknown is the result when the chosen text maps to no state, and it ends the handler
            // without a request.
            if (state == Models.EmployeeState.Unknown)
                return;

            // Specify is not sent directly; the separate page is opened modally and the handler
            // ends, leaving IsClickable unchanged.
            if (state == Models.EmployeeState.Specify)
            {
                await viewModel.PushModalAsync(new Views.EmployeeStateSpecifierPage());
                return;
            }

            // Turns off all three tap targets through the IsClickable callback while the request
            // is pending, so another state change cannot be started until it finishes.
            IsClickable = false;

            var requestChange = new Models.EmployeeStateREST(state, string.Empty);
            var requestChangeResult = await requestChange.RequestChange();

            // The result's ExtraMessage is shown in both branches; only failure uses a modal alert
            // that must be dismissed.
            if (requestChangeResult.IsSuccessDataRetrieved)
                RA.T.Show(requestChangeResult.ExtraMessage);
            else
                await viewModel.MainPage.DisplayAlert("Error !", requestChangeResult.ExtraMessage, Resx.AppResources.Ok);

            RA.TrackEvent("Instant SelectEmployeeState");
            // Restores the tap targets only after the result has been reported and the event
            // recorded.
            IsClickable = true;
        }

        /// <summary>
        /// Builds a photo action sheet and dispatches the chosen entry to the matching view model
        /// method.
        /// </summary>
        async void EmployeeImage_Clicked(object sender, EventArgs e)
        {
            var list = new List<string>() { Resx.AppResources.TakePhoto, Resx.AppResources.PickPhoto };
            // The type pattern also fails on null, so Delete is offered only when the contact has
            // an ImageUri that is not the default image.
            if (viewModel.Contact.ImageUri is Models.ImageUri imageUri && !imageUri.IsDefault)
                list.Add(Resx.AppResources.DeletePhoto);

            // The title and destruction button are null, so the sheet shows only the option list
            // and Cancel.
            var origin = await viewModel.MainPage.DisplayActionSheet(null, Resx.AppResources.Cancel, null, list.ToArray());

            if (IsShellHeader)
                Shell.Current.FlyoutIsPresented = true;

            if (origin == Resx.AppResources.Cancel)
                return;

            // Matches the result against the same resource strings used to build the list; a
            // result matching none of them does nothing.
            if (origin == Resx.AppResources.TakePhoto)
                await viewModel.TakePhotoAsync();

            else if (origin == Resx.AppResources.PickPhoto)
                await viewModel.PickPhotoAsync();

            else if (origin == Resx.AppResources.DeletePhoto)
                await viewModel.DeletePhotoAsync();
        }

        #endregion
    }
}
