/*
 * Kinds of change an observable list reports: add, remove, clear.
 */
namespace WELVANOR.Helpers
{
	public enum ObservableListChangedAction
	{
		Add,
		Remove,
		Clear
	}
}
