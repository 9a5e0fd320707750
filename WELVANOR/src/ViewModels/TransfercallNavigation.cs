/*
 * Pushes and pops the modal pages of the transfer flow through the base view model's modal helpers
 * and keeps ShownPagesCount, the number of those pages pushed and not yet popped. Pops are skipped
 * once the count reaches zero, so no more pages are removed than were pushed. The public pop
 * methods share popPageTask, so a pop requested while another is in progress awaits that pop's
 * result instead of starting its own. The two-page and all-page pops first reset the handler's
 * flags, then pop one page at a time through PopModalPage.
 */
using WELVANOR.Helpers;
using System;
using WELVANOR.Views;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Runtime.CompilerServices;

namespace WELVANOR.ViewModels
{
    public class TransfercallNavigation : BaseViewModel
    {
        public LogHelper Log;
        /// <summary>
        /// Changed by Pushed, Popped and ResetNavigationCount in this class.
        /// </summary>
        public int ShownPagesCount = 0;
        /// <summary>
        /// Holds the pop now in progress, or null. The finally blocks clear it whether the pop
        /// completes or throws.
        /// </summary>
        Task<bool> popPageTask;

        public TransfercallNavigation(LogHelper log)
        {
            this.Log = log;
        }

        public void Pushed()
        {
            this.ShownPagesCount++;
        }

        public void Popped()
        {
            this.ShownPagesCount--;
        }

        /// <summary>
        /// The count goes up before the push is awaited, so a pop requested during the push already
        /// sees the page. The optional parameters receive the caller's position and member name for
        /// the log entry.
        /// </summary>
        public async Task PushModal(BasePage basePage, [CallerLineNumber]int lineNumber = 0, [CallerMemberName]string caller = null)
        {
            this.Pushed();
            await base.PushModalAsync(basePage);
            this.Log.Info($"{nameof(this.ShownPagesCount)}++: {this.ShownPagesCount}, calling {nameof(this.PushModal)} at line: {lineNumber} by {caller}.");
        }

        /// <summary>
        /// A caller arriving while a pop is in progress gets that pop's result and pops nothing
        /// itself.
        /// </summary>
        public async Task<bool> PopModalPage([CallerLineNumber]int lineNumber = 0, [CallerMemberName]string caller = null)
        {
            if(this.popPageTask != null)
            {
                return await this.popPageTask;
            }

            popPageTask = this.PopModalPageAsync();
            bool popPageResult;
            try
            {
                popPageResult = await popPageTask;
                this.Log.Info($"{nameof(this.ShownPagesCount)}--: {this.ShownPagesCount}, calling {nameof(this.PopModalPage)} at line: {lineNumber} by {caller}.");
            }
            finally
            {
                popPageTask = null;
            }
            return popPageResult;
        }

        public async Task<bool> PopModalPageAsync([CallerLineNumber]int lineNumber = 0, [CallerMemberName]string caller = null)
        {
            // Returns true without popping when the count is zero or below, so true does not mean
            // a page was closed. The count drops before the await.
            if (this.ShownPagesCount <= 0)
                return true;
            this.Popped();
            await base.PopModalAsync();
            return true;
        }

        public async Task<bool> PopModalTowPages([CallerLineNumber]int lineNumber = 0, [CallerMemberName]string caller = null)
        {
            if (this.popPageTask != null)
            {
                return await this.popPageTask;
            }

            popPageTask = this.PopModalTwoPagesAsync(lineNumber, caller);
            bool popPageResult;
            try
            {
                popPageResult = await popPageTask;
                this.Log.Info($"{nameof(this.ShownPagesCount)}: {this.ShownPagesCount}, calling {nameof(this.PopModalTowPages)} at line: {lineNumber} by {caller}.");
            }
            finally
            {
                popPageTask = null;
            }
            return popPageResult;
        }

        /// <summary>
        /// Runs two single pops in sequence. With a count of 1, the first closes the page and sets
        /// the count to 0, and the second returns true without popping.
        /// </summary>
        async Task<bool> PopModalTwoPagesAsync([CallerLineNumber]int lineNumber = 0, [CallerMemberName]string caller = null)
        {
            RA.L.TransfercallHandler.ResetFlags();
            await this.PopModalPage(lineNumber, caller);
            await this.PopModalPage(lineNumber, caller);
            return true;
        }

        public async Task<bool> PopModalAllPages([CallerLineNumber]int lineNumber = 0, [CallerMemberName]string caller = null)
        {
            if (this.popPageTask != null)
            {
                return await this.popPageTask;
            }

            popPageTask = this.PopModalAllPagesAsync(lineNumber, caller);
            bool popPageResult;
            try
            {
                popPageResult = await popPageTask;
                this.Log.Info($"{nameof(this.ShownPagesCount)}: {this.ShownPagesCount}, calling {nameof(this.PopModalAllPages)} at line: {lineNumber} by {caller}.");
            }
            finally
            {
                popPageTask = null;
            }
            return popPageResult;
        }

        /// <summary>
        /// Runs three single pops in sequence, each skipped at count zero. A count of 2 closes two
        /// pages and leaves 0, while a count of 4 closes three pages and leaves 1.
        /// </summary>
        async Task<bool> PopModalAllPagesAsync([CallerLineNumber]int lineNumber = 0, [CallerMemberName]string caller = null)
        {
            RA.L.TransfercallHandler.ResetFlags();
            await this.PopModalPage(lineNumber, caller);
            await this.PopModalPage(lineNumber, caller);
            await this.PopModalPage(lineNumber, caller);
            return true;
        }

        /// <summary>
        /// Sets the count to zero without closing any pages, so later pops do nothing until
        /// PushModal is called again.
        /// </summary>
        public void ResetNavigationCount()
        {
            this.ShownPagesCount = 0;
        }
    }
}
