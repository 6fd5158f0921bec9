/*
 * Streams contacts and companies from the add-in as Added cursor operations. The constructor
 * starts one background fetch per enabled record type, and each fetch pushes its results into a
 * shared blocking queue. When all fetches end, the queue is marked complete and any fault is kept.
 * MoveNext then drains the queue into pages, waiting for items until the page is full, the queue
 * completes or the caller cancels.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ConnectWise
{
    internal class ConnectWiseCursor : ICursor
    {
        private readonly CursorParameters _parameters;
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        private readonly ConnectWiseAddin _addin;
        /// <summary>
        /// Passed as the page size to both fetches, and used by MoveNext as the page limit when
        /// MaxPageSize is negative.
        /// </summary>
        private int _pagesize;
        /// <summary>
        /// Combined fault of the fetch tasks, set just before the queue is completed.
        /// </summary>
        private Exception _error;

        public ConnectWiseCursor(ConnectWiseAddin addin, CursorParameters parameters)
        {
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();
            _addin = addin;
            _pagesize = 100;
            StartCacheTasks();
        }

        private void StartCacheTasks()
        {
            var tasks = new List<Task>();

            // A fetch starts only if a record type with exactly this name exists.
            if (_addin.RecordTypes.FirstOrDefault(x => x.Name == "Contact") != null)
            {
                tasks.Add(
                    Task.Run(async () =>
                    {
                        // All results are awaited first, then queued one by one; _canceller lets a
                        // MoveNext caller cancel this fetch.
                        foreach (var item in await _addin.GetContactsAsync(string.Empty, string.Empty, _pagesize, _canceller.Token).ConfigureAwait(false))
                        {
                            _operations.Add(new CursorOperation(CursorOperationType.Added, item));
                        }
                    }));
            }
            if (_addin.RecordTypes.FirstOrDefault(x => x.Name == "Company") != null)
            {
                tasks.Add(
                    Task.Run(async () =>
                    {
                        foreach (var item in await _addin.GetCompaniesAsync(string.Empty, string.Empty, _pagesize, _canceller.Token).ConfigureAwait(false))
                        {
                            _operations.Add(new CursorOperation(CursorOperationType.Added, item));
                        }
                    }));
            }

            // CompleteAdding runs after every fetch finishes, faulted or not, so MoveNext stops
            // waiting; a fault is kept for MoveNext to throw. With no enabled types it completes
            // at once.
            Task.WhenAll(tasks).ContinueWith(t => { _error = t.Exception; _operations.CompleteAdding(); }, TaskScheduler.Current);
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Each call adds a callback that forwards the caller's cancellation to the shared
            // fetches, so cancelling any one MoveNext stops all background loading.
            cancel.Register(() => { _canceller.Cancel(); });
            if (_operations.IsCompleted)
            {
                if (_error != null)
                {
                    return Task.FromException<CursorOperation[]>(_error);
                }
                return Task.FromResult(Array.Empty<CursorOperation>());
            }

            var operations = new List<CursorOperation>();
            // The limit is MaxPageSize, or 100 when it is negative; a MaxPageSize of 0 returns an
            // empty page at once.
            while (operations.Count < (_parameters.MaxPageSize < 0 ? _pagesize : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                    {
                        break;
                    }

                    // Take blocks until an item arrives. It throws InvalidOperationException once
                    // the queue is complete and empty, or OperationCanceledException on cancel,
                    // and both end the page early.
                    operations.Add(_operations.Take(cancel));
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    break;
                }
            }

            // The queue can complete while Take waits; a failed fetch must not end as an empty page.
            if (operations.Count == 0 && _error != null)
            {
                return Task.FromException<CursorOperation[]>(_error);
            }
            return Task.FromResult(operations.ToArray());
        }

        public void Dispose()
        {
            // Fields are nulled after disposal, so a second Dispose does nothing.
            _operations?.Dispose();
            _operations = null;
            _canceller?.Dispose();
            _canceller = null;
        }
    }
}
