/*
 * Downloads every record type changed since the last successful run and hands the results out as
 * cursor operations through a blocking queue. The constructor picks the start time, may queue a
 * Reset, and starts one paging task per record type at once. A background task waits for all of
 * them, saves the new start time only when none failed or was cancelled, and closes the queue in
 * every case. MoveNext drains the queue in pages while the download still fills it, and reports a
 * recorded download error once nothing is left.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.LorraVio.Api;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.LorraVio
{
    internal class LorraVioCursor : ICursor
    {
        ///<summary>API Pagesize</summary>
        private readonly int apiPageSize = 100;
        private readonly CursorParameters _parameters;
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        /// <summary>
        /// Set by the background task when the download fails; volatile because MoveNext reads it
        /// on another thread.
        /// </summary>
        private volatile Exception _cacheError;
        private readonly LorraVioAddin _addin;

        public LorraVioCursor(LorraVioAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();

            // Check the cache reset
            bool cacheReset = false;
            // Starting from the beginning only rewinds LastCacheUtc and queues no Reset; a reset
            // is forced when the last one is more than 14 days old. Neither change is stored until
            // a later successful run saves the settings.
            if (_parameters.StartFromTheBeginning)
            {
                _addin.Settings.LastCacheUtc = DateTime.MinValue;
            }
            else if (DateTime.UtcNow - _addin.Settings.LastCacheResetUtc > TimeSpan.FromDays(14))
            {
                cacheReset = true;
                Logger.Info($"Resetting cache as no reset since {_addin.Settings.LastCacheResetUtc}");
            }

            if (cacheReset)
            {
                // Queued before any download task starts, so a consumer sees the Reset ahead of
                // every record operation.
                _operations.Add(new CursorOperation(CursorOperationType.Reset));
                _addin.Settings.LastCacheResetUtc = DateTime.UtcNow;
                _addin.Settings.LastCacheUtc = default(DateTime);
            }

            StartCacheTasks(_addin.Settings.LastCacheUtc);
        }

        private void StartCacheTasks(DateTime fromUtc)
        {
            // Taken before the first request, so records changed while the download runs fall
            // inside the next run's range again instead of being missed.
            var startUtc = DateTime.UtcNow;
            // Building the list starts every CacheRecordTypeAsync call right away, so all record
            // types download concurrently into the one queue.
            var tasks = new List<Task>(_addin.RecordTypes.Select(rt => CacheRecordTypeAsync(rt as LorraVioRecordType, fromUtc)));


            Task.Run(async () =>
            {
                try
                {
                    await Task.WhenAll(tasks).ConfigureAwait(false);
                    // Settings are saved only when every type finished without an exception and
                    // was not cancelled, so such a run keeps the old LastCacheUtc and retries the
                    // same range next time.
                    if (_canceller?.IsCancellationRequested != false)
                        return;
                    _addin.Settings.LastCacheUtc = startUtc;
                    await _addin.Settings.Save().ConfigureAwait(false);
                }
                catch (AggregateException ae)
                {
                    _cacheError = ae;
                    foreach (var e in ae.Flatten().InnerExceptions)
                    {
                        Logger.Exception(e);
                    }
                }
                catch (Exception x)
                {
                    _cacheError = x;
                    Logger.Exception(x);
                }
                finally
                {
                    // Closing the queue in finally lets MoveNext end instead of blocking forever;
                    // after a failure it then reports the error.
                    _operations.CompleteAdding();
                }
            });
        }

        async private Task CacheRecordTypeAsync(LorraVioRecordType rt, DateTime modifiedSinceUtc)
        {
            // Pages count from 1. With 100 per page, 250 changed records take pages 1, 2 and 3,
            // and the 50-record third page ends the loop; exactly 200 would need a fourth, empty
            // request.
            int pageNo = 1;
            var start = DateTime.Now;

            // while not allready canceled
            while (_canceller?.IsCancellationRequested != true)
                try
                {
                    var resultAndCount = await _addin.Client.ListAsync(rt.EntityApiEndPoint, modifiedSinceUtc, pageNo, apiPageSize).ConfigureAwait(false);
                    var array = resultAndCount["result"] as JArray ?? new JArray();

                    foreach (var json in array.Cast<JObject>())
                    {
                        var rec = rt.GetAddressBookRecordFromJson(json);

                        // Remove all dynamic fields where modifiedsince is true
                        // These would otherwise stay as they don't appear in this query
                        var operationType = GetOperationType(json, modifiedSinceUtc);
                        if (operationType == CursorOperationType.Deleted)
                            foreach (var f in rec.Fields.Where(f => f.Descriptor.FieldType == FieldType.DynamicDescriptorId && f.Value != null))
                                f.Value = null;

                        _operations.Add(new CursorOperation(operationType, rec));
                    }

                    pageNo++;

                    // stop if nothing more to load
                    if (array.Count() < apiPageSize)
                        break;
                }
                catch (HttpResponseException x) when (x.StatusCode != System.Net.HttpStatusCode.Unauthorized)
                {
                    // Any other HTTP error is logged and ends this type's download; an
                    // Unauthorized error ends the whole download.
                    Logger.Exception(x);
                    throw;
                }

            Logger.Debug($"Cache {rt.Id} started at {start}, finished at {DateTime.Now}.");
        }

        private static CursorOperationType GetOperationType(JObject obj, DateTime modifiedSinceUtc)
        {
            // A record created after the requested time is Added, any other Changed; on a full
            // download from DateTime.MinValue, records with a later createdOn count as Added.
            var created = Convert.ToDateTime(obj["createdOn"]).ToUniversalTime();
            if (created > modifiedSinceUtc)
                return CursorOperationType.Added;

            return CursorOperationType.Changed;
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            cancel.Register(() => _canceller?.Cancel());

            // Once the background task has closed the queue and it is empty, each call returns
            // either the recorded error or an empty page.
            if (_operations.IsCompleted)
                return _cacheError != null
                    ? Task.FromException<CursorOperation[]>(_cacheError)
                    : Task.FromResult(Array.Empty<CursorOperation>());

            var list = new List<CursorOperation>();
            // A negative MaxPageSize means no limit, so the call waits until the download ends or
            // is cancelled; a MaxPageSize of 0 takes nothing.
            while (list.Count < _parameters.MaxPageSize || _parameters.MaxPageSize < 0)
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                        break;
                    // Take blocks this thread while the queue is empty but open, and throws
                    // InvalidOperationException once it is closed and empty, which ends the page.
                    list.Add(_operations.Take(cancel));
                }
                catch (Exception x) when (x is OperationCanceledException || x is InvalidOperationException)
                {
                    break;
                }
            }

            // Operations already taken are returned first; the error surfaces only on a call that
            // got none.
            if (list.Count == 0 && _cacheError != null)
                return Task.FromException<CursorOperation[]>(_cacheError);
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
