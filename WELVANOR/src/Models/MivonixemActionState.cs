/*
 * Binds a phone to a scheduled action chosen from a picker. SelectedActionIndex is the source of
 * truth: StateScheduleType is computed from it, and setting StateScheduleType moves the index, so
 * both stay in step with the order of ActionsCollection.
 */
using WELVANOR.Base;
using System.Collections.Generic;

namespace WELVANOR.Models
{
    public class MivonixemActionState : BaseNotifier
    {

        public MivonixemActionState(Mivonixem mivonixem, StateScheduleActionPair actionpair)
        {
            Mivonixem = mivonixem;
            // A null action pair maps to Unknown, which sets the index to 0, the do-nothing entry.
            StateScheduleType = actionpair?.StateScheduleType ?? StateScheduleType.Unknown;
        }


        public Mivonixem Mivonixem { get; set; }
        private int selectedactionIndex;
        public int SelectedActionIndex
        {
            get { return selectedactionIndex; }
            set
            {
                SetProperty(ref selectedactionIndex, value);
            }
        }


        private StateScheduleType stateScheduleType;
        public StateScheduleType StateScheduleType
        {
            get
            {
                // The getter ignores the backing field; e.g. index 2 yields Pause, and any index
                // outside 1 to 4 yields Unknown.
                switch (SelectedActionIndex)
                {
                    case 1:
                        return StateScheduleType.DND;
                    case 2:
                        return StateScheduleType.Pause;
                    case 3:
                        return StateScheduleType.RemoveDND;
                    case 4:
                        return StateScheduleType.RemovePause;
                    default:
                        return StateScheduleType.Unknown;
                }
            }
            set
            {
                // The field is stored first, so its change notification fires before the index
                // update.
                SetProperty(ref stateScheduleType, value);
                switch (stateScheduleType)
                {
                    default:
                        break;
                    case StateScheduleType.Unknown:
                        SelectedActionIndex = 0;
                        break;
                    case StateScheduleType.DND:
                        SelectedActionIndex = 1;
                        break;
                    case StateScheduleType.Pause:
                        SelectedActionIndex = 2;
                        break;
                    case StateScheduleType.RemoveDND:
                        SelectedActionIndex = 3;
                        break;
                    case StateScheduleType.RemovePause:
                        SelectedActionIndex = 4;
                        break;
                    // CallForward and DualCall are stored in the field but leave the index
                    // unchanged, so the getter still reports the action of the current index.
                    case StateScheduleType.CallForward:
                    case StateScheduleType.DualCall:
                        break;
                }
            }
        }

        /// <summary>
        /// A new list is built on each read, and its positions 0 to 4 must match the index mapping
        /// above.
        /// </summary>
        public List<string> ActionsCollection
        {
            get
            {
                return new List<string>()
                {
                    WELVANOR.Resx.AppResources.DoNothing,
                    WELVANOR.Resx.AppResources.DND,
                    WELVANOR.Resx.AppResources.Pause,
                    WELVANOR.Resx.AppResources.RemoveDND,
                    WELVANOR.Resx.AppResources.RemovePause,
                };
            }
        }


    }

}
