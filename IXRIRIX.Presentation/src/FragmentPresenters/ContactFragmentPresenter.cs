/*
 * Keeps a contact fragment showing one contact and its CRM data. The contact comes from three
 * sources: the fragment's ChangeContact event, the parent view's state items when that view's
 * state changes, and the merged call hub when the fragment tracks the connected call. Each load
 * swaps in a new ContactViewModel, fetches its avatar in the background and refreshes its CRM
 * info, skipping related record types the user disabled. Those disabled types are saved to and
 * read from the session's configuration blob. Event bus messages about saved records, new addins
 * and dedup also trigger CRM refreshes. The presenter itself is the owner and services object for
 * the view models it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.Services.EventBusMessages;
using IXRIRIX.Presentation.ViewModels;
using Ext = IXRIRIX.Common.Extensions;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    /// <summary>
    /// The view models it creates get the managers and image providers below from this object.
    /// Three providers are null and two come from the attached fragment.
    /// </summary>
    public class ContactFragmentPresenter : FragmentPresenter<IContactFragment>,
        ViewModelWithLifecycle.IOwner, 
        ContactViewModel.IServices, 
        CrmAddinActionViewModel.IServices,
        AddressBookRecordTypeViewModel.IServices,
        CrmRelatedDataRecordViewModel.IServices,
        SearchAddressBookRecordViewModel.IServices
    {
        private readonly IEventBusService _eventBusService;

        public ContactFragmentPresenter(IViewPresenter parent, UcSession session,
            IPeerHubManager peerHubManager,
            IConfigManager configManager, 
            ICrmAddinManager crmAddinManager,
            IMergedCallHubManager mergedCallHubManager,
            IEventBusService eventBusService) : base(parent)
        {
            _eventBusService = eventBusService;
            Session = session;
            PeerHubManager = peerHubManager;
            ConfigManager = configManager;
            CrmAddinManager = crmAddinManager;
            MergedCallHubManager = mergedCallHubManager;
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();
            Fragment.ChangeContact += FragmentOnChangeContact;
            Fragment.RefreshCrmInfo += FragmentOnRefreshCrmInfo;
            Fragment.SaveRecordTypes += FragmentOnSaveRecordTypes;
            // Each subscription here is undone in OnDetachFragment. The two calls below fill the
            // fragment at once instead of waiting for the first event.
            Session.MergedCallHub.MergedCallsChanged += MergedCallHubOnMergedCallsChanged;
            Session.ConfigurationUpdated += SessionOnConfigurationUpdated;

            Parent.View.StateChanged += ViewOnStateChanged;
            _eventBusService.EventPosted += EventBusServiceOnEventPosted;
            CrmAddinManager.LoadedAddinsChanged += CrmAddinManager_LoadedAddinsChanged;
            LoadRelatedDataTypes(Fragment);
            OnTrackCall(Fragment);
        }

        private void FragmentOnSaveRecordTypes(object sender, System.EventArgs e)
        {
            SaveRelatedDataTypes(Fragment);
        }

        private void FragmentOnRefreshCrmInfo(object sender, System.EventArgs e)
        {
            RefreshCrmInfo(Fragment, true);
        }

        private void SessionOnConfigurationUpdated(object sender, System.EventArgs e)
        {
            OnFragment(LoadRelatedDataTypes);
        }

        private void CrmAddinManager_LoadedAddinsChanged(object sender, System.EventArgs e)
        {
            OnFragment(LoadRelatedDataTypes);
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();
            CrmAddinManager.LoadedAddinsChanged -= CrmAddinManager_LoadedAddinsChanged;
            Fragment.ChangeContact -= FragmentOnChangeContact;
            Fragment.RefreshCrmInfo -= FragmentOnRefreshCrmInfo;
            Fragment.SaveRecordTypes -= FragmentOnSaveRecordTypes;
            Session.MergedCallHub.MergedCallsChanged -= MergedCallHubOnMergedCallsChanged;
            Session.ConfigurationUpdated -= SessionOnConfigurationUpdated;
            Parent.View.StateChanged -= ViewOnStateChanged;
            _eventBusService.EventPosted -= EventBusServiceOnEventPosted;
            Fragment.Contact?.Deactivate(this);
        }

        private void SaveRelatedDataTypes(IContactFragment fr)
        {
            if (!fr.WithRelatedData) return;
            var cfg = Session.GetConfigurationBlob();
            // The list is rebuilt from scratch from the types now unchecked, so a type the user
            // re-enabled drops out. Example: types A, B, C with only B unchecked leave exactly B.
            cfg.DisabledRelatedRecordTypes.Clear();
            fr.RelatedRecordTypes.Where(s => !s.Enabled).Select(s => s.Id)
                .ForEach(f => cfg.DisabledRelatedRecordTypes.Add(f));
            // The update is started on the thread pool and not awaited, so this method returns
            // before the configuration is stored.
            _ = Task.Run(() => Session.UpdateConfiguration(cfg, true));
        }

        private void LoadRelatedDataTypes(IContactFragment f)
        {
            if (!f.WithRelatedData) return;
            var cfg = Session.GetConfigurationBlob().DisabledRelatedRecordTypes;
            f.RelatedRecordTypes = CrmAddinManager.RelatedRecordTypes
                .Select(s =>
                {
                    // A type is enabled unless its UniqueId is in the disabled list. The same flag
                    // goes to the constructor and is also set on Enabled.
                    bool enabled = !cfg.Contains(s.UniqueId);
                    return new CrmRelatedDataRecordTypeViewModel(s, enabled) { Enabled = enabled };
                })
                .ToArray();
        }

        private void FragmentOnChangeContact(object sender, ChangeContactEventArgs e)
        {
            // A null payload is ignored and the current contact stays.
            if (e.Payload != null)
                LoadContactFromUnknown(Fragment, e.Payload);
        }

        private void MergedCallHubOnMergedCallsChanged(object sender, System.EventArgs e)
        {
            OnFragment(f =>
            {
                f.Contact?.RefreshCall();
                OnTrackCall(f);
            });
        }

        private void OnTrackCall(IContactFragment f)
        {
            var track = f.TrackConnectedCall;
            if (!track) return;
            // Prefers the connected call and falls back to the first merged call. With no calls at
            // all, nothing changes.
            var call = Session.MergedCallHub.ConnectedCall ?? Session.MergedCallHub.MergedCalls.FirstOrDefault();
            if (call == null) return;
            // For an incoming call the caller is the other party, otherwise the called party. The
            // contact is replaced only when its Id differs, so repeated MergedCallsChanged events
            // for the same call do not reload it.
            var contact = call.Direction == CallDirection.Incoming ? call.CallerContact : call.CalledContact;
            var currentId = f.Contact?.Id;
            if (contact != null && contact.Id != currentId)
            {
                LoadContact(f, contact);
            }
        }

        private void RefreshCrmInfo(IContactFragment f, bool force = false)
        {
            var c = f.Contact;
            if (c == null) return;
            bool rd = f.WithRelatedData;
            ISet<string> ignore = null;
            // Ids of unchecked related types are sent as the set to ignore. Without related data,
            // ignore stays null.
            if (rd) ignore = f.RelatedRecordTypes.ToEnumerableWithNullCheck().Where(s=> !s.Enabled).Select(s => s.Id).ToSet();
            // Progress goes to 1 before the fetch and to 100 when the task ends. ContinueWith runs
            // whether the fetch succeeds or throws, so the indicator reaches 100 either way.
            f.TrackRelatedDataProgress(1);
            Task.Run(() => c.FetchCrmInfo(rd, force, ignore))
                .ContinueWith(t => OnFragment(fr => fr.TrackRelatedDataProgress(100)));
        }

        private void EventBusServiceOnEventPosted(object sender, EventPostedEventArgs e)
        {
            // Only these three message types trigger a refresh, and it is not forced, unlike the
            // refresh the fragment requests.
            if (e.Message is CrmRecordSavedEventBusMessage || e.Message is CrmNewAddinCreatedEventBusMessage ||
                e.Message is CrmDedupEventBusMessage)
            {
                OnFragment(f => RefreshCrmInfo(f, false));
            }
        }

        private void ViewOnStateChanged(object sender, System.EventArgs e)
        {
            OnFragment(fragment =>
            {
                // While ParentViewState is null the state change is ignored.
                if (ParentViewState != null) OnStateChanged(fragment);
            });
        }

        private void OnStateChanged(IContactFragment f)
        {
            // A ContactModel item wins over an address book record. The call source is optional
            // and becomes null if that item has another type.
            var unknown = ParentViewState.Items.GetValueOrDefault("#ContactModel") ?? ParentViewState.Items.GetValueOrDefault ("#CrmAddressBookRecordModel");
            var call = ParentViewState.Items.GetValueOrDefault("#CallSourceModel") as ICallSourceModel;
            LoadContactFromUnknown(f, unknown, call);
        }

        private void LoadContactFromUnknown(IContactFragment f, object unknown, ICallSourceModel call = null)
        {
            var cm = unknown as ContactModel;
            if (cm != null)
            {
                LoadContact(f, cm, null, call);
            }
            else
            {
                // An object of any other type, or null, loads nothing.
                var cri = unknown as CrmAddressBookRecordModel;
                if (cri != null)
                {
                    // The contact is built from the record's first phone number and the device
                    // hub's area, and its CRM info comes from the same record.
                    cm = cri.CreateContact(cri.PhoneNumbers.FirstOrDefault(), Session.DeviceHub.Area);
                    var crm = CrmContactInfoModel.FromRecord(cri);
                    LoadContact(f, cm, crm, call);
                } 
            }
        }

        private void LoadContact(IContactFragment f, ContactModel cm, CrmContactInfoModel crmInfo = null, ICallSourceModel call = null)
        {
            // The old view model is deactivated and cleared before the new one is built and
            // activated. The avatar fetch is started without awaiting it.
            f.Contact?.Deactivate(this);
            f.Contact = null;
            var viewModel = new ContactViewModel(cm, this, call, crmInfo).ActivateInline(this);
            f.Contact = viewModel;
            _ = Task.Run(() => viewModel.FetchAvatar());
            RefreshCrmInfo(f);
        }

        public IAddinImageProfileProvider AddinImageProfileProvider => null;
        public ICrmAddinManager CrmAddinManager { get; }
        public IMergedCallHubManager MergedCallHubManager { get; }

        public IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider =>
            Fragment?.HookStateThumbnailImageProfileProvider;

        public IHookStateImageProfileProvider HookStateImageProfileProvider => null;
        public IThumbnailImageProfileProvider ThumbnailImageProfileProvider => null;
        public IConfigManager ConfigManager { get; }
        public IPeerHubManager PeerHubManager { get; }
        public UcSession Session { get; }

        public IAddinActionImageProfileProvider AddinActionImageProfileProvider =>
            Fragment?.AddinActionImageProfileProvider;
    }
}
