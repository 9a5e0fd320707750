/*
 * Background choice for extended controls: the default background, or none.
 */
namespace WELVANOR.ExtendedControls
{
	public enum BackgroundColorSelection
	{
		Default,
		None
	}
}
