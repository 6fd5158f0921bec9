/*
 * Lists the outcomes of every call center known to the agent manager and sends the user's choice
 * to the merged-call hub. The list is rebuilt on attach and on each manager reload.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    public class OutcomesFragmentPresenter : FragmentPresenter<IOutcomesFragment>
    {
        readonly IAgentManager _agentManager;
        readonly IMergedCallHubManager _mergedCallHubManager;

        public OutcomesFragmentPresenter(IAgentManager agentManager, IMergedCallHubManager mergedCallHubManager, IViewPresenter parent) : base(parent)
        {
            _agentManager = agentManager;
            _mergedCallHubManager = mergedCallHubManager;
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();

            Fragment.SetOutcome -= FragmentOnSetOutcome;
            _agentManager.Reloaded -= AgentManagerOnCallCentersChanged;
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();

            _agentManager.Reloaded += AgentManagerOnCallCentersChanged;
            Fragment.SetOutcome += FragmentOnSetOutcome;
            ReloadOutcomes(Fragment);
        }

        /// <summary>
        /// Errors are caught and handed to InvokeCompleted rather than thrown from this async void
        /// handler. A false result from InvokeStarting returns early, yet the finally block still
        /// reports completion with a null error.
        /// </summary>
        async void FragmentOnSetOutcome(object sender, EventArgs.SetOutcomeViewModelAsyncEventArgs args)
        {
            Exception ex = null;

            try
            {
                if (!await args.InvokeStarting().ConfigureAwait(false))
                    return;

                // A missing call passes a null merged call to SetOutcome.
                await _mergedCallHubManager.SetOutcome(args.ViewModel.OutcomeModel.OutcomeId, args.Call?.MergedCall);
            }
            catch (Exception e)
            {
                ex = e;
            }
            finally
            {
                OnFragment(f => args.InvokeCompleted(ex));
            }
        }

        void AgentManagerOnCallCentersChanged(object sender, System.EventArgs e)
        {
            OnFragment(f =>
            {
                if (f != null)
                    ReloadOutcomes(f);
            });
        }

        void ReloadOutcomes(IOutcomesFragment f)
        {
            // Outcomes from all call centers are flattened without removing duplicates, and the
            // fragment gets a new array each time.
            f.Outcomes = _agentManager.CallCenters.SelectMany(s => s.Outcomes).Select(s => new OutcomeViewModel(s)).ToArray();
        }
    }
}
