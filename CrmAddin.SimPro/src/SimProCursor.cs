/*
 * Streams each record of each record type in the add-in as an Added cursor operation. The
 * constructor starts one paging fetch per record type at once; each pushes its records into a
 * shared blocking queue, and a background task waits for all of them, saves the settings, keeps
 * any error and then closes the queue. MoveNext drains the queue in batches, blocking until items
 * arrive or the queue is closed, and reports a stored error only when nothing is left to return.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.SimPro.Api;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.SimPro
{
    internal class SimProCursor : ICursor
    {
        private readonly CursorParameters _parameters;
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        private Exception _cacheError;
        private readonly SimProAddin _addin;
        /// <summary>
        /// Requested page size; a page shorter than this is taken as the last one.
        /// </summary>
        private int apiPageSize = 250;

        public SimProCursor(SimProAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();

            StartCacheTasks();
        }

        private void StartCacheTasks()
        {
            // Checked before any fetch starts, so a missing company id fails the constructor
            // itself.
            if (string.IsNullOrEmpty(_addin.Settings.CompanyId))
                throw new Exception("Company Id is not configured");

            // Select is lazy, but the List constructor enumerates it, so every
            // CacheRecordTypeAsync call starts here, before the background task below exists.
            List<Task> tasks = new List<Task>(_addin.RecordTypes.Select(rt => CacheRecordTypeAsync(rt as SimProRecordType))); //iterate through all the record types and get all of the records associated (concurrently)

            Task.Run(async () =>
            {
                try
                {
                    await Task.WhenAll(tasks).ConfigureAwait(false);
                    // Reached only when every fetch finished without throwing.
                    await _addin.Settings.Save().ConfigureAwait(false);
                }
                catch (AggregateException e)
                {
                    _cacheError = e;
                    foreach (var ex in e.Flatten().InnerExceptions)
                    {
                        Logger.Exception(ex);
                    }
                }
                catch (Exception e)
                {
                    _cacheError = e;
                    Logger.Exception(e);
                }
                finally
                {
                    // Closing the queue in finally wakes any Take waiting in MoveNext; without it
                    // a consumer would block forever after a failure.
                    _operations.CompleteAdding();
                }
            });
        }

        private async Task CacheRecordTypeAsync(SimProRecordType rt)
        {
            int page = 1;
            DateTime start = DateTime.Now;
            while (_canceller?.IsCancellationRequested != true)
            {
                try
                {
                    //get a page of records for present record type
                    var parts = await rt.ListAsync(page, apiPageSize).ConfigureAwait(false);
                    // The page number moves on only after a successful fetch.
                    page++;

                    foreach (var p in parts)
                    {
                        _operations.Add(new CursorOperation(CursorOperationType.Added, p));
                    }

                    // With 600 records the pages hold 250, 250 and 100, and the third ends the
                    // loop; with exactly 500 a fourth, empty page is needed to stop.
                    if (parts.Length < apiPageSize) break;
                }
                catch (HttpResponseException e)
                {
                    // An unauthorized response is rethrown so that this type stops; other HTTP
                    // errors are logged and also stop this type.
                    if (e.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        throw;

                    Logger.Exception(e);
                    throw;
                }
            }
            // Logged only on a normal end, by short page or cancellation; an exception skips it.
            Logger.Trace($"Cache {rt.Id} started at {start}, finished at {DateTime.Now}.");

        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Each call registers another callback, so any cancelled caller token also stops the
            // background fetch loops.
            cancel.Register(() =>
            {
                _canceller?.Cancel();
            });

            if (_operations.IsCompleted)
                return _cacheError != null
                    ? Task.FromException<CursorOperation[]>(_cacheError)
                    : Task.FromResult(Array.Empty<CursorOperation>());

            List<CursorOperation> ops = new List<CursorOperation>();
            // A negative MaxPageSize means one item per batch; zero returns an empty batch without
            // taking anything.
            while (ops.Count < (_parameters.MaxPageSize < 0 ? 1 : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                        break;

                    // Take blocks until an item arrives, throws OperationCanceledException on
                    // cancellation, or InvalidOperationException once the queue is completed and
                    // empty; either exception ends the batch.
                    ops.Add(_operations.Take(cancel));
                }
                catch (Exception e) when (e is OperationCanceledException || e is InvalidOperationException)
                {
                    break;
                }
            }


            // Items taken before a failure are delivered first; the stored error surfaces only on
            // an empty batch.
            if (ops.Count == 0 && _cacheError != null)
                return Task.FromException<CursorOperation[]>(_cacheError);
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
