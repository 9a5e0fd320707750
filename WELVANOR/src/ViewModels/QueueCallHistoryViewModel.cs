/*
 * Shows the call history of one queue, merged from two separate requests: incoming calls and
 * unanswered calls. Init starts both requests at once, keeps their tasks, waits only for the
 * incoming one and shows it, so the unanswered request can finish in the background. Each filter
 * waits for the task it needs if that task is not done yet, then passes the matching lists to
 * RefillItemsSource, which rebuilds Collection, trims it to the configured row count and regroups
 * it by formatted start time into ItemsSource. Selecting a row either goes through the outgoing
 * caller ID call path or opens a tel: URI for the number.
 */
using WELVANOR.Helpers;
using WELVANOR.Models;
using WELVANOR.Resx;
using WELVANOR.Services;
using System;
using System.Collections;
using Queue = WELVANOR.Models.Queue;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
    public class QueueCallHistoryViewModel : BaseViewModel
    {
        /// <summary>
        /// Kept from Init so the filters can await the same in-flight request instead of issuing a
        /// new one; the filters read their Status, so Init must have run first.
        /// </summary>
        private Task<DataResponseResult> IncomingItemsTask;
        private Task<DataResponseResult> UnansweredItemsTask;

        IEnumerable itemssource;

        private Color allbackgroundcolor;
        private Color incomingbackgroundcolor;
        private Color missedbackgroundcolor;

        bool noavailabledata = false;

        public QueueCallHistoryViewModel()
        {
            IsBusy = true;

            AllCommand = new Command(FilterByAll);
            IncomingCommand = new Command(FilterByIncoming);
            MissedCommand = new Command(FilterByMissed);
            ItemSelectedCommand = new Command(async (parameter) => 
            {
                var listview = (ListView)parameter;
                var callHistoryItem = (QueueCallHistoryItem)listview.SelectedItem;

                if (callHistoryItem == null)
                    return;

                IsBusy = true;

                if (callHistoryItem.OtherMivonixem?.PhoneType == PhoneType.Unknown)
                {
                    await RA.L.OutgoingCallerIDViewModel.PlacePhoneCall(callHistoryItem.OtherNumber);
                }
                else
                {
                    // Any other phone type, or a null OtherMivonixem, hands the number to the
                    // platform through a tel: URI.
                    Device.OpenUri(new Uri($"tel:{callHistoryItem.OtherNumber}"));
                }


                IsBusy = false;
                // clear the selection
                listview.SelectedItem = null;
            });
        }

        /// <summary>
        /// Rebuilt by RefillItemsSource on every filter change; it holds only the rows currently
        /// shown, not the full history.
        /// </summary>
        public List<QueueCallHistoryItem> Collection { get; set; }
        public QueueCallHistoryItemsREST IncomingItems { get; set; }
        public QueueCallHistoryItemsREST UnansweredItems { get; set; }
        public Queue Queue { get; set; }
        public ICommand AllCommand { get; set; }
        public ICommand IncomingCommand { get; set; }
        public ICommand MissedCommand { get; set; }
        public ICommand ItemSelectedCommand { get; set; }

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

        public async void Init(Queue queue)
        {
            IsBusy = true;

            Queue = queue;
            Title = $"{queue.QueueID} - {AppResources.call_history}";

            // Must exist before RefillItemsSource runs, since that method starts by clearing it.
            Collection = new List<QueueCallHistoryItem>();

            IncomingItems = new QueueCallHistoryItemsREST(queue);
            UnansweredItems = new QueueCallHistoryItemsREST(queue);

            // Both requests start before either is awaited, so they run concurrently.
            UnansweredItemsTask = UnansweredItems.RequestUnansweredCalls();
            IncomingItemsTask = IncomingItems.RequestIncomingCalls();

            // Only the incoming request is awaited here; the unanswered task keeps running and is
            // awaited later by FilterByAll or FilterByMissed.
            await IncomingItemsTask;

            // The initial view shows the incoming list unfiltered, which is why
            // IncomingBackgroundColor is highlighted below.
            RefillItemsSource(IncomingItems.Collection);

            IsBusy = false;

            IncomingBackgroundColor = RA.C.SelectedItemBackgroundColor;
        }

        /// <summary>
        /// Either list may be null and is then skipped; a single filter passes one list and
        /// FilterByAll passes both.
        /// </summary>
        void RefillItemsSource(List<QueueCallHistoryItem> collection1 = null, List<QueueCallHistoryItem> collection2 = null)
        {
            Collection.Clear();
            if (collection1 != null)
                Collection.AddRange(collection1);
            if (collection2 != null)
                Collection.AddRange(collection2);

            // Sorted before trimming so the newest rows are the ones kept.
            Collection = Collection.OrderByDescending((x) => x.Starttime).ToList();

            // Keeps the first Settings.QueueCallHistoryRowsCount rows; for example, 30 incoming
            // plus 15 unanswered with a setting of 25 leaves the 25 newest of the 45.
            Collection = Collection.Take(Settings.QueueCallHistoryRowsCount).ToList();

            NoAvailableData = Collection.Count == 0 ? true : false;

            // Grouping runs on the sorted list, so groups appear newest first.
            ItemsSource = GroupQueryResult(Collection);
        }

        IEnumerable GroupQueryResult(IEnumerable<QueueCallHistoryItem> queryResult)
        {
            return new List<WELVANOR.Helpers.Grouping<string, QueueCallHistoryItem>>(queryResult.GroupBy(callHistoryItem => callHistoryItem.FormattedStarttime).Select(groupedItems => new WELVANOR.Helpers.Grouping<string, QueueCallHistoryItem>(groupedItems.Key, groupedItems)));
        }
        async void FilterByAll()
        {
            // While a needed task is still running, the view shows busy and hides the no-data
            // message during the wait; when both tasks have completed, it updates straight away.
            if (IncomingItemsTask.Status != TaskStatus.RanToCompletion || UnansweredItemsTask.Status != TaskStatus.RanToCompletion)
            {
                IsBusy = true;
                NoAvailableData = false;
                await Task.WhenAll(IncomingItemsTask, UnansweredItemsTask);
            }

            RefillItemsSource(IncomingItems.Collection, UnansweredItems.Collection);

            AllBackgroundColor = RA.C.SelectedItemBackgroundColor;
            IncomingBackgroundColor = MissedBackgroundColor = RA.C.BackgroundColor;

            IsBusy = false;
        }

        async void FilterByIncoming()
        {
            if (IncomingItemsTask.Status != TaskStatus.RanToCompletion)
            {
                IsBusy = true;
                NoAvailableData = false;
                await IncomingItemsTask;
            }

            // Unlike the initial view from Init, this keeps only rows whose direction is Incoming.
            var queryResult = IncomingItems.Collection.Where((x) => x.CallStateDirection == CallHistoryStateDirection.Incoming);

            RefillItemsSource(queryResult.ToList());

            IncomingBackgroundColor = RA.C.SelectedItemBackgroundColor;
            AllBackgroundColor = MissedBackgroundColor = RA.C.BackgroundColor;

            IsBusy = false;
        }
        async void FilterByMissed()
        {
            if (UnansweredItemsTask.Status != TaskStatus.RanToCompletion)
            {
                IsBusy = true;
                NoAvailableData = false;
                await UnansweredItemsTask;
            }

            // Missed and Rejected rows both count as missed.
            var queryResult = UnansweredItems.Collection.Where((x) => x.CallStateDirection == CallHistoryStateDirection.Missed || x.CallStateDirection == CallHistoryStateDirection.Rejected);

            RefillItemsSource(queryResult.ToList());

            MissedBackgroundColor = RA.C.SelectedItemBackgroundColor;
            IncomingBackgroundColor = AllBackgroundColor = RA.C.BackgroundColor;

            IsBusy = false;
        }
    }
}
