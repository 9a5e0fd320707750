/*
 * Interprets JSON event arrays pushed by the communicator and applies employee state and
 * default-extension changes to the loaded contacts. For a PublishEvents batch, each object's
 * "Type" string is resolved to a model type and counted as handled or missed. Each object is then
 * deserialized and logged, and EmployeeStateEntry objects update the matching employee. The two
 * Notify methods each read a single entry from the first array element. Every method catches its
 * own exceptions, reports them through RA.TrackError and writes an error log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using WELVANOR.Helpers;
using Newtonsoft.Json;
using Xamarin.Forms;
namespace WELVANOR.Models
{
    public class CommunicatorEventsHandler : BaseModel
    {
        //to be able to track missed ones if any need to be implemented in our apps
        LogHelper log = LogHelper.CreateTagInstance("CommunicatorEventsHandler", LogTagType.CommunicatorEvent);
        /// <summary>
        /// Maps an event type name to its count, incremented through
        /// AsteriskEventsHandler.AddLogEvent; it is emptied at the end of each batch.
        /// </summary>
        public Dictionary<string, int> HandledEventLog { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, int> MissedEventLog { get; set; } = new Dictionary<string, int>();
        
        public void InterpretJArryData(JArray jArray){
            log.Info(" ----------- Trying to interpret jArray PublishEvents -----------");
            try {

                // Only the child objects of the first array element are read, and an empty array
                // throws here and is caught below.
                foreach (JObject jtoken in jArray[0].Children<JObject>()) {

                    string type = (string)jtoken["Type"];
                    // The Type string is appended to BaseModel's namespace; an assembly-less name
                    // is looked up only in the calling assembly and mscorlib, so unknown names
                    // return null and count as missed.
                    Type interpretedType = Type.GetType(typeof(BaseModel).Namespace + "." + type);
                    if (interpretedType == null) {
                        AsteriskEventsHandler.AddLogEvent(MissedEventLog, type, 1);
                        continue;
                    }
                    AsteriskEventsHandler.AddLogEvent(HandledEventLog, type, 1);

                    // This untyped copy is only logged; EmployeeStateEntry is deserialized again
                    // below for the typed update.
                    object deserialized = jtoken.ToObject(interpretedType);
                    log.Info(deserialized.ToString());

                    if (interpretedType == typeof(EmployeeStateEntry)) {
                        EmployeeStateEntry employeeStateEntry = jtoken.ToObject<EmployeeStateEntry>();
                        Employee employee = RA.L.ContactsViewModel.Contacts.Employees.Dictionary.ValueOf(employeeStateEntry.EmployeeID);
                        // Employees without a Parent are skipped silently, because the state is
                        // also written to the parent.
                        if (employee != null && employee.Parent != null) {
                            employee.StateID = employeeStateEntry.StateID;
                            employee.Description = employeeStateEntry.Description;
                            employee.Parent.EmployeeState = (EmployeeState)employeeStateEntry.StateID;
                        }
                    }
                }
                // Sent once per batch, even when no employee changed, and not sent if an exception
                // interrupted the loop.
                MessagingCenter.Send(RA.A, MessagingCenterHelper.CommunicatorNewEventReceived);
                log.Info(" Handled events:\n" + string.Join("\n", HandledEventLog.ToArray()));
                if(MissedEventLog.Count > 0) {
                    log.Warn(" Missed events:\n" + string.Join("\n", MissedEventLog.ToArray()));
                }
            } catch (Exception ex) {
                RA.TrackError(ex, new Dictionary<string, string>() { { "Issue", "PublishEvents could not be interpreted" }, { "jArray", jArray.ToString() } });
                log.Error(" ----------- Error, PublishEvents could not be interpreted -----------\n " + jArray.ToString() + " \n" + ex.ToString());
            }
            // This line runs after the catch as well, so it appears even for a failed batch.
            log.Info(" ----------- PublishEvents JArray interpreted successfully -----------\n\n\n");
            // Clearing here makes each batch's logged counts start from zero.
            Clear();
        }

        public void Clear() {
            HandledEventLog.Clear();
            MissedEventLog.Clear();
        }

        public void InterpretNotifyEmployeeStateChange(JArray jArray) {
            log.Info(" ----------- Trying to interpret NotifyEmployeeStateChange -----------");
            try {
                EmployeeStateEntry employeeStateEntry = jArray[0].ToObject<EmployeeStateEntry>();
                Employee employee = RA.L.ContactsViewModel.Contacts.Employees.Dictionary.ValueOf(employeeStateEntry.EmployeeID);
                if (employee != null && employee.Parent != null) {
                    employee.StateID = employeeStateEntry.StateID;
                    employee.Description = employeeStateEntry.Description;
                    employee.Parent.EmployeeState = (EmployeeState)employeeStateEntry.StateID;
                    // Unlike the batch path, the message is sent only when an employee was
                    // actually updated.
                    MessagingCenter.Send(RA.A, MessagingCenterHelper.CommunicatorNewEventReceived);
                }
                log.Info(employeeStateEntry.ToString());
            } catch (Exception ex) {
                RA.TrackError(ex, new Dictionary<string, string>() { { "Issue", "NotifyEmployeeStateChange could not be interpreted" }, { "jArray", jArray.ToString() } });
                log.Error(" ----------- Error, NotifyEmployeeStateChange could not be interpreted -----------\n " + jArray.ToString() + " \n" + ex.ToString());
            }
            log.Info(" ----------- NotifyEmployeeStateChange data interpreted successfully -----------\n\n\n");
        }

        public void InterpretNotifyDefaultExtensionChanged(JArray jArray) {
            log.Info(" ----------- Trying to interpret NotifyDefaultExtensionChanged -----------");
            try {
                DefaultExtension defaultExtention = jArray[0].ToObject<DefaultExtension>();
                Employee employee = RA.L.ContactsViewModel.Contacts.Employees.Dictionary.ValueOf(defaultExtention.EmployeeID, log);
                if (employee != null && employee.Parent != null) {
                    // Each of the parent's numbers equal to Extension becomes default and every
                    // other one is cleared, so a non-matching extension clears them all; no
                    // message is sent.
                    foreach (Mivonixem item in employee.Parent.Mivonixems) {
                        if (item.MobileOrExtension == defaultExtention.Extension) {
                            item.IsDefault = true;
                        } else {
                            item.IsDefault = false;
                        }
                    }
                }

                log.Info(defaultExtention.ToString());
            } catch (Exception ex) {
                RA.TrackError(ex, new Dictionary<string, string>() { { "Issue", "NotifyDefaultExtensionChanged could not be interpreted" }, { "jArray", jArray.ToString() } });
                log.Error(" ----------- Error, NotifyDefaultExtensionChanged could not be interpreted -----------\n " + jArray.ToString() + " \n" + ex.ToString());
            }
            log.Info(" ----------- NotifyDefaultExtensionChanged data interpreted successfully -----------\n\n\n");
        }

    }
}
