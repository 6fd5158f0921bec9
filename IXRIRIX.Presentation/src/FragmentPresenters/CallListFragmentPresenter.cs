/*
 * Keeps a collection of merged-call view models matched to the calls in the session's merged call
 * hub. On attach, the presenter hands the collection to the fragment, subscribes to hub changes
 * and syncs once. Each later hub change is debounced through the scheduler and then synced by
 * UpdateCalls inside OnFragment. On detach, the rows are deactivated and removed and the
 * subscription is dropped. Dispose only releases the scheduler, so it is separate from detaching.
 */
using System;
using IXRIRIX.Domain.Models;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain;
using IXRIRIX.Domain.Enums;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.ViewModels.Addins;
using IXRIRIX.Presentation.ViewModels.AddressBooks;

namespace IXRIRIX.Presentation.FragmentPresenters
{
	/// <summary>
	/// Keeps the list of active merged calls in step with the session's MergedCallHub.
	/// </summary>
	public class CallListFragmentPresenter : FragmentPresenter<ICallListFragment>, ViewModelWithLifecycle.IOwner,
        ViewModels.ContactViewModel.IServices,
        CrmAddinActionViewModel.IServices, AddressBookRecordTypeViewModel.IServices, CrmRelatedDataRecordViewModel.IServices, SearchAddressBookRecordViewModel.IServices, IDisposable
	{
        /// <summary>
        /// The hub is read from the session once, in the constructor, so this presenter keeps
        /// following that same hub object.
        /// </summary>
        private readonly MergedCallHub _mergedCallHub;

        /// <summary>
        /// Debounces hub changes; disposed in Dispose.
        /// </summary>
        private readonly Scheduler _scheduler = new Scheduler();

		/// <summary>
		/// The same instance is given to the fragment on every attach. It is emptied on detach, so
		/// a reattach starts empty and the initial sync fills it again.
		/// </summary>
		private readonly ObservableCollectionEx<MergedCallViewModel> _calls = new ObservableCollectionEx<MergedCallViewModel>();

		public CallListFragmentPresenter(UcSession session, IPeerHubManager peerHubManager, ICrmAddinManager crmAddinManager, IMergedCallHubManager mergedCallHubManager, IViewPresenter parent, IConfigManager configManager)
                            : base(parent)
		{
		    this.Session = session;
            this._mergedCallHub = session.MergedCallHub;
			this.PeerHubManager = peerHubManager;
			this.CrmAddinManager = crmAddinManager;
			this.MergedCallHubManager = mergedCallHubManager;
		    this.ConfigManager = configManager;
		}

		protected override void OnDetachFragment()
		{
			base.OnDetachFragment();

			// Each row is deactivated before the clear, which pairs with the ActivateInline done
			// when UpdateCalls created it.
			this._calls.ForEach(f => f.Deactivate(this));
			this._calls.Clear();
            this._mergedCallHub.MergedCallsChanged -= this.MergedCallHubOnMergedCallsChanged;
		}

	    private void MergedCallHubOnMergedCallsChanged(object sender, System.EventArgs e)
	    {
	        // Bursts of hub changes within 500 ms are passed to the scheduler under one action
	        // name, so the list can be synced once rather than once per event.
	        this._scheduler.ScheduleAction(TimeSpan.FromMilliseconds(500), () =>
                {
                    this.OnFragment(f => this.UpdateCalls());
                }, nameof(MergedCallHubOnMergedCallsChanged));
	    }

	    private void UpdateCalls()
	    {
            // Matches view models to calls by UniqueId; rows are added, updated in place or
            // deactivated and removed.
            this._calls.Synchronize2(
                this._mergedCallHub.MergedCalls, 
                vm => vm.MergedCall.UniqueId, 
                m => m.UniqueId, 
                m => new MergedCallViewModel(m, this).ActivateInline(this), 
                true, 
                vm => { vm.Deactivate(this); }, 
                (vm, m) =>
                {
                    // Rows that already exist take the current call through Update instead of
                    // being rebuilt, so their activation and identity stay the same.
                    vm.Update(m);
                });
	    }

		protected override void OnAttachFragment()
		{
			base.OnAttachFragment();

			this.Fragment.Calls = this._calls;
            // Subscribing before the initial sync means that a change during that sync schedules
            // another pass rather than being missed.
            this._mergedCallHub.MergedCallsChanged += this.MergedCallHubOnMergedCallsChanged;

            // Initial sync so the list is filled before the first hub change arrives.
            this.UpdateCalls();
        }

		public Misc.IAddinImageProfileProvider AddinImageProfileProvider => this.Fragment?.AddinImageProfileProvider;

		public Misc.IAddinActionImageProfileProvider AddinActionImageProfileProvider => this.Fragment?.AddinActionImageProfileProvider;

		public Misc.IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider => this.Fragment?.HookStateThumbnailImageProfileProvider;

		public Misc.IHookStateImageProfileProvider HookStateImageProfileProvider => this.Fragment?.HookStateImageProfileProvider;

		/// <summary>
		/// Null here, so rows get no thumbnail profile from this presenter, unlike the hook-state
		/// and addin providers taken from the fragment.
		/// </summary>
		public Misc.IThumbnailImageProfileProvider ThumbnailImageProfileProvider => null;

	    public IConfigManager ConfigManager { get; }

		public IPeerHubManager PeerHubManager { get; }

		public UcSession Session { get; }

		public ICrmAddinManager CrmAddinManager { get; }

		public IMergedCallHubManager MergedCallHubManager { get; }

        public void Dispose()
        {
            this._scheduler?.Dispose();
        }
	}
}
