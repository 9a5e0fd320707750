using System;
using System.Collections.Generic;
using System.Text;
using WELVANOR.ExtendedControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    /// <summary>
    /// Partial Class For PopupSheetTemplate.xaml
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupSheetTemplate
	{

		// Constructor
		public PopupSheetTemplate () 
		{
			InitializeComponent ();
        }

        // Cancel Clicked Method
        private void SummaryPopupCancel_Clicked(object sender, EventArgs e)
        {
            // Both the background tap and Cancel end here. Title and Items are kept, so the next
            // Show displays the same content.
            this.IsVisible = false;
        }

        // Show Method
        public void Show()
        {
            // The background is the first child of the Grid, so the white sheet is drawn above it.
            transparentBackground.Opacity = 0.6;
            this.IsVisible = true;
        }

        /// <summary>
        /// Get/Set TitleProperty
        /// </summary>
        public static readonly BindableProperty TitleProperty =
         BindableProperty.Create("Title", typeof(string),
         typeof(PopupSheetTemplate), default(string),
         BindingMode.TwoWay, propertyChanged: TitlePropertyChanged);

        /// <summary>
        /// To Get/Set Title
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        // Title Property Changed
        static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as PopupSheetTemplate).popupTitleLabel.Text = newValue?.ToString();
        }

        /// <summary>
        /// Get/Set ItemsProperty
        /// </summary>
        public static readonly BindableProperty ItemsProperty =
         BindableProperty.Create("Items", typeof(List<string>),
         typeof(PopupSheetTemplate), default(List<string>),
         BindingMode.TwoWay, propertyChanged: ItemsPropertyChanged);

        // To Get/Set Items
        public List<string> Items
        {
            get { return (List<string>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        // Items Property Changed
        static void ItemsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null Items value leaves the label showing the previous entries. Only assigning a
            // different list refreshes the text; changing the same list in place does not.
            var extendedPopupSheetTemplate = (bindable as PopupSheetTemplate);

            // If Its List Of String
            if (newValue is List<string> items)
            {
                // Formate Items And Set Them To Popup Text
                extendedPopupSheetTemplate.popupTextLabel.Text = FormateItems(items);
            }

        }

        // Formate Items Method
        public static string FormateItems(List<string> popupTextList)
        {
            // Using StringBuilder Instead Of String Concatenations
            // To Increase Performance
            StringBuilder textInPopupsBuilder = new StringBuilder();

            // Loop Through List Of popupTextList
            foreach (string item in popupTextList)
            {
                // Every entry, the last included, is followed by a blank line, e.g. ["A", "B"]
                // gives "A\n\nB\n\n". An empty list gives "", and a null entry adds only the blank
                // line.
                textInPopupsBuilder.Append(item + "\n\n");
            }

            return textInPopupsBuilder.ToString();
        }

    }
}
