/*
 * Keeps an observable collection of MergedCallViewModel objects in step with the merged call hub
 * and hands it to the attached fragment. On attach it subscribes to hub changes, reactivates the
 * view models it already holds and synchronises at once. On detach it unsubscribes and deactivates
 * them, keeping the collection for the next attach. A hub change notification schedules a
 * resynchronisation 500 ms later through the scheduler. The presenter passes itself to the view
 * models as their owner and service provider, exposing the managers, the session and the
 * fragment's image profile providers.
 */
using System;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    public class CallAwareFragmentPresenter : FragmentPresenter<ICallAwareFragment>
                                              , ViewModelWithLifecycle.IOwner
                                              , ContactViewModel.IServices
                                              , CrmAddinActionViewModel.IServices
                                              , AddressBookRecordTypeViewModel.IServices
                                              , CrmRelatedDataRecordViewModel.IServices
                                              , SearchAddressBookRecordViewModel.IServices
                                              , IDisposable
    {
        private readonly Scheduler _scheduler = new Scheduler(null);
        private readonly ObservableCollectionEx<MergedCallViewModel> _calls = new ObservableCollectionEx<MergedCallViewModel>();

        public CallAwareFragmentPresenter(IMergedCallHubManager callHubManager, IViewPresenter parent
            , IConfigManager configManager
            , IPeerHubManager peerHubManager
            , ICrmAddinManager crmAddinManager
            , UcSession session)
            : base(parent)
        {
            MergedCallHubManager = callHubManager;
            ConfigManager = configManager;
            PeerHubManager = peerHubManager;
            CrmAddinManager = crmAddinManager;
            Session = session;
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();

            MergedCallHubManager.MergedCallHub.MergedCallsChanged += MergedCallHubOnMergedCallsChanged;
            Fragment.Calls = _calls;
            // View models kept from an earlier attach are reactivated before synchronising.
            _calls.ForEach(f => f.ActivateInline(this));

            OnConnectedCall(Fragment);
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();

            MergedCallHubManager.MergedCallHub.MergedCallsChanged -= MergedCallHubOnMergedCallsChanged;
            // The view models are deactivated but kept, so OnAttachFragment can reactivate them.
            _calls.ForEach(f => f.Deactivate(this));
        }

        private void OnConnectedCall(ICallAwareFragment f)
        {
            // Pairs view models with hub calls by Id; the lambdas create and activate a view model
            // for a call, deactivate a view model, and update a matched view model from its call.
            _calls.Synchronize2(MergedCallHubManager.MergedCallHub.MergedCalls,
                p => p.Id, p => p.Id, n => new MergedCallViewModel(n, this).ActivateInline(this), true, vm =>
                {
                    vm.Deactivate(this);
                },
                (vm, m) =>
                {
                    vm.Update(m);
                });
        }

        private void MergedCallHubOnMergedCallsChanged(object sender, System.EventArgs e)
        {
            // The sync runs 500 ms after a change notification and goes through OnFragment rather
            // than reading Fragment directly.
            _scheduler.ScheduleAction(TimeSpan.FromMilliseconds(500),
                () => OnFragment(OnConnectedCall));
        }

        /// <summary>
        /// The providers come from the fragment; the null-conditional ones give null while no
        /// fragment is attached.
        /// </summary>
        public IAddinActionImageProfileProvider AddinActionImageProfileProvider =>
            Fragment?.AddinActionImageProfileProvider;

        public IAddinImageProfileProvider AddinImageProfileProvider => Fragment.AddinImageProfileProvider;

        public IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider =>
            Fragment?.HookStateThumbnailImageProfileProvider;

        public IHookStateImageProfileProvider HookStateImageProfileProvider =>
            Fragment?.HookStateImageProfileProvider;

        public IThumbnailImageProfileProvider ThumbnailImageProfileProvider =>
            Fragment?.ThumbnailImageProfileProvider;

        /// <summary>
        /// The manager and session properties serve the IServices interfaces that the view models
        /// receive through this presenter.
        /// </summary>
        public IMergedCallHubManager MergedCallHubManager { get; }
        public IConfigManager ConfigManager { get; }
        public IPeerHubManager PeerHubManager { get; }
        public ICrmAddinManager CrmAddinManager { get; }
        public UcSession Session { get; }

        public void Dispose()
        {
            _scheduler?.Dispose();
        }
    }
}
