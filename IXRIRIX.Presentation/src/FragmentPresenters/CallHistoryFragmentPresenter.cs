/*
 * Feeds the call-history fragment a list of call-history view models, newest first, drawn from the
 * recent-calls manager when the fragment is in recent mode and from the call-history manager
 * otherwise. Attaching hands over the collection, subscribes to manager, event-bus and fragment
 * events, and fills the list with a reset. Peer, addin and saved-CRM-record events repeat that
 * reset, while call-history changes sync rows in place. After every fill, the rows on screen
 * trigger photo and CRM lookups whose replies patch the matching rows' contacts. A refresh request
 * from the fragment authorizes the user, refreshes the history and reports completion.
 */
using System;
using IXRIRIX.Domain.Enums;
using System.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.Services.EventBusMessages;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.ViewModels.Addins;
using CrmAddinActionModel = IXRIRIX.Domain.Models.CrmAddinActionModel;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    public class CallHistoryFragmentPresenter : FragmentPresenter<ICallHistoryFragment>,
        ViewModels.ContactViewModel.IServices,
        CrmAddinActionViewModel.IServices, AddressBookRecordTypeViewModel.IServices, CrmRelatedDataRecordViewModel.IServices, SearchAddressBookRecordViewModel.IServices, ViewModelWithLifecycle.IOwner
    {
        private readonly ICallHistoryManager _callHistoryManager;
        private readonly IRecentCallsManager _recentCallsManager;
        private readonly IEventBusService _eventBusService;

        /// <summary>
        /// Kept sorted by DateTime descending, so the newest call is first; only
        /// OnCallHistoryChanged adds or removes rows.
        /// </summary>
        private readonly SortedObservableCollectionEx<CallHistoryViewModel> _callHistory =
            new SortedObservableCollectionEx<CallHistoryViewModel>(nameof(CallHistoryViewModel.DateTime), System.ComponentModel.ListSortDirection.Descending);

        /// <summary>
        /// Several dependencies are stored as public properties rather than fields because the
        /// presenter implements the view models' IServices interfaces and passes itself to each
        /// CallHistoryViewModel.
        /// </summary>
        public CallHistoryFragmentPresenter(ICallHistoryManager callHistoryManager, IRecentCallsManager recentCallsManager, IConfigManager configManager, IPeerHubManager peerHubManager, ICrmAddinManager crmAddinManager, IEventBusService eventBusService, IMergedCallHubManager mergedCallHubManager, UcSession session, IViewPresenter parent)
            : base(parent)
        {
            this.Session = session;
            this.ConfigManager = configManager;
            this.PeerHubManager = peerHubManager;

            this._callHistoryManager = callHistoryManager;
            this._recentCallsManager = recentCallsManager;

            this.CrmAddinManager = crmAddinManager;
            this._eventBusService = eventBusService;
            this.MergedCallHubManager = mergedCallHubManager;
        }

        // The counterpart of OnDetachFragment: hands the fragment its rows, listens, and fills the rows once.
        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();

            this.Fragment.CallHistory = this._callHistory;
            this.PeerHubManager.PeersChanged += this.PeerHubManagerOnPeersChanged;
            this.PeerHubManager.PeerProfileFetched += this.PeerHubManagerOnPeerProfileFetched;
            this.CrmAddinManager.InfoFetched += this.CrmAddinManagerOnInfoFetched;
            this._eventBusService.EventPosted += this.EventBusServiceOnEventPosted;
            this.Fragment.VisibleItemsChanged += this.FragmentOnVisibleItemsChanged;
            this.Fragment.RefreshCallHistory += this.FragmentOnRefreshCallHistory;
            this._callHistoryManager.CallHistoryChanged += this.CallHistoryManagerOnCallHistoryChanged;
            // Both managers share one handler, which reads IsRecent each time, so a change from
            // either manager syncs against whichever provider the fragment currently uses.
            this._recentCallsManager.CallHistoryChanged += this.CallHistoryManagerOnCallHistoryChanged;
            this.CrmAddinManager.LoadedAddinsChanged += this.CrmAddinManagerOnLoadedAddinsChanged;
            // reset is true, so the first fill starts from an empty list and clears rows left from
            // an earlier attachment.
            this.OnCallHistoryChanged(true);
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();

            this.PeerHubManager.PeersChanged -= this.PeerHubManagerOnPeersChanged;
            this.PeerHubManager.PeerProfileFetched -= this.PeerHubManagerOnPeerProfileFetched;
            this.CrmAddinManager.InfoFetched -= this.CrmAddinManagerOnInfoFetched;

            // Rows are deactivated but stay in the collection; the reset fill on the next attach
            // clears them.
            this._callHistory.ForEach(d => d.Deactivate(this));
            this._eventBusService.EventPosted -= this.EventBusServiceOnEventPosted;
			this.Fragment.VisibleItemsChanged -= this.FragmentOnVisibleItemsChanged;
			this.Fragment.RefreshCallHistory -= this.FragmentOnRefreshCallHistory;
			this._callHistoryManager.CallHistoryChanged -= this.CallHistoryManagerOnCallHistoryChanged;
            this._recentCallsManager.CallHistoryChanged -= this.CallHistoryManagerOnCallHistoryChanged;
            this.CrmAddinManager.LoadedAddinsChanged -= this.CrmAddinManagerOnLoadedAddinsChanged;
        }

        private void PeerHubManagerOnPeersChanged(object sender, System.EventArgs e)
        {
            // Peer changes rebuild every row instead of syncing, so each row's view model is
            // recreated rather than updated.
            this.OnFragment(f => this.OnCallHistoryChanged(true));
        }

        private void EventBusServiceOnEventPosted(object sender, EventPostedEventArgs e)
        {
            this.OnFragment(f =>
                {
                    // Only a saved CRM record triggers a rebuild; any other message is ignored.
                    switch (e.Message)
                    {
                        case CrmRecordSavedEventBusMessage _:
                            this.OnCallHistoryChanged(true);                           
                            break;
                    }
                });
        }

        private void CrmAddinManagerOnLoadedAddinsChanged(object sender, System.EventArgs e)
        {
            this.OnFragment(f => this.OnCallHistoryChanged(true));
        }

        private void CrmAddinManagerOnInfoFetched(object sender, IXRIRIX.Domain.EventArgs.FetchCrmInfoEventArgs e)
        {
            this.OnFragment(f =>
                {
                    // Every row whose contact number's Tel equals the fetched number gets the CRM
                    // result; rows with no contact, model or number are skipped by the null
                    // checks.
                    foreach (var vm in this._callHistory
                        .Where(w => w.Contact?.ContactModel?.Number?.Tel == e.Number.Tel))
                    {
                        vm.Contact.UpdateFromCrmContact(e.Result, null, null);
                    }
                });
        }

        private void PeerHubManagerOnPeerProfileFetched(object sender, IXRIRIX.Domain.EventArgs.FetchPeerHubModelEventArgs e)
        {
            this.OnFragment(f =>
                {
                    // Rows are matched on the contact's Number against the peer's DisplayTel, and
                    // each match gets the fetched photo.
                    foreach (var vm in this._callHistory.Where(w => w.Contact?.Number == e.Peer.Contact.DisplayTel))
                    {
                        vm.Contact.Photo = e.Result.Photo;
                    }
                });
		}

		private async void FragmentOnRefreshCallHistory(object sender, AsyncEventArgs e)
		{
			// ex collects any failure so the finally block can report a single outcome to the
			// fragment.
			Exception ex = null;
			try
			{
				var proceed = await this.Session
					.ConstructSessionMethodChain()
					.AuthorizeUserMethod()
					.Build()
					.InvokeAsync();

				// When authorization returns false the method returns, yet the finally block still
				// runs and reports completion with ex null.
				if (proceed)
				{
					var model = await this.Session
						.ConstructSessionMethodChain()
						.AuthorizedUserMethod((_, __) => this._callHistoryManager.RefreshCallHistory())
						.Build()
						.InvokeAsync((object)null, e.Token);

					// A null model, or a failure with OperationCanceled, is not reported as an
					// error. For example, Succeeded false with ErrorCode OperationCanceled leaves
					// ex null, so the fragment sees a normal completion.
					if (model?.Succeeded == false && model.ErrorCode != ErrorCode.OperationCanceled)
						ex = new Exception(model.ErrorMessage);
				}
				else
					return;
			}
			catch (Exception exc)
			{
				ex = exc;
			}
			finally
			{
				if (e != null)
					this.OnFragment(fragment => e.InvokeCompleted(ex));
			}
		}

        /// <summary>
        /// Requests data only for rows on screen. Rows whose contact has no photo queue one
        /// peer-profile lookup per distinct number, and rows whose name is not from the CRM queue a
        /// CRM lookup by number. The replies arrive through PeerHubManagerOnPeerProfileFetched and
        /// CrmAddinManagerOnInfoFetched.
        /// </summary>
        private void OnVisibleItemsChanged()
        {
            var visibleIds = this.Fragment.VisibleItems.ToEnumerableWithNullCheck().ToSet();

			// Rows are matched by QuickId against the ids the fragment reports as visible; the set
			// makes each check a hash lookup.
			var visibleItems = this._callHistory.ToEnumerableWithNullCheck().Where(w => visibleIds.Contains(w.QuickId)).ToArray();

            var torefresh = visibleItems
                .Where(w => w.Contact != null && w.Contact.Photo == null)
                .Select(s => s.Contact.Number)
                .Distinct();

			foreach (var r in torefresh)
			{
				this.PeerHubManager.EnqueuePeerProfileByTel(r, false);
			}

            // Null numbers are dropped before queueing, and each remaining visible row queues its
            // own request.
            var numbers = visibleItems.Where(w => w.Contact != null && !w.Contact.IsNameFromCrm).Select(s => s.Contact.ContactModel.Number).Where(w => w != null);
            foreach (var number in numbers)
			{
				this.CrmAddinManager.EnqueueInfoByNumber(number);
			}
        }

        private void FragmentOnVisibleItemsChanged(object sender, System.EventArgs e)
        {
            this.OnVisibleItemsChanged();
        }

        private void CallHistoryManagerOnCallHistoryChanged(object sender, System.EventArgs e)
        {
            this.OnFragment(f => this.OnCallHistoryChanged());
        }

        private void OnCallHistoryChanged(bool reset = false)
        {
            try
            {
                // The provider is chosen on every call, so switching IsRecent takes effect at the
                // next fill.
                var provider = this.Fragment.IsRecent ? (ICallHistoryProvider) this._recentCallsManager : this._callHistoryManager;

                // BeginUpdate and EndUpdate bracket the whole sync; EndUpdate sits in finally so
                // it runs even if the sync throws.
                this._callHistory.BeginUpdate();

                if (reset)
                {
                    this._callHistory.ForEach(f => f.Deactivate(this));
                    this._callHistory.Clear();
                }

                // Rows and models are paired by QuickId, the model's UniqueId converted with
                // ToQuickId. A model without a row gets a new, inline-activated view model, and a
                // row that matches only has its time-related data updated.
                this._callHistory.Synchronize2(
                    provider.CallHistory, 
                    vm => vm.QuickId, 
                    model => model.UniqueId.ToQuickId(), 
                    model => new CallHistoryViewModel(model, this, this.Fragment.IsRecent ? "d" : "T", this.Fragment.IsRecent).ActivateInline(this), 
                    true, vm => vm.Deactivate(this),
                    (vm, m) =>
                    {
                        vm.UpdateTimeRelatedData();
                    });

            }
            finally
            {
                this._callHistory.EndUpdate();
                // Visible items are rescanned after every fill, so rows that have just appeared on
                // screen also get their photo and CRM lookups.
                this.OnVisibleItemsChanged();
            }
        }

        /// <summary>
        /// AddinImageProfileProvider and both hook-state providers return null, while the
        /// addin-action and thumbnail providers come from the fragment and are null when Fragment
        /// is null.
        /// </summary>
        public Misc.IAddinImageProfileProvider AddinImageProfileProvider => null;

        public Misc.IAddinActionImageProfileProvider AddinActionImageProfileProvider => this.Fragment?.AddinActionImageProfileProvider;

        public Misc.IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider => null;

        public Misc.IHookStateImageProfileProvider HookStateImageProfileProvider => null;

        public Misc.IThumbnailImageProfileProvider ThumbnailImageProfileProvider => this.Fragment?.ThumbnailImageProfileProvider;

        public IConfigManager ConfigManager { get; }

        public IPeerHubManager PeerHubManager { get; }

        public ICrmAddinManager CrmAddinManager { get; }

        public IMergedCallHubManager MergedCallHubManager { get; }

        public UcSession Session { get; }
    }
}
