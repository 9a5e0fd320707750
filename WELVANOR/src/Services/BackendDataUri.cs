/*
 * Builds the addresses of backend REST and voicemail calls. A lazily created shared instance
 * exposes factory methods, and each returns a new BackendDataUri holding the full Uri and a short
 * LogDataType label. REST calls are built on REST_API_SERVER, voicemail calls on the voicemail
 * base from Settings, and the _TEST variants on a fixed local base. DataTypeEventArgs pairs such a
 * descriptor with a string payload for event handlers.
 */
using System;
using WELVANOR.Models;
using Xamarin.Forms;

namespace WELVANOR.Services
{
    /// <summary>
    /// Event data holding a request descriptor and a raw string payload; both are null when the
    /// constructor gets no arguments.
    /// </summary>
    public class DataTypeEventArgs: EventArgs
    {
        #region Properties

        public BackendDataUri BackendDataUri { get; set; }

        public string Data { get; set; }

        #endregion Properties

        #region Constructors

        public DataTypeEventArgs(BackendDataUri dataType = null, string data = null)
        {
            BackendDataUri = dataType;
            Data = data;
        }

        #endregion Constructors
    }

    public class BackendDataUri
    {
        // A Signleton class
        #region Fields

        public string REST_API_SERVER = Endpoint.Instance.RESTApiUrl;
        /// <summary>
        /// Backs Instance; it is created on the first read of Instance and reused after that, and
        /// being a public field it can also be replaced from outside.
        /// </summary>
        public static BackendDataUri instance = null;

        #endregion Fields

        #region Properties

        /// <summary>
        /// REST_API_SERVER is copied from Endpoint.Instance.RESTApiUrl when an instance is built,
        /// so URLs from this shared instance keep the endpoint that was current at its first use; a
        /// later endpoint change does not reach them unless REST_API_SERVER is assigned.
        /// </summary>
        public static BackendDataUri Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BackendDataUri();
                }
                return instance;
            }
        }

        /// <summary>
        /// The complete request address: base, then path and query.
        /// </summary>
        public string Uri { get; set; }

        /// <summary>
        /// A label set by each factory method and kept apart from the URL; it does not always echo
        /// the path, for example the user endpoint is labelled UserLogin and Calls/Transfer is
        /// labelled BlindTransfer.
        /// </summary>
        public string LogDataType { get; set; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The base is joined to the path with no separator, so it has to end with a slash for the
        /// segment, here employee, to form a path part of its own.
        /// </summary>
        public BackendDataUri GetUriOfEmployee()
        {
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}employee", LogDataType = "Employee" };
        }

        public BackendDataUri GetUriOfMivonixem()
        {
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}mivonixem", LogDataType = "Mivonixem" };
        }

        public BackendDataUri GetUriOfQueue()
        {
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}queue", LogDataType = "Queue" };
        }

        public BackendDataUri GetUriOfUserLogin()
        {
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}user", LogDataType = "UserLogin" };
        }

        public BackendDataUri GetUriOfCompanyLocation()
        {
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}CompanyLocation", LogDataType = "CompanyLocation" };
        }

        public BackendDataUri GetUriOfSpeedDialPhoneBooks(string contactExtension)
        {
            // The extension is inserted as given, without escaping, so it must already be fit for
            // a query string; the other query-building methods here work the same way, apart from
            // the description in SetEmployeeStateWithDesc.
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}GetSpeedDial/?Extension={contactExtension}", LogDataType = "SpeedDialPhoneBooks" };
        }

        public BackendDataUri GetUriOfQueueMemberAction(string queueID)
        {
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}Queues/{queueID}/Members", LogDataType = "QueueMemberAction" };
        }
        public BackendDataUri GetUriOfGetMobileSchedule(string mobileNumber)
        {
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}GetMobileSchedule/?MobileNumber={mobileNumber}", LogDataType = "GetMobileSchedule" };
        }
        public BackendDataUri GetUriOfRemoveStateSchedule(int id)
        {
            // The id ends up between two slashes, e.g. id 7 gives RemoveStateSchedule/7/.
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}RemoveStateSchedule/{id}/", LogDataType = "RemoveStateSchedule" };
        }
        public BackendDataUri GetUriOfSaveStateSchedule()
        {
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}SaveStateSchedule", LogDataType = "SaveStateSchedule" };
        }
        public BackendDataUri GetUriOfStateSchedule()
        {
            // Reads the logged-in contact at call time. If LoggedInContact is null, the
            // null-conditional skips the whole chain, so both values come out empty, giving
            // ?CompanyID=&EmployeeID=.
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}GetStateSchedule/?CompanyID={RA.L.LoggedInContact?.Employee.CompanyID}&EmployeeID={RA.L.LoggedInContact?.Employee.ID}", LogDataType = "StateSchedule" };
        }
        public BackendDataUri GetUriOfSaveMobileSchedule()
        {
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}SaveMobileSchedule/", LogDataType = "SaveMobileSchedule" };
        }
        public BackendDataUri GetUriOfUpdateMobileSchedule()
        {
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}UpdateMobileSchedule/", LogDataType = "UpdateMobileSchedule" };
        }
        public BackendDataUri GetUriOfDeleteMobileSchedule(int id)
        {
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}DeleteMobileSchedule/{id}/", LogDataType = "DeleteMobileSchedule" };
        }
        public BackendDataUri GetUriOfCalendarEvent(string email, string startDate, string endDate)
        {
            BackendDataUri dataType = new BackendDataUri();
            // Each date is followed by %20 and 00:00:00, an encoded space and midnight, so the
            // server receives the date plus a time of day; email is placed in the path unescaped.
            dataType.Uri = REST_API_SERVER + "email/" + email + "/CalendarEvent/?startTime=" + startDate + "%2000:00:00&endTime=" + endDate + "%2000:00:00";
            dataType.LogDataType = "CalendarEvent";
            return dataType;
        }
        public BackendDataUri GetUriOfGetCompany(int companyId)
        {
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}GetCompany/?CompanyID={companyId}", LogDataType = "GetCompany" };
        }
        public BackendDataUri GetUriOfGetEmployeeImage(int employeeID)
        {
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}GetEmployeeImage/?EmployeeID={employeeID}", LogDataType = "GetEmployeeImage" };
        }
        public BackendDataUri GetUriOfSaveEmployeeImage()
        {
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}SaveEmployeeImage", LogDataType = "SaveEmployeeImage" };
        }
        public BackendDataUri GetUriOfSetOutgoingCallerId(string mobileNumber, string outgoingCallerId)
        {
            BackendDataUri dataType = new BackendDataUri();
            dataType.Uri = REST_API_SERVER + "SetOutGoingCallerId/?MobileNumber=" + mobileNumber + "&OutGoingCallerId=" + outgoingCallerId;
            dataType.LogDataType = "SetOutgoingCallerId";
            return dataType;
        }
        public BackendDataUri GetUriOfGetOutgoingCallerId(string mobileNumber)
        {
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}GetOutGoingCallerId/?MobileNumber={mobileNumber}", LogDataType = "GetOutGoingCallerId" };
        }
        public BackendDataUri GetUriOfGetAvailableOutGoingCallerIds()
        {
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}GetAvailableOutGoingCallerIds", LogDataType = "GetAvailableOutGoingCallerIds" };
        }
        public BackendDataUri GetUriOfSetEmployeeStateWithDesc(int companyID, int employeeID, EmployeeState stateID, string description)
        {
            BackendDataUri dataType = new BackendDataUri();
            // StateID is sent as the enum's integer value. The description is encoded as query data.
            dataType.Uri = string.Format("{0}SetEmployeeStateWithDesc/?CompanyID={1}&EmployeeID={2}&StateID={3}&Desc={4}", REST_API_SERVER, companyID, employeeID, (int)stateID, System.Uri.EscapeDataString(description ?? ""));
            dataType.LogDataType = "SetEmployeeStateWithDesc";
            return dataType;
        }
        public BackendDataUri GetUriOfDNDPhoneAction(string mobileOrExtension)
        {
            // The DND, call-forward, pause, dual and Noc actions share
            // Extensions/{mobileOrExtension}/ and differ only in the last segment; the HTTP method
            // is not part of this object, so one URI can serve more than one verb.
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}Extensions/{mobileOrExtension}/DND", LogDataType = "DNDPhoneAction" };
        }
        public BackendDataUri GetUriOfCFWDPhoneAction(string mobileOrExtension)
        {
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}Extensions/{mobileOrExtension}/CallForward", LogDataType = "CFWDPhoneAction" };
        }
        public BackendDataUri GetUriOfPausePhoneAction(string mobileOrExtension)
        {
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}Extensions/{mobileOrExtension}/Pause", LogDataType = "PausePhoneAction" };
        }
        public BackendDataUri GetUriOfDuallCallPhoneAction(string mobileOrExtension)
        {
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}Extensions/{mobileOrExtension}/Dual", LogDataType = "DuallCallPhoneAction" };
        }

        public BackendDataUri GetUriOfNocPhoneAction(string mobileOrExtension)
        {
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}Extensions/{mobileOrExtension}/Noc", LogDataType = "NocPhoneAction" };
        }
        public BackendDataUri GetUriOfGetHLR(string mobileNumber)
        {
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}GetHLR/?MobileNumber={mobileNumber}", LogDataType = "GetHLR" };
        }
        public BackendDataUri GetUriOfUpdateHLR()
        {
            // Unlike GetHLR, this URL carries no mobile number or query.
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}UpdateHLR/", LogDataType = "UpdateHLR" }; 
        }
        public BackendDataUri GetUriOfQueueCallHistoyIncomingNumber(string number, string strFromDate, string strToDate, int count)
        {
            BackendDataUri dataType = new BackendDataUri();
            // Both queue-report methods call GetQueueReport and differ only in the Type value;
            // Take is set to count, and the date strings are inserted as passed, so their format
            // is whatever the caller supplies.
            dataType.Uri = $"{REST_API_SERVER}GetQueueReport/?Queue={number}&From={strFromDate}&To={strToDate}&Type=AdvancedIncomingNumbers&Take={count}";
            dataType.LogDataType = "QueueCallHistoyIncomingNumber";
            return dataType;
        }
        public BackendDataUri GetUriOfQueueCallHistoyUnansweredCalls(string number, string strFromDate, string strToDate, int count)
        {
            BackendDataUri dataType = new BackendDataUri();
            dataType.Uri = $"{REST_API_SERVER}GetQueueReport/?Queue={number}&From={strFromDate}&To={strToDate}&Type=UnansweredCalls&Take={count}";
            dataType.LogDataType = "QueueCallHistoyUnansweredCalls";
            return dataType;
        }

        public BackendDataUri GetUriOfCallHistoyOfNumbers(int rowCounts)
        {
            // Take is rowCounts and Skip is fixed at 0, e.g. 50 gives Take=50&Skip=0; no offset
            // can be passed.
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}Cdrs/?Take={rowCounts}&Skip=0", LogDataType = "CallHistoyOfNumbers" };
        }

        public BackendDataUri GetUriOfCustomContacts()
        {
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}CustomContacts", LogDataType = "CustomContacts" };
        }

        public BackendDataUri GetUriOfTransfer()
        {
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}Calls/Transfer", LogDataType = "BlindTransfer" };
        }
        public BackendDataUri GetUriOfAttendedTransferStart()
        {
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}Calls/AttendedTransferStart", LogDataType = "AttendedTransferStart" };
        }
        public BackendDataUri GetUriOfCompleteAttendedTransfer()
        {
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}Calls/CompleteAttendedTransfer", LogDataType = "CompleteAttendedTransfer" };
        }
        public BackendDataUri GetUriOfCancelAttendedTransfer()
        {
            return new BackendDataUri() { Uri = $"{REST_API_SERVER}Calls/CancelAttendedTransfer", LogDataType = "CancelAttendedTransfer" };
        }

        /// <summary>
        /// Ignores REST_API_SERVER and the voicemail base and always points at a fixed local base
        /// written into the method.
        /// </summary>
        public BackendDataUri GetUriOfVoiceMailBoxes_TEST()
        {
            return new BackendDataUri()
            {
                Uri = $"https://localhost:5001/AudioStore",
                LogDataType = "GetMailBoxes_TEST"
            };
        }


        /// <summary>
        /// The voicemail methods use their own base (Settings.VoicemailApiBase), so changing
        /// REST_API_SERVER does not affect them.
        /// </summary>
        public BackendDataUri GetUriOfVoiceMailboxes()
        {
            return new BackendDataUri()
            {
                Uri = $"{Helpers.Settings.VoicemailApiBase}GetMailboxes",
                LogDataType = "GetMailboxes"
            };
        }

        /// <summary>
        /// VoicemailApiBase is read each time the method runs, unlike REST_API_SERVER, which is
        /// fixed per instance; company and mailbox are inserted unescaped.
        /// </summary>
        public BackendDataUri GetUriOfVoiceMessages(int companyId, string mailboxId)
        {
            return new BackendDataUri()
            {
                Uri = $"{Helpers.Settings.VoicemailApiBase}GetMessages?company={companyId}&mailbox={mailboxId}",
                LogDataType = "GetMessages"
            };
        }

        public BackendDataUri GetUriOfDownloadVoiceMessage_TEST(string messageId)
        {
            return new BackendDataUri()
            {
                Uri = $"https://localhost:5001/AudioStore/{messageId}",
                LogDataType = "DownloadMessage_TEST"
            };
        }

        /// <summary>
        /// Needs no company ID, while the delete call below sends one; the two interpolated parts
        /// just join into one string.
        /// </summary>
        public BackendDataUri GetUriOfDownloadVoiceMessage(string mailboxId, string messageId)
        {
            return new BackendDataUri()
            {
                Uri = $"{Helpers.Settings.VoicemailApiBase}DownloadMessage?mailbox=" +
                                                   $"{mailboxId}&msgid={messageId}",
                LogDataType = "DownloadMessage"
            };
        }


        public BackendDataUri GetUriOfDeleteVoiceMessage(int companyId, string mailboxId, string messageId)
        {
            return new BackendDataUri()
            {
                Uri = $"{Helpers.Settings.VoicemailApiBase}DeleteMessage?company={companyId}" +
                                                        $"&mailbox={mailboxId}&msgid={messageId}",
                LogDataType = "DeleteMessage"
            };
        }

        /// <summary>
        /// Builds the same URI as GetUriOfDownloadVoiceMessage_TEST; only the LogDataType label
        /// differs.
        /// </summary>
        public BackendDataUri GetUriOfDeleteVoiceMessage_TEST(string messageId)
        {
            return new BackendDataUri()
            {
                Uri = $"https://localhost:5001/AudioStore/{messageId}",
                LogDataType = "DeleteMessage_TEST"
            };
        }
        #endregion Methods
    }

    /// <summary>
    /// Holds a function name and a parameters object of any type, which a reader must cast to the
    /// type it expects.
    /// </summary>
    public class  SubscribeResponseArgument
    {
        public string Function { get; set; }
        public object Parameters { get; set; }
    }
}
