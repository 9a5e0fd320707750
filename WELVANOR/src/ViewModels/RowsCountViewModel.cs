/*
 * Edits four numeric limits stored in Settings and clamps each one before saving. The three
 * call-history row counts are kept within 20..150 and the default calendar hours for today within
 * 3..8. Getters read Settings directly. Setters store the clamped value and always raise a change
 * notification.
 */
using WELVANOR.Helpers;

namespace WELVANOR.ViewModels
{
    public class RowsCountViewModel : BaseViewModel
    {
        public int MineCallHistoryRowsCount
        {
            get
            {
                return Settings.MineCallHistoryRowsCount;
            }
            set
            {
                Settings.MineCallHistoryRowsCount = RegulateCallHistoryValues(value);
                // Raised even when nothing changed, so a binding reads back the clamped value:
                // typing 300 shows 150.
                RaisePropertyChanged(nameof(MineCallHistoryRowsCount));
            }
        }
        public int OthersExtensionCallHistoryRowsCount
        {
            get
            {
                return Settings.OthersExtensionCallHistoryRowsCount;
            }
            set
            {
                Settings.OthersExtensionCallHistoryRowsCount = RegulateCallHistoryValues(value);
                // Same clamp and notification as MineCallHistoryRowsCount.
                RaisePropertyChanged(nameof(OthersExtensionCallHistoryRowsCount));
            }
        }
        public int QueueCallHistoryRowsCount
        {
            get
            {
                return Settings.QueueCallHistoryRowsCount;
            }
            set
            {
                Settings.QueueCallHistoryRowsCount = RegulateCallHistoryValues(value);
                // Same clamp and notification as MineCallHistoryRowsCount.
                RaisePropertyChanged(nameof(QueueCallHistoryRowsCount));
            }
        }
        public int TodayCalendarDefault
        {
            get
            {
                return Settings.TodayCalendarDefaultHours;
            }
            set
            {
                // Clamped to 3..8 before storing.
                Settings.TodayCalendarDefaultHours = RegulateTodayCalendarHours(value);
                RaisePropertyChanged(nameof(TodayCalendarDefault));
            }
        }

        /// <summary>
        /// Clamps to 20..150: 5 gives 20, 200 gives 150, 80 stays 80.
        /// </summary>
        int RegulateCallHistoryValues(int val)
        {
            if (val < 20)
                return 20;
            else if (val > 150)
                return 150;
            else return val;
        }
        /// <summary>
        /// Clamps to 3..8: 1 gives 3, 12 gives 8, 5 stays 5.
        /// </summary>
        int RegulateTodayCalendarHours(int val)
        {
            if (val < 3)
                return 3;
            else if (val > 8)
                return 8;
            else return val;
        }
    }
}
