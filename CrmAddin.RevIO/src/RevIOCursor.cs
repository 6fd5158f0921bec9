/*
 * Streams every record of the add-in's record types to a caller as Added operations. Construction
 * starts one loader per record type; each loader pages through ListAsync and pushes records into a
 * shared BlockingCollection. When all loaders finish, the settings are saved and adding is
 * completed, even after a failure. MoveNext drains up to MaxPageSize operations, blocking until
 * items arrive, and reports a load error once the queue has nothing left. Dispose releases the
 * queue and the token source.
 */
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Threading;
using IXRIRIX.Common.Core;
using CrmAddin.RevIO.Api;

namespace CrmAddin.RevIO
{
    internal class RevIOCursor : ICursor
    {
        private readonly CursorParameters _parameters;
        private readonly RevIOAddin _addin;
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        private Exception _error;

        public RevIOCursor(RevIOAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;

            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();

            StartCacheTasks();
        }

        private void StartCacheTasks()
        {
            // Each record type is cast to ContactRecordType, and each loader starts running as
            // soon as it is created here.
            List<Task> tasks = new List<Task>(_addin.RecordTypes.Select(
                rt =>
                    CacheRecordTypeAsync(rt as ContactRecordType)));

            // Not awaited; failures are kept in _error for MoveNext instead of being thrown to the
            // constructor.
            Task.Run(async () =>
            {
                try
                {
                    await Task.WhenAll(tasks).ConfigureAwait(false);
                    await _addin.Settings.Save().ConfigureAwait(false);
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
                    // mark the bc as complete so we can stop blocking
                    _operations.CompleteAdding();
                }
            });
        }

        private async Task CacheRecordTypeAsync(ContactRecordType rt)
        {
            var pageNum = 0;
            // Cancellation is only checked between pages, and it comes from the token given to
            // MoveNext.
            while (_canceller?.IsCancellationRequested != true)
            {
                // Pages are numbered from 1 and hold 50 records; e.g. 120 records give pages of
                // 50, 50 and 20, and the short third page ends the loop, while exactly 100 records
                // need an empty fourth page.
                var page = await rt.ListAsync(++pageNum, 50).ConfigureAwait(false);
                foreach (var record in page)
                {
                    _operations.Add(new CursorOperation(CursorOperationType.Added, record));
                }
                if (page.Length < 50)
                {
                    break;
                }
            }
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // The registration cancels the loaders themselves, so cancelling one MoveNext call
            // stops loading for the rest of the cursor.
            cancel.Register(() =>
            {
                _canceller?.Cancel();
            });

            if (_operations.IsCompleted)
            {
                // An empty result means the cursor is exhausted: adding has completed and the
                // queue is drained. A failed load reports its error instead.
                return _error != null ? Task.FromException<CursorOperation[]>(_error) : Task.FromResult(Array.Empty<CursorOperation>());
            }

            List<CursorOperation> records = new List<CursorOperation>();
            // A negative MaxPageSize is treated as 1. Take blocks until an item arrives or adding
            // completes, so a call can wait for the next page from the service.
            while (records.Count < (_parameters.MaxPageSize < 0 ? 1 : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested) break;

                    records.Add(_operations.Take(cancel));
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    // this is how BlockingCollection communicates an empty list
                    break;
                }
            }
            // The error is only reported when nothing was collected, so operations already queued
            // are delivered before the failure.
            if (records.Count == 0 && _error != null)
                return Task.FromException<CursorOperation[]>(_error);
            return Task.FromResult(records.ToArray());
        }

        public void Dispose()
        {
            // Fields are set to null after disposal, and the null-conditional checks then see no
            // canceller.
            _operations?.Dispose();
            _operations = null;

            _canceller?.Dispose();
            _canceller = null;
        }
    }
}
