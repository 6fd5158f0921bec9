/*
 * Feeds a full contact load to the host as pages of Added operations. The constructor starts one
 * loader per record type; each loader fetches its list and pushes parsed records into a blocking
 * queue. A background task waits for the loaders, saves the settings, keeps any error and then
 * closes the queue. MoveNext takes up to a page of operations, blocking until items arrive or the
 * queue closes, and cancelling any MoveNext also stops the loaders.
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

namespace CrmAddin.AlveNia
{
    using Api;

    internal class AlveNiaCursor : ICursor
    {
        private readonly CursorParameters _parameters;
        private readonly AlveNiaAddin _addin;

        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        /// <summary>
        /// Written by the background task and read by MoveNext on other threads, hence volatile.
        /// </summary>
        private volatile Exception _loadError;

        public AlveNiaCursor(AlveNiaAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;

            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();

            StartCacheTasks();
        }

        private void StartCacheTasks()
        {
            // The List constructor enumerates the Select at once, so each loader starts here and
            // runs on this thread until its first await.
            var tasks = new List<Task>(_addin.RecordTypes.Select(rt => CacheRecordTypeAsync(rt as ContactRecordType)));
            Task.Run(async () =>
            {
                try
                {
                    await Task.WhenAll(tasks).ConfigureAwait(false);
                    // Settings are saved only after every record type has loaded without error.
                    await _addin.Settings.Save().ConfigureAwait(false);
                }
                catch (AggregateException ae)
                {
                    foreach (var ex in ae.Flatten().InnerExceptions)
                        Logger.Exception(ex);
                    _loadError = ae;
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex);
                    _loadError = ex;
                }
                finally
                {
                    // The queue is always marked complete, even on failure, so MoveNext stops
                    // blocking; after a failure it then reports the error instead of empty pages.
                    _operations.CompleteAdding();
                }
            });
        }

        private async Task CacheRecordTypeAsync(ContactRecordType rt)
        {
            // The whole list is requested in one call with no query, and cancellation is checked
            // only after the response has arrived.
            var dataResponse = _addin.Client.ListAsync(rt.ApiMethod, "").ConfigureAwait(false);

            foreach (JObject item in (await dataResponse)["data"])
            {
                // Stops when cancellation has been requested, and also when the canceller has been
                // disposed and set to null, since null compares unequal to false.
                if (_canceller?.IsCancellationRequested != false)
                    return;

                var ar = rt.GetAddressBookRecordFromJson(item);
                _operations.Add(new CursorOperation(CursorOperationType.Added, ar));
            }
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Each call registers a callback, so cancelling the token of any MoveNext call cancels
            // the loaders for the whole cursor.
            cancel.Register(() =>
            {
                _canceller?.Cancel();
            });

            // Once the queue is closed and drained, the cursor reports the load error if there was
            // one, and otherwise returns an empty page to signal the end.
            if (_operations.IsCompleted)
            {
                var error = _loadError;
                if (error != null)
                    return Task.FromException<CursorOperation[]>(error);
                return Task.FromResult(Array.Empty<CursorOperation>());
            }

            var retOps = new List<CursorOperation>();

            // A negative MaxPageSize means 100; a value of 0 returns an empty page without taking
            // anything.
            var pageSize = _parameters.MaxPageSize < 0 ? 100 : _parameters.MaxPageSize;
            while (retOps.Count < pageSize)
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                        break;

                    // Take blocks until an item arrives. It throws OperationCanceledException on
                    // cancellation and InvalidOperationException once the queue is closed and
                    // empty, and both end the page early.
                    retOps.Add(_operations.Take(cancel));
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    break;
                }
            }

            // A partial page is still returned after a failure; the error surfaces on the next
            // call that gets nothing.
            if (retOps.Count == 0 && _loadError != null)
                return Task.FromException<CursorOperation[]>(_loadError);
            return Task.FromResult(retOps.ToArray());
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
