/*
 * Employee presence states with explicit numbers; values jump from 11 to 20, and zero has no name.
 */
namespace WELVANOR.Models
{
	public enum EmployeeState
	{
		NotRegistered = 1,
		Available = 2,
		Busy = 3,
		BusyOut = 4	,
		VacationFree = 5,
		Sick = 6,
		Break = 7,
		Lunch = 8,
		GoneHome = 9,
		Other = 10,
		Meeting = 11,
		Specify = 20,
		Unknown = 21
	}
} 
