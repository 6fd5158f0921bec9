/*
 * Streams every GoldMine contact to the host as Added operations through a producer and consumer
 * pair. On construction a background task queries all contacts ordered by account number, reads
 * them in batches of 100 and queues each one in a blocking collection. MoveNext takes up to one
 * page from that queue and blocks while it is empty. When the reader ends, the queue is completed,
 * so later calls return an empty page to signal the end, or the stored error if reading failed.
 * Cancelling a MoveNext token or disposing stops the background reader.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Goldmine.Api;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Goldmine
{
    /// <summary>
    /// Purpose of this cursor is to move forward over all contacts.
    /// </summary>
    internal class GoldmineCursor : ICursor
    {
        private readonly CursorParameters _parameters;

        /// <summary>
        /// Shared queue between the background reader, which adds items, and MoveNext, which takes
        /// them.
        /// </summary>
        private BlockingCollection<CursorOperation> _operations;
        
        private CancellationTokenSource _canceller;

        /// <summary>
        /// Written by the background task and read by MoveNext once the queue has drained.
        /// </summary>
        private Exception _cacheError;

        private readonly GoldmineAddin _addin;

        public GoldmineCursor(GoldmineAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            
            // ReSharper disable once PossiblyImpureMethodCallOnReadonlyVariable
            _canceller = new CancellationTokenSource();
            
            // Reading starts right away, so contacts may already be queued before the first
            // MoveNext.
            StartCacheTasks();
        }

        private void StartCacheTasks()
        {
            Task.Run(() =>
            {
                try
                {
                    CacheContactsAsync();
                }
                catch (AggregateException ae)
                {
                    _cacheError = ae;
                    foreach (var e in ae.Flatten().InnerExceptions)
                    {
                        Logger.Exception(e);
                    }
                }
                catch (Exception ex)
                {
                    _cacheError = ex;
                    Logger.Exception(ex);
                }
                finally
                {
                    // Completing the collection in every case lets MoveNext end once the queue is
                    // drained, even after an error, which it then reports.
                    _operations.CompleteAdding();
                }
            });
        }

        private void CacheContactsAsync()
        {
            // The ORDER BY gives a stable order across the batches fetched below.
            var ds = _addin.ApiClient.Query(Constants.SelectContact1 + " ORDER BY ACCOUNTNO");
            try
            {
                // After Dispose the canceller is null, and the ?? true makes that count as
                // cancelled, so the reader stops.
                while (!(_canceller?.IsCancellationRequested ?? true))
                {
                    // Rows arrive in batches of up to 100, and each batch is queued before the
                    // next is requested.
                    var rs = _addin.ApiClient.Fetch(ds, 100);

                    foreach (var row in rs.Contacts)
                    {
                        if (_canceller?.IsCancellationRequested ?? true)
                            break;

                        var abr = _addin.Contact1RecordType.AbrFromContact(row);
                        _operations.Add(new CursorOperation(CursorOperationType.Added, abr));
                    }

                    // The loop ends only at end of file or on cancellation.
                    if (rs.EndOfFile)
                        return;
                }
            }
            finally
            {
                // The query handle is closed on every exit, including errors and cancellation.
                _addin.ApiClient.Close(ds);
            }
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Cancelling this token also stops the background reader, not just this wait.
            cancel.Register(() => _canceller?.Cancel());
            
            // Once the reader has finished and every item has been taken, each call returns the
            // stored error or an empty page.
            if (_operations.IsCompleted)
                return _cacheError != null
                    ? Task.FromException<CursorOperation[]>(_cacheError)
                    : Task.FromResult(Array.Empty<CursorOperation>());
            
            var ops = new List<CursorOperation>();

            // A negative MaxPageSize means pages of one item, and zero returns an empty page at
            // once. With a page size of 50 and 120 contacts, calls return 50, 50 and then 20. On
            // the third call, Take throws InvalidOperationException when the completed queue runs
            // empty, which ends that page early.
            while (ops.Count < (_parameters.MaxPageSize < 0 ? 1 : _parameters.MaxPageSize))
            {
                try
                {
                    if(cancel.IsCancellationRequested)
                        break;
                    
                    // ReSharper disable once PossiblyImpureMethodCallOnReadonlyVariable
                    ops.Add(_operations.Take(cancel));
                }
                catch (Exception e) when(e is OperationCanceledException || e is InvalidOperationException)
                {
                    // due to dispose or cancel, we stop taking and return what we have now.
                    break;
                }
            }

            // A failure that ended the queue while this call waited is reported here.
            if (ops.Count == 0 && _cacheError != null)
                return Task.FromException<CursorOperation[]>(_cacheError);

            // A page may hold fewer items than requested when cancellation or the end of the queue
            // stops the loop.
            return Task.FromResult(ops.ToArray());
        }
        
        public void Dispose()
        {
            // The references are cleared so the reader loop sees a null canceller and stops.
            _operations?.Dispose();
            _operations = null;
            _canceller?.Dispose();
            _canceller = null;
        }
    }
}
