/*
 * Stored record of an employee state: its state ID, start, optional planned and actual end, end
 * state and end strategy, plus the phone actions belonging to it. Each action targets an extension
 * with a phone action ID, uses BeginAction to separate start actions from end actions, and holds
 * parameters keyed by PhoneActionParameterID.
 */
using System;
using System.Collections.Generic;

namespace WELVANOR.Models
{
    public class EmployeeStateEntry : BaseModel
    {
        public int ID { get; set; }
        public int CompanyID { get; set; }
        public int EmployeeID { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime? EndedAt { get; set; }
        public int StateID { get; set; }
        public DateTime? PlannedEndTime { get; set; }
        public int? EndStateID { get; set; }
        public StateEndStrategy EndStrategy { get; set; }
        public List<EmployeeStateEntryAction> Actions { get; set; }
        public string CreatedUser { get; set; }
    }

    public class EmployeeStateEntryAction : BaseModel
    {
        public EmployeeStateEntryAction()
        {
            // Parameters starts as an empty list, so callers can add to it without creating one
            // first.
            Parameters = new List<EmployeeStateEntryParameter>();
        }

        public int ID { get; set; }
        public string Extension { get; set; }
        public int PhoneActionID { get; set; }
        public bool BeginAction { get; set; }

        public List<EmployeeStateEntryParameter> Parameters { get; set; }
    }

    public class EmployeeStateEntryParameter
    {
        public int ID { get; set; }
        public int PhoneActionParameterID { get; set; }
        public string Value { get; set; }
    }
}
