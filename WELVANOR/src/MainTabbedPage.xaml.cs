/*
 * Builds the app's tab bar: the constructor adds only a Contacts tab, and AddTabbedPages adds the
 * Me, Queues and Dialer tabs. ReloadTabbedPages clears all tabs and rebuilds them in that order,
 * so Contacts stays first. Each tab wraps its page in a NavigationPage, and the inner pages are
 * kept in properties so the back-button handler can compare against them. The login page is pushed
 * modally on the first appearance only.
 */
using WELVANOR.Resx;
using WELVANOR.Userinterface;
using WELVANOR.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.PlatformConfiguration.AndroidSpecific.TabbedPage;

namespace WELVANOR
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainTabbedPage : TabbedPage
    {
        public LoginPage LoginPage = new LoginPage();

        public MainTabbedPage()
        {
            InitializeComponent();

            AddContactPage();
        }

        /// <summary>
        /// Set on the first OnAppearing, so later appearances, such as when the login modal closes,
        /// do not push it again.
        /// </summary>
        private bool firstTime = false;
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (!firstTime)
            {
                firstTime = true;
                await Navigation.PushModalAsync(LoginPage);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            var currentNavPage = CurrentPage as NavigationPage;

            // Compares the page shown inside the selected tab's NavigationPage with the stored
            // instances, which AddTabbedPages replaces on each rebuild.
            if (currentNavPage.CurrentPage == MePage || currentNavPage.CurrentPage == QueuesPage || currentNavPage.CurrentPage == DialerPage)
            {
                // Switching to the Contacts tab and returning true means back from these tabs goes
                // to Contacts instead of running the default back handling.
                CurrentPage = ContactsPage;
                return true;
            }
            else
            {
                return base.OnBackButtonPressed();
            }
        }

        public ContactsPage ContactsPage { get; set; }
        public MePage MePage { get; set; }
        public QueuesPage QueuesPage { get; set; }
        public DialerPage DialerPage { get; set; }

        public void ReloadTabbedPages()
        {
            // Clearing first keeps a rebuild from adding duplicate tabs.
            Children.Clear();

            AddContactPage();
            AddTabbedPages();

        }

        public void AddContactPage()
        {
            ContactsPage = new ContactsPage();
            Children.Add(new NavigationPage(ContactsPage)
            {
                Title = AppResources.Contacts,
                IconImageSource = "contacts.png",
                AutomationId = "TabContacts"
            });
        }

        public void AddTabbedPages()
        {
            // These pages are created even when their tab is not added.
            MePage = new MePage();
            QueuesPage = new QueuesPage();
            DialerPage = new DialerPage();

            if (RA.AllowedOperations.HasMePage)
            {
                Children.Add(new NavigationPage(MePage)
                {
                    Title = AppResources.Me,
                    IconImageSource = "me.png",
                    AutomationId = "TabMe"
                });
            }

            if (RA.AllowedOperations.HasQueues)
            {
                Children.Add(new NavigationPage(QueuesPage)
                {
                    Title = AppResources.Queues,
                    IconImageSource = "queus.png",
                    AutomationId = "TabQueue"
                });
            }

            // The Dialer tab needs both its flag and a phone idiom.
            if (RA.AllowedOperations.HasDialer && Device.Idiom == TargetIdiom.Phone)
            {
                Children.Add(new NavigationPage(DialerPage)
                {
                    Title = AppResources.Dialer,
                    IconImageSource = "dial.png",
                    AutomationId = "TabDial"
                });
            }

            SetCurrentPage();
        }

        public void SetCurrentPage()
        {
            // The index counts only the tabs that were added. For example, with Me hidden, index 1
            // selects Queues.
            CurrentPage = Children[RA.InitialMainTabPageIndex];
        }
    }
}
