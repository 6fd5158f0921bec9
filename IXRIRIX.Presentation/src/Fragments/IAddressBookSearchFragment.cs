/*
 * Address book search view built on the presence list contract. The view holds the query, the what
 * and where fields, the dedup token and the selected source. It raises Search, MoreResults,
 * AddContact and Dedup. Results, sources and image providers flow in through its setters and
 * getters. Search progress comes back to the view through SearchInProgress, NoMoreResults and
 * SearchCompleted.
 */
namespace IXRIRIX.Presentation.Fragments
{
    using System;
    using IXRIRIX.Common;
    using IXRIRIX.Common.Misc;
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Presentation.EventArgs;
    using IXRIRIX.Presentation.Misc;
    using IXRIRIX.Presentation.ViewModels;

    public interface IAddressBookSearchFragment : IPresenceListFragment
    {
        event EventHandler Search;

        event EventHandler<AddressBookAddContactEventArgs> AddContact;

        event EventHandler<GenericIdEventArgs> Dedup;

        void Activate();

        void Deactivate();

        event EventHandler<MoreResultsEventArgs> MoreResults;

        string DedupToken { get; set; }

        string SearchQuery { get; set; }

        string What { get; set; }

        string Where { get; set; }

        /// <summary>
        /// Sources is write-only, while SelectedSourceId can be read back to learn which source to
        /// query.
        /// </summary>
        AddressBookSearchSourceViewModel[] Sources { set; }

        string SelectedSourceId { get; set; }

        /// <summary>
        /// Write-only: the view receives the result collection to display and never hands it back.
        /// </summary>
        ObservableCollectionEx<ISearchViewModel> SearchResults { set; }

        IHookStateImageProfileProvider HookStateImageProfileProvider { get; }

        IThumbnailImageProfileProvider ThumbnailImageProfileProvider { get; }

        IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider { get; }

        IAvailabilityImageProfileProvider AvailabilityImageProfileProvider { get; }

        IAddinActionImageProfileProvider AddinActionImageProfileProvider { get; }

        IAddinImageProfileProvider AddinImageProfileProvider { get; }

        void NoMoreResults(SearchNoMoreResultsViewModel vm, bool isEmpty);

        void SearchInProgress(SearchInProgressViewModel vm, bool hasFinished);

        void SearchCompleted(bool isEmpty);
    }
}
