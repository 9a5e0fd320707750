/*
 * Binds appearance switches to Settings. The search-option switch also updates the contacts view
 * model's arrow visibility, and the toast-period switch maps a boolean onto the stored integer
 * period.
 */
using WELVANOR.Helpers;
using WELVANOR.Views;

namespace WELVANOR.ViewModels
{
    public class AppearanceViewModel
    {
        #region -- Initialize --
        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public AppearanceViewModel()
        {
        }
        #endregion -- Initialize --

        #region -- Public properties --
        public bool IsSearchOptionVisible
        {
            get => Settings.IsSearchOptionVisible;
            // The arrow flag on the contacts view model is set first, then the same value is
            // stored in Settings.
            set => Settings.IsSearchOptionVisible = RA.L.ContactsViewModel.IsSearchOptionArrowVisible = value;
        }

        public bool AutoHideSideDrawer
        {
            get => Settings.AutoHideSideDrawer;
            set => Settings.AutoHideSideDrawer = value;
        }

        public bool ShowWaitingInqueueList
        {
            get => Settings.ShowWaitingInQueue;
            set => Settings.ShowWaitingInQueue = value;
        }

        public bool ShowToastMessage
        {
            get => Settings.ShowToastMessage;
            set => Settings.ShowToastMessage = value;
        }

        public bool ShowToastMessageForLongPeriod
        {
            // True only when the stored period equals LongPeriod; any other stored integer reads
            // as false.
            get => Settings.ToastMessageAppearPeriod == (int)ToastPeriod.LongPeriod;
            set => Settings.ToastMessageAppearPeriod = (int)(value ? ToastPeriod.LongPeriod : ToastPeriod.ShortPeriod);
        }
        #endregion -- Public properties --
    }
}
