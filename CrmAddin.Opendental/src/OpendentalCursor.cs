/*
 * Feeds the addin's record cache as a queue of cursor operations. The constructor decides whether
 * to queue a Reset first, then starts one background fetch per record type, each pushing Changed
 * or Deleted operations into a shared blocking queue. MoveNext drains that queue a page at a time
 * and blocks until items arrive. When the fetches end, the queue is completed, so the cursor
 * finishes with an empty page or the recorded failure. Settings, including the new cache time, are
 * saved only once all fetches finish without error.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.CrmAddin.Extensions;
using CrmAddin.Opendental.Api;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Opendental
{
    internal class OpendentalCursor : ICursor
    {
        private readonly CursorParameters _parameters;
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        private readonly OpendentalAddin _addin;
        /// <summary>
        /// Written by the background task and read by MoveNext, which faults the cursor once the
        /// queue is drained.
        /// </summary>
        private Exception _failure;

        public OpendentalCursor(OpendentalAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();

            // Reset the cache if requested or if we're overdue
            var cacheReset = false;
            if (parameters.StartFromTheBeginning)
            {
                cacheReset = true;
            }
            else if (DateTime.UtcNow - _addin.Settings.LastCacheResetUtc > TimeSpan.FromDays(14))
            {
                cacheReset = true;
                Logger.Info($"Resetting cache as no reset since {_addin.Settings.LastCacheResetUtc}");
            }
            // The Reset is queued before any fetch starts, so consumers receive it ahead of every
            // record. Setting LastCacheUtc to default makes the fetches start from
            // DateTime.MinValue.
            if (cacheReset)
            {
                // Queue the operation that resets the cache
                _operations.Add(new CursorOperation(CursorOperationType.Reset));

                // Clear the last cache time since a reset was requested
                _addin.Settings.LastCacheUtc = default;

                // Update the reset time
                _addin.Settings.LastCacheResetUtc = DateTime.UtcNow;
            }

            // Start the record cache task in the background
            StartCacheTasks(_addin.Settings.LastCacheUtc);
        }

        private void StartCacheTasks(DateTime fromUtc)
        {
            // List of all cache tasks
            var cacheStartUtc = DateTime.UtcNow;
            // The List constructor enumerates the Select immediately, so every record type's fetch
            // starts here concurrently, not inside Task.Run.
            var tasks = new List<Task>(
                _addin.RecordTypes.Select(rt => CacheRecordTypeAsync(rt as OpendentalRecordType, fromUtc)));

            Task.Run(async () =>
            {
                try
                {
                    await Task.WhenAll(tasks).ConfigureAwait(false);

                    // The time the fetch started is stored, so records changed during the sync
                    // are fetched again; a cancelled sync stores nothing.
                    if (_canceller?.IsCancellationRequested == false)
                        _addin.Settings.LastCacheUtc = cacheStartUtc;

                    // Save the settings after syncing complete
                    await _addin.Settings.Save().ConfigureAwait(false);
                }
                catch (AggregateException ex)
                {
                    _failure = ex;
                    foreach (var e in ex.Flatten().InnerExceptions)
                    {
                        Logger.Exception(e);
                    }
                }
                catch (Exception ex)
                {
                    _failure = ex;
                    Logger.Exception(ex);
                }
                finally
                {
                    // Completing the queue on every path lets MoveNext stop blocking once drained;
                    // a recorded failure is then reported instead of an empty page.
                    _operations.CompleteAdding();
                }
            });
        }

        /// <inheritdoc />
        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // This will forward cancellation to the cache tasks
            cancel.Register(() => _canceller?.Cancel());

            if (_operations.IsCompleted)
            {
                if (_failure != null)
                {
                    return Task.FromException<CursorOperation[]>(_failure);
                }

                return Task.FromResult(Array.Empty<CursorOperation>());
            }

            var results = new List<CursorOperation>();
            // A negative MaxPageSize means a page of 100; for example, -1 gives 100 while 25 gives
            // 25.
            while (results.Count < (_parameters.MaxPageSize < 0 ? 100 : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                    {
                        break;
                    }
                    // Take blocks this thread until an item arrives. It throws
                    // InvalidOperationException once the queue is completed and empty, and
                    // OperationCanceledException on cancel; both end the page early.
                    results.Add(_operations.Take(cancel));
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    break;
                }
            }

            // A failure is reported only on an empty page, so operations queued before the error
            // are still delivered first.
            if (results.Count == 0 && _failure != null)
            {
                return Task.FromException<CursorOperation[]>(_failure);
            }

            return Task.FromResult(results.ToArray());
        }

        private async Task CacheRecordTypeAsync(OpendentalRecordType rt, DateTime modifiedSinceUtc)
        {
            var pageNum = 0;
            // Cancellation is checked only between pages; a page already requested is still queued
            // in full.
            while (_canceller?.IsCancellationRequested != true)
            {
                JArray records = null;
                if (rt.SupportDelta)
                {
                    // pageNum is incremented before the call, so pages are 1-based: page 1 has
                    // Offset 0 and page 2 has Offset 100.
                    records = await _addin.Client.ListCursorAsync(rt.CacheEndpoint, ++pageNum, OpendentalSettings.ApiPageSize, modifiedSinceUtc).ConfigureAwait(false);
                }
                else
                {
                    records = await _addin.Client.ListAsync(rt.Id).ConfigureAwait(false);
                }

                foreach (var jRecord in records.Cast<JObject>())
                {
                    var record = rt.GetAddressBookRecordFromJson(jRecord);
                    // Types without delta support are listed in full each time, so every record
                    // is an upsert.
                    var operationType = rt.SupportDelta
                        ? GetOperationType(jRecord, modifiedSinceUtc)
                        : CursorOperationType.Changed;
                    _operations.Add(new CursorOperation(operationType, record));
                }

                // A short page, e.g. 37 of 100, marks the last page. Types without delta support
                // make a single full request.
                if (records.Count < OpendentalSettings.ApiPageSize || !rt.SupportDelta)
                {
                    break;
                }
            }
        }

        private static CursorOperationType GetOperationType(JObject obj, DateTime modifiedSinceUtc)
        {
            // A record without DateTStamp gets DateTime.MinValue and so is reported as Deleted.
            var lastUpdateTime =
                obj["DateTStamp"] != null
                    ? Convert.ToDateTime(obj["DateTStamp"])
                        .ToUniversalTime()
                    : DateTime.MinValue;

            // Only strictly later stamps count: with modifiedSinceUtc at 10:00 UTC, a stamp of
            // 10:05 is Changed, while one at exactly 10:00 or earlier is Deleted.
            if (lastUpdateTime > modifiedSinceUtc)
            {
                return CursorOperationType.Changed;
            }

            return CursorOperationType.Deleted;
        }
        /// <summary>
        /// Fields are set to null here, so the null-conditional checks elsewhere see a disposed
        /// cursor, and the background task then stores no new LastCacheUtc.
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
