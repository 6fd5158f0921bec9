/*
 * Streams the whole lead address book to the caller as Added cursor operations. The constructor
 * starts a background task that pages through the lead search and fills a blocking queue, while
 * MoveNext drains that queue in batches. The task marks the queue complete when it finishes, is
 * cancelled or fails. A failure is kept in _error and surfaces from MoveNext once no queued
 * operations remain.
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
using IXRIRIX.Common.RestClient;

namespace CrmAddin.Torvevo
{
    internal class TorvevoCursor : ICursor, IDisposable
    {
        private readonly CursorParameters _parameters;

        /// <summary>
        /// Unbounded queue shared by the producer task and MoveNext. Add never blocks, so fetching
        /// can run ahead of the consumer.
        /// </summary>
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        private readonly TorvevoAddin _addin;
        /// <summary>
        /// Written by the producer task and read by MoveNext; a non-null value turns an otherwise
        /// empty batch into a faulted task.
        /// </summary>
        private Exception _error;

        public TorvevoCursor(TorvevoAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();
            StartCacheTasks();
        }

        private void StartCacheTasks()
        {
            // The task is not awaited, so errors are logged and kept. MoveNext throws a kept
            // error once what was already queued has been taken.
            _ = Task.Run(async () =>
            {
                try
                {
                    // Collect the entire address book and put it in the operations queue.

                    int page = 1;
                    int perPage = 1000;

                    // Cancellation is checked only between pages, so a request already in flight
                    // still completes and its records are queued.
                    while (_canceller?.IsCancellationRequested != true)
                    {
                        var result = await _addin.ApiClient.SearchLeadsAsync(
                            DateTime.MinValue,
                            DateTime.MaxValue,
                            "",
                            "p-oc",
                            page++, perPage
                        ).ConfigureAwait(false);

                        foreach (var record in result.Records)
                        {
                            _operations.Add(new CursorOperation(
                                CursorOperationType.Added,
                                _addin.Leads.FromXml(record)
                            ));
                        }

                        // A short page ends the loop. With 2,500 leads the pages hold 1000, 1000
                        // and 500 records, and the third one stops it; with exactly 2,000, a third
                        // request returns 0 and stops it.
                        if (result.Records.Length < perPage)
                        {
                            break;
                        }
                    }
                }
                catch (AggregateException ae)
                {
                    _error = ae;
                    foreach (var ex in ae.Flatten().InnerExceptions)
                    {
                        Logger.Exception(ex);
                    }
                }
                catch (Exception ex)
                {
                    _error = ex;
                    Logger.Exception(ex);
                }
                finally
                {
                    // Completing the queue makes a Take blocked in MoveNext throw
                    // InvalidOperationException instead of waiting forever.
                    _operations.CompleteAdding();
                }
            });
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Each call adds another registration; cancelling any of these tokens stops the
            // producer between pages.
            cancel.Register(() =>
            {
                _canceller?.Cancel();
            });

            if (_operations.IsCompleted)
            {
                if (_error != null)
                {
                    return Task.FromException<CursorOperation[]>(_error);
                }
                return Task.FromResult(Array.Empty<CursorOperation>());
            }

            var operations = new List<CursorOperation>();

            // A negative MaxPageSize means one operation per call. A value of 50 takes up to 50,
            // and 0 returns an empty batch without taking anything.
            while (operations.Count < (_parameters.MaxPageSize < 0 ? 1 : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                    {
                        break;
                    }

                    operations.Add(_operations.Take(cancel));
                }
                catch (SystemException ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    break;
                }
            }

            // The queue can complete while Take waits; a failed fetch must not end as an empty batch.
            if (operations.Count == 0 && _error != null)
            {
                return Task.FromException<CursorOperation[]>(_error);
            }
            return Task.FromResult(operations.ToArray());
        }

        /// <inheritdoc />
        public void Dispose()
        {
            _operations?.Dispose();
            _operations = null;
            _canceller?.Dispose();
            _canceller = null;
        }
    }
}
