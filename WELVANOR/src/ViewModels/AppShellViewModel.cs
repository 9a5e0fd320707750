/*
 * Shell view model that adds nothing to the shared base view model.
 */
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
    public class AppShellViewModel : BaseViewModel
    {
        public AppShellViewModel()
        {
        }
    }
}
