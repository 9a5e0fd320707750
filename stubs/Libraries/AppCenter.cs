// Stand-in for the Microsoft.AppCenter packages (an analytics and crash service, not served here):
// each call is written to the log instead of being sent.
using System;
using System.Collections.Generic;
using System.Linq;
using Plugin.Logger;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static bool IsEnabled { get; set; } = true;

        /// <summary>
        /// The appSecret is ignored, and Start only logs the service names instead of starting
        /// them.
        /// </summary>
        public static void Start(string appSecret, params Type[] services)
        {
            CrossLogger.Current.Info("AppCenter", $"Start {string.Join(", ", services.Select(s => s.Name))}");
        }

        internal static void Write(string what, IDictionary<string, string> properties)
        {
            if (IsEnabled)
                CrossLogger.Current.Info("AppCenter", what + (properties == null ? "" : " " + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"))));
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null) => AppCenter.Write("Event " + name, properties);
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null) => AppCenter.Write("Error " + exception?.Message, properties);
    }
}
