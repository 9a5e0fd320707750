/*
 * Call history categories: incoming, outgoing, missed, or rejected calls.
 */
namespace WELVANOR.Models
{
	public enum CallHistoryStateDirection
	{
		Incoming,
		Outgoing,
		Missed,
		Rejected
	}
}
