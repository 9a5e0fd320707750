/*
 * Acts as the app's shared service locator. A single instance sits in the application resources
 * under the "Locator" key. Its properties create connection managers, event handlers, session data
 * and view models on first read and then cache them. The two connection managers send incoming
 * socket messages, by function name, to the Asterisk or Communicator event handler. The logged-in
 * user is kept in Settings as JSON and read back on demand. CleanInstance runs at logout: it
 * disposes and clears the session objects, so the getters build fresh ones at the next login.
 */
using WELVANOR.Helpers;
using WELVANOR.Main;
using WELVANOR.Models;
using WELVANOR.Services;
using WELVANOR.Validations;
using WELVANOR.ViewModels;
using LightInject;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace WELVANOR.Base
{
	public class BaseObjectLocator : BaseNotifier
	{
		#region Variables
		AsteriskEventsHandler asteriseventhandler;
		CommunicatorEventsHandler communicatoreventhandler;
		ConnectionManager asteriskconnectionmanager;
		ConnectionManager communicatorconnectionmanager;
		InternetConnection internetConnection;
		LoginViewModel loginViewModel;
		User loggedinuser;
		Contact loggedincontact;
		ContactsViewModel contactsViewModel;
		MeViewModel mepageviewmodel;
		QueuesViewModel queuesviewModel;
		LocalContacts localcontacts;
		TransfercallHandler transfercallhandler;
		SideDrawerViewModel sidedrawerviewmodel;
		OutgoingCallerIDViewModel outgoingcalleridviewmodel;
		PhonesActivityViewModel phonesactivitysviewmodel;
		#endregion

		#region Instructor
		/// <summary>
		/// The resource is looked up on every access. The `as` cast gives null when the "Locator"
		/// resource is missing or has another type, so every static use here needs the locator
		/// registered in the application resources first.
		/// </summary>
		public static BaseObjectLocator Instance => Xamarin.Forms.Application.Current.Resources["Locator"] as BaseObjectLocator;

		public ICommand ContactSupportCommand { get; set; } = new Command(() => { });
		public IServiceContainer Services { get; }

		/// <summary>
		/// Services keeps whatever App.Services holds at construction and never reads it again.
		/// </summary>
		public BaseObjectLocator() => Services = App.Services;

		//Force dispose all the static instances by prompping them to null, used at logout SwitchPage, the re-spawning should occure at next login
		public static void CleanInstance()
		{
			// Works on the fields, not the properties, so nothing is created lazily just to be
			// disposed. Disposing, stopping timers and unsubscribing happen before the fields are
			// cleared, because once a field is null its object can no longer be reached from here.
			Instance.asteriskconnectionmanager?.Dispose();
			Instance.communicatorconnectionmanager?.Dispose();
			Instance.loggedincontact?.CalendarTimer?.Stop();
			Instance.contactsViewModel?.CurrentSelectedContact?.CalendarTimer?.Stop();
			Instance.queuesviewModel?.Dispose();
			Instance.contactsViewModel?.Dispose();
			Instance.transfercallhandler?.Dispose();
			Instance.internetConnection?.UnsubscribeToConnectivityChanged();

			// After this, the next read of each cleared property builds a new instance. For
			// example, reading AsteriskConnectionManager then builds a manager with the
			// Settings.CompanyID current at that moment.
			Instance.asteriseventhandler = null;
			Instance.communicatoreventhandler = null;
			Instance.asteriskconnectionmanager = null;
			Instance.communicatorconnectionmanager = null;
			Instance.loginViewModel = null;
			Instance.loggedinuser = null;
			Instance.loggedincontact = null;
			Instance.contactsViewModel = null;
			Instance.queuesviewModel = null;
			Instance.outgoingcalleridviewmodel = null;
			Instance.phonesactivitysviewmodel = null;

			Instance.transfercallhandler = null;
			Instance.internetConnection = null;

			LogHelper.I.Info("\n=========================\nBaseObjectLocator: force CleanInstance had invoked due to log out.\n=========================");
		}
		#endregion

		#region Properties
		public AsteriskEventsHandler AsteriskEventsHandler
		{
			get
			{
				if (asteriseventhandler == null)
					asteriseventhandler = new AsteriskEventsHandler();
				return asteriseventhandler;
			}
		}

		public CommunicatorEventsHandler CommunicatorEventsHandler
		{
			get
			{
				if (communicatoreventhandler == null)
					communicatoreventhandler = new CommunicatorEventsHandler();
				return communicatoreventhandler;
			}
		}

		/// <summary>
		/// Built on first read with the Asterisk socket URL. The dictionary maps a function name
		/// sent by the server to a callback, and here PublishEvents is the only entry.
		/// </summary>
		public ConnectionManager AsteriskConnectionManager
		{
			get
			{
				if (asteriskconnectionmanager == null)
				{
					var publisheventsact = new Dictionary<string, Action<object>>();
					publisheventsact.Add("PublishEvents",
						(object data) =>
						{
							// The payload must be a JArray. The explicit cast throws
							// InvalidCastException for any other non-null type.
							var arr = (JArray)data;
							// Uses the property, not the field, so after CleanInstance the next
							// message gets a newly created handler.
							AsteriskEventsHandler.InterpretJArryData(arr);
							return;
						});

					// The company id is captured when the manager is created. A later change to
					// Settings.CompanyID has no effect until this manager is rebuilt, as
					// AppInitializer does at each login.
					var subscribeArgument = new SubscribeResponseArgument()
					{
						Function = "SubscribeWithCompany",
						Parameters = new object[] { Settings.CompanyID }
					};
					var unsubscribeArgument = new SubscribeResponseArgument()
					{
						Function = "Unsubscribe"
					};
					asteriskconnectionmanager = new ConnectionManager(Endpoint.Instance.WsAsteriskUrl, publisheventsact, subscribeArgument, unsubscribeArgument)
					{
						Log = LogHelper.CreateTagInstance("Asterisk-ConnectionManager", LogTagType.AsterisksConnection)
					};
				}
				return asteriskconnectionmanager;
			}
			set
			{
				// Setting null makes the next read rebuild the manager from the current settings.
				SetProperty(ref asteriskconnectionmanager, value);
			}
		}

		public ConnectionManager CommunicatorConnectionManager
		{
			get
			{
				if (communicatorconnectionmanager == null)
				{
					// Follows the same pattern as the Asterisk manager, with three callbacks. All
					// of them cast the payload to JArray and pass it to CommunicatorEventsHandler.
					var publisheventsact = new Dictionary<string, Action<object>>();
					publisheventsact.Add("PublishEvents",
						(object data) =>
						{
							var arr = (JArray)data;
							CommunicatorEventsHandler.InterpretJArryData(arr);
							return;
						});

					publisheventsact.Add("NotifyEmployeeStateChange",
						(object data) =>
						{
							var arr = (JArray)data;
							CommunicatorEventsHandler.InterpretNotifyEmployeeStateChange(arr);
							return;
						});

					publisheventsact.Add("NotifyDefaultExtensionChanged",
						(object data) =>
						{
							var arr = (JArray)data;
							CommunicatorEventsHandler.InterpretNotifyDefaultExtensionChanged(arr);
							return;
						});

					var subscribeArgument = new SubscribeResponseArgument()
					{
						Function = "SubscribeWithCompany",
						Parameters = new object[] { Settings.CompanyID }
					};
					var unsubscribeArgument = new SubscribeResponseArgument()
					{
						Function = "Unsubscribe"
					};
					communicatorconnectionmanager = new ConnectionManager(Endpoint.Instance.WsCommunicatorUrl, publisheventsact, subscribeArgument, unsubscribeArgument)
					{
						Log = LogHelper.CreateTagInstance("Communicator-ConnectionManager", LogTagType.CommunicatorConnection)
					};
				}
				return communicatorconnectionmanager;
			}
			set
			{
				SetProperty(ref communicatorconnectionmanager, value);
			}
		}

		public InternetConnection InternetConnection
		{
			get
			{
				if (internetConnection == null)
					internetConnection = new InternetConnection();
				return internetConnection;
			}
			set
			{
				// Assigns the field directly without going through SetProperty, unlike the other
				// setters.
				internetConnection = value;
			}
		}

		public LoginViewModel LoginViewModel
		{
			get
			{
				if (loginViewModel == null)
					loginViewModel = new LoginViewModel();
				return loginViewModel;
			}
			set
			{
				SetProperty(ref loginViewModel, value);
			}
		}

		public User LoggedInUser
		{
			get
			{
				if (loggedinuser == null)
				{
					// A null result is not cached, so each read deserializes again until Settings
					// holds a user. A stored "null" text gives a null user and writes no log
					// entry.
					loggedinuser = JsonConvert.DeserializeObject<User>(Settings.LoggedInUser);
					if (string.IsNullOrEmpty(Settings.LoggedInUser))
					{
						LogHelper.I.Fatal("BaseObjectLocator", "The loggedIn user data missed, scrutinize the login process in LoginViewModel.TryToLogin() to refill user data again.");
					}
				}
				return loggedinuser;
			}
			set
			{
				SetProperty(ref loggedinuser, value);
				// Copies the value into Settings as JSON, so a read after the cache is cleared
				// gets it back. Assigning null stores the text "null", which the getter reads back
				// as null.
				Settings.LoggedInUser = JsonConvert.SerializeObject(loggedinuser);
			}
		}

		public Contact LoggedInContact
		{
			get
			{
				if (loggedincontact == null)
				{
					// While contact loading is incomplete, null is returned and not cached, so
					// callers must handle null.
					if (!RA.L.ContactsViewModel.IsDataLoadCompleted)
						return null;
					RA.Nav.DisplayAlert(Resx.AppResources.FatalError, Resx.AppResources.NoContactIsLinkedToLoggedInUser, Resx.AppResources.Ok);
					// Once loading is complete and no contact was set, an empty Contact is cached.
					// The alert and fatal log then appear once, until the setter or CleanInstance
					// replaces the field.
					loggedincontact = new Contact();
					LogHelper.I.Fatal("BaseObjectLocator", "There is no contact located for this loggedIn user, scrutinize the contact-locating process in Contacts.CombineData()");
				}
				return loggedincontact;
			}
			set
			{
				SetProperty(ref loggedincontact, value);
			}
		}

		public ContactsViewModel ContactsViewModel
		{
			get
			{
				if (contactsViewModel == null)
					contactsViewModel = new ContactsViewModel();
				return contactsViewModel;
			}
		}

		public MeViewModel MePageViewModel
		{
			get
			{
				if (mepageviewmodel == null)
					mepageviewmodel = new MeViewModel();
				return mepageviewmodel;
			}
		}

		public QueuesViewModel QueuesViewModel
		{
			get
			{
				if (queuesviewModel == null)
					queuesviewModel = new QueuesViewModel();
				return queuesviewModel;
			}
		}

		public LocalContacts LocalContacts
		{
			get
			{
				if (localcontacts == null)
					localcontacts = new LocalContacts();
				return localcontacts;
			}
		}

		public TransfercallHandler TransfercallHandler
		{
			get
			{
				if (transfercallhandler == null)
					transfercallhandler = new TransfercallHandler();
				return transfercallhandler;
			}
		}

		public SideDrawerViewModel SideDrawerViewModel
		{
			get
			{
				if (sidedrawerviewmodel == null)
					sidedrawerviewmodel = new SideDrawerViewModel();
				return sidedrawerviewmodel;
			}
		}

		public OutgoingCallerIDViewModel OutgoingCallerIDViewModel
		{
			get
			{
				if (outgoingcalleridviewmodel == null)
					outgoingcalleridviewmodel = new OutgoingCallerIDViewModel();
				return outgoingcalleridviewmodel;
			}
			set
			{
				SetProperty(ref outgoingcalleridviewmodel, value);
			}
		}

		public PhonesActivityViewModel PhonesActivityViewModel
		{
			get
			{
				if (phonesactivitysviewmodel == null)
					phonesactivitysviewmodel = new PhonesActivityViewModel();
				return phonesactivitysviewmodel;
			}
		}

		public WELVANOR.ViewModels.VoicemailViewModel VoicemailViewModel
		{
			// Not cached: each read resolves both factories from the container and calls
			// CreateVoiceMail again.
			get => Services
				.GetInstance<_infrastructure.IViewModelFactory>()
				.CreateVoiceMail(
					Services.GetInstance<Core.Services.Audio.PlayList.Factories.IAudioPlayListFactory>());
		}

		/// <summary>
		/// These page-visibility flags are plain auto-properties, and CleanInstance does not reset
		/// them.
		/// </summary>
		public bool IsQueuesPageAppearingFlag { get; set; }
		public bool IsQueueDetailPageAppearingFlag { get; set; }
		public bool IsPhonesActivityPageAppearingFlag { get; set; }
		#endregion
	}
}
