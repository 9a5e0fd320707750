/*
 * Four box placements: start or end, each optionally expanding.
 */
namespace WELVANOR.ExtendedControls
{
	public enum BoxLayout
	{
		Start,
		End,
		StartAndExpand,
		EndAndExpand
	}
}
