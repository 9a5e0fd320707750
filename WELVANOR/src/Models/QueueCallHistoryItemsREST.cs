/*
 * Loads a queue's call history between two Settings dates, either incoming or unanswered calls.
 * Both request methods share one instance and overwrite BackendDataUri before sending, so the URI
 * reflects the last request made.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WELVANOR.Helpers;
using WELVANOR.Services;

namespace WELVANOR.Models
{
    public class QueueCallHistoryItemsREST : ModelCollection<QueueCallHistoryItem>
    {
        private Queue queue;
        string strStartDate;
        string strEndDate;
        
        public QueueCallHistoryItemsREST(Queue queue) : base(null) {
            this.queue = queue;
            // The dates are formatted once at construction, so later Settings changes need a new
            // instance.
            this.strStartDate = Settings.QueueCallHistoryPastDate.ToString("yyyy-MM-dd");
            this.strEndDate = Settings.QueueCallHistoryPresentDate.ToString("yyyy-MM-dd");
        }

        protected override void OnDataModelInterpreted(QueueCallHistoryItem obj) {
            // Queue must be set before Interprete, which compares Queue.QueueID with the call's
            // numbers.
            obj.Queue = this.queue;
            obj.Interprete();
        }

        public async Task<DataResponseResult> RequestIncomingCalls() {
            this.BackendDataUri = WELVANOR.RA.Uri.GetUriOfQueueCallHistoyIncomingNumber(queue.QueueID, strStartDate, strEndDate, Settings.QueueCallHistoryRowsCount);
            return await base.RequestAsync(HttpMethodType.Get);
        }
        public async Task<DataResponseResult> RequestUnansweredCalls() {
            this.BackendDataUri = WELVANOR.RA.Uri.GetUriOfQueueCallHistoyUnansweredCalls(queue.QueueID, strStartDate, strEndDate, Settings.QueueCallHistoryRowsCount);
            return await base.RequestAsync(HttpMethodType.Get);
        }
    }
}
