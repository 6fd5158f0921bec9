/*
 * Supplies the demo device's peer list. PopulatePeers fills a dictionary keyed by peer id, which
 * FetchPeers and FetchPeerById then read. Monitoring always succeeds and unmonitoring does
 * nothing, so every peer can be monitored.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;

namespace Device.Demo
{
    internal class DemoPeerFeature : PeerFeature<DemoDevice>
    {
        private readonly Dictionary<string, Peer> _peers =new Dictionary<string, Peer>();

        public DemoPeerFeature(DemoDevice parent) : base(parent)
        {
        }

        public Task PopulatePeers()
        {
            // Creates 100 peers with ids peer0 to peer99 at the example domain. Each gets a random
            // ten-digit numeric contact number and a shared display name.
            var peers = Enumerable.Range(0, 100).Select(s => new Peer(this, $"peer{s}@demodevice.example",
                base.Device.CreateContact(new ContactInfo(AlwaysRandom.RandomNumericString(10), "Peer Peerson")))).ToArray();

            // Clearing first means a second call replaces the peers instead of adding to them. The
            // ids are unique, so ToDictionary keyed by Id does not hit a duplicate key.
            _peers.Clear();
            _peers.AddRange(peers.ToDictionary(d => d.Id));

            return Task.CompletedTask;
        }

        protected override Task<MonitorResult> InnerMonitorPeer(Peer peer)
        {
            return Task.FromResult(MonitorResult.Valid);
        }

        protected override Task InnerUnmonitorPeer(Peer peer)
        {
            return Task.CompletedTask;
        }

        public override Task<Peer[]> FetchPeers()
        {
            return Task.FromResult(_peers.Values.ToArray());
        }

        public override Task<Peer> FetchPeerById(string id)
        {
            return Task.FromResult(_peers.GetValueOrDefault(id));
        }
    }
}
