/*
 * Online flag with optional extra text; Offline returns a default instance whose IsOnline is
 * false.
 */
namespace IXRIRIX.Common.Device
{
    public class PeerStatus
    {
        public static PeerStatus Offline() => new PeerStatus();

        public bool IsOnline { get; set; }
        public string Extra { get; set; }
    }
}
