using CrmAddin.ModMed.Api;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.ModMed
{
    /// <summary>
    /// Cursor which retrieves a list of objects from a remote system as a series of cursor operations
    /// </summary>
    internal class ModMedCursor : ICursor
    {
        /// <summary>
        /// Cancellation token used to stop retrieving all objects
        /// </summary>
        private CancellationTokenSource _canceller;
        private Exception _cacheError;

        /// <summary>
        /// Queue of outstanding operations to be returned
        /// </summary>
        private BlockingCollection<CursorOperation> _operations;

        /// <summary>
        /// The parameters used at the creation of the cursor
        /// </summary>
        private readonly CursorParameters _parameters;

        /// <summary>
        /// The addin used to access the remote resources to be fetched
        /// </summary>
        private readonly ModMedAddin _addin;

        /// <summary>
        /// Create a cursor which retrieves a list of objects from a remote system as a series of cursor operations
        /// </summary>
        public ModMedCursor(ModMedAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();

            // The caller's request is copied so that a due fortnightly reset can force a full
            // re-cache without changing the parameters object.
            var startFromTheBeginning = parameters.StartFromTheBeginning;

            // Check if a reset of the cache is due
            if (DateTime.UtcNow - _addin.Settings.LastCacheResetUtc > TimeSpan.FromDays(14))
            {
                // A reset is forced when more than 14 days have passed since the last one; with a
                // default LastCacheResetUtc this holds on the first run.
                startFromTheBeginning = true;
                Logger.Info("Resetting cache as no reset since " + _addin.Settings.LastCacheResetUtc);
            }

            if (startFromTheBeginning)
            {
                // The Reset operation is queued before any cache task starts, so the consumer
                // always sees it ahead of the first record.
                _operations.Add(new CursorOperation(CursorOperationType.Reset));

                // Update last cache reset time
                _addin.Settings.LastCacheResetUtc = DateTime.UtcNow;

                // Reset the LastCacheUtc to ensure a full re-cache
                _addin.Settings.LastCacheUtc = default;
            }

            // This runs after LastCacheUtc may have been cleared, so a reset fetches every record
            // rather than only recent changes.
            StartCacheTasks(_addin.Settings.LastCacheUtc);
        }

        /// <summary>
        /// Start async tasks to cache remote records whilst enumerating
        /// </summary>
        /// <param name="fromUtc">The date from which to start caching</param>
        private void StartCacheTasks(DateTime fromUtc)
        {
            try
            {
                // One task per record type; each runs concurrently and adds to the same queue.
                var tasks = new List<Task>(_addin.RecordTypes.Select(rt => CacheRecordTypeAsync(rt as PatientRecordType, fromUtc)));

                // One task to await all cache tasks and then complete the queue
                Task.Run(async () =>
                {
                    try
                    {
                        // Settings are saved only after every type finishes without a thrown
                        // exception, so a failed run keeps the old cache times on disk.
                        await Task.WhenAll(tasks).ConfigureAwait(false);

                        // Update cache time only if all tasks completed successfully
                        await _addin.Settings.Save().ConfigureAwait(false);
                    }
                    catch (AggregateException ex)
                    {
                        _cacheError = ex;
                        foreach (var inner in ex.Flatten().InnerExceptions) Logger.Exception(inner);
                    }
                    catch (Exception ex)
                    {
                        _cacheError = ex;
                        Logger.Exception(ex);
                    }
                    finally
                    {
                        // Completing the queue in finally lets MoveNext stop waiting even when a
                        // cache task failed.
                        _operations.CompleteAdding();
                    }
                });
            }
            catch (Exception ex)
            {
                // Failures here are only logged; the queue is then never completed by this method.
                Logger.Exception(ex);
            }
        }

        /// <summary>
        /// Asynchronously cache a type of remote record
        /// </summary>
        private async Task CacheRecordTypeAsync(PatientRecordType rt, DateTime modifiedSinceUtc)
        {
            var start = DateTime.Now;

            // Pages are numbered from 1; a page number of 0 would be left out of the query by
            // ListAsync.
            int page = 1, pageSize = ModMedSettings.ApiPageSize;
            while (_canceller?.IsCancellationRequested != true)
            {
                try
                {
                    var list = await _addin.Client.ListAsync(rt.Id, page, pageSize, modifiedSinceUtc).ConfigureAwait(false);

                    // A response with no "entry" is treated as an empty page, which ends the loop
                    // below.
                    var items = (JArray)list["entry"] ?? new JArray();

                    foreach (var item in items.Cast<JObject>())
                    {
                        var record = rt.GetAddressBookRecordFromJson(item["resource"] as JObject);
                        var opType = GetOperationType(item, modifiedSinceUtc);
                        _operations.Add(new CursorOperation(opType, record));
                    }

                    // A short page is taken as the last one; with 50 per page, exactly 100 records
                    // costs a third, empty request.
                    if (items.Count < pageSize)
                        break;

                    // The page number only advances on success; a failed request ends the run
                    // without a new cache time.
                    ++page;
                }
                catch (HttpResponseException ex) when (ex.StatusCode != HttpStatusCode.Unauthorized)
                {
                    // Must be an access problem for a type or individual item, log and fail the run
                    Logger.Exception(ex);
                    throw;
                }
            }

            if (_canceller?.IsCancellationRequested != false)
                throw new OperationCanceledException();

            // Update cache time
            _addin.Settings.LastCacheUtc = start.ToUniversalTime();

            // Log
            Logger.Debug($"Cache {rt.Id} started at {start}, finished at {DateTime.Now}.");
        }

        /// <summary>
        /// Retrieve the cursor operation type
        /// </summary>
        private static CursorOperationType GetOperationType(JObject obj, DateTime modifiedSinceUtc)
        {
            // Throws if the resource has no meta.lastUpdated, and that exception is not caught by
            // the HTTP-only handler above.
            var changedAt = Convert.ToDateTime(obj["resource"]["meta"]["lastUpdated"]).ToUniversalTime();

            // Records changed at or before the cut-off are reported as creates, later ones as
            // updates; with a default cut-off every record is a create.
            if (changedAt <= modifiedSinceUtc) 
                return CursorOperationType.Added;

            return CursorOperationType.Changed;
        }

        /// <summary>
        /// Start retrieving the next set of objects from a remote system
        /// </summary>
        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Cancel the current fetch operation
            cancel.Register(() => { _canceller?.Cancel(); });

            // Once the queue is drained and completed, an empty array tells the caller there is
            // nothing more.
            if (_operations.IsCompleted)
                return _cacheError != null
                    ? Task.FromException<CursorOperation[]>(_cacheError)
                    : Task.FromResult(new CursorOperation[0]);

            List<CursorOperation> opList = new List<CursorOperation>();
            // A negative MaxPageSize falls back to 50; zero returns an empty batch without reading
            // the queue.
            int maxPageSize = _parameters.MaxPageSize < 0 ? 50 : _parameters.MaxPageSize;
            
            while (opList.Count < maxPageSize)
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                        break;

                    // Blocks until a record is queued, the queue completes or the caller cancels.
                    opList.Add(_operations.Take(cancel));
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    // Cancelled, or adding complete
                    break;
                }
            }
 
            if (opList.Count == 0 && _cacheError != null)
                return Task.FromException<CursorOperation[]>(_cacheError);
            return Task.FromResult(opList.ToArray());
        }

        public void Dispose()
        {
            _operations?.Dispose();
            // Set to null so a later call to MoveNext fails fast instead of touching a disposed
            // queue.
            _operations = null;

            _canceller?.Dispose();
            _canceller = null;
        }
    }
}
