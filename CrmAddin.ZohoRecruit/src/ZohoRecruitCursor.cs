/*
 * Feeds every record of the add-in's modules to the caller as Added cursor operations through a
 * blocking queue. The constructor starts one background task per module, which lists its records,
 * sets each record's picture and enqueues it. When all tasks end, a continuation stores any
 * failure and closes the queue. MoveNext drains up to one page, blocking until items arrive, the
 * queue closes or cancellation. It returns an empty array once the queue is closed and empty, and
 * a faulted task when loading failed and nothing is left to hand out.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ZohoRecruit
{
    class ZohoRecruitCursor : ICursor
    {
        private readonly CursorParameters _parameters;
        /// <summary>
        /// Unbounded queue filled by the load tasks and drained by MoveNext.
        /// </summary>
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        private readonly ZohoRecruitAddin _addin;
        /// <summary>
        /// Volatile because the continuation writes it on a pool thread while MoveNext reads it on
        /// the caller's thread.
        /// </summary>
        private volatile Exception _loadError;

        public ZohoRecruitCursor(ZohoRecruitAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();
            StartCacheTasks();
        }

        private void StartCacheTasks()
        {
            var tasks = new List<Task>();
            foreach (var module in _addin.Modules)
            {
                tasks.Add(Task.Run(async () =>
                {
                    var recruitRecords = await _addin.Client.ListRecordsAsync(module).ConfigureAwait(false);
                    // Pictures for one module's records are set concurrently, so records are
                    // queued in the order their pictures finish, not in listing order.
                    await Task.WhenAll(recruitRecords.Select(async rec =>
                    {
                        await _addin.SetPicture(rec).ConfigureAwait(false);
                        _operations.Add(new CursorOperation(CursorOperationType.Added, rec));
                    })).ConfigureAwait(false);
                }));
            }
            // The continuation runs on success or failure alike: t.Exception is null on success,
            // otherwise the aggregate failure. CompleteAdding is always called, so a blocked Take
            // is released.
            Task.WhenAll(tasks).ContinueWith(t =>
            {
                _loadError = t.Exception;
                _operations.CompleteAdding();
            }, TaskScheduler.Default);
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Cancelling the caller's token also cancels the cursor's own source.
            cancel.Register(() =>
            {
                _canceller?.Cancel();
            });

            // IsCompleted is true only after CompleteAdding and once the queue is empty.
            if (_operations.IsCompleted)
            {
                if (_loadError != null)
                    return Task.FromException<CursorOperation[]>(_loadError);
                return Task.FromResult(Array.Empty<CursorOperation>());
            }

            var operations = new List<CursorOperation>();

            // Page size: a negative MaxPageSize means 200, so -1 gives up to 200 and 50 gives up
            // to 50. Zero skips the loop and returns an empty page, or the load error.
            while (operations.Count < (_parameters.MaxPageSize < 0 ? 200 : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                        break;
                    // Take blocks the calling thread. It throws OperationCanceledException on
                    // cancellation and InvalidOperationException when the queue is closed and
                    // empty, and either one ends the page with what was collected.
                    operations.Add(_operations.Take(cancel));
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    break;
                }
            }

            // The loaders may have ended while Take waited; a failure then still reaches the caller.
            if (operations.Count == 0 && _loadError != null)
                return Task.FromException<CursorOperation[]>(_loadError);
            return Task.FromResult(operations.ToArray());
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
