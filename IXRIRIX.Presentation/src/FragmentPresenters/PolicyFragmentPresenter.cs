/*
 * Gives the policy fragment the session's policies as an array, once, when the fragment attaches;
 * this class never refreshes them.
 */
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain;
using IXRIRIX.Presentation.Fragments;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    public class PolicyFragmentPresenter : FragmentPresenter<IPolicyFragment>
    {
        private readonly UcSession _session;

        public PolicyFragmentPresenter(UcSession session, IViewPresenter parent) : base(parent)
        {
            _session = session;
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();
            Fragment.Policies = _session.Policies.ToArrayWithNullCheck();
        }
    }
}
