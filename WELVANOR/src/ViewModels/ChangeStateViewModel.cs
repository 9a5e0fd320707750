/*
 * Lists the employee states a user can pick and opens the details page for the one that is tapped.
 * The constructor fills Collection from EmployeeStateCollection and subscribes to the
 * CommunicatorNewEventReceived message, so the IsSelected flags follow the logged-in contact's
 * current state; BackCommand removes that subscription. EmployeeStateCollection filters the
 * EmployeeState enum, and EmployeeStateItem pairs one value with a selection flag and display text
 * from EmployeeStateTextConverter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using WELVANOR.Helpers;
using WELVANOR.Models;
using WELVANOR.Services;
using WELVANOR.Views;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
    public class ChangeStateViewModel: BaseViewModel
    {
        /// <summary>
        /// This instance stays subscribed until BackCommand runs.
        /// </summary>
        public ChangeStateViewModel()
        {
            // All selection flags start false; they change only when the message triggers
            // RefreshEmployeeStateSelection.
            Collection = new ObservableCollection<EmployeeStateItem>(EmployeeStateCollection.GetEmployeeStates());

            MessagingCenter.Subscribe<AppInitializer>(this,MessagingCenterHelper.CommunicatorNewEventReceived ,(sen)=>{
                RefreshEmployeeStateSelection();
            });

            BackCommand = new Command(()=> {
                MessagingCenter.Unsubscribe<AppInitializer>(this,MessagingCenterHelper.CommunicatorNewEventReceived);
            });

            ItemSelectedCommand = new Command<EmployeeStateItem>(async (EmployeeStateItem empState) =>
            {
                if (empState == null)
                    return;
                // Opens the details page with the tapped state and no existing schedule row. A
                // null item is ignored.
                await PushModalAsync(new ChangeStateDetailsPage(empState.EmployeeState, null));

            });
        }
        public Contact Contact
        {
            get => RA.L.LoggedInContact;
        }

        public ObservableCollection<EmployeeStateItem> Collection { get; set; }
        
        public ICommand BackCommand { get; set; }
        public ICommand ItemSelectedCommand { get; set; }

        /// <summary>
        /// Selects the item whose state equals the contact's EmployeeState and clears all the
        /// others. When nothing matches, for example when the contact's state is one of the
        /// excluded values, every item ends up unselected.
        /// </summary>
        public void RefreshEmployeeStateSelection()
        {
            foreach (var item in Collection)
            {
                if (item.EmployeeState == Contact.EmployeeState)
                {
                    item.IsSelected = true;
                }
                else
                {
                    item.IsSelected = false;
                }
            }

        }
    }
    
    public class EmployeeStateCollection
    {
        
        /// <summary>
        /// Returns new items for every EmployeeState value except NotRegistered, Unknown and
        /// Specify, in the order Enum&lt;EmployeeState&gt;.GetValues gives them.
        /// </summary>
        public static List<EmployeeStateItem> GetEmployeeStates()
        {
            return Enum<EmployeeState>.GetValues().Where(s => 
                s != EmployeeState.NotRegistered && s != EmployeeState.Unknown && s != EmployeeState.Specify)
                .Select(state => new EmployeeStateItem(){EmployeeState = state}).ToList();
        }
        /// <summary>
        /// The same states with Specify added last, turned into display strings. Each call gets a
        /// fresh list, so appending here leaves other results unchanged.
        /// </summary>
        public static string[] GetEmployeeStatesAsStringsWithSpecify()
        {
            var states = GetEmployeeStates();
            states.Add(new EmployeeStateItem(){EmployeeState = EmployeeState.Specify});
            var converter = new Converters.EmployeeStateTextConverter();
            return states.Select(x => converter.Convert(x.EmployeeState, typeof(string), null, null) as string).ToArray();
        }
        
        public static string[] GetEmployeeStatesAsStrings()
        {
            var states = GetEmployeeStates();
            var converter = new Converters.EmployeeStateTextConverter();
            return states.Select(x => converter.Convert(x.EmployeeState, typeof(string), null, null) as string).ToArray();
        }
    }
    
    public class EmployeeStateItem : Base.BaseNotifier
    {
        public EmployeeState EmployeeState { get; set; }
        bool isselected;
        public bool IsSelected
        {
            get { return isselected; }
            set { SetProperty(ref isselected, value); }
        }

        public override string ToString()
        {
            var converter = new Converters.EmployeeStateTextConverter();
            return (string) converter.Convert(EmployeeState, typeof(string), null, null);
        }
    }
}
