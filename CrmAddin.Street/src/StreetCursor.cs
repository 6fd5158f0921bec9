using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Street.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Street
{
    /// <summary>
    /// Cursor that streams address book changes to the host. Background tasks page through every
    /// record type and queue operations; MoveNext drains the queue in batches until all tasks have
    /// finished and the queue is empty.
    /// </summary>
    internal class StreetCursor : ICursor
    {
        // Constants
        private readonly CursorParameters _parameters;

        // Disposable
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource          _canceller;

        private readonly StreetAddin _addin;

        private DateTime _cacheStartUtc;

        private Exception _error;

        public StreetCursor(StreetAddin addin, CursorParameters parameters)
        {
            _addin      = addin;
            _parameters = parameters;

            _operations  = new BlockingCollection<CursorOperation>();
            _canceller   = new CancellationTokenSource();

            // A resync is queued only when the cache has not been fully reset for over 14 days; a
            // caller asking to start from the beginning resets the dates without queuing one.
            bool shouldResync = false;

            // Reset the cache if not done so for longer than the cache expiry completely
            if (parameters.StartFromTheBeginning)
            {
                // MinValue makes every record count as created after the cutoff, so the whole
                // directory is delivered as Set operations.
                _addin.Settings.LastCacheUtc      = DateTime.MinValue;
                _addin.Settings.LastCacheResetUtc = DateTime.UtcNow;
            }
            else if (DateTime.UtcNow - _addin.Settings.LastCacheResetUtc > TimeSpan.FromDays(14))
            {
                shouldResync = true;
                Logger.Info($"Resetting cache as no reset since {_addin.Settings.LastCacheResetUtc}");
            }

            // It requires a resync so adding a resync operation and resetting the cache date range, etc
            if (shouldResync)
            {
                // Queued before any cache task starts, so the Resync is always the first operation
                // the host receives.
                _operations.Add(new CursorOperation(CursorOperationType.Reset));
                _addin.Settings.LastCacheUtc      = DateTime.MinValue;
                _addin.Settings.LastCacheResetUtc = DateTime.UtcNow;
            }

            // When this starts the ModifiedSince is yet to be set, set before returning.
            StartCacheTasks(_addin.Settings.LastCacheUtc);
        }

        /// <summary>
        /// Starts one listing task per record type, all sharing the same cutoff. Settings are saved
        /// only when every task succeeds; CompleteAdding always runs, so MoveNext cannot block
        /// forever after a failure.
        /// </summary>
        private void StartCacheTasks(DateTime fromUtc)
        {
            _cacheStartUtc = DateTime.UtcNow;

            // Every record type must be a StreetRecordType; any other type becomes null here and
            // fails on its first endpoint lookup.
            var tasks = new List<Task>(_addin.RecordTypes.Select(rt => CacheRecordTypeAsync(rt as StreetRecordType, fromUtc)));

            // ReSharper disable once PossibleNullReferenceException
            Task.Run(async () =>
                     { 
                         try 
                         {
                             await Task.WhenAll(tasks).ConfigureAwait(false);
                             await _addin.Settings.Save().ConfigureAwait(false);
                         }
                         catch (AggregateException ae) 
                         {
                            _addin.Settings.LastCacheUtc = fromUtc;
                            // A failed listing is kept for MoveNext to report; a cancelled one is not.
                            if (_canceller?.IsCancellationRequested != true) _error = ae;
                            foreach (var ex in ae.Flatten().InnerExceptions)
                            {
                                Logger.Exception(ex);
                            }
                         }
                         catch (Exception ex)
                         {
                             _addin.Settings.LastCacheUtc = fromUtc;
                             if (_canceller?.IsCancellationRequested != true) _error = ex;
                             Logger.Exception(ex);
                         }
                         finally
                         {
                             _operations.CompleteAdding();
                         }
                     }
                   );
        }

        /// <summary>
        /// Pages through one record type from page 1 until a page holds fewer than ApiPageSize
        /// items or the cursor is cancelled. Each task writes the shared start time to LastCacheUtc
        /// on finishing; a cancelled task throws instead.
        /// </summary>
        private async Task CacheRecordTypeAsync(StreetRecordType rt, DateTime modifiedSinceUtc)
        {
            var pageNum = 0;
            while (_canceller?.IsCancellationRequested != true)
            {
                // With ApiPageSize 100, pages 1, 2, 3 are requested in turn; a 37-item page 3 ends
                // the loop.
                var resp = await _addin.Client.ListAsync(rt.EntityApiEndPoint, ++pageNum, StreetSettings.ApiPageSize, modifiedSinceUtc)
                                       .ConfigureAwait(false);

                foreach (JObject jObj in (JArray) resp["data"])
                {
                    var record = rt.GetAddressBookRecordFromJson(jObj);
                    var tp     = GetOperationType(jObj, modifiedSinceUtc);
                    // Records created before the cutoff are sent as Unset, with every Timestamp
                    // field cleared.
                    if (CursorOperationType.Changed == tp)
                    {
                        // This is a bit hacky but calling unset to make sure fields are null
                        foreach (var abf in record.Fields
                                                  .Where(f => FieldType.DateTime == f.Descriptor.FieldType 
                                                           && f.Value != null))
                        {
                            abf.Value = null;
                        }
                    }

                    _operations.Add(new CursorOperation(tp, record));
                }

                // This is not correct if the number of things being sync'd is exactly divisible by StreetSettings.ApiPageSize
                // The API is somwhow buggy. Since there is no paging info in the API response it would mean another call to 
                // the API which we don't want.
                if (((JArray) resp["data"]).Count < StreetSettings.ApiPageSize) break;
            }

            if (_canceller?.IsCancellationRequested != false) throw new OperationCanceledException();

            _addin.Settings.LastCacheUtc = _cacheStartUtc;
        }

        /// <summary>
        /// It is either added or removed in Street. No sense in handling only patches when we need
        /// full record delivery. 
        /// </summary>
        private static CursorOperationType GetOperationType(JObject obj, DateTime modifiedSinceUtc)
        {
            // A missing created_at counts as MinValue, so such records are never Set unless the
            // cutoff is also MinValue.
            return (obj["attributes"]["created_at"] != null ? Convert.ToDateTime(obj["attributes"]["created_at"]).ToUniversalTime() : DateTime.MinValue) > modifiedSinceUtc 
                ? CursorOperationType.Added
                : CursorOperationType.Changed;
        }

        /// <summary>
        /// Returns up to MaxPageSize operations, or 100 when MaxPageSize is negative. Take blocks
        /// until an item arrives, so a call can wait for the background tasks. An empty array means
        /// the queue is finished, or the wait was cancelled or stopped early.
        /// </summary>
        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Register caller to cancel if requested
            cancel.Register(() => _canceller?.Cancel());

            // Exit if no more data to return, or with the error of a failed listing.
            if (_operations.IsCompleted) return _error != null ? Task.FromException<CursorOperation[]>(_error) : Task.FromResult(Array.Empty<CursorOperation>());

            // Collect MaxPageSize
            var ret = new List<CursorOperation>();

            while (ret.Count < (_parameters.MaxPageSize < 0 ? 100 : _parameters.MaxPageSize))
            {
                try
                {
                    // Break when caller has got bored
                    if (cancel.IsCancellationRequested) break;

                    // Take operation and deal with changed problem
                    ret.Add(_operations.Take(cancel));
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    // InvalidOperationException comes from Take when adding completes while
                    // waiting; the batch collected so far is still returned.
                    break;
                }
            }

            // Return what we've got, it may be zero; a failed listing must not end as an empty batch.
            if (ret.Count == 0 && _error != null) return Task.FromException<CursorOperation[]>(_error);
            return Task.FromResult(ret.ToArray());
        }

        /// <summary>
        /// Fields are set to null so later calls use the null checks instead of disposed objects.
        /// </summary>
        public void Dispose()
        {
            _operations?.Dispose();
            _operations = null;
            _canceller?.Dispose();
            _canceller = null;
        }
    }
}
