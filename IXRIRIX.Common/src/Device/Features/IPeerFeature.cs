/*
 * Declares a device's peer feature. It fetches, searches and monitors peers, answers incoming peer
 * requests, and reads or updates the user's own profile and availability. Monitored peer changes,
 * incoming requests, and changes to the user's own availability and profile are reported through
 * events. A separate profile settings interface fetches and updates settings chosen by type.
 */
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.EventArgs;


namespace IXRIRIX.Common.Device.Features {
    public interface IPeerFeature : IFeature {
        string PeerCacheKey { get; }
        int PeerCacheInterval { get; }
        Task<PeerStatus> CheckPeerStatus(Peer peer);
        PeerFeatureCap[] Caps { get; }
        Availability[] SupportedAvailabilities { get; }
        Task AcceptPeerRequest(PeerRequest peer, bool accept);
        Task UpdateMyProfile(PeerProfile info);
        Task<PeerProfile> FetchMyProfile();
        Task<AvailabilityPair> FetchMyAvailability();
        Task UpdateMyAvailability(AvailabilityPair availability);
        Task<PeerProfile> FetchPeerProfile(Peer peer);
        Task<Peer[]> FetchPeers();
        Task<Peer[]> SearchPeers(SearchParameters p);
        Task<Peer> FetchPeerById(string id);
        /// <summary>
        /// Default arguments are copied into call sites at compile time. Changing
        /// UnmonitorKind.Soft or true here only reaches callers once they are rebuilt.
        /// </summary>
        Task UnmonitorAll(UnmonitorKind unmonitorKind = UnmonitorKind.Soft);
        Task Monitor(Peer peer, bool increment = true);
        Task Unmonitor(Peer peer, UnmonitorKind unmonitorKind = UnmonitorKind.Soft);
        MonitoredPeer[] GetMonitoredPeers(bool wantedOnly = false);
        MonitoredPeer GetMonitoredPeerById(string id);
        event System.EventHandler<PeerRequestEventArgs> IncomingPeerRequest;
        event System.EventHandler<MonitoredPeerChangedEventArgs> MonitoredPeerChanged;
        event System.EventHandler<AvailabilityEventArgs> MyAvailabilityChanged;
        event System.EventHandler MyProfileChanged;
    }
    /// <summary>
    /// Unlike the peer feature, it does not extend IFeature, so it has no Device property.
    /// </summary>
    public interface IProfileSettingsFeature {
        Task<ProfileSettings.IProfileSetting> FetchSetting(System.Type settingType);
        Task<ProfileSettings.IProfileSetting[]> FetchSettings();
        Task UpdateSetting(ProfileSettings.IProfileSetting callSetting);
    }
}
