/*
 * Loads every record of each record type from the addin into a blocking queue in the background
 * and hands the records out in pages. The constructor starts one load per record type. Each load
 * pages through ListAsync and queues an Added operation per record. A continuation awaits all
 * loads, saves the settings, keeps any error and then marks the queue complete. MoveNext drains up
 * to MaxPageSize operations and reports the kept error once nothing is left to hand out.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using CrmAddin.TempWorks.Api;
using System.Net;
using IXRIRIX.Common.Logging;

namespace CrmAddin.TempWorks
{
    internal class TempWorksCursor : ICursor
    {
        private readonly CursorParameters _parameters;
        private readonly TempWorksAddin _addin;
        private BlockingCollection<CursorOperation> _operations;
        /// <summary>
        /// Records requested per ListAsync call; a page shorter than this ends that record type's
        /// load.
        /// </summary>
        private int apiPageSize = 10000;
        private CancellationTokenSource _canceller;
        private Exception _cacheError;

        public TempWorksCursor(TempWorksAddin addin,CursorParameters parameters)
        {

            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();
            StartCacheTasks();
        }

        private void StartCacheTasks()
        {
            // The List constructor enumerates the Select at once, so every record type's load
            // starts here and they run concurrently, all adding to the same queue.
            var tasks = new List<Task>(_addin.RecordTypes.Select(rt => CacheRecordTypeAsync(rt as TempWorksRecordType)));
            Task.Run(async () => // the 'continuation' task
            {
                try
                {
                    await Task.WhenAll(tasks).ConfigureAwait(false);

                    await _addin.Settings.Save().ConfigureAwait(false);
                }

                catch (AggregateException ae)
                {
                    _cacheError = ae;
                    foreach (var ex in ae.Flatten().InnerExceptions)
                    {
                        Logger.Exception(ex);
                    }

                }
                catch (Exception exception)
                {
                    _cacheError = exception;
                    Logger.Exception(exception);
                }
                finally
                {

                    // Runs on success and on failure, so a MoveNext blocked in Take wakes up and
                    // the cursor can end.
                    _operations.CompleteAdding();
                }
            });
        }

        private async Task CacheRecordTypeAsync(TempWorksRecordType rt)
        {
            // Example with 25,000 records: pages 0, 1 and 2 return 10,000, 10,000 and 5,000, and
            // the short last page stops the loop. With exactly 20,000 records, a third call
            // returns nothing and stops it.
            int page = 0;
            var startTime = DateTime.Now;
            // Repeats until a short page arrives or _canceller reports cancellation; cancellation
            // is checked only between pages.
            do
            {
                try
                {
                    var records = await rt.ListAsync(page, apiPageSize).ConfigureAwait(false);
                    page++;
                    foreach (var record in records)
                    {
                        _operations.Add(new CursorOperation(CursorOperationType.Added, record));
                    }
                    if (records.Length < apiPageSize)
                        break;
                }
                catch (IXRIRIX.Common.Exceptions.HttpResponseException ex)
                {
                    // An unauthorized response ends this record type's load and fails WhenAll.
                    // Other HTTP errors are logged and also end this record type's load.
                    if (ex.StatusCode == HttpStatusCode.Unauthorized) // Invalid Token
                        throw;
                    Logger.Exception(ex);
                    throw;
                }

            }
            while (_canceller?.IsCancellationRequested != true);

            Logger.Debug($"Cache {rt.Id} started at {startTime}, finished at {DateTime.Now}.");
        }
        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Links the caller's token to _canceller, which the load loops check between pages.
            cancel.Register(() => _canceller?.Cancel());
            // IsCompleted is true only once adding has finished and the queue is empty. The kept
            // load error, if any, is then returned; otherwise an empty array marks the end.
            if (_operations.IsCompleted)
            {
                if (_cacheError != null)
                    return Task.FromException<CursorOperation[]>(_cacheError);
                return Task.FromResult(Array.Empty<CursorOperation>());
            }

            var ops = new List<CursorOperation>();
            // A negative MaxPageSize gives pages of one operation; zero returns an empty page at
            // once.
            while (ops.Count < (_parameters.MaxPageSize < 0 ? 1 : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                        break;
                    // Take blocks until an operation arrives. It throws OperationCanceledException
                    // on cancellation and InvalidOperationException once the queue is completed
                    // and empty; either case returns what was gathered so far.
                    ops.Add(_operations.Take(cancel));
                }
                catch (SystemException ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    break;
                }
            }

            // An error is reported only on a call that gathered nothing, so operations queued
            // before the failure are delivered first.
            if (ops.Count == 0 && _cacheError != null)
                return Task.FromException<CursorOperation[]>(_cacheError);
            return Task.FromResult(ops.ToArray());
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
