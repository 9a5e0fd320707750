/*
 * Outcome recorded for a call history entry: unanswered, answered, busy.
 */
namespace WELVANOR.Models
{
	public enum CallHistoryState
	{
		NoAnswer,
		Answer,
		Busy
	}
}
