/*
 * Builds the contact detail page in code. It binds the page title and a new view model, then
 * stacks these parts inside a scroll view: a header, deskphone, mobile, email and landline
 * sections, a today-calendar with an hours readout, an event list and a no-calendar message. A
 * grid lays a busy indicator for call transfer over the scroll view. Each contact section comes
 * from one helper that hides the section when its bound list is empty.
 */
using WELVANOR.ViewModels;
using WELVANOR.ExtendedControls;
using WELVANOR.Models;
using WELVANOR.Templates;
using Xamarin.Forms;
using WELVANOR.Helpers;

namespace WELVANOR.Views
{
    public partial class ContactDetailPage : BasePage
    {
        StackLayout emailArea, ddiArea;
        /// <summary>
        /// Created before the calendar header so the hours label can bind to its Slider as source.
        /// </summary>
        TodayCalendarTemplate todayCalendar;

        private void InitializeComponent()
        {
            SetBinding(TitleProperty, new Binding("Title"));
            BindingContext = new ContactDetailViewModel();

            var content = new StackLayout
            {
                Padding = new Thickness(25, 15, 20, 0)
            };
            CompressedLayout.SetIsHeadless(content, true);

            var header = new EmployeeHeaderTemplate
            {
                Margin = new Thickness(-14, 0, 0, 0)
            };
            header.SetBinding(BindingContextProperty, new Binding("Contact"));
            header.SetValue(EmployeeHeaderTemplate.IsClickableProperty, false);
            content.Children.Add(header);

            var appInitializer = GetResource("AppInitializer");
            var initializingIndicator = new ActivityIndicator();
            initializingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsAsteriskInitializing", source: appInitializer));
            initializingIndicator.SetBinding(IsVisibleProperty, new Binding("IsAsteriskInitializing", source: appInitializer));
            initializingIndicator.Style = (Style)GetResource("IndicatorStyle2");
            content.Children.Add(initializingIndicator);

            content.Children.Add(CreatePhoneSection(
                new Thickness(-20, 5, -20, 0),
                "Contact.MivonixemsAsExtension",
                new Thickness(20, 0, 20, 0),
                "Deskphone",
                "Extension",
                extensionRowTemplate,
                new Thickness(20, 4, 20, 0)));

            content.Children.Add(CreatePhoneSection(
                new Thickness(-20, 10, -20, 0),
                "Contact.MivonixemsAsNumber",
                new Thickness(20, 0, 20, 0),
                "Mobile",
                "NumberExtension",
                numberRowTemplate,
                new Thickness(20, 4, 20, 0)));

            emailArea = CreatePhoneSection(
                new Thickness(0, 10, -20, 0),
                "Contact.MivonixemAsEmail",
                new Thickness(0, 0, 20, 0),
                "Email",
                null,
                emailRowTemplate,
                new Thickness(0, 4, 20, 0));
            content.Children.Add(emailArea);

            ddiArea = CreatePhoneSection(
                new Thickness(-20, 5, -20, 0),
                "Contact.MivonixemsAsDDI",
                new Thickness(20, 0, 0, 0),
                "Landline",
                "Number",
                ddiRowTemplate,
                new Thickness(20, 0, 20, 0));
            content.Children.Add(ddiArea);

            todayCalendar = new TodayCalendarTemplate();

            var calendarHeader = new StackLayout
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                Orientation = StackOrientation.Horizontal
            };
            calendarHeader.Children.Add(new Label
            {
                Style = (Style)GetResource("BoldLabel16Style"),
                Text = Translate("Calendar")
            });

            var hoursLabel = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            hoursLabel.SetBinding(IsVisibleProperty, new Binding("Slider.IsVisible", source: todayCalendar));
            hoursLabel.Style = (Style)GetResource("LightLabel15Style");
            hoursLabel.SetBinding(Label.TextProperty, new Binding(
                "Slider.Value",
                converter: (IValueConverter)GetResource("ToIntegerConverter"),
                stringFormat: " {0}: Hours",
                source: todayCalendar));
            calendarHeader.Children.Add(hoursLabel);

            var calendarArea = new StackLayout
            {
                Margin = new Thickness(0, 10, 0, 0),
                Spacing = 0
            };
            calendarArea.Children.Add(calendarHeader);
            todayCalendar.SetBinding(TodayCalendarTemplate.ItemsSourceProperty, new Binding("TodayCalendarItemsSource"));
            calendarArea.Children.Add(todayCalendar);
            content.Children.Add(calendarArea);

            var calendarEvents = new ExtendedItemsView<CalendarEvent>
            {
                Margin = new Thickness(0, 0, 0, 20)
            };
            calendarEvents.SetBinding(ExtendedItemsView<CalendarEvent>.ItemsSourceProperty, new Binding("CalendarItemsSource"));
            calendarEvents.SeparatorVisibility = SeparatorVisibility.Default;
            calendarEvents.SetValue(ExtendedItemsView<CalendarEvent>.ItemTemplateProperty, calendarEventRowTemplate);
            content.Children.Add(calendarEvents);

            var noCalendarLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, 20)
            };
            noCalendarLabel.SetBinding(Label.FontSizeProperty, new Binding("Value", source: GetResource("ScreenWRatio16")));
            noCalendarLabel.HorizontalOptions = LayoutOptions.Center;
            noCalendarLabel.SetBinding(IsVisibleProperty, new Binding("NoAvailableCalendarVisibility"));
            noCalendarLabel.Text = Translate("NoAvailableCalendars");
            noCalendarLabel.TextColor = (Color)GetResource("SecondaryTextColor");
            noCalendarLabel.VerticalOptions = LayoutOptions.Center;
            content.Children.Add(noCalendarLabel);

            var scroll = new ScrollView
            {
                Content = content
            };

            var grid = new Grid();
            grid.Children.Add(scroll);

            var locator = GetResource("Locator");
            var transferIndicator = new ActivityIndicator
            {
                Style = (Style)GetResource("IndicatorStyle")
            };
            transferIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("TransfercallHandler.TransfercallPagesAppearingFlag", source: locator));
            transferIndicator.SetBinding(IsVisibleProperty, new Binding("TransfercallHandler.TransfercallPagesAppearingFlag", source: locator));
            grid.Children.Add(transferIndicator);

            Content = grid;
        }

        private StackLayout CreatePhoneSection(Thickness margin, string itemsPath, Thickness labelMargin, string titleKey, string subtitleKey, DataTemplate itemTemplate, Thickness separatorMargin)
        {
            var section = new StackLayout
            {
                Margin = margin
            };
            // The list's Count goes through NotZeroToBooleanConverter, so a contact with no
            // entries for this path hides the whole section, title included.
            section.SetBinding(IsVisibleProperty, new Binding(itemsPath + ".Count", converter: (IValueConverter)GetResource("NotZeroToBooleanConverter")));
            section.Spacing = 0;

            section.Children.Add(new Label
            {
                Margin = labelMargin,
                Style = (Style)GetResource("BoldLabel16Style"),
                Text = Translate(titleKey)
            });

            // The email section passes null here, so it gets a title but no subtitle label.
            if (subtitleKey != null)
            {
                section.Children.Add(new Label
                {
                    Margin = labelMargin,
                    Style = (Style)GetResource("LightLabel15Style"),
                    Text = Translate(subtitleKey)
                });
            }

            var items = new ExtendedItemsView<Mivonixem>();
            items.SetBinding(ExtendedItemsView<Mivonixem>.ItemsSourceProperty, new Binding(itemsPath));
            // The per-item separators are off; the single styled StackLayout added after the list
            // acts as the section's separator.
            items.SeparatorVisibility = SeparatorVisibility.None;
            items.SetValue(ExtendedItemsView<Mivonixem>.ItemTemplateProperty, itemTemplate);
            section.Children.Add(items);

            section.Children.Add(new StackLayout
            {
                Margin = separatorMargin,
                Style = (Style)GetResource("SeparatorStyle")
            });

            return section;
        }

        private static object GetResource(string key)
        {
            return Application.Current.Resources[key];
        }

        private static string Translate(string key)
        {
            // Runs the translate markup extension directly, with no service provider, to get the
            // text in code.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}
