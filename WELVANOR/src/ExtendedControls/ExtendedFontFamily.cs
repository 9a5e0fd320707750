/*
 * Font families for extended controls: system default or two named families.
 */
namespace WELVANOR.ExtendedControls
{
	public enum ExtendedFontFamily
	{
		SystemDefaultFont,
		FontAwesome5Solid,
		Fontello
	}
}
