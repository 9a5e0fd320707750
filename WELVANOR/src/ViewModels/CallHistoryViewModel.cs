/*
 * Shows the call history of one phone number, grouped by the formatted end time and filterable by
 * direction. The constructor marks the view busy and wires the filter and selection commands; Init
 * then fetches the rows, sorts them newest first, builds the grouped list once and publishes it
 * through ItemsSource. Each filter regroups a subset of Collection, except FilterByAll, which
 * reuses the cached GroupingCollection, and each one highlights its own button color while
 * resetting the other three. Selecting a row places a call to the other party's number.
 */
using WELVANOR.Helpers;
using WELVANOR.Models;
using WELVANOR.Resx;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
    public class CallHistoryViewModel : BaseViewModel
    {
        /// <summary>
        /// Grouped form of the full Collection, built once in Init and reused by FilterByAll
        /// instead of grouping again.
        /// </summary>
        public List<WELVANOR.Helpers.Grouping<string, CallHistoryItem>> GroupingCollection;

        /// <summary>
        /// Backing field for ItemsSource; holds either GroupingCollection or a freshly grouped
        /// filtered list.
        /// </summary>
        IEnumerable itemssource;

        private Color allbackgroundcolor;
        private Color incomingbackgroundcolor;
        private Color outgoingbackgroundcolor;
        private Color missedbackgroundcolor;

        bool noavailabledata = false;


        public CallHistoryViewModel()
        {
            // Stays busy until Init finishes loading.
            IsBusy = true;

            AllCommand = new Command(FilterByAll);
            IncomingCommand = new Command(FilterByIncoming);
            OutgoingCommand = new Command(FilterByOutgoing);
            MissedCommand = new Command(FilterByMissed);
            ItemSelectedCommand = new Command(async (paramater) => 
            {
                // The command parameter must be the ListView itself, because the selected item is
                // read from it; any other argument makes the cast throw.
                var listview = (ListView)paramater;
                var callHistoryItem = (CallHistoryItem)listview.SelectedItem;

                if (callHistoryItem == null)
                    return;

                IsBusy = true;

                // An Unknown phone type goes through the outgoing caller ID call path. A null
                // OtherMivonixem compares as not Unknown, so it takes the direct call path.
                if (callHistoryItem.OtherMivonixem?.PhoneType == PhoneType.Unknown)
                {
                    await RA.L.OutgoingCallerIDViewModel.PlacePhoneCall(callHistoryItem.OtherNumber);
                }
                else
                {
                    RA.Commands.PlaceDirectPhoneCallCommand.Execute(callHistoryItem.OtherNumber);
                }
                

                IsBusy = false;
                // clear the selection
                listview.SelectedItem = null;
            });
        }

        public List<CallHistoryItem> Collection { get; set; }
        public PhonesNumbers PhonesNumbers { get; set; }
        public IEnumerable ItemsSource
        {
            get
            {
                return itemssource;
            }
            set
            {
                SetProperty(ref itemssource, value);
            }
        }

        public ICommand AllCommand { get; set; }
        public ICommand IncomingCommand { get; set; }
        public ICommand OutgoingCommand { get; set; }
        public ICommand MissedCommand { get; set; }
        public ICommand ItemSelectedCommand { get; set; }

        public Color AllBackgroundColor
        {
            get
            {
                return allbackgroundcolor;
            }
            set
            {
                SetProperty(ref allbackgroundcolor, value);
            }
        }
        public Color IncomingBackgroundColor
        {
            get
            {
                return incomingbackgroundcolor;
            }
            set
            {
                SetProperty(ref incomingbackgroundcolor, value);
            }
        }
        public Color OutgoingBackgroundColor
        {
            get
            {
                return outgoingbackgroundcolor;
            }
            set
            {
                SetProperty(ref outgoingbackgroundcolor, value);
            }
        }
        public Color MissedBackgroundColor
        {
            get
            {
                return missedbackgroundcolor;
            }
            set
            {
                SetProperty(ref missedbackgroundcolor, value);
            }
        }

        public bool NoAvailableData
        {
            get 
            { 
                return noavailabledata; 
            }
            set
            { 
                SetProperty(ref noavailabledata, value);
            }
        }

        /// <summary>
        /// Async void, so callers cannot await it; the view learns of the result only through the
        /// property changes made once the request completes. rowsNumber is handed to the request
        /// object that fetches the rows.
        /// </summary>
        public async void Init(PhonesNumbers phoneNumbers, int rowsNumber)
        {
            PhonesNumbers = phoneNumbers;
            Title = $"{phoneNumbers.Name} - {AppResources.call_history}";

            var callhistoryItems = new CallHistoryItemsREST(PhonesNumbers, rowsNumber);
            await callhistoryItems.RequestData();

            // Sorting by Endtime descending before grouping matters: GroupBy keeps groups in the
            // order their keys first appear, so the newest group comes first and each group lists
            // its calls newest first.
            Collection = callhistoryItems.Collection.OrderByDescending((x) => x.Endtime).ToList();

            // An empty result turns on the no-data state; filters later only change ItemsSource
            // and leave this flag as Init set it.
            NoAvailableData = Collection.Count == 0 ? true : false;


            var queryResult = Collection.GroupBy(callHisoryItem => callHisoryItem.FormattedEndtime).Select(groupedItems => new WELVANOR.Helpers.Grouping<string, CallHistoryItem>(groupedItems.Key, groupedItems));
            GroupingCollection = new List<WELVANOR.Helpers.Grouping<string, CallHistoryItem>>(queryResult);
            ItemsSource = GroupingCollection;

            IsBusy = false;

            // Only the All color is set here, matching the unfiltered list being shown; the other
            // three keep whatever value they had.
            AllBackgroundColor = RA.C.SelectedItemBackgroundColor;
        }

        /// <summary>
        /// Groups by FormattedEndtime; for example, three calls whose FormattedEndtime reads the
        /// same end up under one header holding those three, in the order they had in the input.
        /// </summary>
        IEnumerable GroupQueryResutl(IEnumerable<CallHistoryItem> queryResult)
        {
            return new List<WELVANOR.Helpers.Grouping<string, CallHistoryItem>>(queryResult.GroupBy(callHistoryItem => callHistoryItem.FormattedEndtime).Select(groupedItems => new WELVANOR.Helpers.Grouping<string, CallHistoryItem>(groupedItems.Key, groupedItems)));
        }

        /// <summary>
        /// Shows the cached grouping from Init without regrouping Collection.
        /// </summary>
        public void FilterByAll()
        {
            ItemsSource = GroupingCollection;
            AllBackgroundColor = RA.C.SelectedItemBackgroundColor;
            IncomingBackgroundColor = OutgoingBackgroundColor = MissedBackgroundColor = RA.C.BackgroundColor;
        }
        public void FilterByIncoming()
        {
            // The filters read Collection, so they need Init to have finished; until then
            // Collection is null and they do nothing.
            if (Collection == null) return;
            var queryResult = Collection.Where((x) => x.CallStateDirection == CallHistoryStateDirection.Incoming);
            ItemsSource = GroupQueryResutl(queryResult);
            IncomingBackgroundColor = RA.C.SelectedItemBackgroundColor;
            AllBackgroundColor = OutgoingBackgroundColor = MissedBackgroundColor = RA.C.BackgroundColor;
        }
        public void FilterByOutgoing()
        {
            if (Collection == null) return;
            var queryResult = Collection.Where((x) => x.CallStateDirection == CallHistoryStateDirection.Outgoing);
            ItemsSource = GroupQueryResutl(queryResult);
            OutgoingBackgroundColor = RA.C.SelectedItemBackgroundColor;
            IncomingBackgroundColor = AllBackgroundColor = MissedBackgroundColor = RA.C.BackgroundColor;
        }
        public void FilterByMissed()
        {
            if (Collection == null) return;
            // Missed and Rejected calls both count as missed.
            var queryResult = Collection.Where((x) => x.CallStateDirection == CallHistoryStateDirection.Missed || x.CallStateDirection == CallHistoryStateDirection.Rejected);
            ItemsSource = GroupQueryResutl(queryResult);
            MissedBackgroundColor = RA.C.SelectedItemBackgroundColor;
            IncomingBackgroundColor = OutgoingBackgroundColor = AllBackgroundColor = RA.C.BackgroundColor;
        }
    }
}
