/*
 * Calendar availability states, with NoData when nothing is known.
 */
namespace WELVANOR.Models
{
	public enum CalendarEventStatus
	{
		NoData,
		Free,
		Busy,
		OOF,
		Tentative
	}
}
