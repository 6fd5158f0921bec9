/*
 * When a monitored peer is invalidated, HookState.NoMonitor is also written into the peer's info,
 * so the peer appears as unmonitored.
 */
using System.Collections.Generic;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;

namespace Device.Daldevan
{
    public class DaldevanMonitoredPeer : MonitoredPeer
    {
        public DaldevanMonitoredPeer(Peer peer) : base(peer)
        {
        }

        public override void MakeInvalid(string message = null)
        {
            base.MakeInvalid(message);
            Info.UpdateFrom(new Dictionary<string, object>
            {
                [nameof(BundleValues.HookState)] = HookState.NoMonitor
            });
        }
    }
}
