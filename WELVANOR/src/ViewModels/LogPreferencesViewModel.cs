/*
 * Exposes log switches that read and write Settings flags directly, with no local state. Each
 * per-tag setter stores its flag and then calls LogHelper.RefreshEnabledLog for that one tag. The
 * App Center switch calls AppCenterHelper.RefreshLog instead. None of the setters raise
 * property-change notifications, so a view only sees values it set itself.
 */
using System.Windows.Input;
using WELVANOR.Helpers;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
    public class LogPreferencesViewModel : BaseViewModel
    {
        public LogPreferencesViewModel()
        {
            // LiveMonitorCommand is wired to ShowLiveMonitor.
            LiveMonitorCommand = new Command(ShowLiveMonitor);
        }

        /// <summary>
        /// The master switch only stores the flag; no refresh call follows it.
        /// </summary>
        public bool IsLogEnabled 
        {
            get => Settings.IsLogEnabled;
            set => Settings.IsLogEnabled = value; 
        }
        public bool IsRESTApiLogEnabled
        {
            get => Settings.IsRESTApiLogEnabled;
            set
            {
                Settings.IsRESTApiLogEnabled = value;
                // The refresh runs after the flag is stored, so it sees the new value in Settings.
                // Only the RESTApi tag is refreshed.
                LogHelper.RefreshEnabledLog(LogTagType.RESTApi);
            }
        }
        public bool IsAsterisksConnectionLogEnabled
        {
            get => Settings.IsAsterisksConnectionLogEnabled;
            set
            {
                Settings.IsAsterisksConnectionLogEnabled = value;
                // Refreshes only the AsterisksConnection tag.
                LogHelper.RefreshEnabledLog(LogTagType.AsterisksConnection);
            }
        }
        public bool IsAsterisksEventLogEnabled
        {
            get => Settings.IsAsterisksEventLogEnabled;
            set
            {
                Settings.IsAsterisksEventLogEnabled = value;
                // Refreshes only the AsterisksEvent tag.
                LogHelper.RefreshEnabledLog(LogTagType.AsterisksEvent);
            }
        }
        public bool IsCommunicatorConnectionLogEnabled
        {
            get => Settings.IsCommunicatorConnectionLogEnabled;
            set
            {
                Settings.IsCommunicatorConnectionLogEnabled = value;
                // Refreshes only the CommunicatorConnection tag.
                LogHelper.RefreshEnabledLog(LogTagType.CommunicatorConnection);
            }
        }
        public bool IsCommunicatorEventLogEnabled
        {
            get => Settings.IsCommunicatorEventLogEnabled;
            set
            {
                Settings.IsCommunicatorEventLogEnabled = value;
                // Refreshes only the CommunicatorEvent tag.
                LogHelper.RefreshEnabledLog(LogTagType.CommunicatorEvent);
            }
        }
        public bool IsPhonesActivityLogEnabled
        {
            get => Settings.IsPhonesActivityLogEnabled;
            set
            {
                Settings.IsPhonesActivityLogEnabled = value;
                // Refreshes only the PhonesActivity tag.
                LogHelper.RefreshEnabledLog(LogTagType.PhonesActivity);
            }
        }
        public bool IsTransfercallLogEnabled
        {
            get => Settings.IsTransfercallLogEnabled;
            set
            {
                Settings.IsTransfercallLogEnabled = value;
                // Refreshes only the Transfercall tag.
                LogHelper.RefreshEnabledLog(LogTagType.Transfercall);
            }
        }
        public bool IsAppCenterLogEnabled
        {
            get => Settings.IsAppCenterLogEnabled;
            set
            {
                Settings.IsAppCenterLogEnabled = value;
                // App Center logging has its own refresh rather than a log tag.
                AppCenterHelper.RefreshLog();
            }
        }
        public ICommand LiveMonitorCommand { get; set; }
        async void ShowLiveMonitor()
        {
        }
    }
}
