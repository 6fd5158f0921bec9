/*
 * Delivers LDAP search results to a caller as batches of cursor operations. The constructor starts
 * a background task that pages through the search 50 entries at a time, following server cookies,
 * and queues an Added operation for each entry. When the task finishes it saves the add-in
 * settings, records any exception in _error and completes the queue. MoveNext takes up to a batch
 * of queued operations, and Dispose cancels the loader and releases the queue.
 */
using Novell.Directory.Ldap;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using System.Runtime.CompilerServices;

namespace CrmAddin.Ldap
{
    class LdapCursor : ICursor, IDisposable
    {
        /// <summary>
        /// Used both as the server page size and as the batch size when MaxPageSize is negative.
        /// </summary>
        private const int PageSize = 50;
        private readonly CursorParameters _parameters;
        /// <summary>
        /// Dispose sets this field and _canceller to null. The loader reads _canceller through
        /// null-conditional checks, so disposing it during a load ends the load.
        /// </summary>
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        private readonly LdapAddin _addin;
        /// <summary>
        /// Written by the background task and read by MoveNext once the queue has completed.
        /// </summary>
        private Exception _error;

        public LdapCursor(LdapAddin addin, CursorParameters parameters) {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();
            StartCacheTasks();
        }

        private void StartCacheTasks() {
            // The local copy lets finally complete the original collection even after Dispose has
            // set the field to null. If Dispose already released the collection, the
            // ObjectDisposedException is ignored.
            var operations = _operations;
            Task.Run(async() => {
                try {
                    await CacheEntriesAsync().ConfigureAwait(false);
                    // Settings are saved only after every page has been read without an exception.
                    await _addin.Settings.Save().ConfigureAwait(false);
                }
                catch(AggregateException ae) {
                    _error = ae;
                    foreach(Exception ex in ae.Flatten().InnerExceptions) {
                        Logger.Exception(ex);
                    }
                }
                catch(Exception ex) {
                    _error = ex;
                    Logger.Exception(ex);
                }
                finally {
                    try {
                        operations.CompleteAdding();
                    }
                    catch(ObjectDisposedException) {
                    }
                }
            });
        }

        private async Task CacheEntriesAsync() {
            string filter = _addin.BuildFilter(null);
            byte[] cookie = null;
            // A null canceller, after Dispose, gives null, which is not equal to false, so the
            // loop stops as it would on cancellation.
            while(_canceller?.IsCancellationRequested == false) {
                var (results, nextCookie) = await _addin.Ldap.DoPagedSearchAsync(_addin.Settings.SearchBase, _addin.Settings.SearchScope, filter
                    , PageSize
                    , true
                    , cookie
                );
                foreach(var entry in results) {
                    if(_canceller?.IsCancellationRequested ?? true) {
                        return;
                    }
                    _operations.Add(new CursorOperation(CursorOperationType.Added, _addin.GetAbr(entry)));
                }

                // A null or empty cookie marks the last page. Otherwise the next request continues
                // from that cookie.
                if(nextCookie == null || nextCookie.Length == 0) {
                    return;
                }
                cookie = nextCookie;
            }
        }
        /// <summary>
        /// Blocks the calling thread until a full batch is ready, loading ends or cancel fires. A
        /// batch can therefore be short, or empty once the queue is drained; a failed load then
        /// throws its error instead.
        /// </summary>
        public Task<CursorOperation[]> MoveNext(CancellationToken cancel) {
            // Each call links the caller's token to the loader's canceller, so cancelling the
            // token passed to any MoveNext stops all further loading.
            cancel.Register(() => _canceller?.Cancel());
            // IsCompleted becomes true only once adding has ended and every queued item has been
            // taken.
            if(_operations.IsCompleted) {
                if(_error != null) {
                    return Task.FromException<CursorOperation[]>(_error);
                }
                return Task.FromResult(Array.Empty<CursorOperation>());
            }

            var ops = new List<CursorOperation>();
            // A negative MaxPageSize falls back to 50. For example, -1 gives batches of at most
            // 50.
            while(ops.Count < (_parameters.MaxPageSize < 0 ? PageSize : _parameters.MaxPageSize)) {
                try {
                    if(cancel.IsCancellationRequested) break;
                    // Take throws InvalidOperationException once the queue is completed and empty,
                    // and OperationCanceledException on cancellation. Either way the batch ends
                    // with the items collected so far.
                    ops.Add(_operations.Take(cancel));
                }
                catch(Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)  {
                    break;
                }
            }
            // The queue can complete while Take waits; a failed load must not end as an empty batch.
            if(ops.Count == 0 && _error != null) {
                return Task.FromException<CursorOperation[]>(_error);
            }
            return Task.FromResult(ops.ToArray());
        }

        public void Dispose() {
            // Cancelling before the queue is released lets the loader's per-entry check stop it
            // before it adds more.
            _canceller?.Cancel();
            _operations?.Dispose();   
            _operations = null;
            _canceller?.Dispose();
            _canceller = null;
        }
    }
}
