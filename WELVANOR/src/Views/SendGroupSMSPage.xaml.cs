/*
 * Binds a group SMS page to the given group view model and exposes its XAML collection view to
 * outside code.
 */
using WELVANOR.Converters;
using WELVANOR.ExtendedControls;
using WELVANOR.ViewModels;
using Plugin.Contacts.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SendGroupSMSPage : BasePage
    {
        public SendGroupSMSPage(GroupSMSViewModel selectedGroup)
        {
            InitializeComponent();
            BindingContext = selectedGroup;
            // Runs after InitializeComponent, which creates these named controls, pointing both at
            // the same group.
            labelName.BindingContext = checkbox.BindingContext = selectedGroup;
        }

        public CollectionView CollectionView { get => collectionview; }
        
    }
}
