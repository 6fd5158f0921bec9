using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Topdesk.Api;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Topdesk
{
    /// <summary>
    /// Feeds address-book changes to the app: background tasks fill a blocking queue per record
    /// type, and MoveNext drains it in pages.
    /// </summary>
    internal class TopdeskCursor : ICursor
    {
        public TopdeskCursor(TopdeskAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();
            // A full reset happens when the caller asks to start over or the last reset is more
            // than 14 days old, e.g. last reset 15 days ago forces one.
            bool resetCache = false;
            if (parameters.StartFromTheBeginning)
            {
                resetCache = true;
            }
            else if (DateTime.UtcNow - _addin.Settings.LastCacheResetUtc > TimeSpan.FromDays(14))
            {
                resetCache = true;
                Logger.Info($"Resetting cache as no reset since {_addin.Settings.LastCacheResetUtc}");
            }

            // DeleteAll is queued before any record so the app clears old entries before new ones
            // arrive; clearing LastCacheUtc makes every type re-read from the start.
            if (resetCache)
            {
                // Tell Venus to invalidate all records
                _operations.Add(new CursorOperation(CursorOperationType.Reset));

                // Invalidate the cache in Settings
                _addin.Settings.LastCacheUtc = new Dictionary<string, DateTime>();
                _addin.Settings.LastCacheResetUtc = DateTime.UtcNow;
            }

            StartCacheTasks();
        }

        /// <summary>
        /// All record types are fetched concurrently. Settings are saved only if every type
        /// finishes; on any failure the new cache times are not persisted.
        /// </summary>
        private void StartCacheTasks()
        {
            List<Task> tasks = new List<Task>(_addin.RecordTypes.Select(rt => CacheRecordTypeAsync(rt as TopdeskRecordType)));
            Task.Run(async () =>
                         {
                             try
                             {
                                 await Task.WhenAll(tasks).ConfigureAwait(false);
                                 await _addin.Settings.Save().ConfigureAwait(false);
                             }
                             catch (AggregateException ex)
                             {
                                 _error = ex;
                                 foreach (var innerEx in ex.Flatten().InnerExceptions)
                                 {
                                     Logger.Exception(innerEx);
                                 }
                             }
                             catch (Exception ex)
                             {
                                 _error = ex;
                                 Logger.Exception(ex);
                             }
                             finally
                             {
                                 // Always completes the queue, even after an error, so MoveNext
                                 // stops blocking; a kept error is then thrown instead of an empty page.
                                 _operations.CompleteAdding();
                             }
                         });
        }

        // Cache records of one type
        private async Task CacheRecordTypeAsync(TopdeskRecordType rt)
        {
            // A type never cached before gets default(DateTime), which asks for every record.
            DateTime modifiedSinceUtc = _addin.Settings.LastCacheUtc.TryGetValue(rt.Id, out var lastCacheUtc) ? lastCacheUtc : default;
            // Update lastcacheutc at beginning to keep track of cache even if not all records are read.
            // worst case is loss of info in case of crash
            _addin.Settings.LastCacheUtc[rt.Id] = modifiedSinceUtc;
            DateTime last = modifiedSinceUtc;
            int pageNum = 0;
            while (_canceller?.IsCancellationRequested != true)
            {
                var page = await _addin.Client.GetListAsync(rt.EntityApiEndPoint, rt.QueryFields, ++pageNum,
                                                            rt.ApiPageSize, modifiedSinceUtc).ConfigureAwait(false);
                foreach (var item in page.Cast<Newtonsoft.Json.Linq.JObject>())
                {
                    // Determine operation type based on createdAt vs. CacheUtc
                    DateTime createdDateTime = item["creationDate"] == null ? DateTime.MinValue : Convert.ToDateTime(item["creationDate"]).ToUniversalTime();
                    DateTime modifiedDateTime = item["modificationDate"] == null ? DateTime.MinValue : Convert.ToDateTime(item["modificationDate"]).ToUniversalTime();

                    // Records created no later than the previous cache time are updates; later
                    // ones are new. With a zero since-time every dated record counts as New.
                    CursorOperationType op = createdDateTime <= modifiedSinceUtc ? CursorOperationType.Changed : CursorOperationType.Added;
                    var abr = rt.GetAddressBookRecordFromJson(item);
                    await TopdeskAddin.AwaitPhotosAsync(abr);
                    _operations.Add(new CursorOperation(op, abr));
                    if (modifiedDateTime > last)
                    {
                        last = modifiedDateTime;
                    }
                }

                // A short page is the last one. A page size of 0 means the endpoint is read in one
                // request with no paging.
                if (page.Count < rt.ApiPageSize || rt.ApiPageSize == 0)
                {
                    break;
                }
            }
            // Stores the newest modification seen, not the current time. If cancelled or no
            // records came back, the previous cache time is kept.
            if (_canceller?.IsCancellationRequested != false)
                return;
            _addin.Settings.LastCacheUtc[rt.Id] = last;
        }

        /// <summary>
        /// Returns up to MaxPageSize queued operations (100 when negative); an empty array means
        /// the cursor is finished.
        /// </summary>
        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Bind the passed in cancellation token to our local token source. On cancellation of the passed
            // token we are unblocking Take() with OperationCanceledException.
            cancel.Register(() => _canceller?.Cancel());

            if (_operations.IsCompleted)
            {
                if (_error != null)
                {
                    return Task.FromException<CursorOperation[]>(_error);
                }
                return Task.FromResult(Array.Empty<CursorOperation>());
            }

            List<CursorOperation> result = new List<CursorOperation>();
            // A MaxPageSize of 0 makes every call return an empty page.
            while (result.Count < ((_parameters.MaxPageSize < 0) ? TopdeskSettings.CursorPageSize : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                    {
                        break;
                    }
                    result.Add(_operations.Take(cancel));
                }
                catch (Exception ex) when (ex is OperationCanceledException or InvalidOperationException)
                {
                    // InvalidOperationException comes from Take once the queue is completed and
                    // empty, ending the page early.
                    break;
                }
            }

            // The queue can complete while Take waits; a failed fetch must not end as an empty page.
            if (result.Count == 0 && _error != null)
            {
                return Task.FromException<CursorOperation[]>(_error);
            }
            return Task.FromResult(result.ToArray());
        }

        /// <summary>
        /// Fields are nulled so the null-conditional uses elsewhere do not touch disposed objects.
        /// </summary>
        public void Dispose()
        {
            _operations?.Dispose();
            _operations = null;
            _canceller?.Dispose();
            _canceller = null;
        }

        private readonly CursorParameters _parameters;

        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        private readonly TopdeskAddin _addin;
        private Exception _error;
    }
}
