/*
 * Socket connection states: connected, online, failed, offline, or force closed.
 */
namespace WELVANOR.Services
{
	public enum SocketConnectionState
	{
		Connected,
		Online,
		Failed,
		Offline,
		ForceClosed
	}
}
