/*
 * Log entry tags; the connection managers use AsterisksConnection and CommunicatorConnection.
 */
namespace WELVANOR.Helpers
{
	public enum LogTagType
	{
		General,
		RESTApi,
		AsterisksConnection,
		AsterisksEvent,
		CommunicatorConnection,
		CommunicatorEvent,
		PhonesActivity,
		Transfercall

	}
}
