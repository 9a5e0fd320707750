/*
 * Row display mode, either default or search.
 */
namespace WELVANOR.Models
{
	public enum RowMode
	{
		Default,
		Search
	}
}
