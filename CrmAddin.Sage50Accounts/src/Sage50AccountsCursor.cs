/*
 * Serves paged CursorOperation results from a blocking queue that a background task completes. On
 * construction the task waits for its task list, saves the add-in settings, and marks the queue
 * complete even when the save fails, so readers never wait forever. MoveNext takes up to a page of
 * queued operations and returns an empty page once the queue is complete and empty.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Sage50Accounts
{
    internal class Sage50AccountsCursor : ICursor, IDisposable
    {
        private readonly CursorParameters _parameters;
        private BlockingCollection<CursorOperation> _operations;
        /// <summary>
        /// Cancelled when a token passed to MoveNext is cancelled.
        /// </summary>
        private CancellationTokenSource _canceller;
        private readonly Sage50AccountsAddin _addin;

        public Sage50AccountsCursor(Sage50AccountsAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();
            StartCacheTasks();
        }

        private void StartCacheTasks()
        {
            List<Task> tasks = new List<Task>();

            // Not awaited; errors are only logged, and the finally still completes the queue.
            Task.Run(async () =>
            {
                try
                {
                    await Task.WhenAll(tasks).ConfigureAwait(false);
                    await _addin.Settings.Save().ConfigureAwait(false);
                }
                catch (AggregateException ag)
                {
                    foreach (var ex in ag.Flatten().InnerExceptions)
                    {
                        Logger.Exception(ex);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex);
                }
                finally
                {
                    _operations.CompleteAdding();
                }
            });
        }

        /// <summary>
        /// Works synchronously and returns an already finished task. A negative MaxPageSize means
        /// pages of 1 and zero gives empty pages. Take blocks until an item arrives or the queue
        /// completes, and completion or cancellation ends the page early: with MaxPageSize 50, 3
        /// queued items and then completion, the page holds 3.
        /// </summary>
        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {            
            // Each call adds another registration on the caller's token.
            cancel.Register(() => _canceller?.Cancel());
            // IsCompleted is true only once adding is complete and the queue is empty.
            if (_operations.IsCompleted)
                return Task.FromResult(Array.Empty<CursorOperation>());
            var list = new List<CursorOperation>();
            while (list.Count < (_parameters.MaxPageSize < 0 ? 1 : _parameters.MaxPageSize))
            {
                try
                {                    
                    if (cancel.IsCancellationRequested)
                        break;
                    list.Add(_operations.Take(cancel));
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    break;
                }                            
            }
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
