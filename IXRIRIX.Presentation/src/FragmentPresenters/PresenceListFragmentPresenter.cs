/*
 * Fixes the generic presence list presenter to IPresenceListFragment and passes its dependencies
 * on; all behaviour lives in the base class.
 */
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Presentation.Fragments;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    public class PresenceListFragmentPresenter : PresenceListFragmentPresenter<IPresenceListFragment>
    {
        public PresenceListFragmentPresenter(IPeerHubManager peerHubManager, UcSession session, IViewPresenter parent)
            : base(peerHubManager, session, parent)
        {
        }
    }
}
