/*
 * Code-behind for a StackLayout row whose compiled XAML builds its child views when the row is
 * constructed.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates {
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class CalendarEventRowTemplate : global::Xamarin.Forms.StackLayout {
        
        public CalendarEventRowTemplate() {
            this.InitializeComponent();
        }
    }
}
