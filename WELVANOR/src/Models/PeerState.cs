/*
 * Peer connection quality: not connected, badly connected, or connected.
 */
namespace WELVANOR.Models
{
	public enum PeerState
	{
		NotConnected,
		BadConnection,
		Connected
	}
}
