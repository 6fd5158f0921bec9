using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SugarCrm {
    /// <summary>
    /// Each enabled module loads on its own task into one shared queue, so records from different
    /// modules arrive interleaved, not grouped by module.
    /// </summary>
    class SugarCrmCursor : ICursor {
        private readonly CursorParameters _parameters;
        private BlockingCollection<CursorOperation> _operations; // FIFO operations ready
        private CancellationTokenSource _canceller;
        private readonly SugarCrmAddin _addin;
        private Exception _error;
        private Task _loading;

        public SugarCrmCursor(SugarCrmAddin addin, CursorParameters parameters) {
            this._parameters = parameters;

            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();
            _addin = addin;

            StartCacheTasks();
        }

        private void StartCacheTasks() {
            List<Task> tasks = new List<Task>();
            foreach (var module in _addin.Settings.Modules.Where(m => m.Enabled)) {
                tasks.Add(Task.Run(async () => {
                    var records = await _addin.GetRecordsAsync(module, _canceller.Token).ConfigureAwait(false);
                    foreach (var record in records) {
                        _operations.Add(new CursorOperation(CursorOperationType.Added, record));
                    }
                }));
            }

            // Completing the queue once every load task ends is what lets MoveNext see IsCompleted
            // and return an empty page, or the error of a failed load; a load cancelled by a page's
            // token is not one, but one that ended cancelled by itself (a request timeout) is.
            _loading = Task.WhenAll(tasks).ContinueWith(t => {
                if (t.IsFaulted)
                    _error = t.Exception.InnerException;
                else if (t.IsCanceled && !_canceller.IsCancellationRequested)
                    _error = new TaskCanceledException(t);
                _operations.CompleteAdding();
            }, TaskScheduler.Current);
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel) {
            // Cancelling a page also cancels the module loads, so later pages only drain records
            // already queued.
            cancel.Register(() => {
                _canceller?.Cancel();
            });

            if (_operations.IsCompleted)
                return _error != null ? Task.FromException<CursorOperation[]>(_error) : Task.FromResult(new CursorOperation[0]);

            // Return next PageSize operations from the cursor
            List<CursorOperation> list = new List<CursorOperation>();
            // A negative MaxPageSize still yields pages of one record.
            while (list.Count < (_parameters.MaxPageSize < 0 ? 1 : _parameters.MaxPageSize)) {
                try {
                    if (cancel.IsCancellationRequested)
                        break;

                    // Take blocks until a record arrives, so a page may wait on slow loads before
                    // it fills.
                    list.Add(_operations.Take(cancel));
                } catch (OperationCanceledException) {
                    break;
                } catch (InvalidOperationException) {
                    // Take throws this once the queue is completed and empty, which ends a short
                    // final page.
                    break;
                }
            }

            if (list.Count == 0 && _error != null)
                return Task.FromException<CursorOperation[]>(_error);
            return Task.FromResult(list.ToArray());
        }

        public void Dispose() {
            // The loads are cancelled and their completion awaited first, so neither touches the
            // queue or the canceller after they are disposed.
            _canceller?.Cancel();
            _loading?.Wait();
            _operations?.Dispose();
            _operations = null;
            _canceller?.Dispose();
            _canceller = null;
        }
    }
}
