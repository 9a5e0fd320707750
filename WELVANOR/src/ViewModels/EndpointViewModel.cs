/*
 * Lets a settings screen edit the connection host, the secure flag and three service URLs held by
 * Endpoint.Instance. Changing Host or IsSecure recomputes the URLs. A host equal to
 * Endpoint.DefaultHost gets the default derivation and any other host gets the custom one, while a
 * URL whose manual flag is set keeps its typed value. BackCommand commits the result: it stores
 * the host in Settings, points RA.Uri.REST_API_SERVER at the REST URL, resets the WebSocket
 * connection and saves each manual URL.
 */
using System;
using System.Windows.Input;
using WELVANOR.Helpers;
using WELVANOR.Models;
using WELVANOR.Services;
using WELVANOR.ViewModels;
using WELVANOR.Views;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
	/// <summary>
	/// Endpoint view model.
	/// </summary>
	public class EndpointViewModel : BaseViewModel
	{
		public Endpoint endpoint;

		public EndpointViewModel()
		{
			endpoint = Endpoint.Instance;

			ResetDefaultCommand = new Command(() =>
			{
				// IsSecure is set before Host, so its recompute runs against the old host. The
				// Host setter then sees DefaultHost and replaces the non-manual URLs with the
				// default derivation.
				IsSecure = true;
				Host = Endpoint.DefaultHost;
				ResetDefaultUrls();
			});
			ResetWin12HostCommand = new Command(() =>
			{
				Host = Endpoint.Win12Host;
				// Forces the custom derivation even if Win12Host equalled DefaultHost, where the
				// Host setter alone would pick the default one.
				ResetCustomUrls();
			});
			ResetWin16HostCommand = new Command(() =>
			{
				Host = Endpoint.Win16Host;
				ResetCustomUrls();
			});

			BackCommand = new Command(() =>
			{
				// Settings and the REST server address are written before the WebSocket reset is
				// triggered. Manual URLs are saved afterwards, and only those whose flag is on.
				Settings.DefaultHostConnection = endpoint.Host;
				RA.Uri.REST_API_SERVER = endpoint.RESTApiUrl;
				RA.Commands.ResetWebSocketConnectionCommand.Execute(this);

				if (IsRESTApiManualUrl)
				{
					Settings.RestapiManualUrl = endpoint.RESTApiUrl;
				}
				if (IsAsteriskManualUrl)
				{
					Settings.AsterisksManualUrl = endpoint.WsAsteriskUrl;
				}
				if (IsCommunicatorManualUrl)
				{
					Settings.CommunicatorManualUrl = endpoint.WsCommunicatorUrl;
				}
			});
		}

		#region ICommands

		public ICommand ResetDefaultCommand { get; set; }
		public ICommand BackCommand { get; set; }

		public ICommand ResetWin12HostCommand { get; set; }
		public ICommand ResetWin16HostCommand { get; set; }

		#endregion

		#region Public properties

		public string Host
		{
			get => endpoint.Host;
			set
			{
				endpoint.Host = value;
				ResetUrls();
				RaisePropertyChanged(nameof(Host));
			}
		}

		public bool IsSecure
		{
			// The secure flag lives in Settings rather than in Endpoint; toggling it recomputes
			// every non-manual URL for the current host.
			get => Settings.IsSecureConnection;
			set
			{
				Settings.IsSecureConnection = value;
				ResetUrls();
				RaisePropertyChanged(nameof(IsSecure));
			}
		}

		public bool ShouldBypassSSL
		{
			get => Settings.BypassSSL;
			set 
			{
				Settings.BypassSSL = value;
				RaisePropertyChanged(nameof(ShouldBypassSSL));
			}
		}

		/// <summary>
		/// These flags write straight to Settings without change notifications. A URL with its flag
		/// set is skipped by both reset helpers and persisted by BackCommand.
		/// </summary>
		public bool IsRESTApiManualUrl
		{
			get => Settings.IsRestapiManualUrl;
			set => Settings.IsRestapiManualUrl = value;
		}
		public bool IsAsteriskManualUrl
		{
			get => Settings.IsAsterisksManualUrl;
			set => Settings.IsAsterisksManualUrl = value;
		}
		public bool IsCommunicatorManualUrl
		{
			get => Settings.IsCommunicatorManualUrl;
			set => Settings.IsCommunicatorManualUrl = value;
		}

		public string RESTApiUrl
		{
			get => endpoint.RESTApiUrl;
			set
			{
				endpoint.RESTApiUrl = value;
				RaisePropertyChanged(nameof(RESTApiUrl));
			}
		}
		public string WsAsteriskUrl
		{
			get => endpoint.WsAsteriskUrl;
			set
			{
				endpoint.WsAsteriskUrl = value;
				RaisePropertyChanged(nameof(WsAsteriskUrl));
			}
		}
		public string WsCommunicatorUrl
		{
			get => endpoint.WsCommunicatorUrl;
			set
			{
				endpoint.WsCommunicatorUrl = value;
				RaisePropertyChanged(nameof(WsCommunicatorUrl));
			}
		}

		#endregion

		#region Private helpers methods

		/// <summary>
		/// Uses exact, case-sensitive string equality, so a host that differs from DefaultHost only
		/// in case gets the custom URLs.
		/// </summary>
		private void ResetUrls()
		{
			if (endpoint.Host == Endpoint.DefaultHost)
			{
				ResetDefaultUrls();
			}
			else
			{
				ResetCustomUrls();
			}
		}

		/// <summary>
		/// Assigns through the public properties so the view is notified of each new URL.
		/// </summary>
		private void ResetDefaultUrls()
		{
			if (!IsRESTApiManualUrl)
			{
				RESTApiUrl = endpoint.RetrieveDefaultRESTApiUrl();
			}
			if (!IsAsteriskManualUrl)
			{
				WsAsteriskUrl = endpoint.RetrieveDefaultWsAsteriskUrl();
			}
			if (!IsCommunicatorManualUrl)
			{
				WsCommunicatorUrl = endpoint.RetrieveDefaultWsCommunicatorUrl();
			}
		}

		private void ResetCustomUrls()
		{
			if (!IsRESTApiManualUrl)
			{
				RESTApiUrl = endpoint.RetrieveCustomRESTApiUrl();
			}
			if (!IsAsteriskManualUrl)
			{
				WsAsteriskUrl = endpoint.RetrieveCustomWsAsteriskUrl();
			}
			if (!IsCommunicatorManualUrl)
			{
				WsCommunicatorUrl = endpoint.RetrieveCustomWsCommunicatorUrl();
			}
		}

		#endregion

	}
}
