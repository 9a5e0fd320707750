
/*
 * Backs the settings page and adds nothing to BaseViewModel.
 */
namespace WELVANOR.ViewModels
{
	public class SettingsViewModel : BaseViewModel
    {
        public SettingsViewModel()
        {
        }
    }
}
