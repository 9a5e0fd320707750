/*
 * A reusable toolbar row that shows a title and a back button, plus an optional right-hand
 * LabelButton configured through bindable properties. Each property's change callback copies the
 * new value onto a named element from the XAML, either titleLabel or rightIcon. A back tap raises
 * Clicked, then runs Command, then awaits the view model's PopModalAsync. This sequence happens
 * once per instance.
 */
using WELVANOR.ExtendedControls;
using WELVANOR.ViewModels;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BackToolbarTemplate : Grid
    {
        /// <summary>
        /// Built in the constructor around this control's Navigation and used only by the back-tap
        /// handler to pop the page.
        /// </summary>
        private BaseViewModel viewModel;

        /// <summary>
        /// Set on the first back tap and never cleared in this class, so later taps return at once
        /// and the pop cannot be requested twice.
        /// </summary>
        private bool isFirstClick;

        /// <summary>
        /// Two-way bindable title; changes reach the screen only through TitleTextPropertyChanged,
        /// which writes into titleLabel.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(propertyName: nameof(Text),
                returnType: typeof(string),
                declaringType: typeof(BackToolbarTemplate),
                defaultValue: null,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: TitleTextPropertyChanged);

        /// <summary>
        /// Swaps which LabelButton the other RightIcon* callbacks act on.
        /// </summary>
        public static readonly BindableProperty RightIconProperty =
            BindableProperty.Create(propertyName: nameof(RightIcon),
                returnType: typeof(LabelButton),
                declaringType: typeof(BackToolbarTemplate),
                defaultValue: null,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: RightIconPropertyChanged);

        /// <summary>
        /// Has no change callback because the command is only read when the back button is tapped.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command),
                typeof(ICommand),
                typeof(BackToolbarTemplate),
                null,
                BindingMode.TwoWay);

        public static readonly BindableProperty RightIconCommandProperty =
            BindableProperty.Create(propertyName: nameof(RightIconCommand),
                returnType: typeof(ICommand),
                declaringType: typeof(BackToolbarTemplate),
                defaultValue: null,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: RightIconCommandPropertyChanged);

        /// <summary>
        /// Defaults to false; as with the other properties, the callback fires only when a value
        /// different from the current one is set, so the XAML state of rightIcon holds until then.
        /// </summary>
        public static readonly BindableProperty RightIconIsVisibleProperty =
            BindableProperty.Create(propertyName: nameof(RightIconIsVisible),
                returnType: typeof(bool),
                declaringType: typeof(BackToolbarTemplate),
                defaultValue: false,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: RightIconIsVisiblePropertyChanged);

        /// <summary>
        /// The string is written straight into the icon's Text, so it is the glyph text shown in
        /// the chosen icon font.
        /// </summary>
        public static readonly BindableProperty RightIconHexCodeProperty =
            BindableProperty.Create(propertyName: nameof(RightIconHexCode),
                returnType: typeof(string),
                declaringType: typeof(BackToolbarTemplate),
                defaultValue: string.Empty,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: RightIconHexCodePropertyChanged);

        public static readonly BindableProperty RightIconFontFamilyProperty =
            BindableProperty.Create(propertyName: nameof(RightIconFontFamily),
                returnType: typeof(ExtendedFontFamily),
                declaringType: typeof(BackToolbarTemplate),
                defaultValue: ExtendedFontFamily.FontAwesome5Solid,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: RightIconFontFamilyPropertyChanged);

        /// <summary>
        /// Default size of 14 for the right icon's glyph.
        /// </summary>
        public static readonly BindableProperty RightIconFontSizeProperty =
            BindableProperty.Create(propertyName: nameof(RightIconFontSize),
                returnType: typeof(double),
                declaringType: typeof(BackToolbarTemplate),
                defaultValue: 14.00,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: RightIconFontSizePropertyChanged);

        public static readonly BindableProperty RightIconColorProperty =
            BindableProperty.Create(propertyName: nameof(RightIconColor),
                returnType: typeof(Color),
                declaringType: typeof(BackToolbarTemplate),
                defaultValue: Color.Default,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: RightIconColorPropertyChanged);


        public BackToolbarTemplate()
        {
            // Must run before anything touches titleLabel or rightIcon, since those named elements
            // are created here.
            InitializeComponent();
            // Navigation is read once, at construction, and stored in the view model.
            viewModel = new BaseViewModel() { Navigation = this.Navigation, };
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        private static void TitleTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var currentControl = bindable as BackToolbarTemplate;
            // A null title is ignored, so the previous text stays on screen.
            if (newValue != null)
            {
                currentControl.titleLabel.Text = newValue.ToString();
                // Long titles switch to start alignment with a right margin of 10; a 31-character
                // title triggers this, a 30-character one does not. Setting a shorter title later
                // does not undo it.
                if (currentControl.titleLabel.Text.Length > 30)
                {
                    currentControl.titleLabel.Margin = new Thickness(0, 0, 10, 0);
                    currentControl.titleLabel.HorizontalTextAlignment = TextAlignment.Start;
                }
            }
        }

        public event EventHandler Clicked;

        /// <summary>
        /// Wired to the back button in XAML; async void because it is an event handler.
        /// </summary>
        private async void BackButton_Clicked(object sender, EventArgs e)
        {
            // Guard against double taps while the pop is still in progress.
            if (isFirstClick)
            {
                return;
            }
            isFirstClick = true;

            // Subscribers run first, then the bound command receives the sender as its parameter
            // without a CanExecute check, and the pop happens last.
            Clicked?.Invoke(sender, e);
            Command?.Execute(sender);
            await viewModel.PopModalAsync();
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public LabelButton RightIcon
        {
            get => (LabelButton)GetValue(RightIconProperty);
            set => SetValue(RightIconProperty, value);
        }

        /// <summary>
        /// Only redirects the field; values already set on the other RightIcon* properties are not
        /// copied onto the new button, so set RightIcon before them.
        /// </summary>
        private static void RightIconPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as BackToolbarTemplate).rightIcon = (LabelButton)newValue;
        }

        public bool RightIconIsVisible
        {
            get => (bool)GetValue(RightIconIsVisibleProperty);
            set => SetValue(RightIconIsVisibleProperty, value);
        }

        /// <summary>
        /// Visibility and clickability move together, so a hidden icon cannot take taps.
        /// </summary>
        private static void RightIconIsVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var currentControl = bindable as BackToolbarTemplate;
            currentControl.rightIcon.IsVisible = (bool)newValue;
            currentControl.rightIcon.IsClickable = (bool)newValue;
        }

        public ICommand RightIconCommand
        {
            get => (ICommand)GetValue(RightIconCommandProperty);
            set => SetValue(RightIconCommandProperty, value);
        }

        /// <summary>
        /// The command is assigned directly to rightIcon, so it runs when the icon is tapped, not
        /// when the back button is tapped.
        /// </summary>
        private static void RightIconCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var currentControl = bindable as BackToolbarTemplate;
            currentControl.rightIcon.Command = (ICommand)newValue;
        }

        public string RightIconHexCode
        {
            get => (string)GetValue(RightIconHexCodeProperty);
            set => SetValue(RightIconHexCodeProperty, value);
        }

        /// <summary>
        /// Like the font, size and color callbacks below, this casts newValue to the property type
        /// and writes it onto the current rightIcon.
        /// </summary>
        private static void RightIconHexCodePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var currentControl = bindable as BackToolbarTemplate;
            currentControl.rightIcon.Text = (string)newValue;
        }

        public ExtendedFontFamily RightIconFontFamily
        {
            get => (ExtendedFontFamily)GetValue(RightIconFontFamilyProperty);
            set => SetValue(RightIconFontFamilyProperty, value);
        }

        private static void RightIconFontFamilyPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var currentControl = bindable as BackToolbarTemplate;
            // Defaults to FontAwesome5Solid, and that default is not pushed to rightIcon until a
            // different family is set.
            currentControl.rightIcon.ExtendedFontFamily = (ExtendedFontFamily)newValue;
        }

        public double RightIconFontSize
        {
            get => (double)GetValue(RightIconFontSizeProperty);
            set => SetValue(RightIconFontSizeProperty, value);
        }

        private static void RightIconFontSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var currentControl = bindable as BackToolbarTemplate;
            currentControl.rightIcon.FontSize = (double)newValue;
        }

        public Color RightIconColor
        {
            get => (Color)GetValue(RightIconColorProperty);
            set => SetValue(RightIconColorProperty, value);
        }

        /// <summary>
        /// Color.Default is the initial value, so the icon keeps its XAML color until another color
        /// is assigned.
        /// </summary>
        private static void RightIconColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var currentControl = bindable as BackToolbarTemplate;
            currentControl.rightIcon.TextColor = (Color)newValue;
        }
    }
}
