/*
 * Call direction; Unknown is the default zero value, incoming or outgoing otherwise.
 */
namespace WELVANOR.Models
{
	public enum CallDirection
	{
		Unknown,
		IncommingCall,
		OutgoingCall
	}
}
