using Xamarin.Forms;

namespace WELVANOR.ExtendedControls
{
    /// <summary>
    /// A control for specific settings in the settings page.
    /// </summary>
    public class SettingsCheckbox : Checkbox
    {
        #region - Private Fields -

        /// <summary>
        /// The stack layout containing the label and the box.
        /// </summary>
        private StackLayout captionRow;

        /// <summary>
        /// The label containing the summary of what this does
        /// </summary>
        private Label summaryLabel;

        #endregion

        #region - Constructors -

        /// <summary>
        /// The consructor, initializes everything
        /// </summary>
        public SettingsCheckbox()
        {
            // Initialize the stacks
            Children.Clear();
            // Vertical orientation puts the caption-and-box row above the summary line.
            Orientation = StackOrientation.Vertical;
            captionRow = new StackLayout { Orientation = StackOrientation.Horizontal };

            // The content has the wrong alignment because it's stretched
            boxLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
            textLabel.HorizontalOptions = LayoutOptions.StartAndExpand;

            // Set up the content of the stacks
            captionRow.Children.Add(textLabel);
            // The caption is added before the box, so the box sits at the right edge of the row.
            captionRow.Children.Add(boxLabel);
            summaryLabel = new Label
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["FooterTextStyle"],
                Margin = new Thickness(2, 0, 2, 0)
            };
            // The row is added first and the summary second; swapping them puts the summary above
            // the caption.
            Children.Add(captionRow);
            Children.Add(summaryLabel);

            // The style is applied after the children exist, and the lookup throws if the key is
            // missing. Padding is set afterwards as a local value, so it overrides any Padding in
            // that style.
            Style = (Style)Xamarin.Forms.Application.Current.Resources["SettingsCheckboxStyle"];
            Padding = new Thickness(14, 6, 14, 6);
        }

        #endregion

        #region - Public Properties -

        /// <summary>
        /// Label text bindable property
        /// </summary>
        public static readonly BindableProperty SummaryProperty =
            BindableProperty.Create("Summary", typeof(string), typeof(SettingsCheckbox), null, BindingMode.TwoWay, null, SummaryPropertyChanged);

        /// <summary>
        /// Label text
        /// </summary>
        public string Summary
        {
            // The default is null, so the summary line stays empty until Summary is set. Setting
            // null clears it again.
            get { return (string)GetValue(SummaryProperty); }
            set { SetValue(SummaryProperty, value); }
        }

        /// <summary>
        /// Text changed event
        /// </summary>
        private static void SummaryPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((SettingsCheckbox)bindable).summaryLabel.Text = newValue?.ToString();
        }
        #endregion
    }
}
