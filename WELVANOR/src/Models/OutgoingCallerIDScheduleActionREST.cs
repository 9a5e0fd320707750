/*
 * Sends one schedule to the backend to save, update or delete it and turns the outcome into a
 * message for the user. Each method makes a single request through the inherited HttpRequestAsync,
 * with the schedule's Clone as body. It then fills ExtraMessage on the returned result according
 * to IsSuccessDataRetrieved. All three methods share the schedule given at construction.
 */
using WELVANOR.Helpers;
using WELVANOR.Resx;
using WELVANOR.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WELVANOR.Models
{
    /// <summary>
    /// Create, update and delete of one schedule; each call sets ExtraMessage to a localized result
    /// text using the schedule title.
    /// </summary>
    public class OutgoingCallerIDScheduleActionREST
        : BaseModel
    {
        /// <summary>
        /// Cloned only when a request is sent, so edits made to this schedule after construction
        /// are what the backend receives.
        /// </summary>
        OutgoingCallerIDSchedule schedule;

        public OutgoingCallerIDScheduleActionREST(OutgoingCallerIDSchedule mobileSchedule)
        {
            this.schedule = mobileSchedule;
        }

        public async Task<DataResponseResult> Save()
        {
            // Sends the Clone projection, not the schedule itself, so only its plain fields form
            // the body.
            var result = await HttpRequestAsync(RA.Uri.GetUriOfSaveMobileSchedule(), HttpMethodType.Post, schedule.Clone());

            if (result.IsSuccessDataRetrieved)
            {
                result.ExtraMessage =
                    schedule.Title + "  " + AppResources.ScheduleSavedSuccessfully;
            }
            else
            {
                // On failure the exception text follows on its own line; unlike Update and Delete,
                // this message has no leading Error prefix.
                result.ExtraMessage =
                   schedule.Title + "  " + AppResources.ScheduleCouldNotBeSaved + "." + "\n" + result.ExceptionMessage;
            }

            // Returned on success and failure alike, so callers must check IsSuccessDataRetrieved
            // rather than rely on ExtraMessage being set only for errors.
            return result;
        }

        public async Task<DataResponseResult> Update()
        {
            var result = await HttpRequestAsync(RA.Uri.GetUriOfUpdateMobileSchedule(), HttpMethodType.Put, schedule.Clone());

            if (result.IsSuccessDataRetrieved)
            {
                result.ExtraMessage =
                    schedule.Title + "  " + AppResources.ScheduleUpdatedSuccessfully;
            }
            else
            {
                // Example: title "Desk" gives "Error: Desk  ", the localized failure text, a
                // period, a line break and then ExceptionMessage.
                result.ExtraMessage =
                   AppResources.Error + ": " + schedule.Title + "  " + AppResources.ScheduleCouldNotBeUpdated + "." + "\n" + result.ExceptionMessage;
            }
            return result;
        }

        public async Task<DataResponseResult> Delete()
        {
            // The ID goes in the address; the body is sent as well.
            var result = await HttpRequestAsync(RA.Uri.GetUriOfDeleteMobileSchedule(schedule.ID), HttpMethodType.Delete, schedule.Clone());

            if (result.IsSuccessDataRetrieved)
            {
                result.ExtraMessage =
                    schedule.Title + "  " + AppResources.ScheduleDeletedSuccessfully;
            }
            else
            {
                result.ExtraMessage =
                   AppResources.Error + ": " + schedule.Title + "  " + AppResources.ScheduleCouldNotBeDeleted + "." + "\n" + result.ExceptionMessage;
            }
            return result;

        }

    }
}
