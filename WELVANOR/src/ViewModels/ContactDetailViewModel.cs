/*
 * Loads and keeps current one contact's detail page: its employee image and its calendar events,
 * fetched over REST. Init must run first, because it sets the contact that the timer and refresh
 * methods rely on. After the first fetch, a TimerHelper stored on the contact refetches events
 * every RefreshCalendarInterval. TryRefreshCalenderEvents restarts that cycle when the timer has
 * stopped.
 */
using WELVANOR.Helpers;
using WELVANOR.Models;
using WELVANOR.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
    public class ContactDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Static, so shared by every instance; it is read only when OnRefreshCalendarTick builds a
        /// new timer.
        /// </summary>
        public static TimeSpan RefreshCalendarInterval { get; set; } = TimeSpan.FromMinutes(15);

        private Contact contact;
        private bool noavailablecalendarvisibility;
        private ObservableList<CalendarEvent> calendaritemsource;
        private ObservableList<CalendarEvent> todaycalendaritemsource;

        public ContactDetailViewModel()
        { }

        public Contact Contact
        {
            get => contact;
            set => SetProperty(ref contact, value);
        }

        public bool NoAvailableCalendarVisibility
        {
            get => noavailablecalendarvisibility;
            set => SetProperty(ref noavailablecalendarvisibility, value);
        }

        public ObservableList<CalendarEvent> CalendarItemsSource
        {
            get => calendaritemsource;
            set => SetProperty(ref calendaritemsource, value);
        }

        public ObservableList<CalendarEvent> TodayCalendarItemsSource
        {
            get => todaycalendaritemsource;
            set => SetProperty(ref todaycalendaritemsource, value);
        }

        public bool IsCalendarInitialized { get; set; } = false;
        public bool IsDataInitialized { get; set; } = false;

        public async Task Init(Contact contact)
        {
            if (contact is null)
                return;

            Contact = contact;
            Title = Contact?.Name;

            await Contact?.RequestEmployeeImage();
            await RequestCalenderEvents();

            // StopCalendarsTimerTick is called before this contact's own timer starts.
            RA.L.ContactsViewModel.StopCalendarsTimerTick();
            OnRefreshCalendarTick();
            RaiseDataLoadCompleted(null, null);

            IsDataInitialized = true;
        }

        /// <summary>
        /// Stops and replaces any existing timer so one contact never has two refresh loops. Uses
        /// the contact field, so calling it before Init throws.
        /// </summary>
        public void OnRefreshCalendarTick()
        {
            contact.CalendarTimer?.Stop();
            contact.CalendarTimer = null;
            contact.CalendarTimer = new TimerHelper(RefreshCalendarInterval, async () => await RequestCalenderEvents());
            contact.CalendarTimer.Start();
        }

        private async Task RequestCalenderEvents()
        {
            if (Contact == null)
                return;

            var calEvents = new CalendarEventsREST(Contact);
            await calEvents.RequestAsync(HttpMethodType.Get, null);

            // Sorted by StartTime ascending; today's list comes from GetCalendarsOfSpecificDay and
            // is not sorted here.
            var sortedEvents = calEvents.Collection.OrderBy(x => x.StartTime);
            CalendarItemsSource = new ObservableList<CalendarEvent>(sortedEvents.ToList());
            TodayCalendarItemsSource = calEvents.GetCalendarsOfSpecificDay(DateTime.Today);
            IsCalendarInitialized = true;

            if (calEvents.Collection.Count == 0)
            {
                NoAvailableCalendarVisibility = true;
            }
        }

        public void TryRefreshCalenderEvents()
        {
            if (IsCalendarInitialized)
            {
                // A null timer gives null == false, which is false, so nothing happens until a
                // timer exists and is stopped.
                if (contact.CalendarTimer?.IsRunning == false)
                {
                    Device.BeginInvokeOnMainThread(async () => await RequestCalenderEvents());
                    OnRefreshCalendarTick();
                }
            }
        }

        public void RefreshColors()
        {
            Contact?.ImageUri?.Refresh();
            // Reapplies the current secondary text color to each loaded event.
            CalendarItemsSource?.ForEach(calendarEvent => calendarEvent.DateTimeColor = RA.C.SecondaryTextColor);
        }
    }
}
