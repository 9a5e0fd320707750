/*
 * Code-behind for the meta queue row cell, whose constructor just loads its compiled XAML layout.
 */
using WELVANOR.ExtendedControls;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QueueRowMetaTemplate : ExtendedViewCell
    {
        public QueueRowMetaTemplate()
        {
            InitializeComponent();
        }
    }
}
