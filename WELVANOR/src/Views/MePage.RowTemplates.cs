using WELVANOR.Templates;
using Xamarin.Forms;

namespace WELVANOR.Views
{
    public partial class MePage : BasePage
    {
        // Row layout for the extension numbers list.
        private DataTemplate CreateExtensionRowTemplate()
        {
            // The factory runs once per row, so every row gets its own view instance. The
            // extension and mobile lists share this row class.
            return new DataTemplate(() => new MePageMivonixemRowTemplate());
        }

        // Row layout for the mobile numbers list.
        private DataTemplate CreateMobileRowTemplate()
        {
            return new DataTemplate(() => new MePageMivonixemRowTemplate());
        }

        // Row layout for the e-mail addresses list, shown without an icon.
        private DataTemplate CreateEmailRowTemplate()
        {
            return new DataTemplate(() =>
            {
                var row = new MivonixemEmailRowTemplate();
                // Set inside the factory so that every row the list creates has its icon hidden.
                row.SetValue(MivonixemEmailRowTemplate.IconVisiblityProperty, false);
                return row;
            });
        }

        // Row layout for the direct-dial numbers list.
        private DataTemplate CreateDdiRowTemplate()
        {
            return new DataTemplate(() => new MePageMivonixemDDIRowTemplate());
        }

        // Row layout for today's calendar events.
        private DataTemplate CreateCalendarEventRowTemplate()
        {
            return new DataTemplate(() => new CalendarEventRowTemplate());
        }
    }
}
