/*
 * Phone number kinds with explicit values, where Unknown is 10.
 */
namespace WELVANOR.Models
{
	public enum PhoneType
	{
		Extension = 1,
		Mobile = 2,
		Fax = 3,
		Fixed = 4,
		Unknown = 10
	}
}
