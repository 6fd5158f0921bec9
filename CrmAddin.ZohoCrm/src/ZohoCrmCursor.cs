/*
 * Feeds a cursor with the records of every add-in module. The constructor starts one background
 * task per module, which lists the module's records, sets each record's picture and queues an
 * Added operation into a shared blocking collection. When all tasks end, any failure is kept and
 * the collection is closed to adding. MoveNext drains the queue in pages and reports the load
 * error once the queue is done.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using System.Linq;
using System.Threading;

namespace CrmAddin.ZohoCrm
{
    class ZohoCrmCursor: ICursor
    {
        private readonly CursorParameters _parameters;
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        /// <summary>
        /// The load tasks' aggregate exception, set just before CompleteAdding; it is null when
        /// every module loaded.
        /// </summary>
        private Exception _loadError;
        private readonly ZohoCrmAddin _addin;

        public ZohoCrmCursor(ZohoCrmAddin addin, CursorParameters parameters)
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
                tasks.Add (Task.Run (async () =>
                {
                    var recordTasks = (await _addin.Client.ListRecordsAsync(module).ConfigureAwait(false)).Select(async (rec) =>
                    {
                        await _addin.SetPicture(rec).ConfigureAwait(false);
                        _operations.Add(new CursorOperation(CursorOperationType.Added, rec));
                    });
                    await Task.WhenAll(recordTasks).ConfigureAwait(false);
                }));
            }

            // The continuation runs whether the tasks succeed or fail, since t.Exception is null
            // on success; CompleteAdding lets a blocked Take return once the queue is empty.
            Task.WhenAll(tasks).ContinueWith((t) => { _loadError = t.Exception; _operations.CompleteAdding();}, TaskScheduler.Default);
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            var registration = cancel.Register(()=> _canceller?.Cancel());
            if (_operations.IsCompleted)
            {
                registration.Dispose();
                if (_loadError != null)
                    return Task.FromException<CursorOperation[]>(_loadError);
                return Task.FromResult(new CursorOperation[0]);
            }

            var result = new List<CursorOperation>();

            // The page size is MaxPageSize, or 1 when that is negative; a size of 0 gives an empty
            // page at once.
            while(result.Count < (_parameters.MaxPageSize < 0 ? 1 : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested) break;
                    // Take blocks until an item arrives and throws InvalidOperationException once
                    // the collection is completed and empty, which ends the page with what it has.
                    result.Add(_operations.Take(cancel));
                }
                catch(OperationCanceledException) { break; }
                catch (InvalidOperationException) { break; }
            }

            registration.Dispose();
            // The error is raised only on an empty page, so records queued before the failure are
            // delivered first.
            if (result.Count == 0 && _loadError != null)
                return Task.FromException<CursorOperation[]>(_loadError);
            return Task.FromResult(result.ToArray());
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
