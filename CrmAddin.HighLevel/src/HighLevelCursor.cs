/*
 * Feeds contact changes to a consumer through a producer-consumer queue. The constructor decides
 * whether to start over, then starts background paging tasks that fetch contacts modified since
 * the last sync and push an Added or Changed operation for each one. MoveNext drains the queue a
 * page at a time, blocking until items arrive, the queue completes or the caller cancels. When
 * every paging task ends, the sync time is recorded only if nothing was cancelled, settings are
 * saved, and the queue is marked complete; any error is kept and returned by MoveNext once the
 * queue has drained.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.HighLevel
{
    internal class HighLevelCursor : ICursor
    {
        private readonly CursorParameters _parameters;
        private          BlockingCollection<CursorOperation> _operations;
        private          CancellationTokenSource _canceller;
        /// <summary>
        /// Set by the background task and returned by MoveNext only after the queue has completed
        /// and emptied.
        /// </summary>
        private          Exception _cacheError;

        private readonly HighLevelAddin _addin;

        public HighLevelCursor(HighLevelAddin addin, CursorParameters parameters)
        {
            _addin      = addin;
            _parameters = parameters;

            _operations = new BlockingCollection<CursorOperation>();
            _canceller  = new CancellationTokenSource();

            // A reset happens on request or when the last reset is over 14 days old; for example,
            // a reset 15 days ago triggers a new one.
            var resetEverything = false;
            if (parameters.StartFromTheBeginning)
            {
                resetEverything = true;
            }
            else if ((DateTime.UtcNow - _addin.Settings.LastCacheResetUtc) > TimeSpan.FromDays(14))
            {
                resetEverything = true;

                Logger.Info("Resetting cache as no reset since " + _addin.Settings.LastCacheResetUtc);
            }

            if (resetEverything)
            {
                // The Reset operation is queued before any record, so the consumer clears its data
                // before the full refetch; clearing LastCacheUtc makes the fetch start from
                // DateTime.MinValue.
                _operations.Add(new CursorOperation(CursorOperationType.Reset, null));

                _addin.Settings.LastCacheUtc      = default;
                _addin.Settings.LastCacheResetUtc = DateTime.UtcNow;
            }

            // These settings changes are saved only when the background work finishes.
            StartCacheTasks(_addin.Settings.LastCacheUtc);
        }

        private void StartCacheTasks(DateTime fromUtc)
        {
            // Start the background cache

            var cacheStartUtc = DateTime.UtcNow;
            // Select inside the List constructor starts every record type's paging task right
            // here, before Task.Run.
            var tasks = new List<Task>(_addin.RecordTypes.Select(rt => CacheRecordTypeAsync(rt as Api.ContactRecordType, fromUtc)));
            Task.Run(async () =>
            {
                try
                {
                    await Task.WhenAll(tasks).ConfigureAwait(false);

                    // The time the fetch started is stored, so contacts changed during the sync
                    // are fetched again; a cancelled sync stores nothing.
                    if (_canceller?.IsCancellationRequested == false)
                        _addin.Settings.LastCacheUtc = cacheStartUtc;

                    // Settings are saved even after a cancellation; only LastCacheUtc is held back
                    // in that case.
                    await _addin.Settings.Save().ConfigureAwait(false);
                }
                catch (AggregateException ex)
                {
                    foreach (var nex in ex.Flatten().InnerExceptions)
                    {
                        Logger.Exception(nex);
                    }
                    _cacheError = ex;
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex);
                    _cacheError = ex;
                }
                finally
                {
                    // Completing the queue in finally lets MoveNext see IsCompleted and stops a
                    // blocked Take, whether the tasks succeeded or failed.
                    _operations.CompleteAdding();
                }
            });
        }

        private async Task CacheRecordTypeAsync(Api.ContactRecordType rt, DateTime modifiedSinceUtc)
        {
            // Pages are 1-based, with 100 contacts per page.
            var iCurrentPage = 1;

            var dtStart = DateTime.Now;

            while (_canceller?.IsCancellationRequested != true)
            {
                try
                {
                    // call the api
                    var jsonResults = await _addin.Client.ListContacts(_addin.Settings.LocationId, iCurrentPage, 100, modifiedSinceUtc).ConfigureAwait(false);
                    // Every contact on the page becomes one queued operation, in API order.
                    foreach (JObject jsonResult in jsonResults.Cast<JObject>())
                    {
                        var abr       = rt.GetAddressBookRecordFromJson(jsonResult);
                        var operation = GetOperationType(jsonResult, modifiedSinceUtc);

                        // add the operation to the feed
                        _operations.Add(new CursorOperation(operation, abr));
                    }

                    Logger.Trace(string.Format("Cached {0} of {1}", iCurrentPage * 100, jsonResults.Count()));

                    // if less than a full page of responces were returned, we're done
                    if (jsonResults.Count() < 100)
                    {
                        // Paging stops on a short page: 250 contacts give full pages 1 and 2 and a
                        // page 3 of 50; exactly 200 contacts need an empty page 3.
                        break;
                    }

                    // else get the next page of results
                    iCurrentPage++;
                }
                catch (Api.CloudflareTimeoutException)
                {
                    // The page number is not advanced, so the same page is retried on the next
                    // pass until it succeeds or cancellation is requested; any other exception
                    // ends this task and fails the sync.
                    Logger.Trace("CloudflareTimeoutException http error in listasync");
                }
            }

            Logger.Trace($"CacheRecordTypeAsync Type {rt.Id} Started at {dtStart} Finished at {DateTime.Now}");
        }

        /// <summary>
        /// A contact added after the sync start is Added, otherwise Changed; a missing dateAdded
        /// counts as MinValue and so is Changed. After a reset the start is MinValue, so every
        /// dated contact is Added.
        /// </summary>
        private static CursorOperationType GetOperationType(JObject obj, DateTime modifiedSinceUtc)
        {
            var created = obj["dateAdded"] != null ? Convert.ToDateTime(obj["dateAdded"])
                                                          .ToUniversalTime()
                : DateTime.MinValue;
            return created > modifiedSinceUtc ? CursorOperationType.Added : CursorOperationType.Changed;
        }

        /// <summary>
        /// Each call adds another registration that cancels the internal source, which also stops
        /// the paging loops.
        /// </summary>
        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Register for cancellations so we can stop dequeue threads which may be waiting for data
            cancel.Register(() => { _canceller?.Cancel(); });

            // If the queue has been completed, there is nothing left to return, or the error that
            // ended the caching
            if (_operations.IsCompleted)
            {
                // BlockingCollection reports IsCompleted only when adding is finished and the
                // queue is empty, so no queued items are lost before the stored error or an empty
                // page is returned.
                return _cacheError != null ? Task.FromException<CursorOperation[]>(_cacheError) : Task.FromResult(new CursorOperation[0]);
            }

            // Otherwise dequeue results from our cache so we have a page to return
            var pageSize = _parameters.MaxPageSize < 0 ? 100 : _parameters.MaxPageSize;
            // A negative MaxPageSize means 100; zero skips the loop and returns an empty page.
            var pageList = new List<CursorOperation>();

            while (pageList.Count < pageSize)
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                    {
                        break;
                    }

                    // Take blocks until an item arrives; cancellation or a completed, empty queue
                    // throws, and the page is returned short.
                    pageList.Add(_operations.Take(cancel));
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    // Cancelled or the operations collection itself has been completed
                    break;
                }
            }

            return Task.FromResult(pageList.ToArray());
        }

        /// <summary>
        /// Disposes the queue and the internal source and clears both fields.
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
