/*
 * Builds the page by loading the layout declared in its XAML when the page is constructed.
 */
using WELVANOR.ExtendedControls;
using WELVANOR.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    /// <summary>
    /// The MePage XAML class
    /// </summary>
    public partial class MePage : BasePage
    {
        public MePage()
        {
            // Creates the views declared in the page's XAML; construction does nothing else.
            InitializeComponent();
        }
    }
}
