using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Device.Xsi.Client;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;

namespace Device.Xsi
{
    // Peers are the users of the group or enterprise directory. A monitored peer is put on the user's busy lamp field
    // list and its calls are subscribed to, so its hook state follows them.
    public abstract class XsiPeerFeature<T> : PeerFeature<T> where T : XsiDevice
    {
        private const int PageSize = 1000;

        protected XsiPeerFeature(T device) : base(device)
        {
        }

        protected abstract Task InnerPostBusyLampField(BusyLampField blf);
        protected abstract Task<BusyLampField> InnerGetBusyLampField();
        protected abstract Task<IXsiGroup> InnerFetchPeersPage(string userId, int start, int count);
        protected abstract Task<IXsiGroup> InnerSearchPeers(SearchParameters p);

        private Peer[] ToPeers(IXsiGroup group) =>
            (group?.Users ?? new IXsiUserDetails[0]).Where(u => !string.Equals(u.userId, Device.OwnerUserId, System.StringComparison.OrdinalIgnoreCase))
                .Select(u => u.ToPeer(Device, false, Branding.Xsi.ImAddressField.Value)).ToArray();

        public override async Task<Peer[]> FetchPeers()
        {
            var peers = new List<Peer>();
            for (var start = 0; ; start += PageSize)
            {
                var page = await InnerFetchPeersPage(null, start, PageSize);
                var users = page?.Users?.Count() ?? 0;
                peers.AddRange(ToPeers(page));
                if (users < PageSize || start + users >= page.TotalAvailableRecords) break;
            }
            return peers.ToArray();
        }

        public override async Task<Peer> FetchPeerById(string id) => ToPeers(await InnerFetchPeersPage(id, 0, 1)).FirstOrDefault();

        public override async Task<Peer[]> SearchPeers(SearchParameters p) => ToPeers(await InnerSearchPeers(p));

        protected override MonitoredPeer CreateMonitoredPeer(Peer peer) => new XsiMonitoredPeer(Device.TelephonyFeature(), peer);

        protected override async Task<MonitorResult> InnerMonitorPeer(Peer peer)
        {
            var blf = await InnerGetBusyLampField() ?? new BusyLampField();
            var users = (blf.users ?? new UserDetailInfo[0]).ToList();
            if (users.All(u => u.userId != peer.Id))
            {
                users.Add(new UserDetailInfo { userId = peer.Id });
                blf.users = users.ToArray();
                await InnerPostBusyLampField(blf);
            }
            return await Device.Subscribe(peer.Id, EventPackage.AdvancedCall, false) ? MonitorResult.Valid : MonitorResult.Detached;
        }

        protected override async Task InnerUnmonitorPeer(Peer peer)
        {
            await Device.Unsubscribe(peer.Id);
            var blf = await InnerGetBusyLampField();
            if (blf?.users?.Any(u => u.userId == peer.Id) == true)
            {
                blf.users = blf.users.Where(u => u.userId != peer.Id).ToArray();
                await InnerPostBusyLampField(blf);
            }
        }

        // After (re)connecting: the owner's own calls, then the peers that were monitored before.
        public async Task InitialSubscription(string userId)
        {
            await Device.Subscribe(userId, EventPackage.AdvancedCall, true);
            foreach (var mp in GetMonitoredPeers())
            {
                await Device.Subscribe(mp.Id, EventPackage.AdvancedCall, false);
            }
        }
    }
}
