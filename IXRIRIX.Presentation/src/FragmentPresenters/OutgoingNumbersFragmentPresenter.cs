/*
 * Keeps the fragment's outgoing-number list, a default entry followed by the agent manager's
 * numbers sorted by translated display name, and mirrors the manager's selected number id. Reloads
 * rebuild the whole list, and ChangeNumber requests go back to the manager as a default or a
 * specific number.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    public class OutgoingNumbersFragmentPresenter : FragmentPresenter<IOutgoingNumbersFragment>, ViewModelWithLifecycle.IOwner
    {
        readonly IAgentManager _agentManager;
        readonly ObservableCollectionEx<OutgoingNumberViewModel> _outgoingNumbers = new ObservableCollectionEx<OutgoingNumberViewModel>();

        public OutgoingNumbersFragmentPresenter(IAgentManager agentManager, IViewPresenter parent) : base(parent)
        {
            _agentManager = agentManager;
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();

            _agentManager.Reloaded -= AgentManagerOnCallCentersChanged;
            _agentManager.OutgoingNumberIdChanged -= AgentManagerOnOutgoingNumberIdChanged;
            // Entries are deactivated but not cleared, because the next attach rebuilds the list
            // anyway.
            _outgoingNumbers.ForEach(f => f.Deactivate(this));
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();

            _agentManager.Reloaded += AgentManagerOnCallCentersChanged;
            _agentManager.OutgoingNumberIdChanged += AgentManagerOnOutgoingNumberIdChanged;
            Fragment.OutgoingNumbers = _outgoingNumbers;
            ReloadNumbers(Fragment);
        }

        void AgentManagerOnOutgoingNumberIdChanged(object sender, System.EventArgs e)
        {
            OnFragment(SelectNumber);
        }

        void ReloadNumbers(IOutgoingNumbersFragment f)
        {
            // The handler is removed while the list and selection are rebuilt and added back at
            // the end, so repeated reloads never subscribe it twice.
            f.ChangeNumber -= OnChangeNumber;

            // New view models are built and activated before the old ones are deactivated and
            // cleared.
            var items = _agentManager.OutgoingNumbers.Select(s => new OutgoingNumberViewModel(s).ActivateInline(this)).OrderBy(o => o.TranslatedDisplayName).ToArray();

            _outgoingNumbers.ForEach(f => f.Deactivate(this));
            _outgoingNumbers.Clear();
            // The default entry always comes first, which keeps First() in SelectNumber from
            // failing on an empty manager list.
            _outgoingNumbers.Add(OutgoingNumberViewModel.CreateDefault().ActivateInline(this));
            _outgoingNumbers.AddRange(items);

            SelectNumber(f);

            f.ChangeNumber += OnChangeNumber;
        }

        void SelectNumber(IOutgoingNumbersFragment fr)
        {
            // With no id set on the manager, the default entry's id is selected.
            fr.SelectedOutgoingNumberId = _agentManager.OutgoingNumberId ?? _outgoingNumbers.First().Id;
        }

        async void OnChangeNumber(object sender, EventArgs.OutgoingNumberViewModelAsyncEventArgs e)
        {
            Exception ex = null;

            try
            {
                // A false result returns early, but the finally block still reports completion
                // with a null error.
                if (!await e.InvokeStarting().ConfigureAwait(false))
                    return;

                // The default entry calls SetDefaultOutgoingNumber; any other entry passes its own
                // number to SetOutgoingNumber.
                await (e.ViewModel.IsDefault ? _agentManager.SetDefaultOutgoingNumber() : _agentManager.SetOutgoingNumber(e.ViewModel.OutgoingNumber)).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                ex = exception;
            }
            finally
            {
                OnFragment(f => e.InvokeCompleted(ex));
            }
        }

        void AgentManagerOnCallCentersChanged(object sender, System.EventArgs e)
        {
            OnFragment(ReloadNumbers);
        }
    }
}
