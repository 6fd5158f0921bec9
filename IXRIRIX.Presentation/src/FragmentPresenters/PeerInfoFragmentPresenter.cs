/*
 * Shows details of one peer chosen by the parent view and keeps them current. Changes to peers,
 * favourites, devices and the parent view state all lead to OnPeersChanged, which discards the
 * current PeerHubModelViewModel and builds a new one for the peer named in ParentViewState. While
 * a peer is shown it is registered for monitoring and a profile fetch is queued. Profile and info
 * updates for that peer are applied to the existing view model without a rebuild. The presenter is
 * itself the services object and lifecycle owner for the view models it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Presentation.LifecycleStates;
using IXRIRIX.Domain;
using IXRIRIX.Domain.EventArgs;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    public class PeerInfoFragmentPresenter : FragmentPresenter<IPeerInfoFragment>,
        PeerHubModelViewModel.IServices, AddressBookRecordTypeViewModel.IServices, ContactViewModel.IServices,
        CrmAddinActionViewModel.IServices, CrmRelatedDataRecordViewModel.IServices, SearchAddressBookRecordViewModel.IServices,
        ViewModelWithLifecycle.IOwner
    {

        public IAddinActionImageProfileProvider AddinActionImageProfileProvider => null;
        public IAddinImageProfileProvider AddinImageProfileProvider => null;
        public IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider => Fragment?.HookStateThumbnailImageProfileProvider;
        public IHookStateImageProfileProvider HookStateImageProfileProvider => Fragment?.HookStateImageProfileProvider;
        public IThumbnailImageProfileProvider ThumbnailImageProfileProvider => null;
        public IAvailabilityImageProfileProvider AvailabilityImageProfileProvider => Fragment?.AvailabilityImageProfileProvider;
        public UcSession Session { get; }
        public IConfigManager ConfigManager { get; }
        public IPeerHubManager PeerHubManager { get; }
        public ICrmAddinManager CrmAddinManager { get; }
        public IMergedCallHubManager MergedCallHubManager { get; }
        public IAgentManager AgentManager { get; }

        private readonly IFavouritesManager _favouritesManager;
        /// <summary>
        /// The peer last registered for monitoring, so detaching can unregister it; null when no
        /// peer was resolved.
        /// </summary>
        private PeerHubPeerModel _unmonitorPeer;

        public PeerInfoFragmentPresenter(IPeerHubManager peerHubManager, UcSession session,
            IFavouritesManager favouritesManager, IViewPresenter parent, IConfigManager configManager,
            ICrmAddinManager crmAddinManager, IMergedCallHubManager mergedCallHubManager, IAgentManager agentManager) : base(parent)
        {
            Session = session;
            PeerHubManager = peerHubManager;
            AgentManager = agentManager;
            _favouritesManager = favouritesManager;
            ConfigManager = configManager;
            CrmAddinManager = crmAddinManager;
            MergedCallHubManager = mergedCallHubManager;
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();
            // Besides removing the handlers added on attach, stops monitoring the peer that was
            // shown.
            if (_unmonitorPeer is object)
                PeerHubManager.EnqueueMonitorPeer(new[] { _unmonitorPeer }, false);
            _favouritesManager.FavouritesChanged -= ViewOnStateChanged;
            PeerHubManager.PeersChanged -= ViewOnStateChanged;
            PeerHubManager.PeerInfoUpdated -= PeerHubManagerOnPeerInfoUpdated;
            PeerHubManager.PeerProfileFetched -= PeerHubManagerOnPeerProfileFetched;
            Session.DeviceHub.DeviceAdded -= DeviceHubOnDeviceAdded;
            // Removing a device is handled by the same method as adding one; both rebuild the peer
            // view.
            Session.DeviceHub.DeviceRemoved -= DeviceHubOnDeviceAdded;
            Session.DeviceHub.DeviceReadyChanged -= DeviceHubOnDeviceReadyChanged;
            Fragment.Peer?.Deactivate(this);
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();
            _favouritesManager.FavouritesChanged += ViewOnStateChanged;
            PeerHubManager.PeersChanged += ViewOnStateChanged;
            PeerHubManager.PeerInfoUpdated += PeerHubManagerOnPeerInfoUpdated;
            PeerHubManager.PeerProfileFetched += PeerHubManagerOnPeerProfileFetched;
            Session.DeviceHub.DeviceReadyChanged += DeviceHubOnDeviceReadyChanged;
            Session.DeviceHub.DeviceAdded += DeviceHubOnDeviceAdded;
            Session.DeviceHub.DeviceRemoved += DeviceHubOnDeviceAdded;
        }

        private void PeerHubManagerOnPeerProfileFetched(object sender, FetchPeerHubModelEventArgs e)
        {
            OnFragment(f =>
            {
                // A fetched profile is applied only when it belongs to the peer on screen.
                if (f.Peer is object && f.Peer.Peer.Id == e.Peer.Id)
                    f.Peer.UpdateFromProfile(e.Result);
            });
        }

        private void PeerHubManagerOnPeerInfoUpdated(object sender, PeerHubPeerInfoModelEventArgs e)
        {
            OnFragment(f =>
            {
                if (f.Peer is null) { return; }
                // ParseId splits the view model's Id into four parts, and only the first is
                // compared with the updated info's Id.
                PeerHubModelViewModel.ParseId(f.Peer.Id, out var peerId, out var _, out var _, out var _);

                if (peerId == e.PeerInfo.Id)
                    f.Peer.UpdateFrom(e.PeerInfo);
            });
        }

        private void DeviceHubOnDeviceReadyChanged(object sender, DeviceReadyChangedEventArgs e)
        {
            // Only a device becoming ready triggers a rebuild; becoming not ready does not.
            if (e.IsReady)
                OnDevicesChanged();
        }

        protected override void OnParentViewStateChanged(StateObject state)
        {
            OnPeersChanged();
        }

        private void DeviceHubOnDeviceAdded(object sender, DeviceLoadedEventArgs e)
        {
            OnDevicesChanged();
        }

        private void OnDevicesChanged()
        {
            OnPeersChanged();
        }

        private void OnPeersChanged()
        {
            OnFragment(fragment =>
            {
                // OnPeersChanged(f) reads ParentViewState.Items, so the rebuild waits until the
                // parent has a state.
                if (ParentViewState != null)
                    OnPeersChanged(fragment);
            });
        }

        private void ViewOnStateChanged(object sender, System.EventArgs e)
        {
            OnPeersChanged();
        }

        /// <summary>
        /// The old peer is unregistered before the new one is registered. When both are the same
        /// peer, the last queued request turns monitoring back on.
        /// </summary>
        private void OnPeersChanged(IPeerInfoFragment f)
        {
            if (f.Peer is object)
            {
                PeerHubManager.EnqueueMonitorPeer(new[] { f.Peer.Peer }, false);
                f.Peer.Deactivate(this);
                f.Peer = null;
            }

            PeerHubPeerModel peer = null;
            // A "#PeerId" item resolved against the manager's peers wins. Otherwise the stored
            // "#PeerHubPeerModel" entry is used.
            var peerId = (string)ParentViewState.Items.GetValueOrDefault("#PeerId");
            if (peerId is object) peer = PeerHubManager.FindPeerById(peerId);
            if (peer is null)
            {
                peer = (PeerHubPeerModel)ParentViewState.Items["#PeerHubPeerModel"];
                if (peer is object)
                {
                    // Prefer the current peer from the peers collection over a possibly outdated copy
                    var p = PeerHubManager.FindPeerById(peer.Id);
                    if (p is object) peer = p;
                }
            }

            // When no peer is found, the fragment keeps no view model and nothing is remembered
            // for unmonitoring.
            if (peer is null) { _unmonitorPeer = null; return; }

            PeerHubManager.EnqueueMonitorPeer(new[] { peer }, true);
            PeerHubManager.EnqueuePeerProfile(peer, true);
            _unmonitorPeer = peer;

            // The favourite and always-monitored flags are read only here, so a FavouritesChanged
            // event updates them by rebuilding the view model.
            var vm = new PeerHubModelViewModel(peer, _favouritesManager.IsFavourite(peer.Id),
                _favouritesManager.IsAlwaysMonitored(peer.Id), string.Empty, this).ActivateInline(this);
            vm.UpdateFromPeerHubManager();
            f.Peer = vm;
        }
    }
}
