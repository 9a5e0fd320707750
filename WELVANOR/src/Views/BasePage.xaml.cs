/*
 * Turns the page's lifecycle callbacks into bindable commands, so a bound view model can react
 * when the page appears, disappears, or the back button is pressed. Each command is run with the
 * page itself as its parameter and is skipped while nothing is bound.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasePage : ContentPage
    {
        public BasePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to null and binds one way, so the page only reads the command from its source
        /// and never writes it back.
        /// </summary>
        public static readonly BindableProperty AppearingCommandProperty =
            BindableProperty.Create(nameof(AppearingCommand), typeof(ICommand), typeof(BasePage), null, BindingMode.OneWay);

        public ICommand AppearingCommand
        {
            get => (ICommand)GetValue(AppearingCommandProperty);
            set => SetValue(AppearingCommandProperty, value);
        }

        public static readonly BindableProperty DisappearingCommandProperty =
            BindableProperty.Create(nameof(DisappearingCommand), typeof(ICommand), typeof(BasePage), null, BindingMode.OneWay);

        public ICommand DisappearingCommand
        {
            get => (ICommand)GetValue(DisappearingCommandProperty);
            set => SetValue(DisappearingCommandProperty, value);
        }


        public static readonly BindableProperty BackButtonCommandProperty =
            BindableProperty.Create(nameof(BackButtonCommand), typeof(ICommand), typeof(BasePage), null, BindingMode.OneWay);

        public ICommand BackButtonCommand
        {
            get => (ICommand)GetValue(BackButtonCommandProperty);
            set => SetValue(BackButtonCommandProperty, value);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The base handler runs before the command.
            AppearingCommand?.Execute(this);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            DisappearingCommand?.Execute(this);
        }

        public event EventHandler BackButtonPressed;

        /// <summary>
        /// The event is raised before the command runs. The base result is returned unchanged, so
        /// neither handler can cancel the back navigation here.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            BackButtonPressed?.Invoke(this, new EventArgs());
            BackButtonCommand?.Execute(this);
            return base.OnBackButtonPressed();
        }

    }
}
