using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using MyWebWindow;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Common.X.Utils;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Helpers;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Fragments
{
    // The grouped, sortable presence list drawn into the parent's page.
    public class AdvancedPresenceListFragment : BaseNewFragment, IAdvancedPresenceListFragment, ICommonActionsFragment, IFavouritesAddRemoveFragment,
        PresenceHelper.IPresenceState, IAvailabilityImageProfileProvider
    {
        private ObservableCollectionEx<PeerHubModelViewModel> _peers;
        private PeerHubModelViewModel[] _visiblePeers = Array.Empty<PeerHubModelViewModel>();
        private EnumViewModel[] _availableGroupBy = Array.Empty<EnumViewModel>();
        private EnumViewModel[] _availableSortBy = Array.Empty<EnumViewModel>();
        private HashSet<string> _expandedGroups;
        private PresenceGroupBy _groupBy;
        private PresenceSortBy _sortBy;
        private bool _isCallCenterView;
        private bool _isLargeMode;

        public AdvancedPresenceListFragment(BaseView parent) : base(parent)
        {
        }

        // Shows the call/pickup buttons on each row.
        public bool ShowButtons { get; set; }

        public bool ShowTel => true;

        public event EventHandler VisiblePeersChanged;

        public event EventHandler CallCenterViewChanged;

        public event EventHandler GroupByChanged;

        public event EventHandler SortByChanged;

        public event EventHandler ExpandedGroupsChanged;

        public event EventHandler SearchTextChanged;

        public event EventHandler<FragmentActionEventArgs> Action;

        public event EventHandler<FavouritesAddRemoveEventArgs> AddRemoveFavourites;

        public IEnumerable<PeerHubModelViewModel> VisiblePeers => _visiblePeers;

        public string SearchText { get; private set; }

        public PresenceGroupBy GroupBy
        {
            get => _groupBy;
            set
            {
                _groupBy = value;
                LoadConfig();
            }
        }

        public PresenceSortBy SortBy
        {
            get => _sortBy;
            set
            {
                _sortBy = value;
                LoadConfig();
            }
        }

        public bool IsCallCenterView
        {
            get => _isCallCenterView;
            set
            {
                _isCallCenterView = value;
                LoadConfig();
            }
        }

        public bool IsLargeMode
        {
            set
            {
                _isLargeMode = value;
                LoadConfig();
            }
        }

        public EnumViewModel[] AvailableGroupBy
        {
            set
            {
                _availableGroupBy = value ?? Array.Empty<EnumViewModel>();
                LoadConfig();
            }
        }

        public EnumViewModel[] AvailableSortBy
        {
            get => _availableSortBy;
            set
            {
                _availableSortBy = value ?? Array.Empty<EnumViewModel>();
                LoadConfig();
            }
        }

        public HashSet<string> ExpandedGroups
        {
            get => _expandedGroups;
            set
            {
                _expandedGroups = value;
                LoadConfig();
            }
        }

        public ObservableCollectionEx<PeerHubModelViewModel> Peers
        {
            set
            {
                if (_peers != null)
                {
                    _peers.CollectionChanged -= PeersOnCollectionChanged;
                    _peers.ItemPropertyChanged -= PeersOnItemPropertyChanged;
                }

                _peers = value;

                if (_peers != null)
                {
                    _peers.CollectionChanged += PeersOnCollectionChanged;
                    _peers.ItemPropertyChanged += PeersOnItemPropertyChanged;
                }

                LoadPeers();
            }
        }

        public IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider => AddressBookHelper.HookStateThumbnailImageProfileProvider;

        public IHookStateImageProfileProvider HookStateImageProfileProvider => null;

        public IAvailabilityImageProfileProvider AvailabilityImageProfileProvider => this;

        public AvailabilityImageProfile AvailabilityImageProfile => AddressBookHelper.AvailabilityImageProfile;

        [BrandableMethod]
        protected void OnBranding(
            [Brandable("TelephonyActionMakeCallImage")] RawImage callImage,
            [Brandable("TelephonyActionMakeCallHoverImage")] RawImage callHoverImage,
            [Brandable("TelephonyActionAnswerImage")] RawImage pickupImage,
            [Brandable("TelephonyActionAnswerHoverImage")] RawImage pickupHoverImage)
        {
            Parent.SendFromCSharp("presence_load_icons", new
            {
                call = callImage.ToDataUri(),
                callHover = callHoverImage.ToDataUri(),
                pickup = pickupImage.ToDataUri(),
                pickupHover = pickupHoverImage.ToDataUri()
            });
        }

        private void LoadConfig()
        {
            Parent.SendFromCSharp("presence_load_config", new
            {
                groupBy = _groupBy.ToString(),
                sortBy = _sortBy.ToString(),
                callCenterView = _isCallCenterView,
                largeMode = _isLargeMode,
                showButtons = ShowButtons,
                availableGroupBy = _availableGroupBy.Select(s => new { id = s.StringValue, text = s.TranslatedDescription }).ToArray(),
                availableSortBy = _availableSortBy.Select(s => new { id = s.StringValue, text = s.TranslatedDescription }).ToArray(),
                expandedGroups = _expandedGroups.ToEnumerableWithNullCheck().ToArray()
            });
        }

        private void LoadPeers()
        {
            Parent.SendFromCSharp("presence_load_peers", (object)_peers.ToEnumerableWithNullCheck()
                .Select(s => PresenceHelper.PartialUpdater.CreateObject(s, null, this)).ToArray());
        }

        private void PeersOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            LoadPeers();
        }

        private void PeersOnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var res = PresenceHelper.PartialUpdater.CreateObject((PeerHubModelViewModel) sender, new[] { e.PropertyName }, this);
            // The factory always writes the id; anything more means a shown field changed.
            if (res.Count > 1)
            {
                Parent.SendFromCSharp("presence_update_peer", res);
            }
        }

        private PeerHubModelViewModel FindPeer(string id)
        {
            return _peers.ToEnumerableWithNullCheck().FirstOrDefault(f => f.QuickId.ToString() == id);
        }

        [Callback("presence_search")]
        private void OnSearch(EventData e)
        {
            SearchText = e.Payload?.ToString();
            SearchTextChanged?.Invoke(this, System.EventArgs.Empty);
        }

        [Callback("presence_group_by")]
        private void OnGroupBy(EventData e)
        {
            _groupBy = e.Payload.ToString().ToSafeEnum(_groupBy);
            GroupByChanged?.Invoke(this, System.EventArgs.Empty);
        }

        [Callback("presence_sort_by")]
        private void OnSortBy(EventData e)
        {
            _sortBy = e.Payload.ToString().ToSafeEnum(_sortBy);
            SortByChanged?.Invoke(this, System.EventArgs.Empty);
        }

        [Callback("presence_call_center_view")]
        private void OnCallCenterView(EventData e)
        {
            _isCallCenterView = e.Payload.ToObject<bool>();
            CallCenterViewChanged?.Invoke(this, System.EventArgs.Empty);
        }

        [Callback("presence_expanded_groups")]
        private void OnExpandedGroups(EventData e)
        {
            _expandedGroups = (e.Payload?.ToObject<string[]>() ?? Array.Empty<string>()).ToSet();
            ExpandedGroupsChanged?.Invoke(this, System.EventArgs.Empty);
        }

        [Callback("presence_visible_peers")]
        private void OnVisiblePeers(EventData e)
        {
            var ids = (e.Payload?.ToObject<string[]>() ?? Array.Empty<string>()).ToSet();
            _visiblePeers = _peers.ToEnumerableWithNullCheck().Where(w => ids.Contains(w.QuickId.ToString())).ToArray();
            VisiblePeersChanged?.Invoke(this, System.EventArgs.Empty);
        }

        [Callback("presence_call")]
        private void OnCall(EventData e)
        {
            var peer = FindPeer(e.Payload.ToString());
            if (peer?.CanMakeCall == true)
            {
                Action?.Invoke(this, FragmentActionEventArgs.MakeCall(peer.DialString, null, MessageBoxUtils.MakeCallExceptionHandler));
            }
        }

        [Callback("presence_pickup")]
        private void OnPickup(EventData e)
        {
            var peer = FindPeer(e.Payload.ToString());
            if (peer?.CanPickup == true)
            {
                Action?.Invoke(this, FragmentActionEventArgs.PickupCall(peer.DialString, null, MessageBoxUtils.MakeCallExceptionHandler));
            }
        }

        [Callback("presence_favourite")]
        private void OnFavourite(EventData e)
        {
            var peer = FindPeer(e.Payload.ToString());
            if (peer != null)
            {
                AddRemoveFavourites?.Invoke(this, new FavouritesAddRemoveEventArgs(peer)
                {
                    Completed = MessageBoxUtils.GenericExceptionHandler
                });
            }
        }

        // The peer's card (the presence row's "show user").
        [Callback("presence_peer_info")]
        private void OnPeerInfo(EventData e)
        {
            var peer = FindPeer(e.Payload.ToString());
            if (peer != null)
            {
                Action?.Invoke(this, FragmentActionEventArgs.Navigate("ViewRole.PeerInfo", StateObject.New(peer.Peer.Id).Add("#PeerHubPeerModel", peer.Peer)));
            }
        }

        [Callback("presence_open_url")]
        private void OnOpenUrl(EventData e)
        {
            var peer = FindPeer(e.Payload.Value<string>("id"));
            var url = e.Payload.Value<string>("kind") == "webex" ? peer?.WebexUrl : peer?.TeamsUrl;
            if (!url.IsNullOrEmpty())
            {
                Action?.Invoke(this, FragmentActionEventArgs.Website(url, null, MessageBoxUtils.GenericExceptionHandler));
            }
        }
    }
}
