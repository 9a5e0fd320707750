namespace WELVANOR.Models
{
	/// <summary>
	/// Action when a scheduled state ends: force change, message, popup, nothing.
	/// </summary>
	public enum StateEndStrategy
	{
		ForceChangeOnEnd,
		MessageOnEnd,
		MessageOnEndWithPopup,
		Nothing
	}
}
