/*
 * Drives the queues page. When the QueuesREST loader raises DataLoadCompleted, the handler drops
 * NoShow queues, fills Collection and an extension-keyed dictionary, applies the hidden ids from
 * Settings to build FilteredCollection, and raises its own load-completed event. Three tab
 * commands (total, including me, waiting) exclude each other: each sets one flag, highlights its
 * header and swaps ItemsSource, and the count setters re-run the active tab's command so the list
 * follows new counts. Search narrows queues by words, and a tap either blind-transfers a call or
 * opens the queue's detail page.
 */
using WELVANOR.Helpers;
using WELVANOR.Models;
using WELVANOR.Views;
using System;
using System.Collections;
using Queue = WELVANOR.Models.Queue;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
    public class QueuesViewModel : BaseViewModel
    {
        #region -- Initialize --
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>

        public QueuesViewModel()
        {
            // The load handler is attached before any data arrives, and the lists start empty so
            // the tab commands can run before loading completes.
            Queues = new QueuesREST();
            Collection = new List<Queue>();
            FilteredCollection = new List<Queue>();
            QueueDictionary = new Dictionary<string, Queue>();
            Queues.DataLoadCompleted += Queues_DataLoadCompleted;
            // While the transfer pages are showing, a tap blind-transfers the current call to the
            // queue's extension and stops. Otherwise the previous detail view model is
            // unregistered, and CurrentSelectedItem is set before the push so it is already in
            // place when the new page is created.
            ItemSelectedCommand = new Command<Queue>(async (queue) =>
            {
                // A cleared selection (QueuesPage sets SelectedItem = null) opens nothing.
                if (queue == null)
                    return;

                // If transfercall pages appeared, current call will be transfered.
                if (queue != null)
                {
                    if (RA.L.TransfercallHandler.TransfercallPagesAppearingFlag)
                    {
                        await RA.L.TransfercallHandler.TransfercallViewModel?.BlindTransferToQueue(queue.Extension.ToString());
                        return;
                    }
                }

                // Unregister view model.
                CurrentViewModel?.Unregister();

                // Set current selected item and push queue detail page.
                CurrentSelectedItem = queue;
                await PushAsync(new QueueDetailPage());
            });

            // Rows go to RowMode.Default under 3 characters and to RowMode.Search from 3 on: "ab"
            // resets them, "abc" highlights. Null text skips the reset, because the lifted
            // comparison null < 3 is false, and then exits as blank. Unchanged text does nothing,
            // and a non-total tab is switched to total.
            SearchTextChangedCommand = new Command<TextChangedEventArgs>((e) =>
            {
                // Get text for search.
                string text = e.NewTextValue;

                // Set unhighliting(default mode) for each item in queues, if text length < 3.
                if (text?.Length < 3)
                    Queues.Collection.ForEach(x => x.RowMode = RowMode.Default);

                // Exit if text for search is empty. 
                if (string.IsNullOrWhiteSpace(text))
                {
                    ItemsSource = FilteredCollection;
                    return;
                }

                // Exit if text is not changed.
                if (e.OldTextValue == text)
                    return;

                // Set highlighting of searched item substring, if text length >= 3.
                if (text.Length >= 3)
                    Queues.Collection.ForEach(x => x.RowMode = RowMode.Search);

                // Set ItemSource with found queues.
                ItemsSource = Search(text);

                // Update total queues value, if flag is false.
                if (TotalQueuesFlag == false)
                    TotalQueuesCommand.Execute(null);
            });

            // Selects the total tab: only its flag is true, its header takes the selected color,
            // and the list shows FilteredCollection, the visible queues.
            TotalQueuesCommand = new Command(() =>
            {
                TotalQueuesFlag = true;
                IncludingMeFlag = WaitingInQueuesFlag = false;

                TotalQueuesBackgroundColor = RA.C.SelectedItemBackgroundColor;
                IncludingMeBackgroundColor = WaitingInQueuesBackgroundColor = RA.C.BackgroundColor;

                ItemsSource = FilteredCollection;
            });

            // Filters Collection rather than FilteredCollection, so a queue the user has hidden
            // still appears here when IsQueueIncludingMe holds.
            IncludingMeCommand = new Command(() =>
            {
                IncludingMeFlag = true;
                TotalQueuesFlag = WaitingInQueuesFlag = false;

                IncludingMeBackgroundColor = RA.C.SelectedItemBackgroundColor;
                TotalQueuesBackgroundColor = WaitingInQueuesBackgroundColor = RA.C.BackgroundColor;

                ItemsSource = Collection.Where(x => x.IsQueueIncludingMe());
            });

            // Also filters Collection, so hidden queues with waiting calls are listed too.
            WaitingInQueuesCommand = new Command(() =>
            {
                WaitingInQueuesFlag = true;
                TotalQueuesFlag = IncludingMeFlag = false;

                WaitingInQueuesBackgroundColor = RA.C.SelectedItemBackgroundColor;
                TotalQueuesBackgroundColor = IncludingMeBackgroundColor = RA.C.BackgroundColor;

                // Queues with waiting callers.
                ItemsSource = Collection.Where(x => x.WaitingCallsCount > 0);
            });

            // Starts on the total tab so one flag is set and all three header colors are
            // initialized.
            TotalQueuesCommand.Execute(null);
        }
        #endregion -- Initialize --

        #region -- Public properties --
        public QueuesREST Queues { get; set; }
        /// <summary>
        /// Every loaded queue except NoShow ones, whether visible or hidden.
        /// </summary>
        public List<Queue> Collection { get; set; }
        /// <summary>
        /// Visible subset of Collection, rebuilt by Refresh.
        /// </summary>
        public List<Queue> FilteredCollection { get; set; }
        /// <summary>
        /// Maps extension text to its queue; filled at load and used by FindQueue and Refresh.
        /// </summary>
        public Dictionary<string, Queue> QueueDictionary { get; set; }

        public IEnumerable ItemsSource
        {
            get => itemssource;
            set => SetProperty(ref itemssource, value);
        }
        private IEnumerable itemssource;

        public ICommand ItemSelectedCommand { get; set; }
        public ICommand SearchTextChangedCommand { get; set; }
        public ICommand TotalQueuesCommand { get; set; }
        public ICommand WaitingInQueuesCommand { get; set; }
        public ICommand IncludingMeCommand { get; set; }
        public Queue CurrentSelectedItem { get; set; }
        /// <summary>
        /// Unregistered, if set, before another queue's detail page is pushed.
        /// </summary>
        public QueueDetailViewModel CurrentViewModel { get; set; }

        /// <summary>
        /// After any tab command runs, exactly one of these flags is true; RefreshHeaderColor and
        /// the count setters use them to re-run the active tab.
        /// </summary>
        public bool TotalQueuesFlag { get; set; }
        public bool WaitingInQueuesFlag { get; set; }
        public bool IncludingMeFlag { get; set; }

        public Color TotalQueuesBackgroundColor
        {
            get => totalqueuesbackgroundcolor;
            set => SetProperty(ref totalqueuesbackgroundcolor, value);
        }
        private Color totalqueuesbackgroundcolor;

        public Color IncludingMeBackgroundColor
        {
            get => includingmebackgroundcolor;
            set => SetProperty(ref includingmebackgroundcolor, value);
        }
        private Color includingmebackgroundcolor;

        public Color WaitingInQueuesBackgroundColor
        {
            get => waitinginqueuesbackgroundcolor;
            set => SetProperty(ref waitinginqueuesbackgroundcolor, value);
        }
        private Color waitinginqueuesbackgroundcolor;

        public string SearchText
        {
            get => searchtext;
            set => SetProperty(ref searchtext, value);
        }
        private string searchtext;

        public int TotalQueues
        {
            get => totalqueues;
            set
            {
                // Setting a count re-runs the total command while that tab is active, which
                // reapplies its colors and list.
                SetProperty(ref totalqueues, value);
                if (TotalQueuesFlag)
                    TotalQueuesCommand.Execute(null);
            }
        }
        private int totalqueues;

        public int IncludingMeQueues
        {
            get => includingmequeues;
            set
            {
                // For example, setting this to 0 while the including-me tab is active re-filters
                // Collection with IsQueueIncludingMe.
                SetProperty(ref includingmequeues, value);
                if (IncludingMeFlag)
                    IncludingMeCommand?.Execute(null);
            }
        }
        private int includingmequeues;

        public int WaitingInQueues
        {
            get => waitingQueues;
            set
            {
                // For example, setting this to 2 while the waiting tab is active re-filters to
                // queues with waiting calls.
                SetProperty(ref waitingQueues, value);
                if (WaitingInQueuesFlag)
                    WaitingInQueuesCommand?.Execute(null);
            }
        }
        private int waitingQueues;
        #endregion -- Public properties --

        #region -- Events implementation --
        /// <summary>
        /// Each kept queue also gets a history command that opens its call-history page unless
        /// transfer pages are showing. Refresh then hides the ids stored in Settings and builds
        /// FilteredCollection before the count and list are set.
        /// </summary>
        private void Queues_DataLoadCompleted(object sender, EventArgs e)
        {
            // Remove not showing queues.
            Queues.Collection = Queues.Collection.Where(x => x.NoShow == false).ToList();

            // Create Dictionary: extension - queue.
            foreach (Queue queue in Queues.Collection)
            {
                Collection.Add(queue);
                // Dictionary.Add throws ArgumentException on a repeated extension, so each kept
                // queue needs a distinct extension.
                QueueDictionary.Add(queue.Extension.ToString(), queue);

                // Init query history command.
                queue.CallHistoryCommand = new Command(async () =>
                {
                    if (!RA.L.TransfercallHandler.TransfercallPagesAppearingFlag)
                        await PushAsync(new QueueCallHistoryPage(queue));
                });
            }

            // Refresh visibility in list.
            Refresh();

            // Set items to list view.
            TotalQueues = FilteredCollection.Count;
            ItemsSource = FilteredCollection;

            // Raised last, once the collections, the count and ItemsSource are ready.
            RaiseDataLoadCompleted(this, null);
        }
        #endregion -- Events implementation --

        #region -- Private helpers --
        /// <summary>
        /// Searchs the specified text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>IEnumerable&lt;Queue&gt;.</returns>
        private IEnumerable Search(string text)
        {
            // Splits the text on spaces, drops empty pieces and keeps only queues that match every
            // word. For example, "sales 12" keeps queues whose Title or AsString contains both
            // "SALES" and "12", ignoring case. The caller passes non-blank text, so at least one
            // word exists before RemoveAt(0).
            List<Queue> result = new List<Queue>();

            // Divide text to words.
            List<string> words = text.Split(' ').ToList().FindAll(x => !string.IsNullOrWhiteSpace(x));

            // Find first word.
            string firstWord = words.FirstOrDefault();
            result = SearchSingleWord(firstWord).ToList();
            words.RemoveAt(0);

            // Cross other word result.
            foreach (string word in words)
                result = result.Intersect(SearchSingleWord(word)).ToList();

            return result;
        }

        /// <summary>
        /// Searchs the single word.
        /// </summary>
        /// <param name="word">The word.</param>
        /// <returns>IQueryable&lt;Queue&gt;.</returns>
        private IQueryable<Queue> SearchSingleWord(string word)
        {
            // A match is a case-insensitive substring of Title or AsString; AsQueryable only wraps
            // the in-memory filter.
            return Collection
                .Where(x => x.Title.ToUpper().Contains(word.ToUpper()) || x.AsString.ToUpper().Contains(word.ToUpper()))
                .AsQueryable();
        }

        /// <summary>
        /// Finds the queue.
        /// </summary>
        /// <param name="queueId">The queue id.</param>
        /// <returns>Queue.</returns>
        public Queue FindQueue(string queueId, LogHelper log = null)
        {
            // Null or empty ids return null before the dictionary is consulted.
            if (string.IsNullOrEmpty(queueId))
                return null;

            return QueueDictionary.ValueOf(queueId, log);
        }

        /// <summary>
        /// Clears the asterisk events.
        /// </summary>
        public void ClearAsteriskEvents()
        {
            // Clears each queue's events, then zeroes both counts; through their setters, an
            // active matching tab re-runs its filter.
            foreach (Queue queue in Queues.Collection)
                queue.ClearAsteriskEvents();

            WaitingInQueues = 0;
            IncludingMeQueues = 0;
        }

        /// <summary>
        /// Refreshes the states count.
        /// </summary>
        public void RefreshStatesCount()
        {
            // Update if: current page is queues or queue detail.
            if (RA.L.IsQueuesPageAppearingFlag || RA.L.IsQueueDetailPageAppearingFlag)
                foreach (Queue queue in Queues.Collection)
                    queue.RefreshStatesCount();
        }

        /// <summary>
        /// Refreshes the header color.
        /// </summary>
        public void RefreshHeaderColor()
        {
            // Re-runs whichever tab is active to reapply its header colors and list; if no flag is
            // set, nothing changes.
            if (TotalQueuesFlag)
                TotalQueuesCommand.Execute(null);
            else if (IncludingMeFlag)
                IncludingMeCommand.Execute(null);
            else if (WaitingInQueuesFlag)
                WaitingInQueuesCommand.Execute(null);
        }

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        public void Refresh()
        {
            // Set visibility
            foreach (string id in GetInvisibleQueuesIdCollection())
            {
                // Get queue.
                QueueDictionary.TryGetValue(id, out Queue queue);

                // Update visibility.
                if (queue != null)
                    queue.IsVisible = false;
            }

            // Filter.
            FilteredCollection = Collection.Where(x => x.IsVisible).ToList();

            // Update total value.
            TotalQueues = FilteredCollection.Count;

            // Set source.
            ItemsSource = FilteredCollection;
        }

        /// <summary>
        /// Gets the invisible queues identifier as string.
        /// </summary>
        /// <returns>System.String.</returns>
        public string GetInvisibleQueuesIdAsString()
        {
            // Produces a JSON array of the hidden queues' extensions, the format
            // GetInvisibleQueuesIdCollection reads back from Settings.
            return Newtonsoft.Json.JsonConvert.SerializeObject(Collection.Where(x => x.IsVisible == false).Select(x => x.Extension.ToString()).ToList());
        }

        /// <summary>
        /// Gets the invisible queues identifier collection.
        /// </summary>
        /// <returns>List&lt;System.String&gt;.</returns>
        public List<string> GetInvisibleQueuesIdCollection()
        {
            // A null result, as for the JSON text null, becomes an empty list.
            List<string> result = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(Settings.InvisibleQueuesIdString);

            if (result == null)
                return new List<string>();
            else
                return result;
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            // Empties all four stores; Queues.Collection may be null, hence the null-conditional
            // call.
            Queues.Collection?.Clear();
            Collection.Clear();
            FilteredCollection.Clear();
            QueueDictionary.Clear();
        }
        #endregion -- Private helpers --
    }
}
