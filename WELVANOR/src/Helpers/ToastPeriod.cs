/*
 * Two toast display durations, short or long.
 */
namespace WELVANOR.Helpers
{
	public enum ToastPeriod
	{
		ShortPeriod,
		LongPeriod
	}
}
