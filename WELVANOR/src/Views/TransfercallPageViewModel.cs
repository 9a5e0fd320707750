/*
 * Keeps three tab-selection flags where exactly one is true after any command runs. Each command
 * sets its own flag and clears the other two, and every flag is written through SetProperty. The
 * constructor builds the commands via Init, which starts on the contacts tab.
 */
using System.Windows.Input;
using WELVANOR.ViewModels;
using Xamarin.Forms;

namespace WELVANOR.Views
{
    public class TransfercallPageViewModel : BaseViewModel
    {
        private bool contactstabflag;
        private bool metabflag;
        private bool queuestabflag;

        public TransfercallPageViewModel()
        {
            Init();
            ContactsTabCommand.Execute(null);
        }

        public ICommand ContactsTabCommand { get; set; }
        public ICommand MeTabCommand { get; set; }
        public ICommand QueuesTabCommand { get; set; }

        public bool ContactsTabFlag
        {
            get { return contactstabflag; }
            set { SetProperty(ref contactstabflag, value); }
        }

        public bool MeTabFlag
        {
            get { return metabflag; }
            set { SetProperty(ref metabflag, value); }
        }

        public bool QueuesTabFlag
        {
            get { return queuestabflag; }
            set { SetProperty(ref queuestabflag, value); }
        }

        public void Init()
        {
            // Commands are created here rather than in field initialisers, so they must be
            // assigned before the Execute call at the end of Init.
            ContactsTabCommand = new Command(() =>
            {
                ContactsTabFlag = true;
                // The chained assignment sets MeTabFlag to false first, then passes that false on
                // to QueuesTabFlag.
                QueuesTabFlag = MeTabFlag = false;
            });
             
            MeTabCommand = new Command(() =>
            {
                MeTabFlag = true;
                ContactsTabFlag = QueuesTabFlag = false;
            });

            QueuesTabCommand = new Command(() =>
            {
                QueuesTabFlag = true;
                ContactsTabFlag = MeTabFlag = false;
            });

             // Running the contacts command makes contacts the initial selection.
             ContactsTabCommand.Execute(null);
        }        
    }
}
