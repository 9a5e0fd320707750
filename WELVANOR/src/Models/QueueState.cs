/*
 * Queue availability states: available, busy, offline, or disabled.
 */
namespace WELVANOR.Models
{
	public enum QueueState
	{
		Available,
		Busy,
		Offline,
		Disable
	}
}
