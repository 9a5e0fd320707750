/*
 * Builds the list of outgoing caller IDs for the logged-in contact, lets the user choose which of
 * their real mobile lines a choice applies to, and switches that line's caller ID on the server.
 * The constructor filters the mobile numbers and starts Init. Init wires the commands, picks the
 * stored or first mobile, fills Collection and marks the current caller ID.
 * Settings.SelectedMobileNumber is the shared state that RetrieveSelectedOutgoingCallerID,
 * UpdateCallerID and PlacePhoneCall all read. PlacePhoneCall can ask for a caller ID before
 * dialing and changes it on the server only when the choice differs.
 */
using WELVANOR.Models;
using System;
using System.Net;
using System.Collections.Generic;
using WELVANOR.Resx;
using WELVANOR.Services;
using Xamarin.Forms;
using WELVANOR.Helpers;
using System.Threading.Tasks;
using System.Linq;
using WELVANOR.EqualityComparer;
using System.Windows.Input;
using WELVANOR.Views;

namespace WELVANOR.ViewModels
{
    public class OutgoingCallerIDViewModel : BaseViewModel
    {
        public OutgoingCallerIDViewModel()
        {
            IsEnabled = true;
            Collection = new System.Collections.Generic.List<OutgoingCallerID>();
            ScheduleCollection = new ObservableList<OutgoingCallerIDSchedule>();
            // Entries flagged IsFakeMobile are dropped. With no logged-in contact or no number
            // list this falls back to an empty list, so the later Count checks never meet null.
            MeMobileNumbers = RA.L.LoggedInContact?.MivonixemsAsNumber?.FindAll(x => x.IsFakeMobile == false) ?? new System.Collections.Generic.List<Mivonixem>();
            BackgroundColor = RA.C.BackgroundColor;
            // Init is async void, so the constructor returns before Collection is filled;
            // IsInitialized is set only at the end of Init, and PlacePhoneCall checks it before
            // relying on Collection.
            Init();
        }
        public ICommand AppearingCommand { get; set; }
        public ICommand CreatePlanCommand { get; set; }
        public ICommand SelectMobileCommand { get; set; }
        public OutgoingCallerID SelectedOutgoingCallerID { get; set; }

        public List<Mivonixem> MeMobileNumbers { get; set; }
        private List<OutgoingCallerID> collection;
        public List<OutgoingCallerID> Collection { get => collection; set => SetProperty(ref collection, value, nameof(Collection)); }

        private ObservableList<OutgoingCallerIDSchedule> schedulecollection;
        public ObservableList<OutgoingCallerIDSchedule> ScheduleCollection { get => schedulecollection; set => SetProperty(ref schedulecollection, value, nameof(ScheduleCollection)); }

        /// <summary>
        /// True only with two or more real mobile numbers.
        /// </summary>
        public bool HasManyMobileNumbers { get => MeMobileNumbers.Count > 1; }

        private bool noavailableschedules;
        public bool NoAvailableSchedules { get => noavailableschedules; set => SetProperty(ref noavailableschedules, value, nameof(NoAvailableSchedules)); }

        private bool isenabled;
        public bool IsEnabled { get => isenabled; set => SetProperty(ref isenabled, value, nameof(IsEnabled)); }

        private Color backgroundcolor;
        public Color BackgroundColor { get => backgroundcolor; set => SetProperty(ref backgroundcolor, value, nameof(BackgroundColor)); }

        private Mivonixem selectedmobilenumber;
        public Mivonixem SelectedMobileNumber { get => selectedmobilenumber; set => SetProperty(ref selectedmobilenumber, value, nameof(SelectedMobileNumber)); }

        public bool IsInitialized { get; set; }

        /// <summary>
        /// Order matters here. SelectedMobileNumber and Settings must be resolved, and Collection
        /// filled, before RetrieveSelectedOutgoingCallerID runs, because it reads the stored number
        /// and searches Collection for it.
        /// </summary>
        public async void Init()
        {
            IsBusy = true;

            AppearingCommand = new Command(async () =>
            {
                IsBusy = true;
                // This instance only gathers results. Each mobile number gets its own request
                // object, and their schedules are merged into it.
                var schedules = new OutgoingCallerIDSchedulesREST();
                foreach (var mobilenumber in MeMobileNumbers)
                {
                    OutgoingCallerIDSchedulesREST schedule = new OutgoingCallerIDSchedulesREST();
                    await schedule.RequestSchedules(mobilenumber);
                    if (schedule.Collection.Count > 0)
                        schedules.Collection.AddRange(schedule.Collection);
                }
                // The list is replaced as a whole on every run, so schedules from an earlier
                // appearance are not kept.
                ScheduleCollection = new ObservableList<OutgoingCallerIDSchedule>(schedules.Collection);
                // Only true when no number returned any schedule; for example, two numbers
                // returning 0 and 0 schedules.
                if (schedules.Collection.Count == 0)
                    NoAvailableSchedules = true;
                else
                    NoAvailableSchedules = false;
                IsBusy = false;
            });

            SelectMobileCommand = new Command(async () =>
            {
                if (MeMobileNumbers.Count == 0)
                    return;
                // The buttons show FormattedNumber, and the tapped text is matched back by the
                // same string below, so the first number with that formatting wins.
                var action = await DisplayActionSheet(AppResources.SelectNumberYouWantToApplyPlanFor, AppResources.Cancel, null, MeMobileNumbers.Select(x => x.FormattedNumber).ToArray());
                if (action == null || action == AppResources.Cancel)
                    return;
                else
                {
                    SelectedMobileNumber = MeMobileNumbers.FirstOrDefault(x => action == x.FormattedNumber);
                    // The choice is stored so that later lookups and updates act on this line.
                    Settings.SelectedMobileNumber = SelectedMobileNumber.Number;
                }
                // Re-reads which caller ID is active for the newly chosen line.
                await RetrieveSelectedOutgoingCallerID();
            });

            CreatePlanCommand = new Command(async () =>
            {
                if (MeMobileNumbers.Count == 0)
                {
                    await DisplayAlert(AppResources.Info + " !", AppResources.NoMobileNumberLinkedMessage, AppResources.Ok);
                    return;
                }
                await PushModalAsync(new OutgoingCallerIDPlanPage(null));
            });

            if (MeMobileNumbers.Count > 0)
            {
                // On first use the first mobile number becomes the stored choice. If the stored
                // number matches none of the current mobiles, SelectedMobileNumber ends up null
                // while the stored value stays.
                if (string.IsNullOrEmpty(Settings.SelectedMobileNumber))
                    Settings.SelectedMobileNumber = MeMobileNumbers.FirstOrDefault().Number;
                SelectedMobileNumber = MeMobileNumbers.FirstOrDefault(x => x.Number == Settings.SelectedMobileNumber);
            }

            Collection = await GetOutgoingCallerIDCollection();
            foreach (var item in Collection)
            {
                // Every item's toggle is routed to ActivateOutgoingCallerID, which casts the
                // command parameter back to OutgoingCallerID.
                item.ActivateOutgoingCallerIDCommand = new Command((outgoingCallerID) => ActivateOutgoingCallerID(outgoingCallerID));
            }

            await RetrieveSelectedOutgoingCallerID();

            // With no mobile numbers the page is disabled and recoloured, though Collection still
            // holds desk, fixnet, company and hidden entries.
            if (MeMobileNumbers.Count == 0)
            {
                IsEnabled = false;
                BackgroundColor = RA.C.TernaryTextColor;
            }

            IsBusy = false;
            IsInitialized = true;
        }

        /// <summary>
        /// Clears the highlight on the previous choice before asking the server, so at most one
        /// item shows as toggled; if the server returns nothing the selected mobile itself is assumed
        /// to be the caller ID.
        /// </summary>
        public async Task<OutgoingCallerID> RetrieveSelectedOutgoingCallerID()
        {
            // The old item's highlight is cleared first, so at most one item stays toggled even
            // when the new lookup finds nothing.
            IsBusy = true;
            if (SelectedOutgoingCallerID != null)
                SelectedOutgoingCallerID.IsToggledOnLayoutOnly = false;
            var retrieveCallerID = new OutgoingCallerIDActionREST(Settings.SelectedMobileNumber);
            string initialCallerIdNumber = await retrieveCallerID.GetCurrentCallerID();
            // When the server reports no caller ID, the selected mobile's own number is looked up
            // instead, so its "my mobile" entry gets highlighted if Collection has that Number.
            if (string.IsNullOrEmpty(initialCallerIdNumber))
                initialCallerIdNumber = Settings.SelectedMobileNumber;
            SelectedOutgoingCallerID = Collection.FirstOrDefault(x => x.Number == initialCallerIdNumber);
            if (SelectedOutgoingCallerID != null)
                SelectedOutgoingCallerID.IsToggledOnLayoutOnly = true;
            IsBusy = false;
            return SelectedOutgoingCallerID;
        }

        /// <summary>
        /// Builds the choices in a fixed order: the contact's own numbers, then extra IDs from the
        /// server, then the company main number if set, and last always a Hidden entry. IDs count
        /// up from 0; for example, two own numbers get 0 and 1, one new server number 2, the
        /// company 3 and Hidden 4.
        /// </summary>
        public async Task<List<OutgoingCallerID>> GetOutgoingCallerIDCollection()
        {
            var collection = new System.Collections.Generic.List<OutgoingCallerID>();
            var user = RA.L.LoggedInContact;

            // With no contact the list is empty, without even the Hidden entry.
            if (user == null)
                return collection;
            int id = 0;
            // Duplicates are removed by MivonixemEqualityComparer; blank numbers and fake mobiles
            // are skipped and do not use up an ID.
            foreach (var item in user.Mivonixems.Distinct(new MivonixemEqualityComparer()))
            {
                if (!string.IsNullOrWhiteSpace(item.Number) && item.IsFakeMobile == false)
                {
                    collection.Add(new OutgoingCallerID
                    {
                        ID = id,
                        Title = (item.PhoneType == PhoneType.Mobile ? AppResources.MyMobileNumber : AppResources.DeskphoneNumber),
                        ShortTitle = (item.PhoneType == PhoneType.Mobile ? AppResources.MyMobile : AppResources.Deskphone),
                        FormattedNumber = item.FormattedNumber,
                        Number = item.Number
                    });
                    id++;
                }
            }

            var availableIDs = new AvailableOutGoingCallerIDsREST();
            var result = await availableIDs.RequestAsync(HttpMethodType.Get, null);
            // If the request fails, only the local entries plus the company and Hidden entries are
            // offered.
            if (result.IsSuccessDataRetrieved)
            {
                foreach (var caller in availableIDs.Collection)
                {
                    if (!string.IsNullOrWhiteSpace(caller?.Number))
                    {
                        // Entries are matched on the raw Number, so a server number equal to one
                        // of the contact's own numbers is not added twice.
                        if (!collection.Any(x => x.Number == caller.Number))
                        {
                            // The server's Location becomes both titles, with FixnetNumber used
                            // when it is empty.
                            var title = string.IsNullOrEmpty(caller.Location) ? AppResources.FixnetNumber : caller.Location;
                            collection.Add(new OutgoingCallerID
                            {
                                ID = id,
                                Title = title,
                                ShortTitle = title,
                                FormattedNumber = NumberHelper.FormatNumber(caller.Number),
                                Number = caller.Number
                            });
                            id++;
                        }
                    }
                }
            }

            if (!string.IsNullOrEmpty(Settings.CompanyMainNumber))
            {
                collection.Add(new OutgoingCallerID
                {
                    ID = id++,
                    Title = AppResources.CompanyMainNumber,
                    ShortTitle = AppResources.Company,
                    Number = Settings.CompanyMainNumber,
                    FormattedNumber = NumberHelper.FormatNumber(Settings.CompanyMainNumber)
                });
            }

            // The Number of the Hidden entry is TextHelper.Anonymous, and that value is what
            // UpdateCallerID sends when it is chosen.
            collection.Add(new OutgoingCallerID
            {
                ID = id,
                Title = AppResources.Hidden,
                ShortTitle = AppResources.Hidden,
                Number = TextHelper.Anonymous,
                FormattedNumber = AppResources.YourNumberIsHidden
            });
            return collection;
        }

        /// <summary>
        /// IsBusy blocks a second toggle while one is still in progress. IsToggled holds the
        /// switch's new state: switching an item on sends it to the server, and switching off the
        /// current selection is refused and the switch is turned back on. Switching off any other
        /// item does nothing. The one-second delay before re-enabling slows down repeated taps.
        /// </summary>
        private async void ActivateOutgoingCallerID(object outgoingCallerID)
        {
            if (IsBusy)
                return;
            IsEnabled = false;
            IsBusy = true;
            var outgoingCaller = outgoingCallerID as OutgoingCallerID;
            if (outgoingCaller.IsToggled)
            {
                await UpdateCallerID(outgoingCaller);
            }
            else
            {
                if (SelectedOutgoingCallerID == outgoingCaller)
                {
                    await DisplayAlert(AppResources.Warning + " !", AppResources.ChooseDifferentIDMessage, AppResources.Ok);
                    outgoingCaller.IsToggledOnLayoutOnly = true;
                }
            }
            await Task.Delay(1000);
            IsBusy = false;
            IsEnabled = true;
        }

        /// <summary>
        /// Without a stored mobile number, a new DataResponseResult is returned and the server is
        /// not called.
        /// </summary>
        public async Task<DataResponseResult> UpdateCallerID(OutgoingCallerID outgoingCallerId)
        {
            if (string.IsNullOrEmpty(Settings.SelectedMobileNumber))
                return new DataResponseResult();
            var setCallerID = new OutgoingCallerIDActionREST(Settings.SelectedMobileNumber);
            var res = await setCallerID.UpdateCallerID(outgoingCallerId.Number);
            if (res.IsSuccessDataRetrieved)
            {
                // On success every other item is cleared and the chosen one marked, which keeps a
                // single toggled item.
                Collection.FindAll(x => x != outgoingCallerId).ForEach(i => i.IsToggledOnLayoutOnly = false);
                SelectedOutgoingCallerID = outgoingCallerId;
                SelectedOutgoingCallerID.IsToggledOnLayoutOnly = true;
                RA.T.Show(res.ExtraMessage);
            }
            else
            {
                // On failure the item's toggle is undone. Internal server errors go to RA.T.Show
                // with the InternalServerError text in front; other errors open an alert with the
                // server message.
                outgoingCallerId.IsToggledOnLayoutOnly = false;
                if (res.StatusCode == HttpStatusCode.InternalServerError)
                    RA.T.Show(AppResources.InternalServerError + res.ExtraMessage);
                else
                    await RA.Nav.DisplayAlert(AppResources.Error + " !", res.ExtraMessage, AppResources.Ok);
            }
            return res;
        }

        /// <summary>
        /// Returns false when phone permission is missing, the number is empty, the picker is
        /// cancelled or the caller ID update fails. The picker is only offered when a mobile is
        /// stored and mobile numbers exist; otherwise the number is dialed straight away.
        /// </summary>
        public async Task<bool> PlacePhoneCall(string dialedNumber)
        {
            var isPermitted = await PermissionHelper.IsPhonePermissionGranted();
            if (!isPermitted)
                return false;
            if (!string.IsNullOrEmpty(dialedNumber))
            {
                if (!string.IsNullOrEmpty(Settings.SelectedMobileNumber) && MeMobileNumbers.Count > 0)
                {
                    // Init may not have finished yet, so the list is rebuilt here rather than
                    // trusting a partly filled Collection.
                    if (IsInitialized == false)
                        Collection = await GetOutgoingCallerIDCollection();

                    // After a rebuild the earlier selection may not be one of the new list's
                    // items, so it is looked up again.
                    if (SelectedOutgoingCallerID == null || !Collection.Contains(SelectedOutgoingCallerID))
                        SelectedOutgoingCallerID = await RetrieveSelectedOutgoingCallerID();

                    // The button labels come from each item's ToString, and the tapped label is
                    // matched back with the same string below.
                    var caller_ids = Collection.Select(x => x.ToString()).ToArray();
                    var action = await RA.Nav.DisplayActionSheet(
                        @AppResources.ChooseOutgoingCallerID,
                        AppResources.Cancel,
                        null,
                        caller_ids);

                    if (action == null || action == AppResources.Cancel)
                        return false;

                    var chosen_id = Collection.FirstOrDefault(
                        x => (action == x.ToString()));

                    // The server is only asked to change the caller ID when the chosen Number
                    // differs from the current one. A failed update stops the call; UpdateCallerID
                    // has already reported the error.
                    if (chosen_id.Number != SelectedOutgoingCallerID?.Number)
                    {
                        var updateResult = await UpdateCallerID(chosen_id);
                        if (!updateResult.IsSuccessDataRetrieved)
                        {
                            return false;
                        }
                    }
                }
                // Reached whenever the number is non-empty and no earlier return was taken,
                // whether or not the picker was shown.
                RA.Commands.PlaceDirectPhoneCallCommand.Execute(dialedNumber);
                return true;
            }
            return false;
        }
    }
}
