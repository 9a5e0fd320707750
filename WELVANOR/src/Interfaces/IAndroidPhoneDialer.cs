/*
 * Platform hook that places a phone call directly to a number.
 */
namespace WELVANOR.Interfaces
{
	public interface IAndroidPhoneDialer
	{
		void PlaceDirectPhoneCall(string number);
	}
}
