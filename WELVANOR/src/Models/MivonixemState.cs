/*
 * Numbered phone and presence states, from Speaking (1) to Unknown (10).
 */
namespace WELVANOR.Models
{
	public enum MivonixemState
	{
		Speaking = 1,
		Ringing = 2,
		Hold = 3,
		MusicHold = 4,
		DND = 5,
		Paused = 6,
		CalendarBusy = 7,
		Online = 8,
		Offline = 9,
		Unknown = 10
	}
}
