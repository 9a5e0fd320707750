using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace WELVANOR.Helpers
{
    /// <summary>
    /// Starts the analytics and crash reporting with the partner's secret; reporting follows the
    /// App Center log setting.
    /// </summary>
    public class AppCenterHelper
    {
        public void Start()
        {
            AppCenter.Start(RA.CP.AppCenterAppSecret, typeof(Analytics), typeof(Crashes));
            RefreshLog();
        }

        public static void RefreshLog()
        {
            AppCenter.IsEnabled = Settings.IsAppCenterLogEnabled;
        }
    }
}
