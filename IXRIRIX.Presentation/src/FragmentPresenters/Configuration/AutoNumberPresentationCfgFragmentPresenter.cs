/*
 * Keeps a live list of outgoing numbers for the auto number presentation settings, and moves the
 * feature's enabled flag, matching mode and default number id between the fragment and the
 * configuration blob's Items. On attach, the fragment is bound once to the _numbers collection.
 * That same collection is then cleared and refilled in place each time the agent manager raises
 * Reloaded, so the fragment sees changes without being rebound. Every number view model is
 * activated with this presenter as owner and deactivated before it leaves the list, and the
 * Reloaded handler is removed on detach.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.FragmentPresenters.Configuration
{
    public class AutoNumberPresentationCfgFragmentPresenter : FragmentPresenter<IAutoNumberPresentationCfgFragment>, ICfgFragmentPresenter, ViewModelWithLifecycle.IOwner
    {
        private readonly IAgentManager _agentManager;
        /// <summary>
        /// This collection is handed to the fragment once and afterwards only cleared and refilled;
        /// swapping in a new instance would leave the fragment bound to the old one.
        /// </summary>
        private readonly ObservableCollectionEx<OutgoingNumberViewModel> _numbers = new ObservableCollectionEx<OutgoingNumberViewModel>();

        public AutoNumberPresentationCfgFragmentPresenter(IViewPresenter parent, IAgentManager agentManager)
            :
            base(parent)
        {
            _agentManager = agentManager;
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();

            base.Fragment.DefaultAnpOutgoingNumbers = _numbers;

            _agentManager.Reloaded += AgentManagerOnCallCentersChanged;

            // The first fill uses the fragment that was just attached; later fills come from the
            // Reloaded handler through OnFragment.
            ReloadNumbers(Fragment);
        }

        private void AgentManagerOnCallCentersChanged(object sender, System.EventArgs e)
        {
            OnFragment(ReloadNumbers);
        }

        private void ReloadNumbers(IAutoNumberPresentationCfgFragment f)
        {
            // New view models are built and activated before the old ones are deactivated and
            // cleared, and then the default entry goes first. For example, three outgoing numbers
            // give a four-item list with the default entry at index 0.
            var data = _agentManager.OutgoingNumbers.Select(s => new OutgoingNumberViewModel(s).ActivateInline(this)).ToArray();

            DeactivateNumbers();
            _numbers.Add(OutgoingNumberViewModel.CreateDefault().ActivateInline(this));
            _numbers.AddRange(data);
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();

            _agentManager.Reloaded -= AgentManagerOnCallCentersChanged;

            DeactivateNumbers();
        }

        private void DeactivateNumbers()
        {
            foreach (var number in _numbers)
            {
                number.Deactivate(this);
            }

            _numbers.Clear();
        }

        public Task LoadFrom(ConfigurationBlob cfg)
        {
            // Missing items fall back to disabled and to FirstInLine matching, while the default
            // number id is passed through as stored.
            base.Fragment.AnpEnabled = cfg.Items.GetValueOrDefault("ConfigurationItems.AutoNumberPresentationEnabled").ToSafe(false);
            base.Fragment.NumberMatching = cfg.Items.GetValueOrDefault("ConfigurationItems.AutoNumberMatchingMode").ToSafeEnum(AutoNumberMatching.FirstInLine);
            base.Fragment.SelectedDefaultAnpOutgoingNumberId = cfg.Items.GetValueOrDefault("ConfigurationItems.DefaultAutoNumberId");

            return Task.CompletedTask;
        }

        public Task SaveTo(ConfigurationBlob cfg)
        {
            // The bool and the enum are stored with ToString, which is the text form that LoadFrom
            // parses back with ToSafe and ToSafeEnum.
            cfg.Items["ConfigurationItems.AutoNumberPresentationEnabled"] = base.Fragment.AnpEnabled.ToString();
            cfg.Items["ConfigurationItems.AutoNumberMatchingMode"] = base.Fragment.NumberMatching.ToString();
            cfg.Items["ConfigurationItems.DefaultAutoNumberId"] = base.Fragment.SelectedDefaultAnpOutgoingNumberId;

            return Task.CompletedTask;
        }
    }
}
