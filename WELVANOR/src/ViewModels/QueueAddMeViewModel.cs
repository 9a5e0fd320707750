/*
 * Lets the logged-in contact choose which of their own Mivonixems belong to the currently selected
 * queue and at what priority. Init builds one editable row per Mivonixem and pre-toggles the rows
 * whose Mivonixem is already a member. TrySave then compares each row with the queue's current
 * MemberCollection and issues an add, update or delete through QueueMemberActionREST. It closes
 * the modal on success or shows the collected messages on failure.
 */
using WELVANOR.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
    public class QueueAddMeViewModel : BaseViewModel
    {
        public QueueAddMeViewModel() : base()
        {
            // CurrentSelectedItem must already be set, because its Title is read straight away.
            Queue = RA.L.QueuesViewModel.CurrentSelectedItem;
            Title = Resx.AppResources.AddToQueue + ": " + Queue.Title;
            IsBusy = true;

            TrySaveCommand = new Command(TrySave);

            QueueMemberCollection = new List<QueueMember>();

            Init();
        }

        public Queue Queue { get; set; }
        public List<QueueMember> QueueMemberCollection { get; set; }

        public ICommand TrySaveCommand { get; set; }

        private void Init()
        {
            // One command is shared by every row, and whenever any row invokes it the busy flag
            // set in the constructor is cleared.
            var changedCallback = new Command(() => IsBusy = false);

            foreach (Mivonixem mivonixem in RA.L.LoggedInContact.Mivonixems)
            {
                QueueMember newmember = new QueueMember()
                {
                    Parent = Queue,
                    Mivonixem = mivonixem,
                    MobileOrExtension = mivonixem.MobileOrExtension,
                    ValueChangedCommand = changedCallback,
                };

                // Existing membership is matched by Mivonixem reference, so a match needs the same
                // instance.
                QueueMember oldMember = Queue.MemberCollection.FirstOrDefault(x => x.Mivonixem == mivonixem);
                if (oldMember == null)
                {
                    // A Mivonixem not yet in the queue starts untoggled with priority 0.
                    newmember.Priority = 0;
                    newmember.IsToggled = false;
                }
                else
                {
                    int newPriority = oldMember.Priority;
                    if (Queue.IsLinearStrategy)
                        newPriority = Queue.MemberCollection.FindIndex(x => x == oldMember) + 1;

                    newmember.IsToggled = true;
                    newmember.Priority = newPriority;
                }

                QueueMemberCollection.Add(newmember);
            }
        }

        public async void TrySave()
        {
            IsBusy = true;

            // Stays null when no row needed a REST call. Otherwise it holds the outcome of the
            // most recent call, while msg gathers every call's ExtraMessage.
            bool? success = null;
            string msg = "";

            foreach (QueueMember queueMemberRow in QueueMemberCollection)
            {
                QueueMember member = Queue.MemberCollection.FirstOrDefault(x => x.Mivonixem == queueMemberRow.Mivonixem);

                // Each row falls into one of four cases. Not a member and toggled adds it. A
                // member and toggled updates it only if the priority changed. A member and
                // untoggled deletes it. Not a member and untoggled does nothing.
                if (member == null)
                {
                    if (queueMemberRow.IsToggled)
                    {
                        QueueMemberActionREST memberAction = new QueueMemberActionREST(new QueueMember()
                        {
                            Parent = Queue,
                            Mivonixem = queueMemberRow.Mivonixem,
                            MobileOrExtension = queueMemberRow.MobileOrExtension,
                            Priority = queueMemberRow.Priority
                        });

                        Services.DataResponseResult res = await memberAction.Add();
                        success = res.IsSuccessDataRetrieved;
                        msg += res.ExtraMessage;
                    }
                }
                else
                {
                    if (queueMemberRow.IsToggled)
                    {
                        // Compared with the value the row was shown with (the position for
                        // linear queues, see Init).
                        int shownPriority = Queue.IsLinearStrategy ? Queue.MemberCollection.FindIndex(x => x == member) + 1 : member.Priority;
                        if (shownPriority != queueMemberRow.Priority)
                        {
                            // The existing member object is changed in place before the update is
                            // sent.
                            member.Priority = queueMemberRow.Priority;

                            QueueMemberActionREST memberAction = new QueueMemberActionREST(member);
                            Services.DataResponseResult res = await memberAction.Update();
                            success = res.IsSuccessDataRetrieved;
                            msg += res.ExtraMessage;
                        }
                    }
                    else if (!queueMemberRow.IsToggled)
                    {
                        QueueMemberActionREST memberAction = new QueueMemberActionREST(member);
                        Services.DataResponseResult res = await memberAction.Delete();
                        success = res.IsSuccessDataRetrieved;
                        msg += res.ExtraMessage;
                    }
                }
            }

            // True closes the modal and shows the combined messages as a toast, and false keeps
            // the page open behind an error alert. Null means nothing was sent, so only the busy
            // flag is cleared.
            if (success == true)
            {
                await new BaseViewModel().PopModalAsync();
                RA.T.Show(msg);
            }
            else if (success != null)
            {
                if (success == false)
                    await DisplayAlert(Resx.AppResources.Error + " !", msg, Resx.AppResources.Ok);
            }

            IsBusy = false;
        }
    }
}
