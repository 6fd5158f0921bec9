using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using MyWebWindow;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Misc;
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
    // The address book search (CRM records and peers) drawn into the parent's page.
    public class AddressBookFragment : BaseNewFragment, IAddressBookSearchFragment, ICommonActionsFragment, ICrmAddinActionFragment,
        PresenceHelper.IPresenceState, IThumbnailImageProfileProvider, IAvailabilityImageProfileProvider, IAddinImageProfileProvider
    {
        private ObservableCollectionEx<ISearchViewModel> _searchResults;
        private AddressBookSearchSourceViewModel[] _sources = Array.Empty<AddressBookSearchSourceViewModel>();
        private PeerHubModelViewModel[] _visiblePeers = Array.Empty<PeerHubModelViewModel>();
        private string _selectedSourceId;
        private string _searchQuery;
        private string _telImage;
        private string _telHoverImage;

        public AddressBookFragment(BaseView parent) : base(parent)
        {
        }

        public bool ShowTel { get; set; }

        // When set, the query comes from the host (the tray's search box), not from this page's box.
        public bool OverrideSearchQuery { get; set; }

        public event EventHandler CancelTrayMenu;

        public event EventHandler Search;

        public event EventHandler<AddressBookAddContactEventArgs> AddContact;

        public event EventHandler<GenericIdEventArgs> Dedup;

        public event EventHandler<MoreResultsEventArgs> MoreResults;

        public event EventHandler VisiblePeersChanged;

        public event EventHandler<FragmentActionEventArgs> Action;

        public event EventHandler<CrmAddinActionViewModelEventArgs> PerformCrmAction;

        public string DedupToken { get; set; }

        public string What { get; set; }

        public string Where { get; set; }

        public IEnumerable<PeerHubModelViewModel> VisiblePeers => _visiblePeers;

        public string SearchQuery
        {
            get => _searchQuery;
            set
            {
                _searchQuery = value;
                if (!OverrideSearchQuery)
                {
                    Parent.SendFromCSharp("address_book_set_query", value);
                }
            }
        }

        public AddressBookSearchSourceViewModel[] Sources
        {
            set
            {
                _sources = value ?? Array.Empty<AddressBookSearchSourceViewModel>();
                LoadSources();
            }
        }

        public string SelectedSourceId
        {
            get => _selectedSourceId;
            set
            {
                _selectedSourceId = value;
                Parent.SendFromCSharp("address_book_selected_source", value);
            }
        }

        public ObservableCollectionEx<ISearchViewModel> SearchResults
        {
            set
            {
                if (_searchResults != null)
                {
                    _searchResults.CollectionChanged -= SearchResultsOnCollectionChanged;
                    _searchResults.ItemPropertyChanged -= SearchResultsOnItemPropertyChanged;
                }

                _searchResults = value;

                if (_searchResults != null)
                {
                    _searchResults.CollectionChanged += SearchResultsOnCollectionChanged;
                    _searchResults.ItemPropertyChanged += SearchResultsOnItemPropertyChanged;
                }

                LoadItems();
            }
        }

        public IHookStateImageProfileProvider HookStateImageProfileProvider => null;

        public IThumbnailImageProfileProvider ThumbnailImageProfileProvider => this;

        public IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider => AddressBookHelper.HookStateThumbnailImageProfileProvider;

        public IAvailabilityImageProfileProvider AvailabilityImageProfileProvider => this;

        public IAddinActionImageProfileProvider AddinActionImageProfileProvider => AddressBookHelper.ActionImageProfileProvider;

        public IAddinImageProfileProvider AddinImageProfileProvider => this;

        public ThumbnailImageProfile ThumbnailImageProfile => AddressBookHelper.ThumbnailImageProfile;

        public AvailabilityImageProfile AvailabilityImageProfile => AddressBookHelper.AvailabilityImageProfile;

        public AddinImageProfile AddinImageProfile => AddressBookHelper.AddinImageProfile;

        [BrandableMethod]
        protected void OnBranding(
            [Brandable("TelephonyActionMakeCallImage")] RawImage telImage,
            [Brandable("TelephonyActionMakeCallHoverImage")] RawImage telHoverImage)
        {
            _telImage = telImage.ToDataUri();
            _telHoverImage = telHoverImage.ToDataUri();
            Parent.SendFromCSharp("address_book_load_icons", new { tel = _telImage, telHover = _telHoverImage });
        }

        public void RaiseSearch()
        {
            Search?.Invoke(this, System.EventArgs.Empty);
        }

        public void Activate()
        {
            Parent.SendFromCSharp("address_book_activate", true);
        }

        public void Deactivate()
        {
            Parent.SendFromCSharp("address_book_activate", false);
        }

        // Sends sources and results again, e.g. after the language changed.
        public void Reload()
        {
            LoadSources();
            LoadItems();
        }

        public void NoMoreResults(SearchNoMoreResultsViewModel vm, bool isEmpty)
        {
            Parent.SendFromCSharp("address_book_no_more_results", new
            {
                sourceId = vm.SourceId,
                source = vm.TranslatedSourceDescription,
                isEmpty
            });
        }

        public void SearchInProgress(SearchInProgressViewModel vm, bool hasFinished)
        {
            Parent.SendFromCSharp("address_book_search_in_progress", new
            {
                sourceId = vm.SourceId,
                source = vm.TranslatedSourceDescription,
                finished = hasFinished,
                hasMore = vm.HasMoreResults,
                error = vm.Exception?.Message
            });
        }

        public void SearchCompleted(bool isEmpty)
        {
            Parent.SendFromCSharp("address_book_search_completed", isEmpty);
        }

        private void LoadSources()
        {
            Parent.SendFromCSharp("address_book_load_sources", _sources.Select(s => new
            {
                id = s.Id,
                text = s.TranslatedDisplayText
            }).Cast<object>().ToArray());
        }

        private void LoadItems()
        {
            Parent.SendFromCSharp("address_book_load_items", _searchResults.ToEnumerableWithNullCheck().Select(CreateItem).Where(w => w != null).ToArray());
        }

        private object CreateItem(ISearchViewModel vm)
        {
            object item;
            switch (vm)
            {
                case SearchAddressBookRecordViewModel record:
                    item = AddressBookHelper.CreateItem(record, _telImage, _telHoverImage, ShowTel);
                    break;
                case SearchPeerHubModelViewModel peer:
                    item = PresenceHelper.PartialUpdater.CreateObject(peer, null, this);
                    break;
                default:
                    return null;
            }

            return new
            {
                id = vm.SearchItemQuickId.ToString(),
                sourceId = vm.SourceId,
                source = vm.TranslatedSourceDescription,
                priority = vm.SourcePriority,
                isPeer = vm is SearchPeerHubModelViewModel,
                item
            };
        }

        private void SearchResultsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            LoadItems();
        }

        private void SearchResultsOnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Peers change while listed (presence, avatar); only their changed fields are sent.
            if (sender is SearchPeerHubModelViewModel peer)
            {
                var res = PresenceHelper.PartialUpdater.CreateObject(peer, new[] { e.PropertyName }, this);
                res["id"] = peer.SearchItemQuickId.ToString();
                Parent.SendFromCSharp("address_book_update_item", res);
            }
        }

        private ISearchViewModel FindItem(string id)
        {
            return _searchResults.ToEnumerableWithNullCheck().FirstOrDefault(f => f.SearchItemQuickId.ToString() == id);
        }

        [Callback("address_book_run_search")]
        private void OnRunSearch(EventData e)
        {
            if (!OverrideSearchQuery)
            {
                _searchQuery = e.Payload.Value<string>("query");
            }

            What = e.Payload.Value<string>("what");
            Where = e.Payload.Value<string>("where");
            RaiseSearch();
        }

        [Callback("address_book_source_changed")]
        private void OnSourceChanged(EventData e)
        {
            _selectedSourceId = e.Payload.ToString();
            RaiseSearch();
        }

        [Callback("address_book_more_results")]
        private void OnMoreResults(EventData e)
        {
            MoreResults?.Invoke(this, new MoreResultsEventArgs(e.Payload.ToString()));
        }

        [Callback("address_book_visible_items")]
        private void OnVisibleItems(EventData e)
        {
            var ids = (e.Payload?.ToObject<string[]>() ?? Array.Empty<string>()).ToSet();
            _visiblePeers = _searchResults.ToEnumerableWithNullCheck().OfType<SearchPeerHubModelViewModel>()
                .Where(w => ids.Contains(w.SearchItemQuickId.ToString())).Cast<PeerHubModelViewModel>().ToArray();
            VisiblePeersChanged?.Invoke(this, System.EventArgs.Empty);
        }

        [Callback("address_book_action")]
        private void OnItemAction(EventData e)
        {
            var item = FindItem(e.Payload.Value<string>("id"));
            var name = e.Payload.Value<string>("action");
            if (item == null || name == null)
            {
                return;
            }

            if (name.StartsWith(AddressBookHelper.CallActionPrefix))
            {
                Action?.Invoke(this, FragmentActionEventArgs.MakeCall(name.Substring(AddressBookHelper.CallActionPrefix.Length), null, MessageBoxUtils.MakeCallExceptionHandler));
            }
            else
            {
                var action = (item as SearchAddressBookRecordViewModel)?.Actions.FirstOrDefault(f => f.QuickId.ToString() == name);
                if (action == null)
                {
                    return;
                }

                PerformCrmAction?.Invoke(this, new CrmAddinActionViewModelEventArgs(action));
            }

            CancelTrayMenu?.Invoke(this, System.EventArgs.Empty);
        }

        [Callback("address_book_peer_call")]
        private void OnPeerCall(EventData e)
        {
            if (FindItem(e.Payload.ToString()) is SearchPeerHubModelViewModel peer && !peer.DialString.IsNullOrEmpty())
            {
                Action?.Invoke(this, FragmentActionEventArgs.MakeCall(peer.DialString, null, MessageBoxUtils.MakeCallExceptionHandler));
                CancelTrayMenu?.Invoke(this, System.EventArgs.Empty);
            }
        }

        [Callback("address_book_add_contact")]
        private void OnAddContact()
        {
            AddContact?.Invoke(this, AddressBookAddContactEventArgs.Empty);
            CancelTrayMenu?.Invoke(this, System.EventArgs.Empty);
        }

        [Callback("address_book_dedup")]
        private void OnDedup(EventData e)
        {
            // Once the record is linked the host may close (the dedup window does).
            Dedup?.Invoke(this, new GenericIdEventArgs(e.Payload.ToString())
            {
                Completed = ex =>
                {
                    if (ex != null)
                    {
                        MessageBoxUtils.ShowException(ex, "Error");
                    }
                    else
                    {
                        CancelTrayMenu?.Invoke(this, System.EventArgs.Empty);
                    }
                }
            });
        }

        [Callback("address_book_copy")]
        private void OnCopy(EventData e)
        {
            (FindItem(e.Payload.ToString()) as SearchAddressBookRecordViewModel)?.CopyToClipboard();
        }

        [Callback("address_book_cancel")]
        private void OnCancel()
        {
            CancelTrayMenu?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
