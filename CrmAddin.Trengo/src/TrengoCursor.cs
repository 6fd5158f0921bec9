/*
 * Streams every Trengo contact to the caller as an Added cursor operation. The constructor starts
 * a background task that reads page 1 of the contact list and then follows each Next link. It
 * converts each contact and pushes it into a blocking queue. MoveNext takes batches from that
 * queue until the producer completes it. The exception that stops paging is kept in `_error` and
 * thrown from MoveNext once no items remain. Dispose releases the queue and the token source.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Trengo
{
    internal class TrengoCursor : ICursor
    {
        private readonly CursorParameters _parameters;
        /// <summary>
        /// This queue is unbounded: the background task adds to it and MoveNext blocks on Take.
        /// </summary>
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        private readonly TrengoAddin _addin;
        /// <summary>
        /// The background task writes this field and MoveNext reads it.
        /// </summary>
        private Exception _error;

        public TrengoCursor(TrengoAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();
            // Paging starts here, so contacts can queue up before the first MoveNext call.
            StartCacheTasks();
        }

        private void StartCacheTasks()
        {
            Task.Run(async () =>
            {
                try
                {
                    var response = await _addin.ApiClient.ListContactsAsync(1).ConfigureAwait(false);
                    // Paging stops on a page whose Data is null or empty, or on a page with no
                    // Next link.
                    while (0 < (response.Data?.Length ?? 0))
                    {
                        foreach (var contactEntity in response.Data)
                        {
                            _operations.Add(new CursorOperation(CursorOperationType.Added, _addin.GetAbrFromCrmEntity(contactEntity)));
                        }
                        if (string.IsNullOrEmpty(response.Links?.Next))
                        {
                            break;
                        }

                        response = await _addin.ApiClient.ListContactsNextAsync(response.Links.Next).ConfigureAwait(false);
                    }
                }
                catch (AggregateException ae)
                {
                    // The whole aggregate is kept for MoveNext, while each flattened inner
                    // exception is logged on its own.
                    _error = ae;
                    foreach (var inner in ae.Flatten().InnerExceptions)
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
                    // Completing in finally lets MoveNext stop blocking whether paging succeeded,
                    // failed or ended early; a failure is then thrown from MoveNext.
                    _operations.CompleteAdding();
                }
            });
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Cancelling the caller's token also cancels `_canceller`.
            cancel.Register(() => _canceller?.Cancel());

            // Once the producer has finished and the queue is drained, an empty batch signals the
            // end, or the kept error is thrown.
            if (_operations.IsCompleted)
            {
                if (_error != null)
                {
                    return Task.FromException<CursorOperation[]>(_error);
                }
                return Task.FromResult(Array.Empty<CursorOperation>());
            }
            var results = new List<CursorOperation>();
            // The batch size is MaxPageSize, and a negative value means one item per batch. For
            // example, 50 takes up to 50 items, -1 takes 1, and 0 runs no loop and returns an
            // empty batch.
            while (results.Count < (_parameters.MaxPageSize < 0 ? 1 : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested) break;
                    // Take waits until an item arrives, the token is cancelled, or the queue
                    // completes empty. That last case throws InvalidOperationException.
                    results.Add(_operations.Take(cancel));
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    // Either exception ends the batch, and whatever was gathered so far is
                    // returned.
                    break;
                }
            }

            // The queue can complete while Take waits; a failed fetch must not end as an empty batch.
            if (results.Count == 0 && _error != null)
            {
                return Task.FromException<CursorOperation[]>(_error);
            }
            return Task.FromResult(results.ToArray());
        }

        public void Dispose()
        {
            // Nulling the fields makes a second Dispose a no-op through the null-conditional
            // calls.
            _operations?.Dispose();
            _operations = null;
            _canceller?.Dispose();
            _canceller = null;
        }
    }
}
