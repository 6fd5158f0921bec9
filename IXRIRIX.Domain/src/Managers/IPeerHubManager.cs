/*
 * Contract for the peer hub: the user's own profile and availability, peer profiles, avatars and
 * monitoring, peer requests, peer search and feature capabilities, with events for each kind of
 * change.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Domain.EventArgs;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.Managers
{
    public interface IPeerHubManager
    {
        Task AcceptPeerRequest(PeerRequest r, bool accept);
        Task UpdateMyProfile(PeerProfile info);

        PeerProfile MyProfile { get; }
        Availability[] SupportedAvailabilities { get; }
        AvailabilityPair Availability { get; }
        Task SetMyAvailability(AvailabilityPair availability);

        MyState MyAvailabilityState { get; }
        MyState MyProfileState { get; }

        /// <summary>
        /// EnqueuePeerProfile returns nothing while the by-tel variant returns a bool; fetched
        /// profiles arrive through PeerProfileFetched, and GetPeerProfile reads one synchronously.
        /// </summary>
        void EnqueuePeerProfile(PeerHubPeerModel peer, bool force);
        bool EnqueuePeerProfileByTel(string tel, bool force);

        Task<RawImage> FetchAvatarByTel(string tel);
        PeerProfileModel GetPeerProfile(PeerHubPeerModel peer);

        /// <summary>
        /// One call covers a batch: the monitor flag applies to every peer in the array.
        /// </summary>
        void EnqueueMonitorPeer(PeerHubPeerModel[] peers, bool monitor);

        ContactModel FindContactByTel(string tel);

        /// <summary>
        /// IsCapReady checks one capability, AvailableCaps lists them, and CapReadyChanged reports
        /// each change with the cap and its ready flag.
        /// </summary>
        bool IsCapReady(PeerFeatureCap cap);
        PeerFeatureCap[] AvailableCaps { get; }

        Task<PeerHubPeerModel[]> SearchPeers(SearchParametersModel q);

        IEnumerable<PeerHubPeerModel> Peers { get; }

        PeerRequest[] PeerRequests { get; }

        bool IsLargeMode { get; }

        event EventHandler PeersChanged;
        event EventHandler LargeModeChanged;

        PeerHubPeerInfoModel GetPeerInfo(PeerHubPeerModel id);

        event EventHandler<FetchPeerHubModelEventArgs> PeerProfileFetched;
        event EventHandler<PeerHubPeerInfoModelEventArgs> PeerInfoUpdated;
        event EventHandler AvailabilityChanged;
        event EventHandler MyProfileChanged;
        event EventHandler<PeerHubModelEventArgs> PeerProfileChanged;
        event EventHandler<PeerRequestEventArgs> IncomingPeerRequest;
        event EventHandler<PeerCapReadyChangedEventArgs> CapReadyChanged;

        PeerHubPeerModel FindPeerById(string id);
    }
}
