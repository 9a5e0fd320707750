/*
 * Shows a separator label whose text comes from the bindable Text property; each change to Text is
 * copied into the XAML label textLable by the change callback.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerticalCalendarSeparatorTemplate : StackLayout
    {
        public VerticalCalendarSeparatorTemplate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The empty-string default sets nothing on the label, so it keeps its XAML text until Text
        /// gets a different value.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(
                "Text",
                typeof(string),
                typeof(VerticalCalendarSeparatorTemplate),
                string.Empty,
                propertyChanged: TextPropertyChanged);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        static void TextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var verticalCalendarSeparatorTemplate = (VerticalCalendarSeparatorTemplate)bindable;

            // A null Text leaves the label's previous string in place instead of clearing it.
            if (newValue == null)
            {
                return;
            }

            verticalCalendarSeparatorTemplate.textLable.Text = (string)newValue;
        }
    }
}
