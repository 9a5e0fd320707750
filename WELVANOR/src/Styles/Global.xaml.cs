/*
 * Code-behind whose constructor calls InitializeComponent to load the Global resource dictionary
 * from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace WELVANOR.Styles
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Global : ResourceDictionary
	{
        public Global()
        {
            InitializeComponent();
        }
	}
}
