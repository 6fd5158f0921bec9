using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    // Base of the peer lists: asks the peer hub for the profiles of the peers that come on screen.
    public class PresenceListFragmentPresenter<T> : FragmentPresenter<T> where T : IPresenceListFragment
    {
        // Ids of the peers whose profile was already asked for while they were listed.
        private readonly HashSet<string> _index = new HashSet<string>();

        public PresenceListFragmentPresenter(IPeerHubManager peerHubManager, UcSession session, IViewPresenter parent)
            : base(parent)
        {
            PeerHubManager = peerHubManager;
            Session = session;
        }

        public IPeerHubManager PeerHubManager { get; }

        public UcSession Session { get; }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();
            Fragment.VisiblePeersChanged += FragmentOnVisiblePeersChanged;
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();
            Fragment.VisiblePeersChanged -= FragmentOnVisiblePeersChanged;
        }

        private void FragmentOnVisiblePeersChanged(object sender, System.EventArgs e)
        {
            OnFragment(f => OnVisiblePeersChanged(f.VisiblePeers));
        }

        protected void OnVisiblePeersChanged(IEnumerable<PeerHubModelViewModel> peers)
        {
            foreach (var peer in (peers ?? Enumerable.Empty<PeerHubModelViewModel>()).Select(s => s?.Peer).Where(w => w != null))
            {
                if (_index.Add(peer.Id))
                    PeerHubManager.EnqueuePeerProfile(peer, false);
            }
        }

        // Keeps only the peers still listed, so a peer that comes back is asked for again.
        protected void ResetIndex(IEnumerable<PeerHubModelViewModel> peers)
        {
            _index.IntersectWith(peers.Where(w => w?.Peer != null).Select(s => s.Peer.Id));
        }
    }
}
