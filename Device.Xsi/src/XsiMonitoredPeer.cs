/*
 * Keeps a monitored peer's hook state in step in both directions between its CallHub and its Info
 * bundle. Hook changes raised by the CallHub are written into Info together with the hub's other
 * party and direction. Info updates that include HookState are pushed back onto the CallHub.
 * Invalidating the peer marks it NoMonitor, and detaching a still-valid peer resets it to Unknown.
 */
using System.Collections.Generic;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Misc;

namespace Device.Xsi
{
    public sealed class XsiMonitoredPeer : MonitoredPeer
    {
        public XsiMonitoredPeer(ITelephonyFeature parent, Peer peer) : base(peer)
        {
            CallHub = new CallHub(parent, peer.Id);
            CallHub.HookStateChanged += CallHubOnHookStateChanged;
            Info.Updated += InfoOnUpdated;
        }

        private void CallHubOnHookStateChanged(object sender, HookStateChangedEventArgs e)
        {
            Info.UpdateFrom(new Dictionary<string, object>
            {
                {"HookState", e.NewState},
                {"OtherParty", CallHub.OtherParty},
                {"DirectionState", CallHub.DirectionState}
            });
        }

        public CallHub CallHub { get; }

        private void InfoOnUpdated(object sender, UpdatedEventArgs e)
        {
            var bundle = (Bundle) sender;
            if (e.UpdateResult.Contains("HookState"))
                CallHub.HookState = bundle.GetAs("HookState", out HookState hs) ? hs : HookState.Unknown;
        }

        public override void MakeInvalid(string message = null)
        {
            base.MakeInvalid(message);
            Info.UpdateFrom(new Dictionary<string, object>
            {
                {"HookState", HookState.NoMonitor}
            });
        }

        public override void Detach()
        {
            base.Detach();
            // Returning here keeps the NoMonitor state written by MakeInvalid from being
            // overwritten with Unknown.
            if (IsInvalid) return;
            Info.UpdateFrom(new Dictionary<string, object>
            {
                {"HookState", HookState.Unknown}
            });
        }
    }
}
