/*
 * A modal page collects one caller-ID plan entry (name, number, start time, end date and repeat
 * rule) and appends it to the list of the OutgoingCallerIDPage that opened it. The constructor
 * sets placeholder and repeat texts and builds the repeat page's checkboxes on the main thread.
 * Saving validates the input, turns the repeat label text into a rule kind, and rejects an entry
 * whose "start time + repeat string" key is already in the list. Start and close times come from
 * GlobalDefs rather than from the pickers. After adding, the owner's list height is refreshed, the
 * page closes, and the plan is sent in the background if the owner's switch is on.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using WELVANOR.Views;
using WELVANOR.Core.Api;
using WELVANOR.DialogService;
using WELVANOR.Core.Encrypt;
using WELVANOR.Core.Enums;
using WELVANOR.Core.Utility;
using WELVANOR.Core.ViewModel;
using WELVANOR.Core.Services.RespApi;
using WELVANOR.Views.OutgoingCallerID;
using WELVANOR.Views.RingGroup;
using System.Linq;
namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OutgoingCallerIDPlanPage : BasePage
    {
        /// <summary>
        /// Anyone can set this, but only this page can read it; it must be assigned before the save
        /// button is used, because saveButton_Clicked reads its list, UpdateListHeight and toolbar
        /// switch.
        /// </summary>
        public OutgoingCallerIDPage outgoingCallerIDPage { set; private get; }

        /// <summary>
        /// One repeat-selection page is created per plan page; the checkbox setup calls and
        /// ClearRepeatList all act on this same instance.
        /// </summary>
        Views.RingGroup.RepeatCalPage repeatCalPage { set; get; }

        public OutgoingCallerIDPlanPage()
        {
            InitializeComponent();
            this.Title = AppResources.Plan;
            repeatCalPage = new Views.RingGroup.RepeatCalPage();

            // The queued block runs after the constructor returns, so the placeholder, title and
            // checkboxes are filled in on the UI thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                nameEntry.Placeholder = AppResources.PleaseEnter;
                backtoolbar.SetTitle(AppResources.Plan);
                // This starting text is exactly the "none" text that saveButton_Clicked matches,
                // so saving without choosing a repeat gives the "none" rule.
                repeatLabel.Text = AppResources.RepeatWords + " " + AppResources.NoneWords;
                repeatCalPage.AddErverday_CheckBox();
                repeatCalPage.Singleton_CheckBox();
                repeatCalPage.AddMonday_CheckBox();
                repeatCalPage.AddTuesday_CheckBox();
                repeatCalPage.AddWednesday_CheckBox();
                repeatCalPage.AddThursday_CheckBox();
                repeatCalPage.AddFriday_CheckBox();
                repeatCalPage.AddSaturday_CheckBox();
                repeatCalPage.AddSunday_CheckBox();
                repeatCalPage.AddMultiply_CheckBox();
            });

            // Going back only shows the loading dialog and closes the modal without awaiting it;
            // nothing is added to the owner's list.
            backtoolbar.BackClick = () =>
            {
                Controls.DialogLoading.ShowLoading();
                Navigation.PopModalAsync();
            };

            nameEntry.TextChanged += OnDeviceNameTextChanged;
        }

        /// <summary>
        /// If the entry's text becomes exactly the placeholder string, the repeat choice resets to
        /// none and the repeat page's selections are cleared.
        /// </summary>
        void OnDeviceNameTextChanged(Object sender, TextChangedEventArgs e)
        {
            if (e.NewTextValue == AppResources.PleaseEnter)
            {
                repeatLabel.Text = AppResources.RepeatWords + " " + AppResources.NoneWords;
                repeatCalPage.ClearRepeatList();
            }
        }

        private async void saveButton_Clicked(object sender, EventArgs e)
        {
            // A name that is blank or equal to the placeholder text is refused, so the placeholder
            // can never be saved as a name.
            if (string.IsNullOrWhiteSpace(nameEntry.Text) || nameEntry.Text == AppResources.PleaseEnter)
            {
                await DisplayAlert(null, AppResources.Form_Entry_Name_Illegal, AppResources.Confirm);

                return;
            }

            if (numberPicker.SelectedIndex == -1)
            {
                await DisplayAlert(null, AppResources.Select_Number, AppResources.Confirm);

                return;
            }

            // The close time must be strictly later than the start time. For example, start 09:00
            // (32400 s) with close 09:00 is equal and is refused, and close 08:30 (30600 s) is
            // also refused.
            if (GlobalDefs.close_time.HourMinuteToSeconds() <= GlobalDefs.star_time.HourMinuteToSeconds())
            {
                await DisplayAlert(null, AppResources.StartEndTime_Illegal, AppResources.Confirm);

                return;
            }

            // The rule kind is found by matching the full label text against the four fixed
            // "repeat" texts. Any other text leaves it null.
            string swichEng = null;
            if (repeatLabel.Text == AppResources.RepeatWords + " " + AppResources.NoneWords)
            {
                swichEng = "none";
            }
            else if (repeatLabel.Text == AppResources.RepeatWords + " " + AppResources.EverydayWords)
            {
                swichEng = "everyday";
            }
            else if (repeatLabel.Text == AppResources.RepeatWords + " " + AppResources.WorkingdayWords)
            {
                swichEng = "workingday";
            }
            else if (repeatLabel.Text == AppResources.RepeatWords + " " + AppResources.MonThroughSun)
            {
                swichEng = "weekcycle";
            }

            // When the label matches none of the four fixed texts, swichEng stays null and the
            // custom-day branches further down handle the save.
            if (swichEng == null && repeatLabel.Text.Contains(AppResources.MonThroughSun))
            {
                swichEng = "weekcycle";
            }
            // The rule id is saved and set to -2 while the repeat string is built. Both outcomes
            // below put the saved value back before doing anything else.
            long tempsp_ruleid = GlobalDefs.spruleid;
            GlobalDefs.spruleid = -2;
            string tempstarttime = GlobalDefs.star_time;
            string repeattime = null;
            if (swichEng == "none")
            {
                repeattime = SaveData.conversion_none();
            }
            else if (swichEng == "workingday")
            {
                repeattime = SaveData.conversion_day();
            }
            else if (swichEng == "weekcycle")
            {
                repeattime = SaveData.conversion_week();
            }
            else
            {
                // For a custom day selection, the repeat string is derived from the label text
                // itself.
                repeattime = SaveData.datetimeconver(repeatLabel.Text);
            }
            // This key is the duplicate check. For example, start "08:00" with repeat string R
            // gives "08:00 R", and any existing entry with that TimeValue blocks the save,
            // whatever its name or number.
            string timevalue = tempstarttime + " " + repeattime;

            if (outgoingCallerIDPage.list.Where(x => x.TimeValue == timevalue).Any())
            {
                GlobalDefs.spruleid = tempsp_ruleid;
                await DisplayAlert(null, AppResources.CallerIdList_Repeat, AppResources.Confirm);
                return;
            }
            else
            {
                // The branch that builds the entry follows the same order as the one above, and
                // Repeattime holds the same conversion that is appended to TimeValue.
                GlobalDefs.spruleid = tempsp_ruleid;
                if (swichEng == "none")
                {
                    outgoingCallerIDPage.list.Add(new ECallerIDInfoModel()
                    {
                        isEnable = true,
                        Name = nameEntry.Text,
                        Number = numberPicker.Items[numberPicker.SelectedIndex],
                        StartTime = starttimePicker.Time,
                        Timedata = endDatePicker.Date,
                        TimeValue = GlobalDefs.star_time + " " + SaveData.conversion_none(),
                        Repeattime = SaveData.conversion_none(),
                    });
                }
                else if (swichEng == "workingday")
                {
                    outgoingCallerIDPage.list.Add(new ECallerIDInfoModel()
                    {
                        isEnable = true,
                        Name = nameEntry.Text,
                        Number = numberPicker.Items[numberPicker.SelectedIndex],
                        StartTime = starttimePicker.Time,
                        Timedata = endDatePicker.Date,
                        TimeValue = GlobalDefs.star_time + " " + SaveData.conversion_day(),
                        Repeattime = SaveData.conversion_day()
                    });
                }
                else if (swichEng == "weekcycle")
                {
                    outgoingCallerIDPage.list.Add(new ECallerIDInfoModel()
                    {
                        isEnable = true,
                        Name = nameEntry.Text,
                        Number = numberPicker.Items[numberPicker.SelectedIndex],
                        StartTime = starttimePicker.Time,
                        Timedata = endDatePicker.Date,
                        TimeValue = GlobalDefs.star_time + " " + SaveData.conversion_week(),
                        Repeattime = SaveData.conversion_week()
                    });
                }
                else if (repeatLabel.Text.Contains(AppResources.MonThroughSun))
                {
                    outgoingCallerIDPage.list.Add(new ECallerIDInfoModel()
                    {
                        isEnable = true,
                        Name = nameEntry.Text,
                        Number = numberPicker.Items[numberPicker.SelectedIndex],
                        StartTime = starttimePicker.Time,
                        Timedata = endDatePicker.Date,
                        TimeValue = GlobalDefs.star_time + " " + SaveData.conversion_week(),
                        Repeattime = SaveData.conversion_week(),
                    });
                }
                else
                {
                    outgoingCallerIDPage.list.Add(new ECallerIDInfoModel()
                    {
                        isEnable = true,
                        Name = nameEntry.Text,
                        Number = numberPicker.Items[numberPicker.SelectedIndex],
                        StartTime = starttimePicker.Time,
                        Timedata = endDatePicker.Date,
                        TimeValue = GlobalDefs.star_time + " " + SaveData.datetimeconver(repeatLabel.Text),
                        Repeattime = SaveData.datetimeconver(repeatLabel.Text),
                    });
                }
                // The owner's list height is recalculated after the add so that it fits the new
                // row count.
                outgoingCallerIDPage.UpdateListHeight();

                // The modal is closed and awaited before the owner's switch is read.
                await Navigation.PopModalAsync();

                if (outgoingCallerIDPage.headToobarTemplate.Action_Switch.IsToggled == true)
                {
                    // The send is started on a worker thread and not awaited, so this handler
                    // finishes without waiting for the save to complete.
                    Task.Run(async () => await Phone.Save_cid_plan());
                }
            }
       }
    }
}
