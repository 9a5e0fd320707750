/*
 * A grid control that shows five choices and marks one of them selected. Each selection runs
 * through a public ToggleTextN method, either from a click handler or a direct call. That method
 * rewrites the five shared choiceN style entries so the chosen entry gets the gray style and the
 * rest the white one, copies each button's text color to its label, sets the five TextNIsToggled
 * flags, then raises Toggled and runs Command. Caption and font size properties push their new
 * values into the labels through change callbacks. The constructor selects the first choice after
 * InitializeComponent has created the named elements.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Windows.Input;

namespace WELVANOR.ExtendedControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FiveChoiceSwitcher : Grid
    {
        /// <summary>
        /// Backing store for Command. Its default is null, so the Command?.Execute calls do nothing
        /// until a command is bound or set. It is declared TwoWay, but the control never writes it.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create("Command", typeof(ICommand), typeof(FiveChoiceSwitcher), null, BindingMode.TwoWay);

        /// <summary>
        /// Raised after every selection, including a repeat of the current choice, and always
        /// before Command runs. The sender is this control and the args carry no data, so handlers
        /// read the TextNIsToggled flags to learn which choice was picked.
        /// </summary>
        public event EventHandler Toggled;

        public FiveChoiceSwitcher()
        {
            // Must come before the first selection: the choiceN label and button fields used by
            // ToggleText1 are assigned here, and touching them earlier would throw
            // NullReferenceException.
            InitializeComponent();

            // Starts with choice 1 selected. Toggled and Command are reached here, but nothing can
            // have subscribed or bound yet, so only the styles, label colors and flags change.
            ToggleText1();
        }

        void DoStandartTogleOperations()
        {
            Resources["choice1Style"] = Resources["whiteButtonStyle"];
            Resources["choice2Style"] = Resources["whiteButtonStyle"];
            Resources["choice3Style"] = Resources["whiteButtonStyle"];
            Resources["choice4Style"] = Resources["whiteButtonStyle"];
            Resources["choice5Style"] = Resources["whiteButtonStyle"];
            choice1Label.TextColor = choice1Button.TextColor;
            choice2Label.TextColor = choice2Button.TextColor;
            choice3Label.TextColor = choice3Button.TextColor;
            choice4Label.TextColor = choice4Button.TextColor;
            choice5Label.TextColor = choice5Button.TextColor;
            Text1IsToggled = false;
            Text2IsToggled = false;
            Text3IsToggled = false;
            Text4IsToggled = false;
            Text5IsToggled = false;
        }

        /// <summary>
        /// Selects choice 1. ToggleText2 to ToggleText5 repeat the same steps and differ only in
        /// which entry gets grayButtonStyle and which flag is true, so a change to one should be
        /// mirrored in all five.
        /// </summary>
        public void ToggleText1()
        {
            // Reading grayButtonStyle or whiteButtonStyle throws KeyNotFoundException if that key
            // is missing from this control's resources. The choiceN keys are simply added or
            // replaced, so a misspelled target key raises no error and just leaves the look
            // unchanged.
            Resources["choice1Style"] = Resources["grayButtonStyle"];
            Resources["choice2Style"] = Resources["whiteButtonStyle"];
            Resources["choice3Style"] = Resources["whiteButtonStyle"];
            Resources["choice4Style"] = Resources["whiteButtonStyle"];
            Resources["choice5Style"] = Resources["whiteButtonStyle"];
            // Placed after all five style swaps, so each label receives whatever color its button
            // holds once its style entry has been replaced. The color is copied once, so a later
            // change to a button's TextColor does not reach its label until the next selection.
            choice1Label.TextColor = choice1Button.TextColor;
            choice2Label.TextColor = choice2Button.TextColor;
            choice3Label.TextColor = choice3Button.TextColor;
            choice4Label.TextColor = choice4Button.TextColor;
            choice5Label.TextColor = choice5Button.TextColor;
            // The flags are set one after another, with the new choice switched on before the
            // later ones are cleared. A listener bound to them can therefore see two flags true
            // between these assignments.
            Text1IsToggled = true;
            Text2IsToggled = false;
            Text3IsToggled = false;
            Text4IsToggled = false;
            Text5IsToggled = false;
            // Toggled fires before Command, so event handlers always run first. Both run even when
            // choice 1 was already selected.
            Toggled?.Invoke(this, new EventArgs());
            // The control itself is passed as the command parameter, and CanExecute is not checked
            // before Execute.
            Command?.Execute(this);
        }

        /// <summary>
        /// Selects choice 2 with the same sequence as ToggleText1.
        /// </summary>
        public void ToggleText2()
        {
            Resources["choice1Style"] = Resources["whiteButtonStyle"];
            Resources["choice2Style"] = Resources["grayButtonStyle"];
            Resources["choice3Style"] = Resources["whiteButtonStyle"];
            Resources["choice4Style"] = Resources["whiteButtonStyle"];
            Resources["choice5Style"] = Resources["whiteButtonStyle"];
            choice1Label.TextColor = choice1Button.TextColor;
            choice2Label.TextColor = choice2Button.TextColor;
            choice3Label.TextColor = choice3Button.TextColor;
            choice4Label.TextColor = choice4Button.TextColor;
            choice5Label.TextColor = choice5Button.TextColor;
            Text1IsToggled = false;
            Text2IsToggled = true;
            Text3IsToggled = false;
            Text4IsToggled = false;
            Text5IsToggled = false;
            Toggled?.Invoke(this, new EventArgs());
            Command?.Execute(this);
        }

        /// <summary>
        /// Selects choice 3 with the same sequence as ToggleText1.
        /// </summary>
        public void ToggleText3()
        {
            Resources["choice1Style"] = Resources["whiteButtonStyle"];
            Resources["choice2Style"] = Resources["whiteButtonStyle"];
            Resources["choice3Style"] = Resources["grayButtonStyle"];
            Resources["choice4Style"] = Resources["whiteButtonStyle"];
            Resources["choice5Style"] = Resources["whiteButtonStyle"];
            choice1Label.TextColor = choice1Button.TextColor;
            choice2Label.TextColor = choice2Button.TextColor;
            choice3Label.TextColor = choice3Button.TextColor;
            choice4Label.TextColor = choice4Button.TextColor;
            choice5Label.TextColor = choice5Button.TextColor;
            // Example: coming from choice 5, the flags go 1 false, 2 false, 3 true, 4 false, 5
            // false. Between the third and fifth assignment, both Text3IsToggled and
            // Text5IsToggled read true.
            Text1IsToggled = false;
            Text2IsToggled = false;
            Text3IsToggled = true;
            Text4IsToggled = false;
            Text5IsToggled = false;
            Toggled?.Invoke(this, new EventArgs());
            Command?.Execute(this);
        }
        
        /// <summary>
        /// Selects choice 4 with the same sequence as ToggleText1.
        /// </summary>
        public void ToggleText4()
        {
            Resources["choice1Style"] = Resources["whiteButtonStyle"];
            Resources["choice2Style"] = Resources["whiteButtonStyle"];
            Resources["choice3Style"] = Resources["whiteButtonStyle"];
            Resources["choice4Style"] = Resources["grayButtonStyle"];
            Resources["choice5Style"] = Resources["whiteButtonStyle"];
            choice1Label.TextColor = choice1Button.TextColor;
            choice2Label.TextColor = choice2Button.TextColor;
            choice3Label.TextColor = choice3Button.TextColor;
            choice4Label.TextColor = choice4Button.TextColor;
            choice5Label.TextColor = choice5Button.TextColor;
            Text1IsToggled = false;
            Text2IsToggled = false;
            Text3IsToggled = false;
            Text4IsToggled = true;
            Text5IsToggled = false;
            Toggled?.Invoke(this, new EventArgs());
            Command?.Execute(this);
        }

        /// <summary>
        /// Selects choice 5 with the same sequence as ToggleText1.
        /// </summary>
        public void ToggleText5()
        {
            Resources["choice1Style"] = Resources["whiteButtonStyle"];
            Resources["choice2Style"] = Resources["whiteButtonStyle"];
            Resources["choice3Style"] = Resources["whiteButtonStyle"];
            Resources["choice4Style"] = Resources["whiteButtonStyle"];
            Resources["choice5Style"] = Resources["grayButtonStyle"];
            choice1Label.TextColor = choice1Button.TextColor;
            choice2Label.TextColor = choice2Button.TextColor;
            choice3Label.TextColor = choice3Button.TextColor;
            choice4Label.TextColor = choice4Button.TextColor;
            choice5Label.TextColor = choice5Button.TextColor;
            Text1IsToggled = false;
            Text2IsToggled = false;
            Text3IsToggled = false;
            Text4IsToggled = false;
            Text5IsToggled = true;
            Toggled?.Invoke(this, new EventArgs());
            Command?.Execute(this);
        }

        /// <summary>
        /// Each click handler only forwards to its ToggleTextN method. A tap and a programmatic
        /// call therefore produce the same styles, flags, event and command.
        /// </summary>
        void Choice1_Clicked(object sender, EventArgs e) {
            ToggleText1();
        }

        void Choice2_Clicked(object sender, EventArgs e) {
            ToggleText2();
        }

        void Choice3_Clicked(object sender, EventArgs e) {
            ToggleText3();
        }

        void Choice4_Clicked(object sender, EventArgs e) {
            ToggleText4();
        }

        void Choice5_Clicked(object sender, EventArgs e) {
            ToggleText5();
        }


        /// <summary>
        /// Executed after each selection with this control as the parameter. A null value is
        /// skipped.
        /// </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Default 12. Xamarin.Forms calls propertyChanged only when the stored value actually
        /// changes, so the labels keep their own size until FontSize is set to something other than
        /// 12.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create("FontSize", typeof(double), typeof(FiveChoiceSwitcher), (double)12, BindingMode.TwoWay, propertyChanged: FontSizePropertyChanged);

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        /// <summary>
        /// Applies the same size to all five labels and leaves the buttons as they are. newValue
        /// unboxes as double because the property is declared with that type.
        /// </summary>
        static void FontSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            FiveChoiceSwitcher control = (FiveChoiceSwitcher)bindable;
            control.choice1Label.FontSize = (double)newValue;
            control.choice2Label.FontSize = (double)newValue;
            control.choice3Label.FontSize = (double)newValue;
            control.choice4Label.FontSize = (double)newValue;
            control.choice5Label.FontSize = (double)newValue;
        }

        /// <summary>
        /// Flag for choice 1, true after ToggleText1 runs. It has no change callback, so a value
        /// pushed in through its TwoWay binding is stored but neither restyles the buttons nor
        /// clears the other flags. Only the ToggleText methods keep the five flags consistent.
        /// </summary>
        public static readonly BindableProperty Text1IsToggledProperty =
            BindableProperty.Create("Text1IsToggled", typeof(bool), typeof(FiveChoiceSwitcher), false, BindingMode.TwoWay);

        public bool Text1IsToggled
        {
            get { return (bool)GetValue(Text1IsToggledProperty); }
            set { SetValue(Text1IsToggledProperty, value); }
        }

        /// <summary>
        /// Flag for choice 2. Like Text1IsToggled, setting it from outside changes only the stored
        /// value.
        /// </summary>
        public static readonly BindableProperty Text2IsToggledProperty =
            BindableProperty.Create("Text2IsToggled", typeof(bool), typeof(FiveChoiceSwitcher), false, BindingMode.TwoWay);

        public bool Text2IsToggled
        {
            get { return (bool)GetValue(Text2IsToggledProperty); }
            set { SetValue(Text2IsToggledProperty, value); }
        }

        /// <summary>
        /// Flag for choice 3, with the same rules as Text1IsToggled.
        /// </summary>
        public static readonly BindableProperty Text3IsToggledProperty =
            BindableProperty.Create("Text3IsToggled", typeof(bool), typeof(FiveChoiceSwitcher), false, BindingMode.TwoWay);

        public bool Text3IsToggled
        {
            get { return (bool)GetValue(Text3IsToggledProperty); }
            set { SetValue(Text3IsToggledProperty, value); }
        }

        /// <summary>
        /// Flag for choice 4, with the same rules as Text1IsToggled.
        /// </summary>
        public static readonly BindableProperty Text4IsToggledProperty =
            BindableProperty.Create("Text4IsToggled", typeof(bool), typeof(FiveChoiceSwitcher), false, BindingMode.TwoWay);

        public bool Text4IsToggled
        {
            get { return (bool)GetValue(Text4IsToggledProperty); }
            set { SetValue(Text4IsToggledProperty, value); }
        }

        /// <summary>
        /// Flag for choice 5, with the same rules as Text1IsToggled.
        /// </summary>
        public static readonly BindableProperty Text5IsToggledProperty =
            BindableProperty.Create("Text5IsToggled", typeof(bool), typeof(FiveChoiceSwitcher), false, BindingMode.TwoWay);

        public bool Text5IsToggled
        {
            get { return (bool)GetValue(Text5IsToggledProperty); }
            set { SetValue(Text5IsToggledProperty, value); }
        }

        #region Text1
        /// <summary>
        /// Caption for choice 1, pushed into choice1Label by Text1PropertyChanged. The default is
        /// null, and the callback fires only on change, so the label keeps whatever text it had
        /// until Text1 gets a non-null value.
        /// </summary>
        public static readonly BindableProperty Text1Property =
           BindableProperty.Create("Text1", typeof(string), typeof(FiveChoiceSwitcher), null, BindingMode.TwoWay, propertyChanged: Text1PropertyChanged);

        public string Text1
        {
            get { return (string)GetValue(Text1Property); }
            set { SetValue(Text1Property, value); }
        }

        /// <summary>
        /// A null caption gives the label null text through the null-conditional call. The link
        /// runs one way: later edits to the label do not flow back into Text1.
        /// </summary>
        static void Text1PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            FiveChoiceSwitcher control = (FiveChoiceSwitcher)bindable;
            control.choice1Label.Text = newValue?.ToString();
        }
        #endregion

        #region Text2
        /// <summary>
        /// Caption for choice 2, copied into choice2Label on change, with the same one-way rule as
        /// Text1.
        /// </summary>
        public static readonly BindableProperty Text2Property =
           BindableProperty.Create("Text2", typeof(string), typeof(FiveChoiceSwitcher), null, BindingMode.TwoWay, propertyChanged: Text2PropertyChanged);

        public string Text2
        {
            get { return (string)GetValue(Text2Property); }
            set { SetValue(Text2Property, value); }
        }

        static void Text2PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            FiveChoiceSwitcher control = (FiveChoiceSwitcher)bindable;
            control.choice2Label.Text = newValue?.ToString();
        }
        #endregion

        #region Text3
        /// <summary>
        /// Caption for choice 3, copied into choice3Label on change.
        /// </summary>
        public static readonly BindableProperty Text3Property =
           BindableProperty.Create("Text3", typeof(string), typeof(FiveChoiceSwitcher), null, BindingMode.TwoWay, propertyChanged: Text3PropertyChanged);

        public string Text3
        {
            get { return (string)GetValue(Text3Property); }
            set { SetValue(Text3Property, value); }
        }

        static void Text3PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            FiveChoiceSwitcher control = (FiveChoiceSwitcher)bindable;
            control.choice3Label.Text = newValue?.ToString();
        }
        #endregion

        #region Text4
        /// <summary>
        /// Caption for choice 4, copied into choice4Label on change.
        /// </summary>
        public static readonly BindableProperty Text4Property =
           BindableProperty.Create("Text4", typeof(string), typeof(FiveChoiceSwitcher), null, BindingMode.TwoWay, propertyChanged: Text4PropertyChanged);

        public string Text4
        {
            get { return (string)GetValue(Text4Property); }
            set { SetValue(Text4Property, value); }
        }

        static void Text4PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            FiveChoiceSwitcher control = (FiveChoiceSwitcher)bindable;
            control.choice4Label.Text = newValue?.ToString();
        }
        #endregion

        #region Text5
        /// <summary>
        /// Caption for choice 5, copied into choice5Label on change. As with the other captions,
        /// setting the same value again does not rerun the callback.
        /// </summary>
        public static readonly BindableProperty Text5Property =
           BindableProperty.Create("Text5", typeof(string), typeof(FiveChoiceSwitcher), null, BindingMode.TwoWay, propertyChanged: Text5PropertyChanged);

        public string Text5
        {
            get { return (string)GetValue(Text5Property); }
            set { SetValue(Text5Property, value); }
        }

        static void Text5PropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            FiveChoiceSwitcher control = (FiveChoiceSwitcher)bindable;
            control.choice5Label.Text = newValue?.ToString();
        }
        #endregion
    }
}
