/*
 * Call history view. It receives the history collection write-only, reports its visible items as
 * uint values, and raises VisibleItemsChanged when that set changes. RefreshCallHistory is an
 * asynchronous request to reload the history.
 */
namespace IXRIRIX.Presentation.Fragments
{
    using System;
    using System.Collections.Generic;
    using IXRIRIX.Common.Misc;
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Presentation.EventArgs;
    using IXRIRIX.Presentation.Misc;
    using IXRIRIX.Presentation.ViewModels;

    public interface ICallHistoryFragment : IFragment
    {
        ObservableCollectionEx<CallHistoryViewModel> CallHistory { set; }

        IEnumerable<uint> VisibleItems { get; }

        event EventHandler VisibleItemsChanged;

        IThumbnailImageProfileProvider ThumbnailImageProfileProvider { get; }

        bool IsRecent { get; }

        event EventHandler<AsyncEventArgs> RefreshCallHistory;

        IAddinActionImageProfileProvider AddinActionImageProfileProvider { get; }
    }
}
