/*
 * Lets a user add another agent to the selected queue, either by picking a known Mivonixem or by
 * typing a numeric external number. The constructor lists the contacts' cleaned Mivonixems sorted
 * by AvailableName, leaving out any already in the queue and any with neither an extension nor a
 * number. SearchTextChangedCommand narrows that list and enables the add button only for numeric
 * text. Both a list selection and the add button end in TryAdd, which asks the user to confirm and
 * posts the new member through QueueMemberActionREST.
 */
using WELVANOR.Helpers;
using WELVANOR.Models;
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
    public class QueueAddNewMemberViewModel : BaseViewModel
    {
        public List<Mivonixem> MivonixemCollection = new List<Mivonixem>();

        public QueueAddNewMemberViewModel() : base()
        {
            Queue = RA.L.QueuesViewModel.CurrentSelectedItem;
            Title = Resx.AppResources.AddNewAgent + ": " + Queue.Title;

            foreach (Mivonixem item in RA.L.ContactsViewModel.Contacts.Mivonixems.CleanedMivonixems.OrderBy(x => x.AvailableName).ToList())
            {
                // Membership is checked by Mivonixem reference, so an equal but different instance
                // is not treated as a member.
                if (Queue.MemberCollection.FirstOrDefault(x => x.Mivonixem == item) == null)
                {
                    if (!string.IsNullOrEmpty(item.Extension) || !string.IsNullOrEmpty(item.Number))
                        MivonixemCollection.Add(item);
                }
            }
            ItemsSource = MivonixemCollection;
            InitCommands();
        }

        public Queue Queue { get; set; }
        public ICommand ItemSelectedCommand { get; set; }
        public ICommand SearchTextChangedCommand { get; set; }
        public ICommand AddButtonCommand { get; set; }

        public string AddedNumber { get; set; }

        private IEnumerable itemssource;
        public IEnumerable ItemsSource
        {
            get { return itemssource; }
            set
            {
                SetProperty(ref itemssource, value);
            }
        }

        private int priority;
        public int Priority
        {
            get { return priority; }
            set
            {
                // The stored value is whatever Queue.RegulatePriority returns for the input, so
                // the bound value can differ from what was entered.
                SetProperty(ref priority, Queue.RegulatePriority(value));
            }
        }

        private bool isaddbuttonenabled;
        public bool IsAddButtonEnabled
        {
            get { return isaddbuttonenabled; }
            set
            {
                SetProperty(ref isaddbuttonenabled, value);
            }
        }

        private Color addbuttonbackgroundcolor;
        public Color AddButtonBackgroundColor
        {
            get { return addbuttonbackgroundcolor; }
            set
            {
                SetProperty(ref addbuttonbackgroundcolor, value);
            }
        }

        private void InitCommands()
        {
            ItemSelectedCommand = new Command(async (object sender) =>
            {
                // The command parameter is the ListView itself. The selected row is read from it
                // and cleared once TryAdd finishes, so the same row can be tapped again.
                ListView listview = sender as ListView;
                await TryAdd((Mivonixem)listview.SelectedItem);
                listview.SelectedItem = null;
            });

            SearchTextChangedCommand = new Command<Xamarin.Forms.TextChangedEventArgs>((Xamarin.Forms.TextChangedEventArgs e) =>
            {
                // AddedNumber keeps the latest raw text for AddButtonCommand, even when that text
                // is not numeric.
                string txt = AddedNumber = e.NewTextValue;

                if (NumberHelper.IsNumeric(txt))
                    EnableAddButton();
                else
                    DisableAddButton();

                // Empty or whitespace text restores the full list. Otherwise the filter matches
                // name or number case-insensitively, so "ann" matches "Anna", and the lazy
                // sequence is evaluated again each time the view enumerates it.
                if (string.IsNullOrWhiteSpace(txt))
                {
                    ItemsSource = MivonixemCollection;
                }
                else
                {
                    ItemsSource = MivonixemCollection.Where(x => x.AvailableName.ToUpper().Contains(txt.ToUpper())
                                                                 || x.MobileOrExtension.ToUpper().Contains(txt.ToUpper()));
                }
            });

            AddButtonCommand = new Command(() =>
            {
                // The typed text becomes a one-off Mivonixem labelled as an external number with
                // an unknown phone type.
                Mivonixem mivonixem = new Mivonixem(AddedNumber, Resx.AppResources.ExternalNumber, PhoneType.Unknown);
                TryAdd(mivonixem);
            });
        }

        public async Task TryAdd(Mivonixem item)
        {
            // A null item returns without prompting.
            if (item == null)
                return;

            // The confirmation shows the name, the number, the current Priority and the queue
            // title, and the request is sent only if the user answers Yes.
            string msg = $"{Resx.AppResources.DoYouWantAddAgent}: \n{item.AvailableName} - {item.MobileOrExtension}\n{Resx.AppResources.Priority}: {Priority}\n{Resx.AppResources.To} {Queue.Title} {Resx.AppResources.queue_}?";
            if (await DisplayAlert(Resx.AppResources.Adding + " !", msg, Resx.AppResources.Yes, Resx.AppResources.No))
            {
                QueueMemberActionREST memberAction = new QueueMemberActionREST(new QueueMember()
                {
                    Parent = Queue,
                    MobileOrExtension = item.MobileOrExtension,
                    Priority = Priority,
                    Mivonixem = item
                });

                Services.DataResponseResult res = await memberAction.Add();
                // On success the modal closes and the server message is shown as a toast. On
                // failure the message appears in an alert and the page stays open.
                if (res.IsSuccessDataRetrieved)
                {
                    await PopModalAsync();
                    RA.T.Show(res.ExtraMessage);
                }
                else
                {
                    await DisplayAlert(Resx.AppResources.Error + " !", res.ExtraMessage, Resx.AppResources.Ok);
                }
            }
        }

        private void EnableAddButton()
        {
            IsAddButtonEnabled = true;
            AddButtonBackgroundColor = RA.C.CallButtonColor;
        }

        private void DisableAddButton()
        {
            IsAddButtonEnabled = false;
            AddButtonBackgroundColor = RA.C.InactivatedButtonColor;
        }
    }
}
