namespace WELVANOR.Views {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class CompanyPhonebookPage : BasePage {
        public CompanyPhonebookPage() {
            InitializeComponent();
            RA.TrackEvent("CompanyPhonebookPage", null);
        }
    }
}
