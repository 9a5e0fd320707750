/*
 * App theme choice: follow the device, light, or dark.
 */
namespace WELVANOR.Models
{
	public enum Theme
	{
		DeviceDefault,
		Light,
		Dark
	}
}
