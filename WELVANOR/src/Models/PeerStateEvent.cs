/*
 * Event describing one extension's peer: its IP address and port, phone type, firmware and a
 * PeerState value, all set through properties.
 */
namespace WELVANOR.Models
{
    public class PeerStateEvent : AsteriskEvent
    {
        public string Extension { get; set; }
        public string IpAddress { get; set; }
        public int IpPort { get; set; }
        public string PhoneType { get; set; }
        public string Firmware { get; set; }
        public PeerState State { get; set; }

        public PeerStateEvent()
        {

        }
    }
}
