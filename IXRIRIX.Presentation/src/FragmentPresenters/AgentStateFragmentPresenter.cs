/*
 * Keeps an agent-state picker fragment in step with the agent manager. On attach it subscribes to
 * the manager's reload and state-change events, builds the list of selectable state view models,
 * and marks the current state as selected. A reload rebuilds the list, deactivating the old view
 * models and activating the new ones with this presenter as owner, while a state change only
 * updates the selection and timestamp. A pick made in the fragment is sent to the manager on a
 * worker thread, and completion is reported back through OnFragment. Detaching removes the
 * subscriptions and deactivates the listed view models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.FragmentPresenters {
	public class AgentStateFragmentPresenter : FragmentPresenter<IAgentStateFragment>, ViewModelWithLifecycle.IOwner {
		private readonly IAgentManager _agentManager;

		public AgentStateFragmentPresenter(IAgentManager agentManager, IViewPresenter parent) : base(parent) {
			_agentManager = agentManager;
		}

		protected override void OnDetachFragment() {
			base.OnDetachFragment();
			Fragment.ChangeAgentState -= FragmentOnChangeAgentState;
			_agentManager.Reloaded -= AgentManagerOnAgentDataChanged;
			_agentManager.AgentStateChanged -= AgentManagerOnAgentStateChanged;
			Fragment.AgentStates.ToEnumerableWithNullCheck().ForEach(f => f.Deactivate(this));
		}

		protected override void OnAttachFragment() {
			base.OnAttachFragment();
			_agentManager.Reloaded += AgentManagerOnAgentDataChanged;
			_agentManager.AgentStateChanged += AgentManagerOnAgentStateChanged;
			ReloadAgentStates();
			OnAgentStateChange(Fragment);
			// The fragment's change event is hooked only after the list and the selection are in
			// place.
			Fragment.ChangeAgentState += FragmentOnChangeAgentState;
		}

		/// <summary>
		/// With no break reason set, the selected id is the item whose Id equals the state's enum
		/// name; otherwise it is the item whose Id equals the break reason id. No match sets the
		/// selection to null. The timestamp is written only when the manager has one.
		/// </summary>
		private void OnAgentStateChange(IAgentStateFragment fr) {
			var state = _agentManager.AgentState;
			var selectedItemId = state.BreakReasonId.IsNullOrEmpty()
				? fr.AgentStates.FirstOrDefault(f => f.Id == state.AgentState.ToString())?.Id
				: fr.AgentStates.FirstOrDefault(f => f.Id == state.BreakReasonId)?.Id;

			if (_agentManager.LastAgentStateChangedTime.HasValue)
				fr.LastAgentStateChangedTime = _agentManager.LastAgentStateChangedTime.Value;
			fr.SelectedAgentState = selectedItemId;
		}

		private void AgentManagerOnAgentStateChanged(object sender, System.EventArgs e) {
			OnFragment(OnAgentStateChange);
		}

		/// <summary>
		/// InvokeStarting returning false cancels the change. Any exception is kept and passed to
		/// InvokeCompleted in the finally block, so completion is reported on every path after the
		/// first await. Only unavailable view models carry a break reason; every other pick sends a
		/// null id.
		/// </summary>
		private async void FragmentOnChangeAgentState(object sender, ChangeAgentStateViewModelAsyncEventArgs e) {
			IXRIRIX.Domain.Models.BreakReasonInfoModel br = null;
			if (e.ViewModel is UnavailableAgentStateViewModel u) {
				br = u.BreakReason.BreakReason;
			}
			var state = e.ViewModel.AgentState.State;
			var brId = br?.Id;
			Exception ex = null;
			try {
				if (!await e.InvokeStarting().ConfigureAwait(false))
					return;
				await Task.Run(
					() => _agentManager.ChangeState(new(state, brId))
				).ConfigureAwait(false);
			} catch (Exception exception) {
				ex = exception;
			} finally {
				OnFragment(f => e.InvokeCompleted(ex));
			}
		}

		private void AgentManagerOnAgentDataChanged(object sender, System.EventArgs e) {
			OnFragment(f => ReloadAgentStates());
		}

		/// <summary>
		/// For NotReady with break reasons, the list gets a "(Default)" entry with no reason, then
		/// one entry per reason, all sharing one icon. For example, NotReady with two reasons
		/// yields three entries.
		/// </summary>
		private void ReloadAgentStates() {
			var agentStates = new List<AgentStateViewModel>();
			foreach (var agentState in _agentManager.SupportedAgentStates) {
				var icon = ImageService.Default.GetImageForAgentState(agentState.State);
				if (agentState.State == AgentState.NotReady && _agentManager.SupportedBreakReasons.Any()) {
					agentStates.Add(
						new AgentStateViewModel(agentState, null, "(Default)") { Icon = icon }
							.ActivateInline(this)
					);
					agentStates.AddRange(_agentManager.SupportedBreakReasons.Select(
						s => new UnavailableAgentStateViewModel(agentState, new BreakReasonViewModel(s)) { Icon = icon }
							.ActivateInline(this)
					));
				} else {
					agentStates.Add(
						new AgentStateViewModel(agentState, null) { Icon = icon }.ActivateInline(this)
					);
				}
			}
			// The old view models are deactivated before the array is replaced. The selection is
			// then reapplied, because the new array holds new items.
			Fragment.AgentStates.ToEnumerableWithNullCheck().ForEach(f => f.Deactivate(this));
			Fragment.AgentStates = agentStates.ToArray();
			OnAgentStateChange(Fragment);
		}
	}
}
