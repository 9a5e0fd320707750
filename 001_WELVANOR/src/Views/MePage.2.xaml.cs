using DLToolkit.Forms.Controls;
using WELVANOR.Entities;
using WELVANOR.Features.Phones;
using WELVANOR.Templates;
using Microsoft.AppCenter.Crashes;
using Plugin.Contacts;
using Plugin.Contacts.Abstractions;
using Plugin.Media.Abstractions;
using System.Net.Http;
using Xamarin.Forms;
using MenuItem = WELVANOR.Features.Menu.MenuItem;

namespace WELVANOR.Views
{
    public partial class MePage : BasePage
    {
        private void __InitComponentRuntime()
        {
            // The XAML must be loaded first, because the FindByName lookups below only find
            // elements after it has built the tree.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml<global::WELVANOR.Views.MePage>(this, typeof(global::WELVANOR.Views.MePage));
            // Each string must match an x:Name in the page's XAML, and the element there must be
            // of the requested type.
            this.extensionArea = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>((global::Xamarin.Forms.Element) this, "extensionArea");
            this.mobileArea = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>((global::Xamarin.Forms.Element) this, "mobileArea");
            this.ddiArea = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.StackLayout>((global::Xamarin.Forms.Element) this, "ddiArea");
            this.todayCalendar = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::WELVANOR.Templates.TodayCalendarTemplate>((global::Xamarin.Forms.Element) this, "todayCalendar");
            this.spinner = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ActivityIndicator>((global::Xamarin.Forms.Element) this, "spinner");
        }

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
