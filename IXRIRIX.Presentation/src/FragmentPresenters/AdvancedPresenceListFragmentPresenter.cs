/*
 * Keeps the presence list's rows in sync with the peer hub's peers, server-side search results,
 * favourites and always-monitored entries, and in call-center view adds one extra row per call
 * center a peer is an agent of. Attaching a fragment loads group, sort, expanded-group and
 * call-center-view settings from preferences, subscribes to fragment, manager and device-hub
 * events, and triggers a rebuild; detaching removes those subscriptions and deactivates every row.
 * Most events lead to OnPeersChanged, which merges all sources into the shared sorted collection,
 * filters it and re-sorts it when needed. Search text starts an asynchronous query whose results
 * are applied only if the text has not changed since.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain;
using IXRIRIX.Domain.EventArgs;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    /// <summary>
    /// Besides presenting the list, the presenter acts as the services object and owner handed to
    /// each row view model, exposing the managers and image providers in the Presence region.
    /// </summary>
    public class AdvancedPresenceListFragmentPresenter :
        PresenceListFragmentPresenter<IAdvancedPresenceListFragment>,
        PeerHubModelViewModel.IServices,
        ContactViewModel.IServices,
        CrmAddinActionViewModel.IServices,
        AddressBookRecordTypeViewModel.IServices,
        CrmRelatedDataRecordViewModel.IServices,
        SearchAddressBookRecordViewModel.IServices,
        ViewModelWithLifecycle.IOwner
    {
        private readonly IFavouritesManager _favouritesManager;
        private readonly IDeviceHubManager _deviceHubManager;
        /// <summary>
        /// Filled on first read of AvailableGroupByFromBranding and reused afterwards.
        /// </summary>
        private PresenceGroupBy[] _availableGroupBy;

        /// <summary>
        /// Starts sorted by DialString ascending; OnPeersChanged re-sorts it by the chosen field on
        /// the first fill or when sorting changes.
        /// </summary>
        private readonly SortedObservableCollectionEx<PeerHubModelViewModel> _peers =
            new SortedObservableCollectionEx<PeerHubModelViewModel>("DialString", ListSortDirection.Ascending);

        /// <summary>
        /// Results of the last completed server search for the current text; cleared when the
        /// search box is emptied.
        /// </summary>
        private readonly List<PeerHubPeerModel> _searchedPeers = new List<PeerHubPeerModel>();
        /// <summary>
        /// The text of the last search started, so that rebuilds with unchanged text reuse
        /// _searchedPeers instead of querying again.
        /// </summary>
        private string _lastSearchText = null;

        public AdvancedPresenceListFragmentPresenter(IPeerHubManager peerManager, IFavouritesManager favouritesManager,
            IDeviceHubManager deviceHubManager, IMergedCallHubManager mergedCallHubManager, IAgentManager agentManager,
            UcSession session, IViewPresenter parent, IConfigManager configManager, ICrmAddinManager crmAddinManager) :
            base(peerManager, session, parent)
        {
            _favouritesManager = favouritesManager;
            _deviceHubManager = deviceHubManager;
            MergedCallHubManager = mergedCallHubManager;
            ConfigManager = configManager;
            CrmAddinManager = crmAddinManager;
            AgentManager = agentManager;
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();

            Preferences.Default.StringSet -= PrefsOnStringSet;
            _favouritesManager.FavouritesChanged -= FavouritesManagerOnFavouritesChanged;
            _favouritesManager.AlwaysMonitoredListChanged -= FavouritesManagerOnFavouritesChanged;
            PeerHubManager.PeersChanged -= PeerManagerOnPeersChanged;
            // Rows live on across detach and attach, so they are deactivated here and activated
            // again in OnAttachFragment.
            _peers.ForEach(f => f.Deactivate(this));

            Fragment.CallCenterViewChanged -= FragmentOnCallCenterViewChanged;
            Fragment.GroupByChanged -= FragmentOnGroupByChanged;
            Fragment.SortByChanged -= FragmentOnSortByChanged;

            Fragment.SearchTextChanged -= FragmentOnSearchTextChanged;

            PeerHubManager.PeerProfileFetched -= PeerManagerOnPeerProfileFetched;
            PeerHubManager.LargeModeChanged -= PeerManagerOnLargeModeChanged;
            PeerHubManager.PeerInfoUpdated -= PeerManagerOnPeerInfoUpdated;

            Session.DeviceHub.DeviceAdded -= DeviceHubOnDeviceAdded;
            Session.DeviceHub.DeviceRemoved -= DeviceHubOnDeviceAdded;
            Session.DeviceHub.ReadyChanged -= DeviceHub_ReadyChanged;
        }

        private void FragmentOnCallCenterViewChanged(object sender, System.EventArgs e)
        {
            Preferences.Default.SetString("Presence.IsCallCenterView",
                Fragment.IsCallCenterView.ToString());
        }

        private void DeviceHub_ReadyChanged(object sender, Common.EventArgs.ReadyChangedEventArgs e)
        {
            // Rebuilds only when the hub becomes ready, not when it stops being ready.
            if (Session.DeviceHub.IsReady)
                OnDevicesChanged();
        }

        private void DeviceHubOnDeviceAdded(object sender, Common.EventArgs.DeviceLoadedEventArgs e)
        {
            // Subscribed to both DeviceAdded and DeviceRemoved; either one rebuilds the list.
            OnDevicesChanged();
        }

        private void OnDevicesChanged()
        {
            // reset clears the collection first, so every row is recreated and re-reads its state
            // through UpdateFromPeerHubManager.
            OnFragment(f => OnPeersChanged(f, false, true));
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();
            // Preferences are loaded before the fragment's change handlers are attached, so
            // assigning GroupBy, SortBy and the other settings here does not write them straight
            // back to preferences.
            Preferences.Default.StringSet += PrefsOnStringSet;
            LoadFromPreferences(Fragment);
            // Reactivates rows kept from a previous attach before the rebuild.
            _peers.ForEach(f => f.Activate(this));
            OnPeersChanged(Fragment);

            // Group-by options come only from branding. None is appended only if branding lists at
            // least one option; for example, Department alone yields Department and None, and an
            // empty list yields no options.
            var groupByList = EnumViewModel.FromEnum<PresenceGroupBy>(enumValue =>
                    AvailableGroupByFromBranding.Contains(enumValue))
                .ToList();
            var sortByList = EnumViewModel.FromEnum<PresenceSortBy>(enumValue => AvailableSortBy.Contains(enumValue))
                .ToList();
            if (groupByList.Any()) groupByList.Add(new EnumViewModel(PresenceGroupBy.None));
            Fragment.AvailableGroupBy = groupByList.ToArray();
            Fragment.AvailableSortBy = sortByList.ToArray();


            // Set before the list is handed to the fragment, so the first display already uses the
            // current mode.
            Fragment.IsLargeMode = PeerHubManager.IsLargeMode;

            Fragment.CallCenterViewChanged += FragmentOnCallCenterViewChanged;
            Fragment.GroupByChanged += FragmentOnGroupByChanged;
            Fragment.SortByChanged += FragmentOnSortByChanged;
            Fragment.SearchTextChanged += FragmentOnSearchTextChanged;
            Fragment.ExpandedGroupsChanged += FragmentOnExpandedGroupsChanged;

            Fragment.Peers = _peers;

            _favouritesManager.FavouritesChanged += FavouritesManagerOnFavouritesChanged;
            _favouritesManager.AlwaysMonitoredListChanged += FavouritesManagerOnFavouritesChanged;
            PeerHubManager.LargeModeChanged += PeerManagerOnLargeModeChanged;
            PeerHubManager.PeersChanged += PeerManagerOnPeersChanged;
            PeerHubManager.PeerProfileFetched += PeerManagerOnPeerProfileFetched;
            PeerHubManager.PeerInfoUpdated += PeerManagerOnPeerInfoUpdated;
            Session.DeviceHub.ReadyChanged += DeviceHub_ReadyChanged;
            Session.DeviceHub.DeviceAdded += DeviceHubOnDeviceAdded;
            Session.DeviceHub.DeviceRemoved += DeviceHubOnDeviceAdded;
        }

        private void PeerManagerOnPeerInfoUpdated(object sender, PeerHubPeerInfoModelEventArgs e)
        {
            // Every row of the peer (favourite, always monitored, per call center) takes the new
            // info; only updates that touch AgentState rebuild the list.
            OnFragment(f => _peers.Where(w => w.Peer.Id == e.PeerInfo.Id).ForEach(w => w.UpdateFrom(e.PeerInfo)));
            // UpdateResult lists the names of changed members; a rebuild is needed only when
            // AgentState is among them.
            if (e.UpdateResult != null && e.UpdateResult.Contains(nameof(PeerHubPeerInfoModel.AgentState)))
                OnFragment(f => OnPeersChanged(f));
        }

        /// <summary>
        /// Each branding string is converted with ToEnum; the array is built once and cached in
        /// _availableGroupBy.
        /// </summary>
        private PresenceGroupBy[] AvailableGroupByFromBranding =>
            _availableGroupBy ?? (_availableGroupBy = Branding.Current.GetStringArray("BehaviorPresenceShowGroupingStringArray")
                .Select(s => s.ToEnum<PresenceGroupBy>()).ToArray());

        /// <summary>
        /// A fixed pair of options; they are not read from branding.
        /// </summary>
        private PresenceSortBy[] AvailableSortBy => new[]
            {PresenceSortBy.Name, PresenceSortBy.Telephone};

        /// <summary>
        /// When false, every row gets GroupBy None, whatever the fragment's setting is.
        /// </summary>
        private bool IsGroupingEnabledInBranding => AvailableGroupByFromBranding.Any();

        private void PeerManagerOnLargeModeChanged(object sender, System.EventArgs e)
        {
            OnFragment(f =>
            {
                f.IsLargeMode = PeerHubManager.IsLargeMode;
                // Switching modes changes which search results and favourite rows are kept and
                // which rows are text-filtered, so the list is rebuilt from scratch.
                OnPeersChanged(f, false, true);
            });
        }

        private void PeerManagerOnPeerProfileFetched(object sender, FetchPeerHubModelEventArgs e)
        {
            OnFragment(f =>
            {
                // A peer can have several rows (favourite, always monitored, per call center), all
                // with the same Peer.Id, and each one takes the fetched profile.
                foreach (var peerHubModelViewModel in _peers.Where(w => w.Peer.Id == e.Peer.Id))
                {
                    peerHubModelViewModel.UpdateFromProfile(e.Result);
                }
            });
        }

        private void FavouritesManagerOnFavouritesChanged(object sender, System.EventArgs e)
        {
            OnFragment(fragment => OnPeersChanged(fragment));
        }

        private void LoadFromPreferences(IAdvancedPresenceListFragment fragment)
        {
            // With no stored preference, or a value that does not parse, grouping falls back to
            // Department and sorting to Name.
            var groupBy = Preferences.Default.GetStringOrDefault("Presence.GroupBy", null,
                null, 0).ToSafeEnum<PresenceGroupBy>(PresenceGroupBy.Department);
            var sortBy = Preferences.Default.GetStringOrDefault("Presence.SortBy",
                PresenceSortBy.Name.ToString(), null, 0).ToSafeEnum<PresenceSortBy>(PresenceSortBy.Name);
            // Stays null when nothing is stored; otherwise the stored string array becomes a set.
            var expandedGroups = Preferences.Default.GetStringOrDefault("Presence.ExpandedGroups",
                null, null, 0)?.ToStringArray()?.ToSet();
            // Defaults to false when the value is missing or does not parse.
            var allChatsView =
                Preferences.Default.GetStringOrDefault("Presence.IsCallCenterView", null, null, 0).ToSafe(false);

            fragment.ExpandedGroups = expandedGroups;
            fragment.GroupBy = groupBy;
            fragment.SortBy = sortBy;
            fragment.IsCallCenterView = allChatsView;
        }

        private void PrefsOnStringSet(object sender, StringSetEventArgs e)
        {
            // Reacts to stored changes of these keys, including changes this presenter made
            // itself; ExpandedGroups is not in the list.
            if (e.Key == "Presence.GroupBy" || e.Key == "Presence.SortBy" || e.Key == "Presence.IsCallCenterView")
            {
                OnFragment(fragment =>
                {
                    // Handlers are detached while the fragment is reloaded, so the assignments in
                    // LoadFromPreferences do not write the values back and raise StringSet again;
                    // they are reattached once the rebuild is done.
                    fragment.CallCenterViewChanged -= FragmentOnCallCenterViewChanged;
                    fragment.GroupByChanged -= FragmentOnGroupByChanged;
                    fragment.SortByChanged -= FragmentOnSortByChanged;
                    fragment.ExpandedGroupsChanged -= FragmentOnExpandedGroupsChanged;
                    LoadFromPreferences(fragment);
                    // Sorting is re-applied only when the changed key is Presence.SortBy.
                    OnPeersChanged(fragment, e.Key == "Presence.SortBy");
                    fragment.GroupByChanged += FragmentOnGroupByChanged;
                    fragment.SortByChanged += FragmentOnSortByChanged;
                    fragment.ExpandedGroupsChanged += FragmentOnExpandedGroupsChanged;
                    fragment.CallCenterViewChanged += FragmentOnCallCenterViewChanged;
                });
            }
        }

        private void FragmentOnExpandedGroupsChanged(object sender, System.EventArgs e)
        {
            // Stored as a string array and read back in LoadFromPreferences through ToStringArray
            // and ToSet.
            Preferences.Default.SetString("Presence.ExpandedGroups",
                Fragment.ExpandedGroups.ToStringArray());
        }

        private void FragmentOnSearchTextChanged(object sender, System.EventArgs e)
        {
            // The sender is cast to the fragment type, so this handler expects to be raised by the
            // fragment itself.
            OnPeersChanged((IAdvancedPresenceListFragment)sender);
        }

        private void FragmentOnSortByChanged(object sender, System.EventArgs e)
        {
            Preferences.Default.SetString("Presence.SortBy",
                Fragment.SortBy.ToString());
        }

        private void FragmentOnGroupByChanged(object sender, System.EventArgs e)
        {
            Preferences.Default.SetString("Presence.GroupBy",
                Fragment.GroupBy.ToString());
            // Expanded groups are cleared both in preferences and on the fragment, so group names
            // expanded under the previous grouping are not carried over.
            Preferences.Default.SetString("Presence.ExpandedGroups",
                null);
            Fragment.ExpandedGroups = null;
        }

        private void PeerManagerOnPeersChanged(object sender, System.EventArgs e)
        {
            OnFragment(fragment => OnPeersChanged(fragment));
        }

        /// <summary>
        /// Only Name sorts by Name; every other value sorts by DialString. The direction is
        /// always ascending.
        /// </summary>
        private static string GetSortField(PresenceSortBy presenceSortBy, out bool isAsc)
        {
            isAsc = true;
            switch (presenceSortBy)
            {
                case PresenceSortBy.Name:
                    return nameof(PeerHubModelViewModel.Name);
            }

            return nameof(PeerHubModelViewModel.DialString);
        }

        /// <summary>
        /// The list is rebuilt from all sources at once. sortingChanged forces a re-sort, and reset
        /// clears every row so each one is recreated.
        /// </summary>
        private void OnPeersChanged(IAdvancedPresenceListFragment fragment, bool sortingChanged = false,
            bool reset = false)
        {
            var sourceData = new List<object>();

            var searchText = fragment.SearchText;
            // When the search box is emptied, the cached results are dropped, so the rebuild below
            // shows no search-only rows.
            if (searchText.IsNullOrEmpty() && _searchedPeers.Any())
            {
                //Cleanup
                _searchedPeers.Clear();
                _lastSearchText = "";
            }
            else if (!searchText.IsNullOrEmpty() && searchText != _lastSearchText)
            {
                // New text starts a search for at most 50 peers and returns without rebuilding.
                // The callback applies results only if the fragment still shows the same text. For
                // example, typing "an" and then "ann" discards the results for "an". The recursive
                // call then gets past this branch, because its text equals _lastSearchText.
                _lastSearchText = searchText;
                Task.Run(async () =>
                {
                    var result = await PeerHubManager.SearchPeers(new SearchParametersModel(searchText)
                        {Count = 50, What = searchText});
                    var searched = result;
                    OnFragment(f =>
                    {
                        if (f.SearchText == searchText)
                        {
                            //Survived
                            _searchedPeers.Clear();
                            _searchedPeers.AddRange(searched);
                            OnPeersChanged(f);
                        }
                    });
                });
                return; //Wait for results
            }

            var groupBy = fragment.GroupBy;
            var isCcView = fragment.IsCallCenterView;

            //Filter away duplicate entries
            var peerIndex = PeerHubManager.Peers.ToSafeDictionary(d => d.Id,
                d => d.First());

            // A search result is kept only if its Id is not already among the manager's peers. In
            // large mode, results that are favourite or always monitored are skipped, since the
            // favourites lists already give them rows. Adding each kept result to peerIndex also
            // drops repeats within the results.
            var searched2 = new List<PeerHubPeerModel>(_searchedPeers.Count);
            foreach (var peerHubPeerModel in _searchedPeers)
            {
                if (!peerIndex.ContainsKey(peerHubPeerModel.Id))
                {
                    if (PeerHubManager.IsLargeMode && (_favouritesManager.IsFavourite(peerHubPeerModel.Id) ||
                                                       _favouritesManager.IsAlwaysMonitored(peerHubPeerModel.Id)))
                    {
                        continue;
                    }

                    peerIndex[peerHubPeerModel.Id] = peerHubPeerModel;
                    searched2.Add(peerHubPeerModel);
                }
            }

            // Mixes plain peer models with FavouritesPeerModel wrappers; the same peer can appear
            // up to three times, as a peer, a favourite and an always-monitored entry, and
            // CreateId tells those rows apart.
            sourceData.AddRange(PeerHubManager.Peers);
            sourceData.AddRange(searched2);
            sourceData.AddRange(_favouritesManager.Favourites.Select(s => new FavouritesPeerModel(s,
                FavouriteKind.Favourite)));
            sourceData.AddRange(_favouritesManager.AlwaysMonitoredList.Select(s =>
                new FavouritesPeerModel(s, FavouriteKind.Always)));

            // Maps each agent id to every call center the agent appears in; the lookup below uses
            // peer ids as agent ids.
            var agentsToCallCentersMap = AgentManager.CallCenters.SelectMany(s => s.Agents)
                .GroupBy(d => d.AgentId).ToDictionary(d => d.Key, d => d.Select(s => s.CallCenter).ToArray());

            try
            {
                // Checked before any Clear, so it is true only when the collection was empty on
                // entry, that is on the first fill.
                var updateCcNames = !_peers.Any();
                _peers.BeginUpdate();
                if (reset) _peers.Clear();
                // The delegates, in order: map a source item to its row ids, build a new row for
                // an id, deactivate a row being dropped, and refresh an existing row from its
                // source item.
                _peers.SafeSynchronize2Many(sourceData, vm => vm.Id, (o) =>
                    {
                        PeerHubPeerModel modelData;
                        var isInFavourites = false;
                        var isAlwaysMonitored = false;

                        if (o is FavouritesPeerModel pm)
                        {
                            modelData = pm.Model.ToPeerHubPeerModel();
                            isInFavourites = pm.Kind == FavouriteKind.Favourite;
                            isAlwaysMonitored = pm.Kind == FavouriteKind.Always;
                        }
                        else modelData = (PeerHubPeerModel) o;

                        // Every item gets a base row with an empty call-center id. In call-center
                        // view, a plain peer also gets one id per call center; for example, an
                        // agent in centers A and B yields three ids: base, A and B.
                        var ids = new List<string>()
                        {
                            PeerHubModelViewModel.CreateId(modelData.Id, isInFavourites, isAlwaysMonitored, string.Empty)
                        };
                        if (isCcView && !isInFavourites && !isAlwaysMonitored)
                        {
                            ids.AddRange(agentsToCallCentersMap.GetValueOrDefault(modelData.Id)
                                .ToEnumerableWithNullCheck()
                                .Select(s => PeerHubModelViewModel.CreateId(modelData.Id, false, false, s.Id)));
                        }

                        return ids;
                    },
                    (key, o) =>
                    {
                        bool isInFavourites = false;
                        bool isAlwaysMonitored = false;
                        PeerHubPeerModel modelData;
                        string callCenterId;

                        // Only the call-center id is taken from the key; the favourite flags come
                        // from the source item.
                        PeerHubModelViewModel.ParseId(key, out var _, out var _, out var _,
                            out callCenterId);

                        if (o is FavouritesPeerModel pm)
                        {
                            // A favourite row prefers the live model from the manager or the
                            // search results, and falls back to converting the stored favourite
                            // model only if the peer is in neither.
                            modelData = peerIndex.GetValueOrDefaultFunc(pm.Id,
                                () => pm.Model.ToPeerHubPeerModel());
                            isInFavourites = pm.Kind == FavouriteKind.Favourite;
                            isAlwaysMonitored = pm.Kind == FavouriteKind.Always;
                        }
                        else
                        {
                            modelData = o.Cast<PeerHubPeerModel>();
                        }

                        var model = new PeerHubModelViewModel(modelData, isInFavourites, isAlwaysMonitored,
                            callCenterId, this)
                        {
                            CallCenterName = AgentManager.FindCallCenterById(callCenterId)?.Name,
                            IsCallCenterView = isCcView,
                            GroupBy = IsGroupingEnabledInBranding ? groupBy : PresenceGroupBy.None
                        };
                        model.UpdateFromPeerHubManager();
                        model.IsInFavourites = isInFavourites;
                        model.IsInAlwaysMonitoredList = isAlwaysMonitored;
                        // Every row created here is activated; each removal path below deactivates
                        // it.
                        model.Activate(this);
                        return model;
                    }, true, model => { model.Deactivate(this); },
                    (model, o) =>
                    {
                        bool isInFavourites = false;
                        bool isAlwaysMonitored = false;
                        PeerHubPeerModel modelData;
                        string callCenterId;

                        PeerHubModelViewModel.ParseId(model.Id, out var _, out var _, out var _,
                            out callCenterId);

                        if (o is FavouritesPeerModel pm)
                        {
                            modelData = peerIndex.GetValueOrDefaultFunc(pm.Id,
                                () => pm.Model.ToPeerHubPeerModel());
                            isInFavourites = pm.Kind == FavouriteKind.Favourite;
                            isAlwaysMonitored = pm.Kind == FavouriteKind.Always;
                        }
                        else
                        {
                            modelData = o.Cast<PeerHubPeerModel>();
                        }

                        // Refreshes the same fields as the factory, so an existing row ends up
                        // matching a newly built one.
                        model.UpdateFromPeer(modelData);
                        model.CallCenterName = AgentManager.FindCallCenterById(callCenterId)?.Name;
                        model.UpdateFromPeerHubManager();
                        model.IsCallCenterView = isCcView;
                        model.GroupBy = IsGroupingEnabledInBranding ? groupBy : PresenceGroupBy.None;
                        model.IsInFavourites = isInFavourites;
                        model.IsInAlwaysMonitoredList = isAlwaysMonitored;
                    });

                // Two removal rules. First, in call-center view any row whose call center has no
                // resolved name is dropped. Second, rows failing VisualSearch are dropped, except
                // that in large mode plain peer rows are never text-filtered; only favourite and
                // always-monitored rows are. Every removed row is deactivated.
                _peers.RemoveWhere(model =>
                {
                    if (model.IsCallCenterView && model.CallCenterName.IsNullOrEmpty())
                    {
                        model.Deactivate(this);
                        return true;
                    }

                    if ((model.IsInFavourites || model.IsInAlwaysMonitoredList || !PeerHubManager.IsLargeMode) &&
                        !model.VisualSearch(searchText))
                    {
                        model.Deactivate(this);
                        return true;
                    }

                    return false;
                });

                //Then sort it
                if (updateCcNames || sortingChanged)
                {
                    // GetSortField always reports ascending, so the descending branch is not
                    // reached with the current mapping.
                    var sortBy = GetSortField(fragment.SortBy, out var isAscending);
                    _peers.ApplySort(sortBy,
                        isAscending ? ListSortDirection.Ascending : ListSortDirection.Descending);
                }
            }
            finally
            {
                // Runs even if synchronising throws, so the collection never stays in update mode;
                // the fragment is then told which peers are visible.
                _peers.EndUpdate();
                OnFragment(f => { OnVisiblePeersChanged(f.VisiblePeers); });
            }
        }

        /// <summary>
        /// Wraps a stored favourite together with the list it came from, so the sync delegates can
        /// set the favourite and always-monitored flags; Id forwards to the wrapped model.
        /// </summary>
        private class FavouritesPeerModel
        {
            public FavouritesPeerModel(PeerModel model, FavouriteKind kind)
            {
                Model = model;
                Kind = kind;
            }

            public string Id => Model.Id;
            public PeerModel Model { get; }
            public FavouriteKind Kind { get; }
        }

        private enum FavouriteKind
        {
            None,
            Favourite,
            Always
        }

        #region Presence

        /// <summary>
        /// These members serve the services interfaces used by the row view models.
        /// </summary>
        public IMergedCallHubManager MergedCallHubManager { get; }
        public IConfigManager ConfigManager { get; }

        /// <summary>
        /// This property and the other providers that read from Fragment give null while no
        /// fragment is attached.
        /// </summary>
        public Presentation.Misc.IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider =>
            Fragment?.HookStateThumbnailImageProfileProvider;

        public Presentation.Misc.IHookStateImageProfileProvider HookStateImageProfileProvider =>
            Fragment?.HookStateImageProfileProvider;

        /// <summary>
        /// This provider and the two addin providers always return null.
        /// </summary>
        public Presentation.Misc.IThumbnailImageProfileProvider ThumbnailImageProfileProvider => null;

        public Presentation.Misc.IAvailabilityImageProfileProvider AvailabilityImageProfileProvider =>
            Fragment?.AvailabilityImageProfileProvider;

        public Presentation.Misc.IAddinActionImageProfileProvider AddinActionImageProfileProvider => null;
        public Presentation.Misc.IAddinImageProfileProvider AddinImageProfileProvider => null;
        public ICrmAddinManager CrmAddinManager { get; }

        public IAgentManager AgentManager { get; }

        #endregion
    }
}
