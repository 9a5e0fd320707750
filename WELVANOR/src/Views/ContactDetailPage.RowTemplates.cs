/*
 * Holds the row templates the contact detail page uses for extension, number, email, DDI and
 * calendar event items; each template builds a new row view every time it is applied.
 */
using WELVANOR.Models;
using WELVANOR.Templates;
using WELVANOR.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WELVANOR.Views
{
    public partial class ContactDetailPage : BasePage
    {
        readonly DataTemplate extensionRowTemplate = new DataTemplate(() => new MivonixemExtensionRowTemplate());

        readonly DataTemplate numberRowTemplate = new DataTemplate(() => new MivonixemNumberRowTemplate());

        readonly DataTemplate emailRowTemplate = new DataTemplate(() =>
        {
            var row = new MivonixemEmailRowTemplate();
            // Only the email rows turn the icon on, and they do it on each new row before
            // returning it.
            row.SetValue(MivonixemEmailRowTemplate.IconVisiblityProperty, true);
            return row;
        });

        readonly DataTemplate ddiRowTemplate = new DataTemplate(() => new MivonixemDDIRowTemplate());

        readonly DataTemplate calendarEventRowTemplate = new DataTemplate(() => new CalendarEventRowTemplate());
    }
}
