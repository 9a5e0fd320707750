/*
 * Row view for an email address: a tap opens a mailto link built from the label's current text,
 * and a bindable flag shows or hides the email icon. The flag defaults to true, flows one way from
 * the binding source, and its change callback writes straight to the icon's IsVisible.
 */
namespace WELVANOR.Templates
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MivonixemEmailRowTemplate : StackLayout
    {
        public MivonixemEmailRowTemplate()
        {
            InitializeComponent();
        }

        private void Email_Clicked(object sender, System.EventArgs e)
        {
            var email = emailLabel.Text;
            // Empty label text opens nothing.
            if (!string.IsNullOrEmpty(email))
            {
                Device.OpenUri(new System.Uri("mailto:" + email));
            }
        }

        public bool IconVisiblity
        {
            get { return (bool)GetValue(IconVisiblityProperty); }
            set { SetValue(IconVisiblityProperty, value); }
        }
        public static readonly BindableProperty IconVisiblityProperty =
            BindableProperty.Create("IconVisiblity", typeof(bool), typeof(MivonixemEmailRowTemplate), true, BindingMode.OneWay,
                propertyChanged: IconVisiblityPropertyChanged);
        /// <summary>
        /// Runs only when the value actually changes, so with the default true the icon keeps its
        /// visibility from the layout.
        /// </summary>
        private static void IconVisiblityPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((MivonixemEmailRowTemplate)bindable).emailIcon.IsVisible = (bool)newValue;
        }
    }
}
