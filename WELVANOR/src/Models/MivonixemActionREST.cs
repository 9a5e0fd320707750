/*
 * Sends phone feature toggles for one Mivonixem to the backend. Each Set method issues a PUT and
 * each Remove method a DELETE to a feature-specific URI keyed by the phone's MobileOrExtension,
 * and call forwarding and dual call also pass a number. Every result gets an ExtraMessage built
 * from the phone, the feature's ActionName and a localized success or failure phrase, with the
 * backend exception message appended on failure.
 */
using WELVANOR.Resx;
using WELVANOR.Services;
using System.Threading.Tasks;

namespace WELVANOR.Models
{
    public class MivonixemActionREST : BaseModel
    {
        /// <summary>
        /// Holds only the URI of the most recent call; each method assigns it before sending.
        /// </summary>
        private BackendDataUri DataUri;
        private Mivonixem mivonixem;

        public MivonixemActionREST(Mivonixem mivonixem)
        {
            this.mivonixem = mivonixem;
        }

        public async Task<DataResponseResult> SetDND()
        {
            // MobileOrExtension is cached inside Mivonixem after its first read, so the URI uses
            // whatever value was cached then.
            DataUri = RA.Uri.GetUriOfDNDPhoneAction(mivonixem.MobileOrExtension);
            var result = await HttpRequestAsync(DataUri, HttpMethodType.Put);
            return AddSetMessage(result, ActionName.DND);
        }

        /// <summary>
        /// phoneActionParameterNumber is passed as the third argument of HttpRequestAsync; the
        /// Remove counterpart sends none.
        /// </summary>
        public async Task<DataResponseResult> SetCFWD(string phoneActionParameterNumber)
        {
            DataUri = RA.Uri.GetUriOfCFWDPhoneAction(mivonixem.MobileOrExtension);
            var result = await HttpRequestAsync(DataUri, HttpMethodType.Put, phoneActionParameterNumber);
            return AddSetMessage(result, ActionName.CFWD);
        }

        public async Task<DataResponseResult> SetPause()
        {
            DataUri = RA.Uri.GetUriOfPausePhoneAction(mivonixem.MobileOrExtension);
            var result = await HttpRequestAsync(DataUri, HttpMethodType.Put);

            // The queue-membership hint is prepended whether or not the request succeeded, but
            // through AddSetMessage it only reaches the user in ExtraMessage on failure.
            result.ExceptionMessage = WELVANOR.Resx.AppResources.ExtensionNotMemberOfQueuePauseNotPossible + "\n" +
                result.ExceptionMessage;
            return AddSetMessage(result, ActionName.Paused);
        }

        public async Task<DataResponseResult> SetDuallCall(string phoneActionParameterNumber)
        {
            DataUri = RA.Uri.GetUriOfDuallCallPhoneAction(mivonixem.MobileOrExtension);
            var result = await HttpRequestAsync(DataUri, HttpMethodType.Put, phoneActionParameterNumber);
            return AddSetMessage(result, ActionName.DuallCall);
        }

        public async Task<DataResponseResult> SetNoc()
        {
            DataUri = RA.Uri.GetUriOfNocPhoneAction(mivonixem.MobileOrExtension);
            var result = await HttpRequestAsync(DataUri, HttpMethodType.Put);
            return AddSetMessage(result, ActionName.Noc);
        }

        public async Task<DataResponseResult> RemoveDND()
        {
            DataUri = RA.Uri.GetUriOfDNDPhoneAction(mivonixem.MobileOrExtension);
            var result = await HttpRequestAsync(DataUri, HttpMethodType.Delete);
            return AddRemoveMessage(result, ActionName.DND);
        }

        /// <summary>
        /// Removing forwarding sends no number, only a DELETE to the same URI used for setting it.
        /// </summary>
        public async Task<DataResponseResult> RemoveCFWD()
        {
            DataUri = RA.Uri.GetUriOfCFWDPhoneAction(mivonixem.MobileOrExtension);
            var result = await HttpRequestAsync(DataUri, HttpMethodType.Delete);
            return AddRemoveMessage(result, ActionName.CFWD);
        }

        public async Task<DataResponseResult> RemovePause()
        {
            DataUri = RA.Uri.GetUriOfPausePhoneAction(mivonixem.MobileOrExtension);
            var result = await HttpRequestAsync(DataUri, HttpMethodType.Delete);
            return AddRemoveMessage(result, ActionName.Paused);
        }

        public async Task<DataResponseResult> RemoveDuallCall()
        {
            DataUri = RA.Uri.GetUriOfDuallCallPhoneAction(mivonixem.MobileOrExtension);
            var result = await HttpRequestAsync(DataUri, HttpMethodType.Delete);
            return AddRemoveMessage(result, ActionName.DuallCall);
        }

        public async Task<DataResponseResult> RemoveNoc()
        {
            DataUri = RA.Uri.GetUriOfNocPhoneAction(mivonixem.MobileOrExtension);
            var result = await HttpRequestAsync(DataUri, HttpMethodType.Delete);
            return AddRemoveMessage(result, ActionName.Noc);
        }


        /// <summary>
        /// Builds the text for enabling a feature, e.g. phone 204 with DND succeeding gives "204
        /// DND " followed by the localized success phrase.
        /// </summary>
        private DataResponseResult AddSetMessage(DataResponseResult res, ActionName name)
        {
            if (res.IsSuccessDataRetrieved)
            {
                res.ExtraMessage = $"{mivonixem.MobileOrExtension} {name} {AppResources.HasBeenSetSuccessfully}";
            }
            else
            {
                res.ExtraMessage = $"{mivonixem.MobileOrExtension} {name} {AppResources.CouldNotBeActivated} \n{res.ExceptionMessage}";
            }
            return res;
        }

        /// <summary>
        /// Same shape as AddSetMessage, but uses the removed-successfully and could-not-be-removed
        /// phrases.
        /// </summary>
        private DataResponseResult AddRemoveMessage(DataResponseResult res, ActionName name)
        {
            if (res.IsSuccessDataRetrieved)
            {
                res.ExtraMessage = $"{mivonixem.MobileOrExtension} {name} {AppResources.HasBeenRemovedSuccessfully}";
            }
            else
            {
                res.ExtraMessage = $"{mivonixem.MobileOrExtension} {name} {AppResources.CouldNotBeRemoved} \n{res.ExceptionMessage}";
            }
            return res;
        }

        /// <summary>
        /// Member names are printed verbatim into user messages through string interpolation, so
        /// renaming one changes the visible text, e.g. "DuallCall".
        /// </summary>
        enum ActionName
        {
            DND,
            CFWD,
            Paused,
            Noc,
            DuallCall,
        }
    }
}
