/*
 * Presence list view with grouping, sorting, search text, expanded groups and a call center mode.
 * Each of these settings has a paired change event with no arguments, so a handler reads the new
 * value from the property itself. Peers and the group-by choices are pushed in through write-only
 * setters.
 */
namespace IXRIRIX.Presentation.Fragments
{
    using System;
    using System.Collections.Generic;
    using IXRIRIX.Common;
    using IXRIRIX.Common.Misc;
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Presentation.EventArgs;
    using IXRIRIX.Presentation.Misc;
    using IXRIRIX.Presentation.ViewModels;

    public interface IAdvancedPresenceListFragment : IPresenceListFragment
    {
        ObservableCollectionEx<PeerHubModelViewModel> Peers { set; }

        event EventHandler CallCenterViewChanged;

        event EventHandler GroupByChanged;

        event EventHandler SortByChanged;

        event EventHandler ExpandedGroupsChanged;

        string SearchText { get; }

        event EventHandler SearchTextChanged;

        PresenceGroupBy GroupBy { get; set; }

        PresenceSortBy SortBy { get; set; }

        bool IsCallCenterView { get; set; }

        IHookStateThumbnailImageProfileProvider HookStateThumbnailImageProfileProvider { get; }

        IHookStateImageProfileProvider HookStateImageProfileProvider { get; }

        IAvailabilityImageProfileProvider AvailabilityImageProfileProvider { get; }

        EnumViewModel[] AvailableGroupBy { set; }

        bool IsLargeMode { set; }

        EnumViewModel[] AvailableSortBy { get; set; }

        /// <summary>
        /// A string HashSet, so each group entry appears at most once. It can be read and replaced
        /// as a whole.
        /// </summary>
        HashSet<string> ExpandedGroups { get; set; }
    }
}
