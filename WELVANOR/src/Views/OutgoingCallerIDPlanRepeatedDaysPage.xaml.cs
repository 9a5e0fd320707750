/*
 * Shows a schedule's repeat days as seven day switches driven by a three-choice selector. The
 * constructor binds the schedule, chooses the third option when the schedule's text is non-empty,
 * then runs the toggle handler once so the switches match the starting choice.
 */
using WELVANOR.ExtendedControls;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OutgoingCallerIDPlanRepeatedDaysPage : BasePage
    {
        public OutgoingCallerIDPlanRepeatedDaysPage(Models.OutgoingCallerIDSchedule schedule)
        {
			InitializeComponent();

            BindingContext = schedule;

            // A non-empty schedule text selects the third choice, whose case in the handler leaves
            // every switch as bound.
            if (schedule.ToString() != "")
                threeChoiceSwitcher.ToggleText3();

            // Both arguments are null because the handler reads neither.
            ThreeChoice_Toggled(null, null);

        }

        /// <summary>
        /// The first choice turns Monday to Friday on and the weekend off, and the second turns all
        /// seven on. Any other choice changes nothing.
        /// </summary>
        void ThreeChoice_Toggled(object sender, EventArgs e)
        {
            if (threeChoiceSwitcher.Text1IsToggled)
            {
                mondaySwitch.IsToggled = true;
                tuesdaySwitch.IsToggled = true;
                wednesdaySwitch.IsToggled = true;
                thursdaySwitch.IsToggled = true;
                fridaySwitch.IsToggled = true;
                saturdaySwitch.IsToggled = false;
                sundaySwitch.IsToggled = false;
            }
            else if (threeChoiceSwitcher.Text2IsToggled)
            {
                mondaySwitch.IsToggled = true;
                tuesdaySwitch.IsToggled = true;
                wednesdaySwitch.IsToggled = true;
                thursdaySwitch.IsToggled = true;
                fridaySwitch.IsToggled = true;
                saturdaySwitch.IsToggled = true;
                sundaySwitch.IsToggled = true;
            }
        }
    }
}
