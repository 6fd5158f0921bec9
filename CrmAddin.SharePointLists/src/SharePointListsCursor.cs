/*
 * Streams a SharePoint list's item changes to the caller as cursor operations. The constructor
 * starts a background task that pages through the list's Graph delta feed and queues a Changed,
 * Deleted or Reset operation into a blocking collection. MoveNext takes up to one page of
 * operations per call. When the feed reaches its delta link, that link is saved in the settings so
 * the next cursor fetches only later changes. The producer closes the queue whenever it stops, and
 * MoveNext reports any error it kept once the queue is empty.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.SharePointLists.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.SharePointLists
{
    internal class SharePointListsCursor : ICursor
    {
        /// <summary>
        /// Unbounded hand-off between the background reader and MoveNext. After CompleteAdding and
        /// the last Take, IsCompleted turns true.
        /// </summary>
        private BlockingCollection<CursorOperation> _operations;
        /// <summary>
        /// Cancelled through any token passed to MoveNext. The reader checks it between items and
        /// passes its token to each Add.
        /// </summary>
        private CancellationTokenSource _canceller;
        private readonly CursorParameters _parameters;
        private readonly SharePointListsAddin _addin;
        private Exception _error;

        public SharePointListsCursor(SharePointListsAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _operations = new BlockingCollection<CursorOperation>();
            _parameters = parameters;
            _canceller = new CancellationTokenSource();
            StartCacheTasks();
        }

        /// <summary>
        /// The delta link is cleared and saved before Reset is queued, so a run that stops after
        /// this point starts from a full read next time.
        /// </summary>
        private async Task ResetCacheAsync()
        {
            _addin.Settings.NextDeltaLink = null;
            await _addin.Settings.Save().ConfigureAwait(false);
            _operations.Add(new CursorOperation(CursorOperationType.Reset, null), _canceller?.Token ?? CancellationToken.None);
        }

        private void StartCacheTasks()
        {
            // Runs off the caller's thread; a failure is logged and kept for MoveNext to report,
            // unless the cursor was cancelled, which stays an early, shorter stream.
            Task.Run(async () =>
            {
                try
                {
                    await CacheListItemsAsync().ConfigureAwait(false);
                    await _addin.Settings.Save().ConfigureAwait(false);
                }
                catch (AggregateException ae)
                {
                    // A cancelled cursor keeps no error, so MoveNext simply ends its stream.
                    if (_canceller?.IsCancellationRequested != true) _error = ae;
                    foreach (var e in ae.Flatten().InnerExceptions)
                    {
                        Logger.Exception(e);
                    }
                }
                catch (Exception ex)
                {
                    if (_canceller?.IsCancellationRequested != true) _error = ex;
                    Logger.Exception(ex);
                }
                finally
                {
                    // Completing the queue in every case lets a blocked Take in MoveNext end
                    // instead of waiting forever.
                    _operations.CompleteAdding();
                }
            });
        }

        private async Task CacheListItemsAsync()
        {
            // With no saved delta link, or when asked to start from the beginning, this starts a
            // full read of the list's items; otherwise it resumes from the last saved position.
            string nextUrl = (_parameters.StartFromTheBeginning ? null : _addin.Settings.NextDeltaLink)
                             ?? SharePointGraphClient.GetFirstListItemsDeltaUrl(_addin.Settings.SiteId,
                                 _addin.Settings.ListId);

            var graph = SharePointGraphClient.Create(_addin, _addin.MsalApp, _addin.Settings.LoginHint);

            // Follows next links page by page. A page with a delta link ends the read. A page with
            // neither link empties nextUrl and stops without saving a link.
            while (!string.IsNullOrWhiteSpace(nextUrl))
            {
                var items = await graph.GetNextPageAsync<ListItem>(nextUrl).ConfigureAwait(false);
                // A queue is used so that items left after a reset break are still there for the
                // loop below.
                var remaining = new Queue<ListItem>(items.Value);
                while (remaining.Count > 0)
                {
                    // Returning here skips saving a new delta link, so the next run replays from
                    // the previously saved position.
                    if (_canceller.IsCancellationRequested)
                    {
                        return;
                    }

                    var item = remaining.Dequeue();

                    if (item.Removed != null && item.Removed.HasValues)
                    {
                        // ignore this delta update; it means the list got reset
                        await ResetCacheAsync().ConfigureAwait(false);
                        break;
                    }

                    if (item.WebUrl == null)
                    {
                        continue;
                    }

                    // A "deleted" marker with values makes this a Delete; anything else is an
                    // AddOrUpdate.
                    _operations.Add(new CursorOperation(item.Deleted != null && item.Deleted.HasValues
                        ? CursorOperationType.Deleted
                        : CursorOperationType.Changed,
                        Record(item)), _canceller.Token);
                }
                // For example, a page of A, B (carrying @removed) and C yields Changed A, Reset,
                // then Changed C. This loop has no cancellation check, but Add throws on a
                // cancelled token.
                while (remaining.Count > 0)
                {
                    // process the rest of the items from before the
                    // Reset request was processed
                    var item = remaining.Dequeue();

                    if (item.Removed != null && item.Removed.HasValues ||
                        item.WebUrl == null)
                    {
                        continue;
                    }
                    _operations.Add(new CursorOperation(item.Deleted != null && item.Deleted.HasValues 
                            ? CursorOperationType.Deleted
                            : CursorOperationType.Changed,
                        Record(item)), _canceller.Token);
                }

                // Only the last page carries a delta link. Once stored, it becomes the start URL
                // of the next cursor that does not start from the beginning.
                if (items.ODataDeltaLink != null)
                {
                    // We're done!
                    _addin.Settings.NextDeltaLink = items.ODataDeltaLink;
                    await _addin.Settings.Save().ConfigureAwait(false);
                    return;
                }

                nextUrl = items.ODataNextLink;
            }
        }

        /// <summary>
        /// The record of a list item: the list's record type reads the item's fields (their "id"
        /// and the mapped columns).
        /// </summary>
        private AddressBookRecord Record(ListItem item) =>
            ((CrmRecordType)_addin.RecordTypes.Single()).GetAddressBookRecordFromJson(item.Fields);

        internal class SharePointListItem
        {
            [JsonProperty(PropertyName = "listItemId")]
            public int ListItemId { get; set; }
            [JsonProperty(PropertyName = "webUrl")]
            public Uri WebUrl { get; set; }
            [JsonProperty(PropertyName = "fields")]
            public JObject Fields { get; set; }
        }

        /// <summary>
        /// The caller's token is registered on each call, so cancelling any of them stops the
        /// background reader for good.
        /// </summary>
        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            cancel.Register(() => _canceller?.Cancel());
            if (_operations.IsCompleted)
            {
                return _error != null ? Task.FromException<CursorOperation[]>(_error) : Task.FromResult(Array.Empty<CursorOperation>());
            }

            var list = new List<CursorOperation>();

            // A negative MaxPageSize means 50. With -1, up to 50 operations are returned per call.
            while (list.Count < (_parameters.MaxPageSize < 0 ? 50 : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                    {
                        break;
                    }

                    // Take blocks until an operation arrives. It throws OperationCanceledException
                    // on cancellation and InvalidOperationException once the queue is completed
                    // and empty, so a page can be short.
                    list.Add(_operations.Take(cancel));
                }
                catch (Exception e) when (e is OperationCanceledException || e is InvalidOperationException)
                {
                    break;
                }
            }

            // Operations already taken are returned first, and the error comes on the next call
            // that finds nothing.
            if (list.Count == 0 && _error != null)
            {
                return Task.FromException<CursorOperation[]>(_error);
            }

            return Task.FromResult(list.ToArray());
        }

        public void Dispose()
        {
            _operations?.Dispose();
            _operations = null;
            _canceller?.Dispose();
            _canceller = null;
        }
    }
}
