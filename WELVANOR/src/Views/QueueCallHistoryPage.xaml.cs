/*
 * Sets up the queue call-history page, giving its view model the page's navigation and the
 * optional queue, then passes the page name to RA.TrackEvent.
 */
using WELVANOR.ExtendedControls;
using WELVANOR.Models;
using WELVANOR.ViewModels;

using System.ComponentModel.Design;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QueueCallHistoryPage : BasePage
    {
        public QueueCallHistoryPage(Queue queue = null)
        {
            // This must run before the casts below, which read the view model from BindingContext;
            // a null queue is passed straight to Init.
            InitializeComponent();

            (BindingContext as QueueCallHistoryViewModel).Navigation = Navigation;
            (BindingContext as QueueCallHistoryViewModel).Init(queue);

            RA.TrackEvent($"{nameof(QueueCallHistoryPage)}");
        }
    }
}
