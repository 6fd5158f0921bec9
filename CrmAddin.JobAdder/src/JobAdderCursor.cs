/*
 * Feeds the host a stream of cache operations built from each record type of the add-in, covering
 * records changed since the last sync. The constructor decides whether to reset, then starts one
 * fetch task per record type, and all of them add to one blocking queue. MoveNext drains that
 * queue in batches, blocking while fetches run. It ends with an empty batch once the queue is
 * completed, or rethrows the stored error. The add-in's shared settings are updated here with the
 * reset time and the last cache time, and then saved.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.JobAdder
{
    class JobAdderCursor : ICursor
    {
        public JobAdderCursor(JobAdderAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();

            // A reset happens on request, or when the last one is older than 14 days; never-reset
            // settings hold DateTime.MinValue, so a first run resets.
            bool resetCache = false;
            if (parameters.StartFromTheBeginning)
            {
                resetCache = true;
            }
            else if (DateTime.UtcNow - _addin.Settings.LastCacheResetUtc > TimeSpan.FromDays(14))
            {
                resetCache = true;
                Logger.Info("Resetting cache as no reset since " + _addin.Settings.LastCacheResetUtc);
            }
            if (resetCache)
            {
                // The Reset goes into the queue before any fetch starts, so the consumer sees it
                // ahead of every record.
                _operations.Add(new CursorOperation(CursorOperationType.Reset, null));
                // Clearing LastCacheUtc makes the fetch below ask for everything since
                // DateTime.MinValue.
                _addin.Settings.LastCacheUtc = default;
                _addin.Settings.LastCacheResetUtc = DateTime.UtcNow;
            }
            StartCacheTasks(_addin.Settings.LastCacheUtc);
        }

        private void StartCacheTasks(DateTime fromUtc)
        {
            var cacheStartUtc = DateTime.UtcNow;
            // The tasks start at once, so all record types are fetched concurrently and their
            // records interleave in the queue.
            var tasks = new List<Task>(_addin.RecordTypes.Select(rt => CacheRecordTypeAsync(rt as Api.JobAdderRecordType, fromUtc)));
            _ = Task.Run(async () =>
            {
                try
                {
                    await Task.WhenAll(tasks).ContinueOnAnyContext();
                    // The time the fetch started is stored once every kind is done, so records
                    // changed during the sync are fetched again; a cancelled sync stores nothing.
                    if (_canceller?.IsCancellationRequested == false)
                        _addin.Settings.LastCacheUtc = cacheStartUtc;
                    await _addin.Settings.Save().ContinueOnAnyContext();
                }
                catch(AggregateException ex)
                {
                    // The error is kept so MoveNext can rethrow it to the consumer.
                    _error = ex;
                    foreach (var inner in ex.Flatten().InnerExceptions)
                    {
                        Logger.Exception(inner);
                    }
                }
                catch (Exception ex)
                {
                    _error = ex;
                    Logger.Exception(ex);
                }
                finally
                {
                    // Always completes the queue, even after a failure, so MoveNext stops blocking
                    // and returns an empty batch once drained, or throws the kept error.
                    _operations.CompleteAdding();
                }
            });
        }

        private async Task CacheRecordTypeAsync(Api.JobAdderRecordType rt, DateTime modifiedSinceUtc)
        {
            // pageNum is pre-incremented, so the first request asks for page 1, Offset 0.
            int pageNum = 0;
            // Cancellation is checked only between pages, so a page already requested is still
            // queued in full.
            while (_canceller?.IsCancellationRequested != true)
            {
                var page = (await _addin.Client.ListAsync(rt.Id, ++pageNum, JobAdderSettings.ApiPageSize, modifiedSinceUtc)
                    .ContinueOnAnyContext()
                    )["items"] as Newtonsoft.Json.Linq.JArray;
                foreach (var record in page.Cast<Newtonsoft.Json.Linq.JObject>())
                {
                    var abr = rt.GetAddressBookRecordFromJson(record);
                    if (_addin.Settings.IncludePictures)
                    {
                        foreach (var photoField in abr.GetFields(FieldWellKnownName.Picture))
                        {
                            // Each picture field's string is replaced by its download task, and
                            // the record is queued only after AwaitPhotosAsync returns.
                            photoField.Value = _addin.Client.DownloadPhoto(photoField.Value as string);
                        }
                        await JobAdderAddin.AwaitPhotosAsync(abr).ContinueOnAnyContext();
                    }
                    var op = GetOperationType(record, modifiedSinceUtc);
                    _operations.Add(new CursorOperation(op, abr));
                }

                // A short page ends the loop: 250 records arrive as 100, 100 and 50, while exactly
                // 200 need a third, empty request to stop.
                if (page.Count < JobAdderSettings.ApiPageSize)
                {
                    break;
                }
            }
        }

        private static CursorOperationType GetOperationType(Newtonsoft.Json.Linq.JObject obj, DateTime modifiedSinceUtc)
        {
            var createdAt = obj["createdAt"] != null
                        ? Convert.ToDateTime(obj["createdAt"]).ToUniversalTime()
                        : DateTime.MinValue;
            // Records created at or before the last sync time count as changed, and later ones as
            // added; after a reset the time is MinValue, so only records without createdAt count
            // as changed.
            if (createdAt <= modifiedSinceUtc)
            {
                return CursorOperationType.Changed;
            }

            return CursorOperationType.Added;
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Cancelling a MoveNext call also cancels the background fetch for all record types.
            cancel.Register(() =>
            {
                _canceller?.Cancel();
            });
            // A completed, drained queue means the end: an empty batch, or the stored error if a
            // fetch failed.
            if (_operations.IsCompleted)
            {
                if (_error != null)
                {
                    return Task.FromException<CursorOperation[]>(_error);
                }
                return Task.FromResult(Array.Empty<CursorOperation>());
            }

            var ops = new List<CursorOperation>();
            // A negative MaxPageSize falls back to ApiPageSize (100); zero returns an empty batch
            // without reading the queue.
            var pageSize = _parameters.MaxPageSize < 0
                ? JobAdderSettings.ApiPageSize
                : _parameters.MaxPageSize;
            while (ops.Count < pageSize)
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                    {
                        break;
                    }
                    // Take blocks until an item arrives; InvalidOperationException means the queue
                    // completed while empty, so the partial batch is returned.
                    ops.Add(_operations.Take(cancel));
                }
                catch (Exception ex) when (ex is InvalidOperationException || ex is OperationCanceledException)
                {
                    break;
                }
            }
            // The queue can complete while Take waits; a failed fetch must not end as an empty batch.
            if (ops.Count == 0 && _error != null)
            {
                return Task.FromException<CursorOperation[]>(_error);
            }
            return Task.FromResult(ops.ToArray());
        }

        public void Dispose()
        {
            // The fields are set to null after disposal, so a second Dispose does nothing.
            _operations?.Dispose();
            _operations = null;
            _canceller?.Dispose();
            _canceller = null;
        }

        private readonly CursorParameters _parameters;
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        private readonly JobAdderAddin _addin;
        private Exception _error;
    }
}
