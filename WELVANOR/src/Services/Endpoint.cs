/*
 * Builds the REST base URL and two websocket base URLs from stored settings when the shared
 * instance is first created. The constructor compares the configured host with DefaultHost to pick
 * one of two path layouts. Any of the three URLs can be replaced by its own manual setting, and
 * secure mode only adds an s to the scheme.
 */
using WELVANOR.Helpers;
using System.Net.Http;

namespace WELVANOR.Services
{
    public class Endpoint
    {
        private static Endpoint instance;
        public static Endpoint Instance
        {
            get
            {
                // The instance is created on first access and every later read returns that same
                // object, so its URLs reflect the settings as they were at that moment.
                instance = instance ?? new Endpoint();
                return instance;
            }
        }

        public static readonly string Win16Host = "win16.host.example:4443";
        public static readonly string Win12Host = "win12.host.example:4443";
        public static readonly string DefaultHost = "communicator-prod01.host.example";

        public Endpoint()
        {
            // URLs are computed only here, so changing Host later has no effect until
            // RetrieveDefaultUrls or RetrieveCustomUrls runs again.
            Host = Settings.DefaultHostConnection;
            if (Host == DefaultHost)
            {
                RetrieveDefaultUrls();
                return;
            }

            RetrieveCustomUrls();
        }

        public string Host { get; set; }

        /// <summary>
        /// Appended to each scheme: with a secure connection http becomes https and ws becomes wss;
        /// otherwise the schemes stay plain.
        /// </summary>
        public string S => Settings.IsSecureConnection
                           ? "s"
                           : string.Empty;

        public string RESTApiUrl { get; set; }
        public string WsAsteriskUrl { get; set; }
        public string WsCommunicatorUrl { get; set; }


        // DEFAULT URLs details


        public void RetrieveDefaultUrls()
        {
            // Each URL is chosen on its own, so a manual REST URL can sit beside generated
            // websocket URLs.
            RESTApiUrl = Settings.IsRestapiManualUrl ? Settings.RestapiManualUrl : RetrieveDefaultRESTApiUrl();
            WsAsteriskUrl = Settings.IsAsterisksManualUrl ? Settings.AsterisksManualUrl : RetrieveDefaultWsAsteriskUrl();
            WsCommunicatorUrl = Settings.IsCommunicatorManualUrl ? Settings.CommunicatorManualUrl : RetrieveDefaultWsCommunicatorUrl();
        }

        // CUSTOM URLs details


        public void RetrieveCustomUrls()
        {
            RESTApiUrl = Settings.IsRestapiManualUrl ? Settings.RestapiManualUrl : RetrieveCustomRESTApiUrl();
            WsAsteriskUrl = Settings.IsAsterisksManualUrl ? Settings.AsterisksManualUrl : RetrieveCustomWsAsteriskUrl();
            WsCommunicatorUrl = Settings.IsCommunicatorManualUrl ? Settings.CommunicatorManualUrl : RetrieveCustomWsCommunicatorUrl();
        }


        public string RetrieveDefaultRESTApiUrl()
            => "http" + S + "://" + Host + "/api/CommunicatorMobileService/v1/";
        public string RetrieveDefaultWsAsteriskUrl()
            => "ws" + S + "://" + Host + "/api/AsteriskMobileService/SocketCallback/v1/";
        public string RetrieveDefaultWsCommunicatorUrl()
            => "ws" + S + "://" + Host + "/api/CommunicatorMobileService/SocketCallback/v1/";


        /// <summary>
        /// The custom layout puts v1 right after api, and its two websocket URLs, unlike the
        /// default ones, end without a trailing slash.
        /// </summary>
        public string RetrieveCustomRESTApiUrl()
            => "http" + S + "://" + Host + "/api/v1/CommunicatorMobileService/rest/";
        public string RetrieveCustomWsAsteriskUrl()
            => "ws" + S + "://" + Host + "/api/v1/AsteriskMobileService/SocketCallback";
        public string RetrieveCustomWsCommunicatorUrl()
            => "ws" + S + "://" + Host + "/api/v1/CommunicatorMobileService/SocketCallback";
    }
}
