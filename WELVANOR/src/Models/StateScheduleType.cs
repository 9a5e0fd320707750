namespace WELVANOR.Models
{
	/// <summary>
	/// Kinds of scheduled state change, including removal of DND and pause.
	/// </summary>
	public enum StateScheduleType
	{
		EmployeeState,
		DND,
		Pause,
		CallForward,
		DualCall,
		RemoveDND,
		RemovePause,
		Unknown
	}
}
