/*
 * Implements a two-option selector where exactly one of two labelled buttons reads as selected.
 * Selecting a choice swaps the gray and white button styles between the shared "choice1Style" and
 * "choice2Style" resource slots and copies each button's resulting text color onto its label. It
 * then sets the two toggle flags to opposite values and raises Toggled. The constructor selects
 * the first choice, so a new instance starts with Text1IsToggled true.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.ExtendedControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TwoChoiceSwitcher : Grid
    {
        public TwoChoiceSwitcher()
        {
            InitializeComponent();

            // Runs after InitializeComponent, because it reads the resources and named children
            // that the XAML creates.
            ToggleText1();
        }

        public event EventHandler Toggled;

        /// <summary>
        /// Gray goes to the first choice's style slot. The label colors are copied only after the
        /// styles are swapped, so they pick up each button's new text color.
        /// </summary>
        public void ToggleText1()
        {
            Resources["choice1Style"] = Resources["grayButtonStyle"];
            Resources["choice2Style"] = Resources["whiteButtonStyle"];
            choice1Label.TextColor = choice1Button.TextColor;
            choice2Label.TextColor = choice2Button.TextColor;
            Text1IsToggled = true;
            Text2IsToggled = false;
            Toggled?.Invoke(this, new EventArgs());
        }
        /// <summary>
        /// Mirrors ToggleText1 with the two slots reversed, so Text1IsToggled and Text2IsToggled
        /// always end up opposite.
        /// </summary>
        public void ToggleText2()
        {
            Resources["choice1Style"] = Resources["whiteButtonStyle"];
            Resources["choice2Style"] = Resources["grayButtonStyle"];
            choice1Label.TextColor = choice1Button.TextColor;
            choice2Label.TextColor = choice2Button.TextColor;
            Text1IsToggled = false;
            Text2IsToggled = true;
            Toggled?.Invoke(this, new EventArgs());
        }
        void Choice1_Clicked(object sender, System.EventArgs e)
        {
            ToggleText1();
        }
        void Choice2_Clicked(object sender, System.EventArgs e)
        {
            ToggleText2();
        }

        #region Outside Properties
        /// <summary>
        /// Setting this flag directly or through a binding changes no styling; only ToggleText1 and
        /// ToggleText2 restyle the buttons.
        /// </summary>
        public static readonly BindableProperty Text1IsToggledProperty = BindableProperty.Create("Text1IsToggled",
            typeof(bool), typeof(TwoChoiceSwitcher), false, BindingMode.TwoWay);
        public bool Text1IsToggled
        {
            get { return (bool) GetValue(Text1IsToggledProperty); }
            set { SetValue(Text1IsToggledProperty, value); }
        }

        public static readonly BindableProperty Text2IsToggledProperty = BindableProperty.Create("Text2IsToggled",
            typeof(bool), typeof(TwoChoiceSwitcher), false, BindingMode.TwoWay);
        public bool Text2IsToggled
        {
            get { return (bool)GetValue(Text2IsToggledProperty); }
            set { SetValue(Text2IsToggledProperty, value); }
        }

        public static readonly BindableProperty Text1Property = BindableProperty.Create("Text1",
            typeof(string), typeof(TwoChoiceSwitcher), propertyChanged: Text1PropertyChanged, defaultBindingMode: BindingMode.TwoWay);
        public string Text1
        {
            get { return (string)GetValue(Text1Property); }
            set { SetValue(Text1Property, value); }
        }
        /// <summary>
        /// A null value leaves the first label's text null.
        /// </summary>
        static void Text1PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((TwoChoiceSwitcher)bindable).choice1Label.Text = newValue?.ToString();
        }

        public static readonly BindableProperty Text2Property = BindableProperty.Create("Text2",
            typeof(string), typeof(TwoChoiceSwitcher), propertyChanged: Text2PropertyChanged, defaultBindingMode: BindingMode.TwoWay);
        public string Text2
        {
            get { return (string)GetValue(Text2Property); }
            set { SetValue(Text2Property, value); }
        }
        /// <summary>
        /// A null value leaves the second label's text null.
        /// </summary>
        static void Text2PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((TwoChoiceSwitcher)bindable).choice2Label.Text = newValue?.ToString();
        }

        /// <summary>
        /// The callback runs only when the value changes, so the labels are not set to the default
        /// of 11.0 until FontSize is assigned a different value.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create("FontSize",
            typeof(double), typeof(TwoChoiceSwitcher), 11.0, propertyChanged: FontSizePropertyChanged, defaultBindingMode: BindingMode.TwoWay);
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }
        static void FontSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var twoChoice = (TwoChoiceSwitcher)bindable;
            twoChoice.choice1Label.FontSize = (double)newValue;
            twoChoice.choice2Label.FontSize = (double)newValue;
        }
        #endregion

    }
}
