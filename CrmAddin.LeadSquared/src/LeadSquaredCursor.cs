/*
 * Streams a LeadSquared lead sync as cursor operations. The constructor decides whether to start
 * over, then starts one background fetch per record type; each fetch pages through leads modified
 * since the last sync and pushes Added or Changed operations into a shared blocking queue, which
 * MoveNext drains in batches. When every fetch ends, the background task stores the new sync time,
 * saves the settings and completes the queue. Any failure is recorded in _failure for MoveNext to
 * report.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.LeadSquared
{
    class LeadSquaredCursor : ICursor
    {
        private readonly CursorParameters _parameters;
        /// <summary>
        /// Queue shared by the fetch tasks, which add to it, and MoveNext, which takes from it;
        /// completing it marks the end of the sync.
        /// </summary>
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        private readonly LeadSquaredAddin _addin;
        /// <summary>
        /// Set by the background task on failure and read by MoveNext once no operations remain.
        /// </summary>
        private Exception _failure;

        public LeadSquaredCursor(LeadSquaredAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();

            // A reset happens on request or when the last reset is over 14 days old, e.g. a reset
            // 15 days ago forces a full refetch.
            var resetCache = false;
            if (parameters.StartFromTheBeginning)
            {
                resetCache = true;
            }
            else
            {
                var cacheLifetime = DateTime.UtcNow - _addin.Settings.LastCacheResetUtc;
                if (cacheLifetime > TimeSpan.FromDays(14))
                {
                    resetCache = true;
                    Logger.Info("Resetting cache as no reset since " + _addin.Settings.LastCacheResetUtc);
                }
            }

            if (resetCache)
            {
                // Queued before any fetch starts, so the consumer sees Reset ahead of every
                // record.
                _operations.Add(new CursorOperation(CursorOperationType.Reset, null));
                // DateTime's default is DateTime.MinValue, so the fetch asks for every lead and
                // GetOperationType reports each lead that has a CreatedOn as Added.
                _addin.Settings.LastCacheUtc = default;
                // Held in memory until the background task saves the settings, which happens only
                // if the fetch tasks finish without error.
                _addin.Settings.LastCacheResetUtc = DateTime.UtcNow;
            }

            StartCacheTasks(_addin.Settings.LastCacheUtc);
        }

        private void StartCacheTasks(DateTime fromUtc)
        {
            var cacheStartUtc = DateTime.UtcNow;
            // Every record type's fetch starts here at once, all using the same fromUtc.
            var tasks = new List<Task>(_addin.RecordTypes.Select(rt => CacheRecordTypeAsync(rt as Api.LeadRecordType, fromUtc)));
            // Not awaited: the constructor returns immediately and MoveNext learns of completion
            // through the queue.
            Task.Run(async () =>
                     {
                         try
                         {
                             await Task.WhenAll(tasks).ConfigureAwait(false);
                             // The time the fetch started is stored, so leads modified during
                             // the sync are fetched again; a cancelled sync stores nothing.
                             if (_canceller?.IsCancellationRequested == false)
                                 _addin.Settings.LastCacheUtc = cacheStartUtc;
                             await _addin.Settings.Save().ConfigureAwait(false);
                         }
                         catch (AggregateException exs)
                         {
                             // Both catch blocks keep the exception for MoveNext, since nothing
                             // awaits this task.
                             _failure = exs;
                             foreach (var ex in exs.Flatten().InnerExceptions)
                             {
                                 Logger.Exception(ex);
                             }
                         }
                         catch (Exception ex)
                         {
                             _failure = ex;
                             Logger.Exception(ex);
                         }
                         finally
                         {
                             // CompleteAdding runs even on failure so MoveNext stops blocking; a
                             // recorded failure is then reported instead of an empty batch.
                             _operations.CompleteAdding();
                         }
                     });
        }

        private async Task CacheRecordTypeAsync(Api.LeadRecordType rt, DateTime modifiedSinceUtc)
        {
            // Pages are numbered from 1, because pageNum is incremented before the first call.
            int pageNum = 0;
            // Cancellation is checked between pages, so a page already requested is still queued.
            while (_canceller?.IsCancellationRequested != true)
            {
                JArray res = await _addin.Client.GetLeads(++pageNum, LeadSquaredSettings.ApiPageSize, modifiedSinceUtc, rt.FieldNames).ConfigureAwait(false);
                foreach (var obj in res.Cast<JObject>())
                {
                    var abr = rt.GetAddressBookRecordFromJson(obj);
                    var opType = GetOperationType(obj, modifiedSinceUtc);
                    // The queue is unbounded, so Add does not wait; each lead becomes one
                    // operation.
                    _operations.Add(new CursorOperation(opType, abr));
                }

                // A short page ends the loop: with 12,000 leads and a page size of 5,000, pages
                // hold 5,000, 5,000 and 2,000 and the third stops it, while exactly 10,000 costs a
                // third call that returns an empty page.
                if (res.Count < LeadSquaredSettings.ApiPageSize)
                {
                    break;
                }
            }
        }

        private static CursorOperationType GetOperationType(JObject obj, DateTime modifiedSinceUtc)
        {
            // A lead created after the starting point is Added; an older one, or one without
            // CreatedOn (treated as MinValue), is Changed.
            return (obj["CreatedOn"] != null ? Convert.ToDateTime(obj["CreatedOn"]).ToUniversalTime() : DateTime.MinValue) > modifiedSinceUtc
                ? CursorOperationType.Added
                : CursorOperationType.Changed;
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Cancelling the caller's token also cancels the background fetch.
            cancel.Register(() => _canceller?.Cancel());

            // IsCompleted means completed and empty; an empty batch then signals the end of the
            // sync, unless a stored failure is reported instead.
            if (_operations.IsCompleted)
            {
                if (_failure != null)
                {
                    return Task.FromException<CursorOperation[]>(_failure);
                }

                return Task.FromResult(Array.Empty<CursorOperation>());
            }

            var results = new List<CursorOperation>();
            // A negative MaxPageSize means the API page size of 5,000; zero returns an empty batch
            // at once.
            var max = _parameters.MaxPageSize < 0 ? LeadSquaredSettings.ApiPageSize : _parameters.MaxPageSize;
            // Take blocks the calling thread until an operation arrives, so the returned Task is
            // already finished; a batch can end short when the queue completes or the token fires.
            while (results.Count < max)
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                    {
                        break;
                    }

                    results.Add(_operations.Take(cancel));
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    // Take throws InvalidOperationException when the queue is completed and empty,
                    // and OperationCanceledException on cancel; both just close the batch.
                    break;
                }
            }

            // A failure is reported only once a batch comes back empty, so records queued before
            // it are still handed out first.
            if (results.Count == 0 && _failure != null)
            {
                return Task.FromException<CursorOperation[]>(_failure);
            }

            return Task.FromResult(results.ToArray());
        }

        /// <summary>
        /// Nulling the fields keeps the cancel callbacks registered by MoveNext from reaching the
        /// disposed token source.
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
