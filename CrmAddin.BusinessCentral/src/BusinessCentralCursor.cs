/*
 * Streams changed address book records from Business Central in batches. The constructor decides
 * whether to resynchronize everything, then starts one paged fetch task per record type, all
 * reading from the same LastCacheUtc. Each fetched record is queued as a Changed operation in a
 * blocking collection. A background task waits for every fetch, advances LastCacheUtc, saves the
 * settings and completes the queue. MoveNext drains batches from the queue and blocks until items
 * arrive or the queue completes, and its token cancels the fetching.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using CrmAddin.BusinessCentral.Api;

namespace CrmAddin.BusinessCentral
{
    internal class BusinessCentralCursor : ICursor
    {
        private readonly CursorParameters _parameters;
        /// <summary>
        /// Producer-consumer queue: the fetch tasks add to it, and MoveNext takes from it.
        /// </summary>
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        private readonly BusinessCentralAddin _addin;
        /// <summary>
        /// Set by the background task when fetching fails, and reported by MoveNext once no records
        /// remain.
        /// </summary>
        private Exception _error;

        public BusinessCentralCursor(BusinessCentralAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();

            bool resetCache = false;
            if (parameters.StartFromTheBeginning)
            {
                // Clearing LastCacheUtc makes the fetch read everything; this branch queues no
                // Reset operation.
                _addin.Settings.LastCacheUtc = DateTime.MinValue;
                _addin.Settings.LastCacheResetUtc = DateTime.UtcNow;
            }
            else if (DateTime.UtcNow - _addin.Settings.LastCacheResetUtc > TimeSpan.FromDays(14))
            {
                // More than 14 days since the last reset forces a full refetch. For example, with
                // a reset 15 days ago, a Reset operation is queued before any records.
                resetCache = true;
                Logger.Info("Resetting cache as no reset since " + _addin.Settings.LastCacheResetUtc);
            }

            if (resetCache)
            {
                // Added before the fetch tasks start, so it is the first operation the consumer
                // receives.
                _operations.Add(new CursorOperation(IXRIRIX.Common.CursorOperationType.Reset, null));
                _addin.Settings.LastCacheUtc = default(DateTime);
                _addin.Settings.LastCacheResetUtc = DateTime.UtcNow;
            }

            // After either reset, LastCacheUtc is cleared and every record is fetched; otherwise
            // only records changed since the last completed run are fetched.
            StartCacheTasks(_addin.Settings.LastCacheUtc);
        }

        private void StartCacheTasks(DateTime fromUtc)
        {
            // Captured before any request, so records changed during the fetch are picked up again
            // next time.
            var startedUtc = DateTime.UtcNow;
            var tasks = new List<Task>(_addin.RecordTypes.Select(rt => CacheRecordTypeAsync(rt as BusinessCentralRecordType, fromUtc)));

            Task.Run(async () =>
            {
                try
                {
                    await Task.WhenAll(tasks).ConfigureAwait(false);
                    // The saved time is when fetching began, and only moves once every page was read.
                    if (_canceller?.IsCancellationRequested == false)
                    {
                        _addin.Settings.LastCacheUtc = startedUtc;
                    }
                    // Settings are saved even after cancellation, which keeps any reset timestamps
                    // set in the constructor.
                    await _addin.Settings.Save().ConfigureAwait(false);
                }
                catch (AggregateException ae)
                {
                    _error = ae;
                    // Each inner exception is logged separately, while the whole aggregate is kept
                    // for MoveNext.
                    foreach (Exception unwrapped in ae.Flatten().InnerExceptions)
                    {
                        Logger.Exception(unwrapped);
                    };
                }
                catch (Exception ex)
                {
                    _error = ex;
                    Logger.Exception(ex);
                }
                finally
                {
                    // Completing the queue even after failure lets MoveNext stop blocking; a kept
                    // error is then reported instead of an empty batch.
                    _operations.CompleteAdding();
                }
            });
        }

        /// <summary>
        /// Requests pages until one comes back short or cancellation is requested. For example,
        /// with a page size of 100 and 250 records, pages 1, 2 and 3 return 100, 100 and 50, and
        /// the loop stops.
        /// </summary>
        private async Task CacheRecordTypeAsync(BusinessCentralRecordType rt, DateTime modifiedSinceUtc)
        {
            int pageNum = 0;
            while (_canceller?.IsCancellationRequested != true)
            {
                // Pre-increment makes the first request page 1.
                var result = await _addin.Client.GetResponse(rt.Id, ++pageNum, BusinessCentralSettings.ApiPageSize, modifiedSinceUtc)
                                                .ConfigureAwait(false);
                var page = result["value"] as JArray;
                
                foreach (JObject record in page.Cast<JObject>())
                {
                    var abr = rt.GetAddressBookRecordFromJson(record);
                    _operations.Add(new CursorOperation(IXRIRIX.Common.CursorOperationType.Changed, abr));
                }

                if (page.Count < BusinessCentralSettings.ApiPageSize)
                {
                    // Last page, no need to query for next page
                    break;
                }
            }

            // The saved time is set once all record types have finished.
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // A new registration is added on each call; cancelling stops the fetch loops at their
            // next page boundary.
            cancel.Register(() =>
            {
                _canceller?.Cancel();
            });

            // Once the queue is completed and drained, a stored error is returned, or else an
            // empty batch signals the end.
            if (_operations.IsCompleted)
                return _error != null ? Task.FromException<CursorOperation[]>(_error) : Task.FromResult(Array.Empty<CursorOperation>());

            var next = new List<CursorOperation>();

            // A negative MaxPageSize means the API page size; for example, -1 uses ApiPageSize and
            // 50 uses 50, while 0 returns an empty batch.
            while (next.Count < (_parameters.MaxPageSize < 0 ? BusinessCentralSettings.ApiPageSize : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                    {
                        break;
                    }
                    // Take blocks until an item arrives. On a completed, empty queue it throws
                    // InvalidOperationException, which ends the batch with whatever was gathered.
                    next.Add(_operations.Take(cancel));
                }
                catch (OperationCanceledException) { break; }
                catch (InvalidOperationException) { break; }
            }

            // An error is reported only with an empty batch, so records already taken are
            // delivered first.
            if (next.Count == 0 && _error != null)
                return Task.FromException<CursorOperation[]>(_error);
            return Task.FromResult(next.ToArray());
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
