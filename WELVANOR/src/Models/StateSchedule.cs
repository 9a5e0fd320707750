/*
 * Models a scheduled employee state or phone-action change and sends it to the backend.
 * StateScheduleHandler builds a StateSchedule, either fresh from the logged-in employee or from an
 * existing row, collects actions through its Add methods, and TrySave hands the schedule to
 * StateScheduleActionREST, which posts it or replaces it by deleting and saving again.
 * StateSchedulesREST maps backend JSON onto StateSchedule objects, and StateScheduleActionREST
 * reuses that mapping. StateSchedule classifies its own actions into a StateScheduleType to build
 * its title and per-extension action pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WELVANOR.Helpers;

using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace WELVANOR.Models
{

    public class StateSchedule : BaseModel
    {
        public StateSchedule()
        {
            // Actions is never null after construction, so TryLocateScheduleType, the title code
            // and InterpretDataModel can use Any, Count and Add on it directly.
            Actions = new List<StateScheduleAction>();
        }

        public int ID { get; set; }
        public int CompanyID { get; set; }
        public int EmployeeID { get; set; }
        public int? StartStateID { get; set; }
        public int? EndStateID { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public bool? OverrulePriority { get; set; }
        public DateTime? PlannedStartTime { get; set; }
        public DateTime? PlannedEndTime { get; set; }
        public DateTime? NextStartUTC { get; set; }
        public Recurrence Recurrence { get; set; }
        public StateEndStrategy EndStrategy { get; set; }
        public List<StateScheduleAction> Actions { get; set; }

        /// <summary>
        /// Alias for StartStateID whose setter ignores null; InterpretDataModel sets StartStateID
        /// first and StateID after it, so a null StateID in the JSON keeps StartStateID, while a
        /// non-null one overwrites it.
        /// </summary>
        public int? StateID
        {
            get { return StartStateID; }
            set
            {
                if (value.HasValue)
                    StartStateID = value;
            }
        }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public bool? ForceStateChangeOnEnd { get; set; }
        public int? StateOnEnd { get; set; }

        private string title;

        public string Title
        {
            get
            {
                // The title is derived once and cached; adding actions later does not change it
                // unless Title is set back to null or "".
                if (string.IsNullOrEmpty(title))
                    title = TryGetTitleByScheduleType(TryLocateScheduleType());

                return title;
            }
            set
            {
                title = value;
            }
        }

        /// <summary>
        /// Checks run in a fixed order and the first match wins. EmployeeState needs both
        /// StartStateID and StateOnEnd; the paired types need an On and an Off action anywhere in
        /// the list; the Remove types need the Off action to be the only action. Example: DNDOff
        /// plus DNDOn (as AddDNDAction adds) gives DND, a lone DNDOff gives RemoveDND, and DNDOn,
        /// DNDOff, PauseOn and PauseOff together still give DND because DND is tested before Pause.
        /// </summary>
        public StateScheduleType TryLocateScheduleType()
        {
            if (StartStateID.HasValue && StateOnEnd.HasValue)
            {
                return StateScheduleType.EmployeeState;
            }
            else if (Actions.Any(x => x.PhoneActionID == (int)PhoneActionID.DNDOn) &&
                     Actions.Any(x => x.PhoneActionID == (int)PhoneActionID.DNDOff))
            {
                return StateScheduleType.DND;
            }
            else if (Actions.Any(x => x.PhoneActionID == (int)PhoneActionID.DNDOff) && Actions.Count == 1)
            {
                return StateScheduleType.RemoveDND;
            }
            else if (Actions.Any(x => x.PhoneActionID == (int)PhoneActionID.PauseOn) &&
                     Actions.Any(x => x.PhoneActionID == (int)PhoneActionID.PauseOff))
            {
                return StateScheduleType.Pause;
            }
            else if (Actions.Any(x => x.PhoneActionID == (int)PhoneActionID.PauseOff) && Actions.Count == 1)
            {
                return StateScheduleType.RemovePause;
            }
            else if (Actions.Any(x => x.PhoneActionID == (int)PhoneActionID.CallForwardOn) &&
                    Actions.Any(x => x.PhoneActionID == (int)PhoneActionID.CallForwardOff))
            {
                return StateScheduleType.CallForward;
            }
            else if (Actions.Any(x => x.PhoneActionID == (int)PhoneActionID.DualCallOn) &&
                     Actions.Any(x => x.PhoneActionID == (int)PhoneActionID.DualCallOff))
            {
                return StateScheduleType.DualCall;
            }
            return StateScheduleType.Unknown;
        }

        public string TryGetTitleByScheduleType(StateScheduleType stateScheduleType)
        {
            // TextHelper supplies the base text for the type; Unknown gets nothing appended.
            string title = TextHelper.GetStateScheduleTypeAsString(stateScheduleType);

            if (stateScheduleType == StateScheduleType.Unknown)
                return title;

            // Appends the first action's extension; with no actions the null-conditional gives
            // null, which concatenates as nothing.
            title += ": " + Actions.FirstOrDefault()?.Extension;

            // Parameter IDs 1 and 2 match those written by AddCFWDAcion and AddDualcallAcion.
            // Example: CallForward for extension "201" with parameter value "300" gives "<type
            // text>: 201 to 300".
            switch (stateScheduleType)
            {
                case StateScheduleType.CallForward:
                    title += " to " + TryGetPhoneActionParameterNumber(1);
                    break;
                case StateScheduleType.DualCall:
                    title += " with " + TryGetPhoneActionParameterNumber(2);
                    break;
            }
            return title;
        }

        public string TryGetPhoneActionParameterNumber(int PhoneActionParameterID)
        {
            if (Actions.Count > 0)
            {
                // Takes the first action that holds a parameter with this ID, then that action's
                // first such parameter; with no match anywhere the method falls through to
                // string.Empty.
                var parameter = Actions.FirstOrDefault(x => x.Parameters.Any(y => y.PhoneActionParameterID == PhoneActionParameterID))
                    ?.Parameters.FirstOrDefault(x => x.PhoneActionParameterID == PhoneActionParameterID);

                if (parameter != null)
                    return parameter.Value;
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds one entry per action that classifies, each with the contact found for its
        /// extension. Off actions of a pair never classify, so each DND, Pause, CallForward or
        /// DualCall pair yields one entry from its On action. Example: AddDNDAction for "201" adds
        /// DNDOff and DNDOn; DNDOff fails the RemoveDND test because "201" has two actions and is
        /// dropped, and DNDOn becomes the single DND entry.
        /// </summary>
        public List<StateScheduleActionPair> ReadStateScheduleActionPair()
        {
            List<StateScheduleActionPair> list = new List<StateScheduleActionPair>();

            foreach (var action in Actions)
            {
                StateScheduleActionPair pair = new StateScheduleActionPair
                {
                    Extension = action.Extension,
                    Mivonixem = RA.L.ContactsViewModel.Contacts.FindMivonixem(action.Extension)
                };

                // The matching Off action is looked up anywhere in the list, not only under the
                // same extension; the Remove branches below instead require this action to be the
                // only one for its extension.
                if (action.PhoneActionID == (int)PhoneActionID.DNDOn && Actions.Any(x => x.PhoneActionID == (int)PhoneActionID.DNDOff))
                {
                    pair.StateScheduleType = StateScheduleType.DND;
                }
                else if (action.PhoneActionID == (int)PhoneActionID.PauseOn && Actions.Any(x => x.PhoneActionID == (int)PhoneActionID.PauseOff))
                {
                    pair.StateScheduleType = StateScheduleType.Pause;
                }
                else if (action.PhoneActionID == (int)PhoneActionID.DNDOff && Actions.Where(a => a.Extension == action.Extension).Count() == 1)
                {
                    pair.StateScheduleType = StateScheduleType.RemoveDND;
                }
                else if (action.PhoneActionID == (int)PhoneActionID.PauseOff && Actions.Where(a => a.Extension == action.Extension).Count() == 1)
                {
                    pair.StateScheduleType = StateScheduleType.RemovePause;
                }
                else if (action.PhoneActionID == (int)PhoneActionID.CallForwardOn && Actions.Any(x => x.PhoneActionID == (int)PhoneActionID.CallForwardOff))
                {
                    pair.StateScheduleType = StateScheduleType.CallForward;
                }
                else if (action.PhoneActionID == (int)PhoneActionID.DualCallOn && Actions.Any(x => x.PhoneActionID == (int)PhoneActionID.DualCallOff))
                {
                   pair.StateScheduleType = StateScheduleType.DualCall;
                }

                // Actions matching no branch leave StateScheduleType null and are left out of the
                // result.
                if (pair.StateScheduleType.HasValue)
                {
                    list.Add(pair);
                }
            }
            return list;
        }

        public Mivonixem TryLocateMivonixem()
        {
            if (Actions.Count > 0)
            {
                // Only the first action's extension is used; null is returned when there are no
                // actions.
                StateScheduleAction action = Actions.FirstOrDefault();
                return RA.L.ContactsViewModel.Contacts.FindMivonixem(action.Extension);
            }
            return null;
        }
    }

    public class StateScheduleAction
    {
        /// <summary>
        /// Parameters starts empty, which InterpretDataModel relies on when it adds the parsed
        /// parameter.
        /// </summary>
        public StateScheduleAction()
        {
            Parameters = new List<StateScheduleParameter>();
        }

        public int ID { get; set; }
        public string Extension { get; set; }
        public int PhoneActionID { get; set; }
        public bool BeginAction { get; set; }
        public List<StateScheduleParameter> Parameters { get; set; }
    }

    public class StateScheduleParameter
    {
        public int ID { get; set; }
        public int PhoneActionParameterID { get; set; }
        public string Value { get; set; }
    }

    public class StateScheduleActionPair
    {
        /// <summary>
        /// Null means the action did not classify; ReadStateScheduleActionPair only returns pairs
        /// where it is set.
        /// </summary>
        public StateScheduleType? StateScheduleType { get; set; }
        public string Extension { get; internal set; }
        public Mivonixem Mivonixem { get; internal set; }
    }
    /// <summary>
    /// REST wrapper around one schedule; it is built with no URI and each operation sets
    /// BackendDataUri just before its request.
    /// </summary>
    public class StateScheduleActionREST : Model<StateSchedule>
    {
        StateSchedule schedule;

        public StateScheduleActionREST(StateSchedule stateSchedule)
            : base(null)
        {
            schedule = stateSchedule;
        }

        /// <summary>
        /// Reuses the collection's JSON mapping so single and list responses produce the same
        /// StateSchedule shape.
        /// </summary>
        public override StateSchedule InterpretDataModel(JObject obj)
        {
            return new StateSchedulesREST().InterpretDataModel(obj);
        }

        /// <summary>
        /// Posts the schedule to the save URI and sets ExtraMessage to a success or error text
        /// naming the schedule; reading Title here may derive and cache it.
        /// </summary>
        public async Task<Services.DataResponseResult> Save()
        {
            BackendDataUri = RA.Uri.GetUriOfSaveStateSchedule();

            var res = await RequestAsync(Services.HttpMethodType.Post, schedule);

            if (res.IsSuccessDataRetrieved)
            {
                res.ExtraMessage = Resx.AppResources.StateSchedule + ": " + schedule.Title + " " + Resx.AppResources.HasBeenSavedSuccessfully;
            }
            else
            {
                res.ExtraMessage = Resx.AppResources.ErrorSavingStateSchedule + ": " + schedule.Title + "\n" + res.ExceptionMessage;
            }
            return res;
        }

        public async Task<Services.DataResponseResult> Delete()
        {
            // The URI is built from schedule.ID, so the ID must still hold the stored value when
            // this runs.
            BackendDataUri = RA.Uri.GetUriOfRemoveStateSchedule(schedule.ID);

            var res = await base.RequestAsync(Services.HttpMethodType.Delete, schedule);

            if (res.IsSuccessDataRetrieved)
            {
                res.ExtraMessage = Resx.AppResources.Schedule + ": " + schedule.Title + " " + Resx.AppResources.HasBeenRemovedSuccessfully;

            }
            else
            {
                res.ExtraMessage = Resx.AppResources.Error + ", " + Resx.AppResources.Schedule + ": " + schedule.Title + " " + Resx.AppResources.CouldNotBeRemoved + "\n" + res.ExceptionMessage;
            }
            return res;
        }

        /// <summary>
        /// Replaces a stored schedule by deleting it and saving it again. The save runs even when
        /// the delete fails, and the save result is returned, its message combining both results on
        /// failure.
        /// </summary>
        public async Task<Services.DataResponseResult> Update()
        {
            var deleteRes = await Delete();

            // Reset only after Delete has built its URI from the old ID, so the save posts the
            // schedule with ID 0.
            schedule.ID = 0;

            var saveRes = await Save();

            if (deleteRes.IsSuccessDataRetrieved && saveRes.IsSuccessDataRetrieved)
            {
                saveRes.ExtraMessage = Resx.AppResources.Schedule + ": " + schedule.Title + " " + Resx.AppResources.HasBeenUpdatedSuccessfully;
            }
            else
            {
                saveRes.ExtraMessage = Resx.AppResources.Error + ", " + Resx.AppResources.Schedule + ": " + schedule.Title + " " + Resx.AppResources.CouldNotBeUpdated + " \n" + saveRes.ExtraMessage + "\n" + deleteRes.ExtraMessage;
            }
            return saveRes;
        }
    }

    public class StateScheduleHandler
    {
        public StateSchedule StateSchedule { get; private set; }
        /// <summary>
        /// When set, TrySave updates this row instead of saving a new schedule, and writes the
        /// result back to it.
        /// </summary>
        public ViewModels.StateScheduleRow statescheduleRow;

        public StateScheduleHandler(ViewModels.StateScheduleRow statescheduleRow)
        {
            StateSchedule = new StateSchedule();
            this.statescheduleRow = statescheduleRow;

            // With no row, or a row without a schedule, defaults come from the logged-in employee;
            // the casts need a logged-in contact, since casting a null int? to int throws
            // InvalidOperationException.
            if (statescheduleRow?.StateSchedule == null)
            {
                StateSchedule.CompanyID = (int)RA.L.LoggedInContact?.Employee.CompanyID;
                StateSchedule.EmployeeID = (int)RA.L.LoggedInContact?.Employee.ID;
                StateSchedule.EndStrategy = StateEndStrategy.ForceChangeOnEnd;
                StateSchedule.ForceStateChangeOnEnd = true;
                StateSchedule.OverrulePriority = false;
            }
            else
            {
                // Only ID, company, employee and end settings are copied from the row; actions,
                // times and states are not, so the Add methods must fill them again before
                // TrySave.
                StateSchedule.ID = statescheduleRow.StateSchedule.ID;
                StateSchedule.CompanyID = statescheduleRow.StateSchedule.CompanyID;
                StateSchedule.EmployeeID = statescheduleRow.StateSchedule.EmployeeID;
                StateSchedule.EndStrategy = statescheduleRow.StateSchedule.EndStrategy;
                StateSchedule.ForceStateChangeOnEnd = statescheduleRow.StateSchedule.ForceStateChangeOnEnd;
                StateSchedule.OverrulePriority = statescheduleRow.StateSchedule.OverrulePriority;
            }
        }

        public async Task<Services.DataResponseResult> TrySave(DateTime plannedStartTime, DateTime? plannedEndTime, string description = null)
        {
            StateSchedule.Description = description;
            // Times are stored in UTC before sending.
            StateSchedule.PlannedStartTime = plannedStartTime.ToUniversalTime();
            StateSchedule.PlannedEndTime = plannedEndTime?.ToUniversalTime();
            StateScheduleActionREST action = new StateScheduleActionREST(StateSchedule);

            Services.DataResponseResult res;

            // A null row means a new schedule; any row, even one without a schedule, goes through
            // Update.
            if (statescheduleRow == null)
                res = await action.Save();
            else
            {
                res = await action.Update();
                // The row receives the action's DataModel after the update.
                statescheduleRow.StateSchedule = action.DataModel;
            }

            return res;
        }

        /// <summary>
        /// Adds DNDOff as the end action and DNDOn as the begin action for one extension, the pair
        /// that TryLocateScheduleType reads as DND.
        /// </summary>
        public void AddDNDAction(Mivonixem mivoNixem)
        {
            StateSchedule.Actions.Add(new StateScheduleAction()
            {
                BeginAction = false,
                Extension = mivoNixem.MobileOrExtension,
                PhoneActionID = (int)PhoneActionID.DNDOff // DND Off
            });
            StateSchedule.Actions.Add(new StateScheduleAction()
            {
                BeginAction = true,
                Extension = mivoNixem.MobileOrExtension,
                PhoneActionID = (int)PhoneActionID.DNDOn // DND On
            });
        }

        /// <summary>
        /// A single DNDOff begin action; when it is the schedule's only action it classifies as
        /// RemoveDND.
        /// </summary>
        public void AddRemoveDNDAction(Mivonixem mivoNixem)
        {
            StateSchedule.Actions.Add(new StateScheduleAction()
            {
                BeginAction = true,
                Extension = mivoNixem.MobileOrExtension,
                PhoneActionID = (int)PhoneActionID.DNDOff // DND Off
            });
        }

        /// <summary>
        /// Adds PauseOff as the end action and PauseOn as the begin action, the pair read as Pause.
        /// </summary>
        public void AddPauseAcion(Mivonixem mivoNixem)
        {
            StateSchedule.Actions.Add(new StateScheduleAction()
            {
                BeginAction = false,
                Extension = mivoNixem.MobileOrExtension,
                PhoneActionID = (int)PhoneActionID.PauseOff
            });
            StateSchedule.Actions.Add(new StateScheduleAction()
            {
                BeginAction = true,
                Extension = mivoNixem.MobileOrExtension,
                PhoneActionID = (int)PhoneActionID.PauseOn
            });
        }

        /// <summary>
        /// A single PauseOff begin action, read as RemovePause when it is the only action.
        /// </summary>
        public void AddRemovePauseAcion(Mivonixem mivoNixem)
        {
            StateSchedule.Actions.Add(new StateScheduleAction()
            {
                BeginAction = true,
                Extension = mivoNixem.MobileOrExtension,
                PhoneActionID = (int)PhoneActionID.PauseOff // UNPAUSE
            });
        }

        /// <summary>
        /// CallForwardOn begins with the target number as parameter 1, which
        /// TryGetTitleByScheduleType shows after "to"; CallForwardOff ends it.
        /// </summary>
        public void AddCFWDAcion(Mivonixem mivoNixem, string phoneActionParameterNumber)
        {
            StateSchedule.Actions.Add(new StateScheduleAction()
            {
                BeginAction = true,
                Extension = mivoNixem.MobileOrExtension,
                PhoneActionID = (int)PhoneActionID.CallForwardOn, // CFWD
                Parameters = new List<StateScheduleParameter>
                {
                    new StateScheduleParameter
                    {
                        PhoneActionParameterID = 1, // Number
                        Value = phoneActionParameterNumber
                    }
                }
            });
            StateSchedule.Actions.Add(new StateScheduleAction()
            {
                BeginAction = false,
                Extension = mivoNixem.MobileOrExtension,
                PhoneActionID = (int)PhoneActionID.CallForwardOff // CFWD OFF
            });
        }

        /// <summary>
        /// DualCallOn begins with the number as parameter 2, shown in the title after "with";
        /// DualCallOff ends it.
        /// </summary>
        public void AddDualcallAcion(Mivonixem mivoNixem, string phoneActionParameterNumber)
        {
            StateSchedule.Actions.Add(new StateScheduleAction()
            {
                BeginAction = true,
                Extension = mivoNixem.MobileOrExtension,
                PhoneActionID = (int)PhoneActionID.DualCallOn, // Dualcall ON
                Parameters = new List<StateScheduleParameter>
                {
                    new StateScheduleParameter
                    {
                        PhoneActionParameterID = 2, // Number
                        Value = phoneActionParameterNumber
                    }
                }
            });
            StateSchedule.Actions.Add(new StateScheduleAction()
            {
                BeginAction = false,
                Extension = mivoNixem.MobileOrExtension,
                PhoneActionID = (int)PhoneActionID.DualCallOff // Dualcall OFF
            });
        }

        public void AddEmployeeState(EmployeeState employeeState)
        {
            // Setting StartStateID together with StateOnEnd is what makes TryLocateScheduleType
            // return EmployeeState.
            StateSchedule.StartStateID = (int)employeeState;
            StateSchedule.EndStateID = 2;
            StateSchedule.StateOnEnd = 2;
        }
    }

    /// <summary>
    /// Collection model bound to the state schedule URI; InterpretDataModel maps each JSON object
    /// onto a StateSchedule.
    /// </summary>
    public class StateSchedulesREST : ModelCollection<StateSchedule>
    {
        public StateSchedulesREST() :
            base(RA.Uri.GetUriOfStateSchedule())
        {
        }

        public override StateSchedule InterpretDataModel(JObject obj)
        {
            StateSchedule schedule = new StateSchedule();
            // The non-nullable casts need ID, CompanyID, EmployeeID and EndStrategy present with
            // values; the nullable casts give null when a key is missing or null.
            schedule.ID = (int)obj["ID"];
            schedule.CompanyID = (int)obj["CompanyID"];
            schedule.Description = (string)obj["Description"];
            schedule.EmployeeID = (int)obj["EmployeeID"];
            schedule.EndStateID = (int?)obj["EndStateID"];
            schedule.EndStrategy = (StateEndStrategy)(int)obj["EndStrategy"];
            schedule.ForceStateChangeOnEnd = (bool?)obj["ForceStateChangeOnEnd"];
            schedule.Location = (string)obj["Location"];
            schedule.NextStartUTC = (DateTime?)obj["NextStartUTC"];
            schedule.OverrulePriority = (bool?)obj["OverrulePriority"];
            schedule.PlannedEndTime = (DateTime?)obj["PlannedEndTime"];
            schedule.PlannedStartTime = (DateTime?)obj["PlannedStartTime"];
            schedule.StartStateID = (int?)obj["StartStateID"];
            schedule.StartTime = (DateTime?)obj["StartTime"];
            schedule.EndTime = (DateTime?)obj["EndTime"];
            // Runs after StartStateID, and the StateID setter skips null, so StartStateID survives
            // a null StateID.
            schedule.StateID = (int?)obj["StateID"];
            schedule.StateOnEnd = (int?)obj["StateOnEnd"];
            // The Actions key must be present; an empty array has no values and skips the loop.
            if (obj["Actions"].HasValues)
            {
                foreach (JObject action in obj["Actions"].Children<JObject>())
                {
                    StateScheduleAction a = new StateScheduleAction();
                    a.ID = (int)action["ID"];
                    a.BeginAction = (bool)action["BeginAction"];
                    a.Extension = (string)action["Extension"];
                    a.PhoneActionID = (int)action["PhoneActionID"];

                    // Only the first element of Parameters is read, so any further parameters of
                    // an action are dropped.
                    if (action["Parameters"].HasValues)
                    {
                         a.Parameters.Add(new StateScheduleParameter
                         {
                             PhoneActionParameterID = (int)action["Parameters"][0]["PhoneActionParameterID"],
                             Value = (string)action["Parameters"][0]["Value"],
                             ID = (int)action["Parameters"][0]["ID"]
                         });
                    }
                    schedule.Actions.Add(a);
                }
            }
            return schedule;
        }
    }
}
