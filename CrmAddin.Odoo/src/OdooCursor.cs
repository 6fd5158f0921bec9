/*
 * Streams every record of each enabled model to the caller as Changed cursor operations through a
 * producer/consumer queue. The constructor starts one paging fetch per model, each adding
 * operations to _operations. A background task waits for all of them, saves the add-in settings
 * and then marks the queue complete. MoveNext takes up to MaxPageSize operations per call and
 * reports a stored error once no operations are left to return; an empty array after completion
 * signals the end.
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

namespace CrmAddin.Odoo
{
    internal class OdooCursor : ICursor
    {
        private readonly CursorParameters _parameters;
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        private readonly OdooAddin _addin;
        private Exception _error;

        public OdooCursor(OdooAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();

            // Start fetch tasks
            var pageSize = parameters.MaxPageSize;
            // -1 means the caller set no page limit; fetching then uses pages of 1000.
            if (pageSize == -1) pageSize = 1000;
            StartCacheTasks(pageSize);
        }

        private void StartCacheTasks(int pageSize)
        {
            var tasks = new List<Task>(_addin.EnabledModels.Select(et => CacheRecordsAsync(et, pageSize)));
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
                    foreach (Exception ex in ae.Flatten().InnerExceptions)
                        Logger.Exception(ex);
                }
                catch (Exception ex)
                {
                    _error = ex;
                    Logger.Exception(ex);
                }
                finally
                {
                    // Completing the queue in finally lets a blocked Take in MoveNext end with
                    // InvalidOperationException, even after a failure.
                    _operations.CompleteAdding();
                }
            });
        }

        private async Task CacheRecordsAsync(Model.OdooModel et, int pageSize)
        {
            // Errors are caught per model, so the other models keep fetching.
            try
            {
                int start = 0;
                while (_canceller?.IsCancellationRequested != true)
                {
                    var entities = (await et.ListAsync(_addin, DateTime.MinValue, start, pageSize, _canceller?.Token ?? CancellationToken.None).ConfigureAwait(false)).ToArray();
                    for (int i = 0; i < entities.Length; i++)
                        _operations.Add(new CursorOperation(CursorOperationType.Changed, et.CreateAbrFromEntity(_addin, entities[i])));

                    start += entities.Length;
                    // A short page ends the loop: with pageSize 1000 and 2500 records, pages of
                    // 1000, 1000 and 500 are fetched; with exactly 2000 records, a third, empty
                    // page is needed.
                    if (entities.Length < pageSize)
                        break;
                }
            }
            catch (Exception ex)
            {
                // A failed page is kept for MoveNext to report; a cancelled fetch is not.
                if (_canceller?.IsCancellationRequested != true) _error = ex;
                Logger.Exception(ex, $"CacheRecords:{et.ApiResource}");
            }
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Cancelling the token of any MoveNext call also stops all remaining fetches.
            cancel.Register(() => { _canceller?.Cancel(); });
            if (_operations.IsCompleted)
                return _error != null ? Task.FromException<CursorOperation[]>(_error) : Task.FromResult(Array.Empty<CursorOperation>());

            var ops = new List<CursorOperation>();
            // A negative MaxPageSize makes each call return one operation.
            while (ops.Count < (_parameters.MaxPageSize < 0 ? 1 : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                        break;
                    ops.Add(_operations.Take(cancel));
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    break;
                }
            }
            // Operations already queued are delivered first; the error is returned only on a call
            // that gathers none.
            if (ops.Count == 0 && _error != null)
                return Task.FromException<CursorOperation[]>(_error);
            return Task.FromResult(ops.ToArray());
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
