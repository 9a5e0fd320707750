/*
 * Builds the main tabs. The contacts tab is added at construction; the other tabs are added on
 * first appearance if RA.A.IsDataLoadCompleted is true, and otherwise a login page is pushed
 * modally. The me, queues and dialer tabs each depend on a flag in RA.AllowedOperations, and the
 * dialer also requires a phone. Pressing back on one of those three tabs switches to contacts.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WELVANOR.Services;
using WELVANOR.Resx;
using WELVANOR.Views;

namespace WELVANOR.Main
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainTabbedPage : TabbedPage
    {
        /// <summary>
        /// Makes sure the tabs are added, or login is pushed, only on the first appearance.
        /// </summary>
        private bool hasAppeared = false;

        public MainTabbedPage()
        {
            InitializeComponent();

            AddContactPage();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (!hasAppeared)
            {
                hasAppeared = true;

                if (RA.A.IsDataLoadCompleted)
                {
                    AddTabbedPages();
                }
                else
                {
                    Navigation.PushModalAsync(new LoginPage());
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Every child is wrapped in an ExtendedNavigationPage, so the cast relies on that.
            var currentNavPage = CurrentPage as ExtendedControls.ExtendedNavigationPage;

            // This compares the navigation page's top page. If the user has pushed a page deeper,
            // that pushed page is on top, and base handling applies instead.
            if (currentNavPage.CurrentPage == MePage || currentNavPage.CurrentPage == QueuesPage || currentNavPage.CurrentPage == DialerPage)
            {
                CurrentPage = ContactsPage;
                return true;
            }
            else
                return base.OnBackButtonPressed();
        }

        public ContactsPage ContactsPage { get; set; }
        public MePage MePage { get; set; }
        public QueuesPage QueuesPage { get; set; }
        public DialerPage DialerPage { get; set; }

        public void ReloadTabbedPages()
        {
            // Clearing first keeps tabs from being duplicated and keeps contacts at index 0.
            Children.Clear();
            AddContactPage();
            AddTabbedPages();
        }

        public void AddContactPage()
        {
            ContactsPage = new ContactsPage();
            Children.Add(new ExtendedControls.ExtendedNavigationPage(ContactsPage) { Title = AppResources.Contacts, IconImageSource = "contacts.png", AutomationId = "TabContacts" });
        }

        public void AddTabbedPages()
        {
            // All three pages are created even when their tab is hidden, so the back-button
            // comparison never sees stale pages.
            MePage = new MePage();
            QueuesPage = new QueuesPage();
            DialerPage = new DialerPage();

            if (RA.AllowedOperations.HasMePage)
            {
                Children.Add(new ExtendedControls.ExtendedNavigationPage(MePage) { Title = AppResources.Me, IconImageSource = "me.png", AutomationId = "TabMe" });
            }
            if (RA.AllowedOperations.HasQueues)
            {
                Children.Add(new ExtendedControls.ExtendedNavigationPage(QueuesPage) { Title = AppResources.Queues, IconImageSource = "queus.png", AutomationId = "TabQueue" });
            }
            if (RA.AllowedOperations.HasDialer && Device.Idiom == TargetIdiom.Phone)
            {
                Children.Add(new ExtendedControls.ExtendedNavigationPage(DialerPage) { Title = AppResources.Dialer, IconImageSource = "dial.png", AutomationId = "TabDial" });
            }

            SetCurrentPage();
        }

        public void SetCurrentPage()
        {
            // The index counts only the tabs actually added. With only queues allowed, index 1 is
            // queues rather than me.
            CurrentPage = Children[RA.InitialMainTabPageIndex];
        }
    }
}
