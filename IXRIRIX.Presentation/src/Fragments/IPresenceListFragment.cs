/*
 * Declares a fragment exposing the currently visible peers and a plain event for changes to that
 * set.
 */
using System.Collections.Generic;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Fragments
{
    public interface IPresenceListFragment : IFragment
    {
        IEnumerable<PeerHubModelViewModel> VisiblePeers { get; }
        event System.EventHandler VisiblePeersChanged;
    }
}
