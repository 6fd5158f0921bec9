/*
 * Lists every record of each enabled record type as an Added operation through a producer-consumer
 * queue. The constructor starts one paging fetch per record type at once, each pushing records
 * into a blocking collection, and MoveNext hands out what is queued. When all fetches end, the
 * settings are saved and the queue is marked complete. A failure is kept in _error and returned
 * from MoveNext once nothing is left to hand out.
 */
using CrmAddin.QuickBooksOnline.Api;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.QuickBooksOnline
{
    // Cursor class: https://crm.galnotec.net/Help/Help.html?cursorfeature.htm
    internal class QuickBooksOnlineCursor : ICursor
    {
        private readonly CursorParameters _parameters;

        /// <summary>
        /// Records requested per API call; a shorter page ends that type's fetch.
        /// </summary>
        private int ApiPageSize = 50;
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        private readonly QuickBooksOnlineAddin _addin;
        private Exception _error;

        public QuickBooksOnlineCursor(QuickBooksOnlineAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();
            StartCacheTasks();
        }

        private void StartCacheTasks()
        {
            // Building the list calls each async method at once, so the fetches already run side
            // by side before Task.Run starts waiting on them.
            var tasks = new List<Task>(_addin.RecordTypes.Select(rt => CacheRecordTypeAsync(rt as QuickBooksOnlineRecordType)));
            _ = Task.Run(async () =>
            {
                try
                {
                    // Awaiting WhenAll rethrows only the first failure, so the general catch below
                    // usually handles it.
                    await Task.WhenAll(tasks).ConfigureAwait(false);
                    await _addin.Settings.Save().ConfigureAwait(false);
                }
                catch (AggregateException aex)
                {
                    _error = aex;
                    foreach (var ex in aex.Flatten().InnerExceptions)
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
                    // Always marks the queue complete, even on failure, so MoveNext stops waiting
                    // for more; a kept error is then thrown instead of an empty page.
                    _operations.CompleteAdding();
                }
            });
        }

        private async Task CacheRecordTypeAsync(QuickBooksOnlineRecordType rt)
        {
            // Pages start at 1. With 120 records and a page size of 50 the calls return 50, 50 and
            // 20, and the short third page ends the loop; with exactly 100 records a third call
            // returns none.
            int pageNum = 0;
            while (_canceller?.IsCancellationRequested != true)
            {
                var pageOfRecords = await rt.ListAsync(++pageNum, ApiPageSize).ConfigureAwait(false);
                foreach (var record in pageOfRecords)
                {
                    _operations.Add(new CursorOperation(CursorOperationType.Added, record));
                }
                if (pageOfRecords.Length < ApiPageSize) break;
            }
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Each call adds another registration, so cancelling any caller's token stops further
            // page requests; cancellation is checked only between pages.
            cancel.Register(() => _canceller?.Cancel());
            if (_operations.IsCompleted)
            {
                if (_error != null)
                {
                    return Task.FromException<CursorOperation[]>(_error);
                }
                return Task.FromResult(Array.Empty<CursorOperation>());
            }
            var results = new List<CursorOperation>();
            while (results.Count < (_parameters.MaxPageSize < 0 ? 1 : _parameters.MaxPageSize)) // MaxPageSize - just provide a hint as to how many to return. -1: no limit. 0: as many as you have ready.
            {
                try
                {
                    if (cancel.IsCancellationRequested) break;
                    // Take waits until an item arrives; it throws OperationCanceledException on
                    // cancel and InvalidOperationException when the queue completes empty, and
                    // both end the page early.
                    results.Add(_operations.Take(cancel));
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    break;
                }
            }
            // The queue can complete while Take waits; a failed fetch must not end as an empty page.
            if (results.Count == 0 && _error != null)
            {
                return Task.FromException<CursorOperation[]>(_error);
            }
            return Task.FromResult(results.ToArray());
        }

        public void Dispose()
        {
            // Fields are set to null, so the null-conditional checks elsewhere skip a disposed
            // cursor.
            _operations?.Dispose();
            _operations = null;
            _canceller?.Dispose();
            _canceller = null;
        }
    }
}
