/*
 * Builds a horizontal check box from two labels in a stack layout: boxLabel shows a font glyph for
 * the state and textLabel shows the caption. A click on the layout flips IsChecked, and its change
 * callback swaps the glyph and raises Checked. The event therefore fires for every change of
 * IsChecked, whether it comes from a tap, from code or from a binding. BoxLayout decides the order
 * of the two labels in Children, and the other bindable properties copy their new values onto one
 * or both labels. The constructor must create the labels before BoxLayout is set, because the
 * setter adds them as children.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.ExtendedControls
{
    /// <summary>
    /// The base ExtendedStackLayout supplies the IsClickable flag and the Clicked event this
    /// control subscribes to.
    /// </summary>
    public class Checkbox : ExtendedStackLayout
    {
        /// <summary>
        /// Holds the state glyph; its Text is rewritten on each IsChecked change and its FontSize
        /// follows BoxSize.
        /// </summary>
        protected ExtendedLabel boxLabel;
        /// <summary>
        /// Shows the caption from Text; FontSize and HorizontalTextAlignment apply only to this
        /// label.
        /// </summary>
        protected ExtendedLabel textLabel;
        /// <summary>
        /// Backing field for BoxLayout, stored before the setter rearranges the children.
        /// </summary>
        private BoxLayout boxlayout;
        public Checkbox()
        {
            // Must run first: it creates boxLabel and textLabel, which the BoxLayout setter below
            // adds to Children; without it the setter would have no labels to add.
            InitializeComponent();
            // false equals the property default, so no change callback fires here; the unchecked
            // glyph comes from InitializeComponent instead.
            this.IsChecked = false;
            // Fills Children for the first time with the box first, then the caption; until this
            // runs the layout is empty.
            this.BoxLayout = BoxLayout.Start;
        }

        /// <summary>
        /// Raised from RaiseEventChecked after the glyph is updated, with the new state in
        /// CheckedEventArgs.Value.
        /// </summary>
        public event EventHandler<CheckedEventArgs> Checked;

        public BoxLayout BoxLayout
        {
            get => boxlayout;
            set
            {
                boxlayout = value;
                // Start variants put the box before the caption and End variants put it after;
                // Children is cleared first so the labels are never added twice.
                if (boxlayout == BoxLayout.Start || boxlayout == BoxLayout.StartAndExpand)
                {
                    this.Children.Clear();
                    this.Children.Add(boxLabel);
                    this.Children.Add(textLabel);
                }
                else if (boxlayout == BoxLayout.End || boxlayout == BoxLayout.EndAndExpand)
                {
                    this.Children.Clear();
                    this.Children.Add(textLabel);
                    this.Children.Add(boxLabel);
                }

                // Only the Expand variants change HorizontalOptions: for StartAndExpand the box
                // holds the start and the caption is pushed to the end, and EndAndExpand mirrors
                // that. Plain Start and End leave the labels' options as they were.
                if (boxlayout == BoxLayout.StartAndExpand)
                {
                    boxLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
                    textLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
                }
                else if (boxlayout == BoxLayout.EndAndExpand)
                {
                    boxLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
                    textLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
                }
            }
        }

        /// <summary>
        /// Sets up the horizontal layout with no gap between the labels and subscribes to the base
        /// Clicked event. It builds both labels from the Label17Style and Label13Style resources,
        /// so those keys must exist in Application.Current.Resources before the control is created.
        /// </summary>
        private void InitializeComponent()
        {
            this.Orientation = StackOrientation.Horizontal;
            this.Spacing = 0;
            this.IsClickable = true;
            this.Clicked += Checkbox_Clicked;
            boxLabel = new ExtendedLabel()
            {
                Style = (Style)Application.Current.Resources["Label17Style"],
                Margin = new Thickness(2, 0, 2, 0),
                ExtendedFontFamily = ExtendedFontFamily.Fontello,
                Text = "\uF096"
            };
            textLabel = new ExtendedLabel()
            {
                Style = (Style)Application.Current.Resources["Label13Style"],
                Margin = new Thickness(2, 0, 2, 0)
            };
        }

        private void Checkbox_Clicked(object sender, EventArgs e)
        {
            // Setting the inverted value changes the bindable property, which runs
            // IsCheckedPropertyChanged and so RaiseEventChecked; with the TwoWay binding the new
            // value also flows back to the source.
            this.IsChecked = !IsChecked;
        }

        private void RaiseEventChecked()
        {
            // Picks the checked glyph when true, and the same unchecked glyph that
            // InitializeComponent set when false.
            if (IsChecked)
                boxLabel.Text = "\uE89C";
            else
                boxLabel.Text = "\uF096";

            Checked?.Invoke(this, new CheckedEventArgs(IsChecked));
        }

        /// <summary>
        /// TwoWay by default so taps update a bound value; the callback runs only when the value
        /// actually changes.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(Checkbox), false, BindingMode.TwoWay, propertyChanged: IsCheckedPropertyChanged);

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        private static void IsCheckedPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((Checkbox)bindable).RaiseEventChecked();
        }


        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(Checkbox), null, BindingMode.OneWay, propertyChanged: TextPropertyChanged);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        private static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((Checkbox)bindable).textLabel.Text = newValue?.ToString();
        }


        /// <summary>
        /// The 18.0 default is not pushed to boxLabel, since the callback runs only on a change;
        /// until BoxSize is set to another value the box keeps its style's size.
        /// </summary>
        public static readonly BindableProperty BoxSizeProperty =
            BindableProperty.Create(nameof(BoxSize), typeof(double), typeof(Checkbox), 18.0, BindingMode.OneWay, propertyChanged: BoxSizePropertyChanged);

        public double BoxSize
        {
            get { return (double)GetValue(BoxSizeProperty); }
            set { SetValue(BoxSizeProperty, value); }
        }

        private static void BoxSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((Checkbox)bindable).boxLabel.FontSize = (double)newValue;
        }


        /// <summary>
        /// As with BoxSize, the 14.0 default leaves textLabel at its style's size until a different
        /// value is set.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(Checkbox), 14.0, BindingMode.OneWay, propertyChanged: FontSizePropertyChanged);

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        private static void FontSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((Checkbox)bindable).textLabel.FontSize = (double)newValue;
        }


        /// <summary>
        /// One color drives both the glyph and the caption.
        /// </summary>
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(Checkbox), Color.Default, BindingMode.OneWay, propertyChanged: ColorPropertyChanged);

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        private static void ColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var vObj = (Checkbox)bindable;
            vObj.textLabel.TextColor = (Color)newValue;
            vObj.boxLabel.TextColor = (Color)newValue;
        }


        public static readonly BindableProperty VerticalTextAlignmentProperty =
            BindableProperty.Create(nameof(VerticalTextAlignment), typeof(TextAlignment), typeof(Checkbox), TextAlignment.Start, BindingMode.OneWay, propertyChanged: VerticalTextAlignmentPropertyChanged);

        public TextAlignment VerticalTextAlignment
        {
            get { return (TextAlignment)GetValue(VerticalTextAlignmentProperty); }
            set { SetValue(VerticalTextAlignmentProperty, value); }
        }

        private static void VerticalTextAlignmentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var vObj = (Checkbox)bindable;
            vObj.textLabel.VerticalTextAlignment = (TextAlignment)newValue;
            vObj.boxLabel.VerticalTextAlignment = (TextAlignment)newValue;
        }


        /// <summary>
        /// Affects only textLabel; the box's horizontal alignment comes from
        /// HorizontalBoxAlignment, while VerticalTextAlignment goes to both labels.
        /// </summary>
        public static readonly BindableProperty HorizontalTextAlignmentProperty =
            BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(Checkbox), TextAlignment.Start, BindingMode.OneWay, propertyChanged: HorizontalTextAlignmentPropertyChanged);

        public TextAlignment HorizontalTextAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }

        private static void HorizontalTextAlignmentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var vObj = (Checkbox)bindable;
            vObj.textLabel.HorizontalTextAlignment = (TextAlignment)newValue;
        }


        public static readonly BindableProperty HorizontalBoxAlignmentProperty =
            BindableProperty.Create(nameof(HorizontalBoxAlignment), typeof(TextAlignment), typeof(Checkbox), TextAlignment.Start, BindingMode.OneWay, propertyChanged: HorizontalBoxAlignmentPropertyChanged);

        public TextAlignment HorizontalBoxAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalBoxAlignmentProperty); }
            set { SetValue(HorizontalBoxAlignmentProperty, value); }
        }

        private static void HorizontalBoxAlignmentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var vObj = (Checkbox)bindable;
            vObj.boxLabel.HorizontalTextAlignment = (TextAlignment)newValue;
        }

    }

    /// <summary>
    /// Carries the IsChecked value at the moment Checked is raised; only the constructor can set
    /// Value.
    /// </summary>
    public class CheckedEventArgs : EventArgs
    {
        public CheckedEventArgs(bool value)
        {
            Value = value;
        }

        public bool Value { private set; get; }
    }
}
