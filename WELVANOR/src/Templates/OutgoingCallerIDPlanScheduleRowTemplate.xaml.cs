/*
 * Row view for a planned outgoing caller ID schedule; clicking it opens a modal page for the
 * schedule bound to the row.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WELVANOR.Models;
using WELVANOR.Views;
using WELVANOR.ExtendedControls;

namespace WELVANOR.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OutgoingCallerIDPlanScheduleRowTemplate : ExtendedStackLayout
    {
        public OutgoingCallerIDPlanScheduleRowTemplate()
        {
            InitializeComponent();
        }         

        private async void PlannedScheduleRow_Clicked(object sender, EventArgs e)
        {
            // IsClickable stays false until the modal push completes, covering the time a page is
            // already opening.
            IsClickable = false;
            // A binding context of any other type reaches the page as null through the as cast.
            await RA.Nav.PushModalAsync(new OutgoingCallerIDPlanPage(BindingContext as OutgoingCallerIDSchedule));
            IsClickable = true;
        }
    }
}
