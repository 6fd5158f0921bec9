using IXRIRIX.Common.Device;

namespace Device.XmppSimple
{
    public class XmppMonitoredPeer : MonitoredPeer
    {
        public XmppMonitoredPeer(Peer peer) : base(peer)
        {
        }
    }
}
