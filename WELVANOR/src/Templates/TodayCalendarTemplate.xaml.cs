/*
 * Draws today's calendar events as coloured bars on an hourly timeline that starts an hour and a
 * half before the current hour. Each event that overlaps the window becomes a disabled button,
 * coloured busy or available, whose width and shift come from its overlapping hours as a share of
 * the chart width. Every column gets an hour label. Replacing ItemsSource redraws with the default
 * hour count. A tap toggles the slider, and once its value holds still the timeline is redrawn
 * with that many hours.
 */
using WELVANOR.Helpers;
using WELVANOR.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TodayCalendarTemplate : Grid
    {
        /// <summary>
        /// Two-way binding whose change callback redraws the timeline each time a new list is
        /// assigned.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
         BindableProperty.Create(nameof(ItemsSource), typeof(ObservableList<CalendarEvent>), typeof(TodayCalendarTemplate), null, BindingMode.TwoWay, null, ItemsSorucePropertyChanged);

        public Slider Slider
        {
            get { return slider; }
        }

        private TapGestureRecognizer gestureRecognizer;

        /// <summary>
        /// Stays true from a tap until the timer redraws, so taps in between are ignored.
        /// </summary>
        private bool isFirstClick;

        public TodayCalendarTemplate()
        {
            InitializeComponent();

            this.gestureRecognizer = new TapGestureRecognizer();
            gestureRecognizer.Tapped += GestureRecognizer_Tapped;

            GestureRecognizers.Add(gestureRecognizer);
        }

        public ObservableList<CalendarEvent> ItemsSource
        {
            get => (ObservableList<CalendarEvent>)GetValue(ItemsSourceProperty);
            set { SetValue(ItemsSourceProperty, value); }
        }

        static void ItemsSorucePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var template = bindable as TodayCalendarTemplate;
            // Uses the default hour count, so any count chosen with the slider is dropped.
            template.Draw(template.ItemsSource, Settings.TodayCalendarDefaultHours);
        }

        private void Draw(ObservableList<CalendarEvent> todayCalendars, int shownHours, double priorNowHours = 1.5)
        {
            // A null or empty list hides the whole grid and leaves the previous children in place.
            if (todayCalendars == null || todayCalendars.Count == 0)
            {
                this.IsVisible = false;
                return;
            }

            this.IsVisible = true;

            // Clearing first stops bars and labels from an earlier draw from piling up; the chart
            // is then put back as the base layer.
            Children.Clear();
            Children.Add(chart);

            Grid.SetColumnSpan(chart, shownHours);

            DateTime nowDateTime = DateTime.Now;
            // Example: at 14:37:20, removing minutes gives 14:00:20 and subtracting 1.5 hours
            // gives 12:30:20; with 6 hours shown the window ends at 18:30:20.
            nowDateTime = nowDateTime.AddMinutes(-DateTime.Now.Minute); //remove minutes
            nowDateTime = nowDateTime.AddHours(-priorNowHours); //subtract prior hours
            var showFrom = nowDateTime; //from

            var showTo = showFrom.AddHours(shownHours);
            var todayCalendarsShownTimes = new DateTimeHelper(showFrom, showTo);

            for (int i = 0; i < todayCalendars.Count; i++)
            {
                CalendarEvent todayCalendar = todayCalendars[i];

                // Events outside the window fall back to the dim colour instead of keeping a
                // colour from an earlier draw.
                todayCalendar.DateTimeColor = RA.C.DimColor;

                DateTimeHelper currentCalendarTakesShownDate = todayCalendarsShownTimes.Intersect(todayCalendar.StartTime, todayCalendar.EndTime);

                // Events for which Intersect gives null get no bar.
                if (currentCalendarTakesShownDate != null)
                {
                    var graphicLine = new HorizontalChartLine
                    {
                        BackgroundColor = todayCalendar.EventStatus == CalendarEventStatus.Busy ? Color.FromHex(RA.C.BUSY_CALENDAR_COLOR) : Color.FromHex(RA.C.AVAILABLE_CALENDAR_COLOR)
                    };

                    todayCalendar.DateTimeColor = graphicLine.BackgroundColor;
                    Grid.SetColumnSpan(graphicLine, shownHours);
                    Children.Add(graphicLine);

                    double diffHour = Math.Abs(currentCalendarTakesShownDate.GetDifferenceByHours());
                    // Example: chart width 300 and 6 hours, overlap 13:00 to 14:30 from a 12:30
                    // start gives width 300*1.5/6 = 75 and shift 0.5*300/6 = 25.
                    graphicLine.WidthRequest = chart.Width * diffHour / shownHours;

                    double offsetHours = (currentCalendarTakesShownDate.DateTime1 - todayCalendarsShownTimes.DateTime1).TotalHours;
                    graphicLine.TranslationX = offsetHours * chart.Width / shownHours;
                }
            }

            // Column i covers start+i to start+i+1, so the half-hour shift labels each column with
            // its middle time, e.g. 13:00 for 12:30 to 13:30.
            showFrom = showFrom.AddHours(0.5);

            for (int i = 0; i < shownHours; i++)
            {
                Children.Add(new VerticalCalendarSeparatorTemplate { Text = RA.DT.GetTimeBySettings(showFrom) }, i, 0);
                showFrom = showFrom.AddHours(1);
            }

            // The slider is reset to the drawn hour count and added last so it lies over every
            // column.
            slider.Value = shownHours;
            Children.Add(slider);
            Grid.SetColumnSpan(slider, shownHours);
        }

        private async void GestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (isFirstClick)
            {
                return;
            }

            isFirstClick = true;

            slider.IsVisible = !slider.IsVisible;

            var oldValue = slider.Value;

            // Gives the user two seconds to move the slider before checking starts.
            await Task.Delay(TimeSpan.FromSeconds(2));

            // The timer checks every 500 ms and keeps running while the value still changes,
            // stopping after one steady tick. It also runs when the tap has just hidden the
            // slider.
            Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
             {
                 var newValue = slider.Value;

                 //Check if the value has changed
                 if (oldValue != newValue)
                 {
                     //store the last value
                     oldValue = newValue;
                     //Wait for another 500ms until the value hasn't changed
                     return true;
                 }

                 // Truncates the slider value to a whole number of hour columns.
                 Draw(ItemsSource, (int)slider.Value);

                 slider.IsVisible = false;

                 isFirstClick = false;

                 return false;
             });
        }
    }

    public class HorizontalChartLine : Button
    {
        public HorizontalChartLine()
        {
            // Height and corner radius come from the ScreenWRatio04 application resource. Start
            // alignment makes TranslationX count from the left edge.
            this.HeightRequest = (Application.Current.Resources["ScreenWRatio04"] as ScreenWRatio).Value;
            this.CornerRadius = (Application.Current.Resources["ScreenWRatio04"] as ScreenWRatio).IntHalfValue;
            this.VerticalOptions = LayoutOptions.Center;
            this.HorizontalOptions = LayoutOptions.Start;
            this.IsEnabled = false;
        }
    }
}
