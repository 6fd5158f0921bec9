/*
 * Runs an address book search across the enabled CRM add-ins and the user directory, and merges
 * the results into one item collection shared with the attached fragment. Attaching hooks fragment
 * and bus events, rebuilds the source list with an "(all)" entry first and runs any search asked
 * for by the parent view's state; detaching removes those handlers and deactivates the lifecycle
 * items. Each search clears the items, stores new parameters in _currentParams and starts the
 * backend searches on a background task. Every per-source callback is handed to the fragment
 * through OnFragment and applied only while its parameter Id still matches _currentParams, so
 * results from an older search are dropped. Paging reuses _currentParams, and dedup links a shown
 * record to the current call and posts a bus message tagged with this presenter's token.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using IXRIRIX.Domain.Services;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.Misc;
using IXRIRIX.Presentation.Services;
using IXRIRIX.Presentation.Services.EventBusMessages;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    public partial class AddressBookSearchFragmentPresenter :
        PresenceListFragmentPresenter<IAddressBookSearchFragment>,
        // View models...
        PeerHubModelViewModel.IServices,
        ContactViewModel.IServices,	
        CrmAddinActionViewModel.IServices,
        AddressBookRecordTypeViewModel.IServices,
        CrmRelatedDataRecordViewModel.IServices,
        SearchAddressBookRecordViewModel.IServices,
        ViewModelWithLifecycle.IOwner
    {
        private readonly IEventBusService _eventBusService;
        /// <summary>
        /// Sources offered in the fragment's picker; replaced on every reload, after the previous
        /// set has been deactivated.
        /// </summary>
        private AddressBookSearchSourceViewModel[] _sources = Array.Empty<AddressBookSearchSourceViewModel>();
        /// <summary>
        /// The same instance is handed to the fragment as SearchResults and survives detach and
        /// attach, so shown results persist across reattachment.
        /// </summary>
        private readonly ObservableCollectionEx<ISearchViewModel> _items = new ObservableCollectionEx<ISearchViewModel>();
        /// <summary>
        /// Raw add-in result pages of the latest finished search, assigned only after every source
        /// has completed.
        /// </summary>
        private CrmAddinSearchResultModel[] _lastSearch = null;
        /// <summary>
        /// Parameters of the newest search; callbacks compare their captured Id against it to
        /// ignore stale results, and paging mutates it in place.
        /// </summary>
        private SearchParametersModel _currentParams = null;
        /// <summary>
        /// Per-instance random token, given to the fragment and attached to dedup messages so this
        /// presenter's own posts can be recognised.
        /// </summary>
        private readonly string _dedupToken = Guid.NewGuid().ToString("N");
        
        /// <summary>
        /// Only stores dependencies; no event is hooked until the fragment attaches.
        /// </summary>
        public AddressBookSearchFragmentPresenter(IPeerHubManager peerHubManager, ICrmAddinManager crmAddinManager,
            IAgentManager agentManager, UcSession session, IEventBusService eventBusService, IMergedCallHubManager mergedCallHubManager, IViewPresenter parent, IConfigManager configManager) : base(peerHubManager, session, parent)
        {
            CrmAddinManager = crmAddinManager;
            PeerHubManager = peerHubManager;
            _eventBusService = eventBusService;
            MergedCallHubManager = mergedCallHubManager;
            ConfigManager = configManager;
            AgentManager = agentManager;
        }

        /// <summary>
        /// Undoes each subscription made in OnAttachFragment so no callback reaches a detached
        /// fragment; items are deactivated but stay in _items.
        /// </summary>
        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();
            _eventBusService.EventPosted -= EventBusServiceOnEventPosted;
            _items.OfType<ViewModelWithLifecycle>()
                .ForEach(f => f.Deactivate(this));
            
            CrmAddinManager.LoadedAddinsChanged -= CrmAddinManagerOnLoadedAddinsChanged;
            PeerHubManager.PeerProfileFetched -= PeerHubManagerOnPeerProfileFetched;
            Fragment.MoreResults -= FragmentOnMoreResults;
            Fragment.Search -= FragmentOnSearch;
            Fragment.Dedup -= FragmentOnDedup;
            Fragment.AddContact -= FragmentOnAddContact;
            Parent.View.StateChanged -= ViewOnStateChanged;
        }

        private void CrmAddinManagerOnLoadedAddinsChanged(object sender, System.EventArgs e)
        {
            // Need to reload sources from Fragment
            OnFragment(ReloadSources);
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();
            
            _eventBusService.EventPosted += EventBusServiceOnEventPosted;
            CrmAddinManager.LoadedAddinsChanged += CrmAddinManagerOnLoadedAddinsChanged;
            PeerHubManager.PeerProfileFetched += PeerHubManagerOnPeerProfileFetched;

            // Runs before OnStateChanged so that an action's SelectedSourceId refers to a source
            // already in the list.
            ReloadSources(Fragment);
            
            Fragment.DedupToken = _dedupToken;
            
            Fragment.Search += FragmentOnSearch;
            Fragment.SearchResults = _items;
            // Items deactivated on detach are activated again, as a merge only updates them.
            _items.OfType<ViewModelWithLifecycle>().ForEach(f => f.Activate(this));
            Fragment.MoreResults += FragmentOnMoreResults;
            Fragment.Dedup += FragmentOnDedup;
            Fragment.AddContact += FragmentOnAddContact;
            
            Parent.View.StateChanged += ViewOnStateChanged;
            // Called last, after every handler is in place, so a search requested by the view
            // state runs against a fully wired fragment.
            OnStateChanged();
        }

        private void PeerHubManagerOnPeerProfileFetched(object sender, Domain.EventArgs.FetchPeerHubModelEventArgs e)
        {
        }

        /// <summary>
        /// The "(all)" entry is inserted at index 0 and selected; ActivateSearch maps it to a null
        /// source id, which searches every add-in and the directory. Example: three add-ins with
        /// two enabled give three sources.
        /// </summary>
        private void ReloadSources(IAddressBookSearchFragment fr)
        {
            _sources.ForEach(f => f.Deactivate(this));
            
            var loaded = CrmAddinManager.LoadedAddins
                .Where(w => w.Enabled)
                .Select(s => new AddressBookSearchSourceViewModel(s).ActivateInline(this)).ToList();
            loaded.Insert(0, AddressBookSearchSourceViewModel.CreateAll().ActivateInline(this));
            
            _sources = loaded.ToArray();
            
            fr.Sources = _sources;
            fr.SelectedSourceId = "(all)";
        }

        /// <summary>
        /// Only record-saved messages are handled: the matching shown record is replaced in place,
        /// or removed if deleted, and a record that isn't shown is ignored.
        /// </summary>
        private void EventBusServiceOnEventPosted(object sender, EventPostedEventArgs e)
        {
            switch (e.Message)
            {
                case CrmRecordSavedEventBusMessage msg:
                    var rec = msg.Record;
                    if (rec == null) return;
                    
                    // The add-in is looked up on the posting thread; the item collection is
                    // touched only inside OnFragment.
                    var addin = CrmAddinManager.FindAddinById(rec.Addin.AddinId);
                    OnFragment(f =>
                    {
                        // Matches by RecordId among address book record items only; directory
                        // items never match.
                        var i = _items.FindIndex(item => item is SearchAddressBookRecordViewModel r && r.RecordModel.RecordId == rec.RecordId);
                        if (i < 0) return;

                        if (msg.IsDeleted) _items.RemoveAt(i);
                        else _items[i] = new SearchAddressBookRecordViewModel(rec, addin.Name, this);
                    });
                    
                    break;
            }
        }

        private void ViewOnStateChanged(object sender, System.EventArgs e)
        {
            OnStateChanged();
        }

        /// <summary>
        /// These read the parent view's state by key and give null when there is no state, no such
        /// key or a value of another type.
        /// </summary>
        private ICallSourceModel StateCall => ParentViewState?.Items.GetValueOrDefault("#CallSourceModel") as ICallSourceModel;
        private CrmAddinActionModel StateAction => ParentViewState?.Items.GetValueOrDefault("#CrmAddinActionModel") as CrmAddinActionModel;
        private string Query => ParentViewState?.Items.GetValueOrDefault("#Query") as string;
        
        /// <summary>
        /// A query in the state wins over an action; with neither, nothing is searched and current
        /// results stay. For an action the query is the number formatted for display, or Email if
        /// there is no number, and the search is limited to the action's add-in with 100 results
        /// per page when IsMultiple, otherwise 5.
        /// </summary>
        private void OnStateChanged()
        {
            var action = StateAction;
            if (Query != null)
            {
                Fragment.Where = string.Empty;
                Fragment.What = string.Empty;
                Fragment.SearchQuery = Query;
                // Passing string.Empty for what and where keeps them empty, since the null
                // fallback to the fragment's fields applies only to null.
                DoSearch(DefaultPageSize, Query, string.Empty, string.Empty);
            }
            else if (action != null)
            {
                Fragment.Where = string.Empty;
                Fragment.What = string.Empty;
                var query = StateAction.Number?.ToPhoneNumber().DisplayTel ?? StateAction.Email;
                Fragment.SearchQuery = query;
                Fragment.SelectedSourceId = action.Addin.AddinId;
                DoSearch(action.IsMultiple ? MultiplePageSize : DefaultPageSize, query, string.Empty, string.Empty, action.Addin.AddinId);
            }
        }
        
        /// <summary>
        /// An async void handler; a dedup failure is caught and passed to InvokeCompleted instead
        /// of escaping. With no call in the view state, or no item whose SearchItemQuickId string
        /// equals e.Id, it returns without invoking Starting or Completed.
        /// </summary>
        private async void FragmentOnDedup(object sender, GenericIdEventArgs e)
        {
            Logger.Trace("e: " + e.VerboseDescription());

            var call = StateCall;
            if (call == null)
            {
                Logger.Debug("Can't dedup because the call is missing");
                return;
            }
            
            var vm = _items.FirstOrDefault(f => f.SearchItemQuickId.ToString() == e.Id) as SearchAddressBookRecordViewModel;
            if (vm == null) return;
            var model = vm.RecordModel;
            
            Exception exception = null;
            var linked = false;
            try
            {
                // The value from InvokeStarting gates the work: when it is false nothing is
                // linked, Completed still runs with no exception and no message is posted.
                if (await e.InvokeStarting().ConfigureAwait(false))
                {
                    await Task.Run(() => CrmAddinManager.DoDedup(call, model));
                    linked = true;
                }
            }
            catch (Exception ex)
            {
                exception = ex;
            }
            finally
            {
                // In finally, so completion is signalled on every path past the gate, failures
                // included.
                OnFragment(f =>
                {
                    e.InvokeCompleted(exception); 
                    // Posted only after a successful link; the token lets receivers tell this
                    // presenter's dedup apart.
                    if (exception == null && linked) _eventBusService.Post(new CrmDedupEventBusMessage(call, model.Addin.AddinId, _dedupToken));
                });
            }
        }

        /// <summary>
        /// The offset is the number of items already shown for that source, so 5 shown items from
        /// one add-in give Offset 5 and Count 5 for that source alone. Mutating _currentParams
        /// keeps its Id, so these results pass the staleness check; a prior search must have set
        /// it.
        /// </summary>
        private async void FragmentOnMoreResults(object sender, MoreResultsEventArgs e)
        {
            var items = _items.Count(c => c.SourceId == e.SourceId);
            _currentParams.Offset = items;
            _currentParams.Count = DefaultPageSize;
            await DoSearch(_currentParams, e.SourceId);
        }

        private void FragmentOnSearch(object sender, System.EventArgs e)
        {
            DoSearch();
        }

        /// <summary>
        /// Arguments left null fall back to the fragment's fields; when query, what and where are
        /// all empty the search is deactivated instead. From FragmentOnSearch every argument is
        /// null, so the typed text is used.
        /// </summary>
        private void DoSearch(int? pageSize = default, string searchQuery = default, string what = default, string where = default, string sourceId = default)
        {
            bool hasData = !string.IsNullOrEmpty(searchQuery ?? Fragment.SearchQuery) || !string.IsNullOrEmpty(what ?? Fragment.What) || !string.IsNullOrEmpty(where ?? Fragment.Where);
            if (hasData)
            {
                ActivateSearch(pageSize, searchQuery, what, where, sourceId);
            }
            else
            {
                DeactivateSearch();
            }
        }

        /// <summary>
        /// Clears the fragment's query but leaves _items untouched.
        /// </summary>
        private void DeactivateSearch()
        {
            Fragment?.Deactivate();
            if (Fragment != null) Fragment.SearchQuery = string.Empty;
        }

        private SearchParametersModel CreateSearchParameters(int offset, int count, string searchQuery = null, string what = null, string where = null)
        {
            return new SearchParametersModel(searchQuery ?? Fragment.SearchQuery, what ?? Fragment.What, where ?? Fragment.Where)
            {
                Offset = offset,
                Count = count
            };
        }

        /// <summary>
        /// Always restarts at offset 0; old items are deactivated and cleared first, so results of
        /// different searches never mix.
        /// </summary>
        private void ActivateSearch(int? pageSize = default, string searchQuery = default, string what = default, string where = default, string sourceId = default)
        {
            Fragment.Activate();
            _items.OfType<ViewModelWithLifecycle>()
                .ForEach(f => f.Deactivate(this));
            _items.Clear();
            _currentParams = CreateSearchParameters(0, pageSize ?? DefaultPageSize, searchQuery, what, where);

            var source = sourceId ?? Fragment.SelectedSourceId;
            // Null makes the inner search cover every add-in plus the user directory.
            if (source == "(all)") source = null;

            // don't await results... report progress in background...
            _ = Task.Run(async () =>
            {
                // Make a copy...
                var id = _currentParams.Id;

                // Wait for the results
                bool notEmpty = await DoSearch(_currentParams, source);

                // Completion is reported only if no newer search has replaced _currentParams;
                // SearchCompleted gets true when no source returned a record.
                OnFragment(f =>
                {
                    // If this is the last search run, signal search end...
                    if (_currentParams?.Id == id) f.SearchCompleted(!notEmpty);
                });
            });
        }

        /// <summary>
        /// One per source callback: Records is null when there are none or the source failed (see
        /// Exception), and PageSize is the requested count used to judge whether more pages may
        /// exist.
        /// </summary>
        private class SearchResult
        {
            public object[] Records { get; set; }
            public string SourceName { get; set; }
            public string SourceId { get; set; }
            public int SourcePriority { get; set; }
            public Exception Exception { get; set; }
            public int PageSize { get; internal set; }
        }

        /// <summary>
        /// The Id is captured now because _currentParams may be replaced before the callbacks run;
        /// both callbacks drop work for a search that is no longer current.
        /// </summary>
        private Task<bool> DoSearch(SearchParametersModel spm, string sourceId = null)
        {
            // Make a copy...
            var id = spm.Id;

            return DoSearch(spm, sourceId,
                result =>
                {
                    OnFragment(f =>
                    {
                        // Ignore if this is not the last search..
                        if (_currentParams?.Id == id)
                            ProcessSearchResult(result);
                    });
                },
                bs =>
                {
                    OnFragment(f =>
                    {
                        if (_currentParams?.Id == id)
                            ProcessSearchInProgress(bs, false);
                    });
                });
        }
        
        /// <summary>
        /// Builds the per-source status for the fragment; hasFinished false marks a source that has
        /// started, true one that has returned.
        /// </summary>
        private void ProcessSearchInProgress(SearchResult s, bool hasFinished, bool hasMoreResults = false, ISearchViewModel[] records = default)
        {
            Fragment.SearchInProgress(
                new SearchInProgressViewModel(s.SourceId, s.SourceName, s.SourcePriority)
                {
                    HasMoreResults = hasMoreResults,
                    Exception = s.Exception,
                    Records = records
                }, hasFinished);
        }

        /// <summary>
        /// Reports the source as finished first, then maps and merges its records, then reports
        /// again with the records and whether more pages may exist.
        /// </summary>
        private void ProcessSearchResult(SearchResult s)
        {
            ProcessSearchInProgress(s, true);

            try
            {
                if (s.Records == null) return;
                // Each raw record becomes a view model chosen by its runtime type; any other type
                // throws NotSupportedException, and the finally block still runs.
                var r = s.Records.Select(z => (ISearchViewModel) (z switch
                        {
                            CrmAddressBookRecordModel crm=> new SearchAddressBookRecordViewModel(crm, s.SourceName, this),
                            PeerHubPeerModel peer => new SearchPeerHubModelViewModel(peer, s.SourceId, s.SourceName, this),
                            _ => throw new NotSupportedException()
                        }
                    )).ToArray();

                if (r.Any())
                {
                    _items.BeginUpdate();
                    // Merges by SearchItemQuickId; the callbacks activate lifecycle items that are
                    // added and deactivate those removed, inside one BeginUpdate/EndUpdate batch.
                    _items.Synchronize(
                        r, 
                        model => model.SearchItemQuickId,
                        false,
                        false,
                        vm =>
                        {
                            if (vm is ViewModelWithLifecycle f) f.Activate(this);
                        }, 
                        vm =>
                        {
                            if (vm is ViewModelWithLifecycle f) f.Deactivate(this);
                        }
                    );
                    _items.EndUpdate();
                    
                }

                // A full page suggests more: with page size 5, 5 records give true and 3 give
                // false.
                var hasMoreResults = (s.Records?.Length ?? 0) >= s.PageSize;
                ProcessSearchInProgress(s, true, hasMoreResults, r);
            }
            finally
            {
                // A short page, or null records after a failure, ends the source; the flag is true
                // only if that source has nothing shown, so an empty second page after 5 shown
                // items passes false.
                if ((s.Records?.Length ?? 0) < s.PageSize)
                {
                    var hasResults = _items.Any(a => a.SourceId == s.SourceId);

                    Fragment.NoMoreResults(
                        new SearchNoMoreResultsViewModel(s.SourceId, s.SourceName, s.SourcePriority), !hasResults);
                }
                
                // Runs after every result, successful or not, over the directory items now in the
                // collection.
                ResetIndex(_items.OfType<PeerHubModelViewModel>());
            }
        }

        // Works by calling the callback...
        private async Task<bool> DoSearch(SearchParametersModel query, string sourceId, Action<SearchResult> resultsCallback, Action<SearchResult> beginSearchCallback)
        {
            // Add-in and directory callbacks can run concurrently, so the total is kept with
            // Interlocked; the result is true when it is above zero, e.g. 0 from add-ins and 2
            // from the directory give true.
            var records = 0;
            var res = new ConcurrentBag<CrmAddinSearchResultModel>();
            // The first callback gets each add-in's result page and the second fires as each
            // add-in's search begins.
            var addinsSearch = CrmAddinManager.Search(query, sourceId, p =>
            {
                Interlocked.Add(ref records, p.Records?.Length ?? 0);
                res.Add(p);
                // A null Records stays null, so the source is reported but adds no items.
                resultsCallback?.Invoke(new SearchResult() 
                {
                    PageSize = query.Count,
                    Records = p.Records?.Cast<Object>().ToArray(),
                    SourcePriority = p.Addin.Priority,
                    SourceName = p.Addin.Name,
                    SourceId = p.Addin.AddinId, 
                    Exception = p.Exception,
                });
            }, p =>
            {
                beginSearchCallback?.Invoke(new SearchResult()
                {
                    SourcePriority = p.Priority,
                    SourceName = p.Name,
                    SourceId = p.AddinId
                });
            });

            Task peersSearch;
            // The user directory is searched only when no source is chosen ("(all)" was mapped to
            // null) or the users source itself is chosen; otherwise peersSearch is an already completed
            // task so WhenAll still works.
            if (string.IsNullOrEmpty(sourceId) || PeersSourceId.Equals(sourceId))
            {
                // Announces the directory source as started before its search runs, mirroring the
                // begin callback of the add-ins.
                beginSearchCallback?.Invoke(new SearchResult()
                {
                    SourceName = PeersSourceDescription,
                    SourceId = PeersSourceId,
                    PageSize = query.Count
                });
                // The continuation turns the directory outcome into a result callback; a fault or
                // cancellation becomes a result with an Exception and no records, so the source is
                // still reported as finished. GetBaseException unwraps the AggregateException.
                peersSearch = PeerHubManager.SearchPeers(query)
                    .ContinueWith(task =>
                {
                    if (task.IsFaulted || task.IsCanceled)
                    {
                        resultsCallback?.Invoke(new SearchResult()
                        {
                            PageSize = query.Count,
                            SourceName = PeersSourceDescription,
                            SourceId = PeersSourceId,
                            Exception = task.Exception?.GetBaseException() ?? new TaskCanceledException(task)
                        });
                        return;
                    }
                    Interlocked.Add(ref records, task.Result.Length);
                    resultsCallback?.Invoke(new SearchResult()
                    {
                        PageSize = query.Count,
                        Records = task.Result.Cast<Object>().ToArray(),
                        SourceName = PeersSourceDescription,
                        SourceId = PeersSourceId
                    });
                });
            }
            else
            {
                peersSearch = Task.CompletedTask;                
            }

            // Resumes once the add-in search and the directory continuation are both done; only
            // then is the page set stored and the total read.
            await Task.WhenAll(addinsSearch, peersSearch);
            _lastSearch = res.ToArray();
            return records > 0;
        }

        /// <summary>
        /// These members serve the view models' IServices interfaces; the provider properties are
        /// null while no fragment is attached.
        /// </summary>
        public IThumbnailImageProfileProvider ThumbnailImageProfileProvider => Fragment?.ThumbnailImageProfileProvider;
        public IConfigManager ConfigManager { get; }
        public IPeerHubManager PeerHubManager { get; }
        
        public IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider => Fragment?.HookStateThumbnailImageProfileProvider;

        public IHookStateImageProfileProvider HookStateImageProfileProvider => Fragment?.HookStateImageProfileProvider;

        public IAddinActionImageProfileProvider AddinActionImageProfileProvider => Fragment?.AddinActionImageProfileProvider;

        public IAddinImageProfileProvider AddinImageProfileProvider => Fragment?.AddinImageProfileProvider;

        public ICrmAddinManager CrmAddinManager { get; }
        public IMergedCallHubManager MergedCallHubManager { get; }
        public IAvailabilityImageProfileProvider AvailabilityImageProfileProvider => Fragment?.AvailabilityImageProfileProvider;
        public IAgentManager AgentManager { get; }

        /// <summary>
        /// Used for the first page and for every further page; MultiplePageSize only for the first
        /// page of an IsMultiple action.
        /// </summary>
        private const int DefaultPageSize = 5;
        private const int MultiplePageSize = 100;
        /// <summary>
        /// A sourceId equal to this restricts the search to the directory; it is also the SourceId
        /// reported in directory results.
        /// </summary>
        private const string PeersSourceId = "#Peers";
        private const string PeersSourceDescription = "Users";
    }
}
