/*
 * Numbered on/off action codes for DND, pause, forwarding, NOC, and dual call.
 */
namespace WELVANOR.Models
{
	public enum PhoneActionID
	{
		DNDOff = 1,
		DNDOn = 3,
		PauseOff = 4,
		PauseOn = 5,
		CallForwardOff = 6,
		CallForwardOn = 7,
		NOCOff = 8,
		NOCOn = 9,
		DualCallOn = 10,
		DualCallOff = 11
	}
}
