/*
 * Keeps a bindable list of call-center view models in step with the agent manager while a fragment
 * is attached. Attaching subscribes to the manager's reload and info-changed events, hands the
 * fragment the shared collection and builds the list once. Each reload discards and rebuilds every
 * view model, while an info change reloads only the one row found by id through the index
 * dictionary. Detaching removes both subscriptions.
 */
using System.Collections.Generic;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.ViewModels;
using System.Linq;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    public class CallCenterListFragmentPresenter : FragmentPresenter<ICallCenterListFragment>,
        ViewModelWithLifecycle.IOwner
    {
        private readonly IAgentManager _agentManager;
        private readonly ObservableCollectionEx<CallCenterViewModel> _callCenters = new ObservableCollectionEx<CallCenterViewModel>();
        /// <summary>
        /// Lookup by call-center Id for info-change events; it is rebuilt together with
        /// _callCenters, so both hold the same view models.
        /// </summary>
        private readonly Dictionary<string, CallCenterViewModel> _callCentersIndex = new Dictionary<string, CallCenterViewModel>();

        public CallCenterListFragmentPresenter(IAgentManager agentManager, IViewPresenter parent)
            : base(parent)
        {
            this._agentManager = agentManager;
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();

            this._agentManager.Reloaded -= this.AgentManagerOnCallCentersChanged;
            this._agentManager.CallCenterInfoChanged -= this.AgentManagerOnCallCenterInfoChanged;
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();

            this._agentManager.Reloaded += this.AgentManagerOnCallCentersChanged;
            this._agentManager.CallCenterInfoChanged += this.AgentManagerOnCallCenterInfoChanged;

            this.Fragment.CallCenters = this._callCenters;

            this.OnCallCentersChanged();
        }

		private void OnCallCentersChanged()
        {
            // Old view models are deactivated before the index is cleared, because after Clear the
            // presenter no longer holds them.
            this._callCentersIndex.Values.ForEach(f => f.Deactivate(this));

            this._callCentersIndex.Clear();
            // ToDictionary throws if the manager lists two call centers with the same Id.
            this._callCentersIndex.AddRange(this._agentManager.CallCenters.Select(s =>
                {
                    var callCenterViewModel = new CallCenterViewModel(s).ActivateInline(this);
                    callCenterViewModel.LoadFromBundle(this._agentManager.GetCallCenterInfo(s.Id), null);
                    return callCenterViewModel;
                }).ToDictionary(d => d.Id, d => d));

            this._callCenters.Clear();
            this._callCenters.AddRange(this._callCentersIndex.Values);
        }

        private void AgentManagerOnCallCenterInfoChanged(object sender, IXRIRIX.Domain.EventArgs.CallCenterInfoChangedEventArgs e)
        {
            var vm = this._callCentersIndex.GetValueOrDefault(e.CallCenterId);
            // Unknown ids are ignored; unlike the reload handler, this does not go through
            // OnFragment.
            vm?.LoadFromBundle(e.Bundle, null);
        }

        private void AgentManagerOnCallCentersChanged(object sender, System.EventArgs e)
        {
            this.OnFragment(f => this.OnCallCentersChanged());
        }
    }
}
