/*
 * Loads the schedules of one mobile and completes each one with its parsed start time, the mobile
 * it belongs to and the matching outgoing caller ID.
 */
using WELVANOR.Services;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace WELVANOR.Models
{
    public class OutgoingCallerIDSchedulesREST
        : ModelCollection<OutgoingCallerIDSchedule>
    {
        public OutgoingCallerIDSchedulesREST()
          : base(null)
        {

        }

        public Mivonixem Mobile { get; set; }

        /// <summary>
        /// Built from Mobile.Number on every read, so Mobile must be set first, as RequestSchedules
        /// does. The null passed to the base constructor is never used by this getter.
        /// </summary>
        public override BackendDataUri BackendDataUri => RA.Uri.GetUriOfGetMobileSchedule(Mobile.Number);

                protected override void OnDataModelInterpreted(OutgoingCallerIDSchedule obj)
        {
            // A StartTime not in HH:mm form throws here, which ends RequestAsync's loop and keeps
            // only the earlier items.
            if (!string.IsNullOrEmpty(obj.StartTime))
                obj.StartTimeSpan = DateTime.ParseExact(obj.StartTime, "HH:mm", CultureInfo.InvariantCulture).TimeOfDay;

            obj.MobileInfo = this.Mobile;
            obj.OutgoingCallerID = RA.L.OutgoingCallerIDViewModel.Collection.FirstOrDefault(x => x.Number == obj.OutgoingMobile);
        }

        public async Task<DataResponseResult> RequestSchedules(Mivonixem mobile)
        {
            this.Mobile = mobile;
            return await RequestAsync();
        }
    }
}
