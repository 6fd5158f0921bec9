using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.EventArgs;

namespace IXRIRIX.Domain
{
    // Peers over every device of the hub; the devices' events come through with the device's feature as sender.
    public sealed class DeviceHubPeerFeature : IPeerFeature
    {
        private readonly DeviceHub _hub;
        private readonly List<IPeerFeature> _features = new List<IPeerFeature>();

        public DeviceHubPeerFeature(DeviceHub hub)
        {
            _hub = hub;
        }

        public IDevice Device => _hub;
        public string PeerCacheKey => null;
        public int PeerCacheInterval => Features.Select(s => s.PeerCacheInterval).DefaultIfEmpty(3600).Min();

        private IPeerFeature[] Features
        {
            get
            {
                lock (_features) return _features.ToArray();
            }
        }

        private IEnumerable<IPeerFeature> Ready => Features.Where(w => w.Device.IsReady);

        public event EventHandler<PeerRequestEventArgs> IncomingPeerRequest;
        public event EventHandler<MonitoredPeerChangedEventArgs> MonitoredPeerChanged;
        public event EventHandler<AvailabilityEventArgs> MyAvailabilityChanged;
        public event EventHandler MyProfileChanged;

        internal void Attach(IPeerFeature f)
        {
            if (f == null) return;
            lock (_features) _features.Add(f);
            f.IncomingPeerRequest += OnIncomingPeerRequest;
            f.MonitoredPeerChanged += OnMonitoredPeerChanged;
            f.MyAvailabilityChanged += OnMyAvailabilityChanged;
            f.MyProfileChanged += OnMyProfileChanged;
        }

        internal void Detach(IPeerFeature f)
        {
            if (f == null) return;
            lock (_features) _features.Remove(f);
            f.IncomingPeerRequest -= OnIncomingPeerRequest;
            f.MonitoredPeerChanged -= OnMonitoredPeerChanged;
            f.MyAvailabilityChanged -= OnMyAvailabilityChanged;
            f.MyProfileChanged -= OnMyProfileChanged;
        }

        private void OnIncomingPeerRequest(object sender, PeerRequestEventArgs e) => IncomingPeerRequest?.Invoke(sender, e);
        private void OnMonitoredPeerChanged(object sender, MonitoredPeerChangedEventArgs e) => MonitoredPeerChanged?.Invoke(sender, e);
        private void OnMyAvailabilityChanged(object sender, AvailabilityEventArgs e) => MyAvailabilityChanged?.Invoke(sender, e);
        private void OnMyProfileChanged(object sender, System.EventArgs e) => MyProfileChanged?.Invoke(sender, e);

        public PeerFeatureCap[] Caps => Features.Where(w => w.Caps != null).SelectMany(s => s.Caps).Distinct().ToArray();
        public Availability[] SupportedAvailabilities => Features.Where(w => w.SupportedAvailabilities != null).SelectMany(s => s.SupportedAvailabilities).Distinct().ToArray();

        // A peer made for one device goes to that device; a peer of the hub goes to every ready device.
        private IEnumerable<IPeerFeature> For(Peer peer) => peer?.Parent != null && peer.Parent != this ? new[] { peer.Parent } : Ready;

        public async Task<PeerStatus> CheckPeerStatus(Peer peer)
        {
            var all = await Task.WhenAll(For(peer).Select(s => s.CheckPeerStatus(peer.Parent == s ? peer : Rebind(peer, s))));
            return all.FirstOrDefault(f => f != null && f.IsOnline) ?? PeerStatus.Offline();
        }

        private static Peer Rebind(Peer p, IPeerFeature f) => new Peer(f, p.Id, p.Contact, p.ImAddress, p.EmailAddress, p.IsStatic, p.ExtraFields);

        public Task AcceptPeerRequest(PeerRequest peer, bool accept) => peer.PeerFeature == this ? Task.WhenAll(Ready.Select(s => s.AcceptPeerRequest(peer, accept))) : peer.PeerFeature.AcceptPeerRequest(peer, accept);
        public Task UpdateMyProfile(PeerProfile info) => Task.WhenAll(Ready.Select(s => s.UpdateMyProfile(info)));

        public async Task<PeerProfile> FetchMyProfile() => (await Task.WhenAll(Ready.Select(s => s.FetchMyProfile()))).FirstOrDefault(f => f != null);

        public async Task<AvailabilityPair> FetchMyAvailability() => (await Task.WhenAll(Ready.Select(s => s.FetchMyAvailability()))).FirstOrDefault(f => f.Availability != Availability.None);

        public Task UpdateMyAvailability(AvailabilityPair availability) => Task.WhenAll(Ready.Select(s => s.UpdateMyAvailability(availability)));

        public async Task<PeerProfile> FetchPeerProfile(Peer peer) => (await Task.WhenAll(For(peer).Select(s => s.FetchPeerProfile(peer.Parent == s ? peer : Rebind(peer, s))))).FirstOrDefault(f => f != null);

        public async Task<Peer[]> FetchPeers() => (await Task.WhenAll(Ready.Select(s => s.FetchPeers()))).Where(w => w != null).SelectMany(s => s).ToArray();

        public async Task<Peer[]> SearchPeers(SearchParameters p) => (await Task.WhenAll(Ready.Select(s => s.SearchPeers(p)))).Where(w => w != null).SelectMany(s => s).ToArray();

        public async Task<Peer> FetchPeerById(string id) => (await Task.WhenAll(Ready.Select(s => s.FetchPeerById(id)))).FirstOrDefault(f => f != null);

        public Task UnmonitorAll(UnmonitorKind unmonitorKind = UnmonitorKind.Soft) => Task.WhenAll(Ready.Select(s => s.UnmonitorAll(unmonitorKind)));

        public Task Monitor(Peer peer, bool increment = true) => Task.WhenAll(For(peer).Select(s => s.Monitor(peer.Parent == s ? peer : Rebind(peer, s), increment)));

        public Task Unmonitor(Peer peer, UnmonitorKind unmonitorKind = UnmonitorKind.Soft) => Task.WhenAll(For(peer).Select(s => s.Unmonitor(peer.Parent == s ? peer : Rebind(peer, s), unmonitorKind)));

        public MonitoredPeer[] GetMonitoredPeers(bool wantedOnly = false) => Features.SelectMany(s => s.GetMonitoredPeers(wantedOnly) ?? new MonitoredPeer[0]).ToArray();

        public MonitoredPeer GetMonitoredPeerById(string id) => Features.Select(s => s.GetMonitoredPeerById(id)).FirstOrDefault(f => f != null);
    }
}
