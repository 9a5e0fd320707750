/*
 * Shows the members of the queue selected in QueuesViewModel and keeps that list sorted as members
 * change: by Priority for linear-strategy queues, otherwise by MobileOrExtension. The list is
 * filled at once if Asterisk data is already loaded, or later when AppInitializer broadcasts
 * AsteriskInitialized. Register attaches the MessagingCenter and ListChanged handlers, and
 * Unregister detaches them; until then the queue's collection keeps a reference to this view
 * model. EditCommand toggles Queue.IsEditable, and while it is on, tapping a member does not open
 * its contact details.
 */
using WELVANOR.Helpers;
using WELVANOR.Models;
using WELVANOR.Services;
using System;
using System.Collections;
using Queue = WELVANOR.Models.Queue;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
    public class QueueDetailViewModel : BaseViewModel
    {
        public QueueDetailViewModel() : base()
        {
            Queue = RA.L.QueuesViewModel.CurrentSelectedItem;

            // If data isn't loaded yet, ItemsSource stays null until the AsteriskInitialized
            // message runs Init.
            if (RA.L.AsteriskEventsHandler.IsDataLoadCompleted)
                Init();

            Register();
            InitCommands();

            Queue.IsEditable = false;
            EditIconColor = RA.C.IconColor;

            // Registers this instance as the queues view model's current view model.
            RA.L.QueuesViewModel.CurrentViewModel = this;
        }

        public Queue Queue { get; set; }

        private IEnumerable itemssource;
        public IEnumerable ItemsSource
        {
            get { return itemssource; }
            set
            {
                SetProperty(ref itemssource, value);
            }
        }

        public ICommand ItemSelectedCommand { get; set; }
        public ICommand AddMeCommand { get; set; }
        public ICommand AddOthersCommand { get; set; }
        public ICommand EditCommand { get; set; }

        private Color editiconcolor;
        public Color EditIconColor
        {
            get { return editiconcolor; }
            set { SetProperty(ref editiconcolor, value); }
        }

        private void Init()
        {
            ReFillMemebers(Queue.MemberCollection);
            IsBusy = false;
        }

        private async void MemberObservableList_ListChanged(ObservableList<QueueMember> sender, ObservableListChangedEventArgs<QueueMember> e)
        {
            // The refresh runs 50 ms after the change and reads the list as it is at that moment.
            await Task.Delay(50);
            ReFillMemebers(sender);
        }

        private void ReFillMemebers(ObservableList<QueueMember> memebers)
        {
            // OrderBy is deferred, so the sort is applied each time the view enumerates
            // ItemsSource. For example, priorities 3, 1, 2 are shown as 1, 2, 3.
            if (Queue.IsLinearStrategy)
                ItemsSource = memebers.OrderBy(x => x.Priority);
            else
                ItemsSource = memebers.OrderBy(x => x.MobileOrExtension);
        }

        public void Register()
        {
            MessagingCenter.Subscribe<Services.AppInitializer>(this, MessagingCenterHelper.AsteriskInitializing, (sen) =>
            {
                IsBusy = true;
            });

            MessagingCenter.Subscribe<Services.AppInitializer>(this, MessagingCenterHelper.AsteriskInitialized, (sen) =>
            {
                Init();
            });

            Queue.MemberCollection.ListChanged += MemberObservableList_ListChanged;
        }

        public void Unregister()
        {
            MessagingCenter.Unsubscribe<Services.AppInitializer>(this, MessagingCenterHelper.AsteriskInitializing);
            MessagingCenter.Unsubscribe<Services.AppInitializer>(this, MessagingCenterHelper.AsteriskInitialized);

            Queue.MemberCollection.ListChanged -= MemberObservableList_ListChanged;
        }

        private void InitCommands()
        {
            ItemSelectedCommand = new Command<QueueMember>(async (QueueMember member) =>
            {
                if (Queue.IsEditable)
                    return;

                if (member == null)
                    return;

                // Only a member linked to a Mivonixem that has a parent contact opens a detail
                // page; any other member ignores the tap.
                if (member.Mivonixem != null)
                    if (member.Mivonixem.Parent != null)
                        await PushAsync(new Views.ContactDetailPage(member.Mivonixem.Parent));
            });

            AddMeCommand = new Command(async () =>
            {
                // Both add commands do nothing until Asterisk data has finished loading.
                if (!RA.L.AsteriskEventsHandler.IsDataLoadCompleted)
                    return;

                await PushModalAsync(new Views.QueueAddMePage());
            });

            AddOthersCommand = new Command(async () =>
            {
                if (!RA.L.AsteriskEventsHandler.IsDataLoadCompleted)
                    return;

                await PushModalAsync(new Views.QueueAddNewMemberPage());
            });

            EditCommand = new Command(() =>
            {
                // Both branches reassign ItemsSource, so the list is rebuilt after the edit state
                // changes. The icon turns soft red while editing is on.
                if (Queue.IsEditable)
                {
                    EditIconColor = RA.C.IconColor;
                    Queue.IsEditable = false;
                    ReFillMemebers(Queue.MemberCollection);
                }
                else
                {
                    EditIconColor = RA.C.SoftRedColor;
                    Queue.IsEditable = true;
                    ReFillMemebers(Queue.MemberCollection);
                }
            });
        }
    }
}
