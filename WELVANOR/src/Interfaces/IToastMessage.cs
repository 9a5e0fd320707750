/*
 * Shows a toast message for either a long or short period.
 */
namespace WELVANOR.Interfaces
{
	public interface IToastMessage
	{
		void LongAlert(string message);

		void ShortAlert(string message);
	}
}
