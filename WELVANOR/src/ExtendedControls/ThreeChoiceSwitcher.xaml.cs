/*
 * A three-way selector built on a Grid whose XAML supplies three buttons, three labels and the
 * style resources they use. Each click handler calls the matching ToggleText method, which swaps
 * shared style entries so the chosen button gets the gray style and the other two the white one.
 * It then copies each button's text color onto its label, sets the three toggled flags so only one
 * is true, raises Toggled and executes Command. The text and font size properties push their
 * values into the labels through change callbacks.
 */
using System;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.ExtendedControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThreeChoiceSwitcher : Grid
    {
        /// <summary>
        /// After every toggle, Execute is called with the switcher itself as the parameter.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ThreeChoiceSwitcher));
        /// <summary>
        /// Raised only after the flags are set, so handlers read the new selection. It also fires
        /// when the already selected choice is clicked again.
        /// </summary>
        public event EventHandler Toggled;

        /// <summary>
        /// The callback runs only when the value actually changes, so a FontSize left at the 12.0
        /// default never touches the labels.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(ThreeChoiceSwitcher), 12.0D, propertyChanged: FontSizePropertyChanged);
        /// <summary>
        /// These flags are written only by the ToggleText methods and have no change callback.
        /// Setting one from outside, for example through a binding, does not change which button
        /// looks selected.
        /// </summary>
        public static readonly BindableProperty Text1IsToggledProperty = BindableProperty.Create(nameof(Text1IsToggled), typeof(bool), typeof(ThreeChoiceSwitcher), false);
        public static readonly BindableProperty Text2IsToggledProperty = BindableProperty.Create(nameof(Text2IsToggled), typeof(bool), typeof(ThreeChoiceSwitcher), false);
        public static readonly BindableProperty Text3IsToggledProperty = BindableProperty.Create(nameof(Text3IsToggled), typeof(bool), typeof(ThreeChoiceSwitcher), false);
        /// <summary>
        /// Text changes reach the labels only through these callbacks; a null value leaves the
        /// label text null.
        /// </summary>
        public static readonly BindableProperty Text1Property = BindableProperty.Create(nameof(Text1), typeof(string), typeof(ThreeChoiceSwitcher), propertyChanged: Text1PropertyChanged);
        public static readonly BindableProperty Text2Property = BindableProperty.Create(nameof(Text2), typeof(string), typeof(ThreeChoiceSwitcher), propertyChanged: Text2PropertyChanged);
        public static readonly BindableProperty Text3Property = BindableProperty.Create(nameof(Text3), typeof(string), typeof(ThreeChoiceSwitcher), propertyChanged: Text3PropertyChanged);

        public ThreeChoiceSwitcher()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because the toggle reads the named labels, buttons
            // and resources that the XAML creates. No handler or command can be attached yet, so
            // this first selection only sets the visuals and the flags.
            ToggleText1();
        }

        public void ToggleText1()
        {
            // Reassigns the shared choice style keys rather than the buttons' styles. The gray and
            // white style entries must already exist in this grid's resources.
            Resources["choice1Style"] = Resources["grayButtonStyle"];
            Resources["choice2Style"] = Resources["whiteButtonStyle"];
            Resources["choice3Style"] = Resources["whiteButtonStyle"];

            // Runs after the style swap, so each label takes the text color its button now has.
            choice1Label.TextColor = choice1Button.TextColor;
            choice2Label.TextColor = choice2Button.TextColor;
            choice3Label.TextColor = choice3Button.TextColor;

            Text1IsToggled = true;
            Text2IsToggled = false;
            Text3IsToggled = false;

            // The event comes before the command, and both run even when nothing changed.
            Toggled?.Invoke(this, new EventArgs());
            Command?.Execute(this);
        }

        public void ToggleText2()
        {
            Resources["choice1Style"] = Resources["whiteButtonStyle"];
            Resources["choice2Style"] = Resources["grayButtonStyle"];
            Resources["choice3Style"] = Resources["whiteButtonStyle"];

            choice1Label.TextColor = choice1Button.TextColor;
            choice2Label.TextColor = choice2Button.TextColor;
            choice3Label.TextColor = choice3Button.TextColor;

            Text1IsToggled = false;
            Text2IsToggled = true;
            Text3IsToggled = false;

            Toggled?.Invoke(this, new EventArgs());
            Command?.Execute(this);
        }

        public void ToggleText3()
        {
            Resources["choice1Style"] = Resources["whiteButtonStyle"];
            Resources["choice2Style"] = Resources["whiteButtonStyle"];
            Resources["choice3Style"] = Resources["grayButtonStyle"];

            choice1Label.TextColor = choice1Button.TextColor;
            choice2Label.TextColor = choice2Button.TextColor;
            choice3Label.TextColor = choice3Button.TextColor;

            Text1IsToggled = false;
            Text2IsToggled = false;
            Text3IsToggled = true;

            Toggled?.Invoke(this, new EventArgs());
            Command?.Execute(this);
        }

        /// <summary>
        /// The three click handlers only route a button press to the matching toggle.
        /// </summary>
        void Choice1_Clicked(object sender, EventArgs e)
        {
            ToggleText1();
        }

        void Choice2_Clicked(object sender, EventArgs e)
        {
            ToggleText2();
        }

        void Choice3_Clicked(object sender, EventArgs e)
        {
            ToggleText3();
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        static void FontSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var switcher = (ThreeChoiceSwitcher)bindable;
            // newValue is unboxed as a double, and all three labels get the same size.
            switcher.choice1Label.FontSize = (Double)newValue;
            switcher.choice2Label.FontSize = (Double)newValue;
            switcher.choice3Label.FontSize = (Double)newValue;
        }

        public bool Text1IsToggled
        {
            get { return (bool)GetValue(Text1IsToggledProperty); }
            set { SetValue(Text1IsToggledProperty, value); }
        }

        public bool Text2IsToggled
        {
            get { return (bool)GetValue(Text2IsToggledProperty); }
            set { SetValue(Text2IsToggledProperty, value); }
        }

        public bool Text3IsToggled
        {
            get { return (bool)GetValue(Text3IsToggledProperty); }
            set { SetValue(Text3IsToggledProperty, value); }
        }

        public string Text1
        {
            get { return (string)GetValue(Text1Property); }
            set { SetValue(Text1Property, value); }
        }

        static void Text1PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var switcher = (ThreeChoiceSwitcher)bindable;
            // ToString on a string returns the same text, and the null check keeps a null Text
            // from throwing.
            switcher.choice1Label.Text = newValue?.ToString();
        }

        public string Text2
        {
            get { return (string)GetValue(Text2Property); }
            set { SetValue(Text2Property, value); }
        }

        static void Text2PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var switcher = (ThreeChoiceSwitcher)bindable;
            switcher.choice2Label.Text = newValue?.ToString();
        }

        public string Text3
        {
            get { return (string)GetValue(Text3Property); }
            set { SetValue(Text3Property, value); }
        }

        static void Text3PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var switcher = (ThreeChoiceSwitcher)bindable;
            switcher.choice3Label.Text = newValue?.ToString();
        }
    }
}
