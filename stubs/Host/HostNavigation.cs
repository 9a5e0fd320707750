// The platform's page stack: modal pages pushed over the main page, with the appearing and
// disappearing the platform sends as they show and hide.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WELVANOR.Host
{
    /// <summary>
    /// Keeps modal pages over the main page and sends disappearing and appearing as each one shows
    /// or hides. PushAsync opens a modal, PopAsync pops nothing, and NavigationStack stays empty,
    /// unlike a Xamarin.Forms NavigationPage, which stacks pushed pages.
    /// </summary>
    public sealed class HostNavigation : INavigation
    {
        readonly List<Page> modals = new List<Page>();

        public IReadOnlyList<Page> ModalStack => modals.ToList();
        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        Page Top => modals.LastOrDefault() ?? Application.Current?.MainPage;

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);

        public Task PushModalAsync(Page page, bool animated)
        {
            HostApp.Disappear(Top);
            modals.Add(page);
            HostApp.Appear(page);
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated)
        {
            var page = modals.LastOrDefault();
            if (page == null)
                return Task.FromResult<Page>(null);
            modals.RemoveAt(modals.Count - 1);
            HostApp.Disappear(page);
            HostApp.Appear(Top);
            return Task.FromResult(page);
        }

        /// <summary>The main page was replaced: its modal pages go with the old one.</summary>
        public void Reset() => modals.Clear();

        public void InsertPageBefore(Page page, Page before) => throw new System.NotSupportedException();
        public Task<Page> PopAsync() => Task.FromResult<Page>(null);
        public Task<Page> PopAsync(bool animated) => Task.FromResult<Page>(null);
        public Task PopToRootAsync() => Task.CompletedTask;
        public Task PopToRootAsync(bool animated) => Task.CompletedTask;
        public Task PushAsync(Page page) => PushModalAsync(page);
        public Task PushAsync(Page page, bool animated) => PushModalAsync(page);
        public void RemovePage(Page page) => modals.Remove(page);
    }
}
