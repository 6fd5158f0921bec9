/*
 * Streams every enabled record as an Added operation through a blocking queue. The constructor
 * starts a background fetch. That fetch first caches all properties, then pages through every
 * record type at once, pushes the records into the queue, saves settings and finally marks the
 * queue complete. MoveNext drains the queue in batches and reports a fetch error once no more
 * items are left.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json.Linq;
using CrmAddin.SmeProfessional.Api;
using IXRIRIX.Common.Logging;

namespace CrmAddin.SmeProfessional
{
    class SmeProfessionalCursor : ICursor, IDisposable
    {
        private readonly CursorParameters _parameters;
        private BlockingCollection<CursorOperation>? _operations;
        private CancellationTokenSource? _canceller;
        private Exception? _error;

        private readonly SmeProfessionalAddin _addin;
        private Dictionary<string, JObject> propertyList = new();

        public SmeProfessionalCursor(SmeProfessionalAddin addin, CursorParameters parameters)
        {
            _addin      = addin;
            _parameters = parameters;

            _operations = new BlockingCollection<CursorOperation>();
            _canceller  = new CancellationTokenSource();
            StartCacheTasks();
        }

        /// <summary>
        /// Records are fetched even when property caching failed, in which case they are listed
        /// against whatever properties were cached.
        /// </summary>
        private async void StartCacheTasks()
        {
            try
            {
                await Task.WhenAll(new List<Task>
                {
                    CachePropertiesAsync()
                }
                ).ConfigureAwait(false);
            } catch (Exception ex) { Logger.Exception(ex); }

            // Building the list calls CacheRecordTypeAsync for every type immediately, so all
            // types page in parallel.
            var tasks = new List<Task>(_addin.RecordTypes.Select(rt => CacheRecordTypeAsync(rt as SmeRecordType)));

            Task.Run(async () =>
            {
                try
                {
                    await Task.WhenAll(tasks).ConfigureAwait(false);
                    await _addin.Settings.Save().ConfigureAwait(false);
                }
                catch (AggregateException ex)
                {
                    _error = ex;
                    foreach (var e in ex.Flatten().InnerExceptions) Logger.Exception(e);
                }
                catch(Exception ex)
                {
                    _error = ex;
                    Logger.Exception(ex);
                }
                finally
                {
                    // CompleteAdding runs in finally, so MoveNext stops blocking and can report
                    // the end or the error whatever happened above.
                    _operations.CompleteAdding();
                }
            });
        }

        private async Task CachePropertiesAsync()
        {
            propertyList.Clear();
            // Pages are numbered from 1 and hold 50 items, and a short page ends the loop. For
            // example, 120 properties take pages 1 to 3, and exactly 100 need an empty third page.
            var pageNum = 0;
            var req1 = "property";
            while (_canceller?.IsCancellationRequested != true)
            {
                var prop = await _addin.Client.GetList(req1, ++pageNum, 50).ConfigureAwait(false);
                var properties = (JArray)prop["value"]["properties"] ?? new JArray();
                foreach (var res in properties)
                {
                    // A repeated id makes Dictionary.Add throw ArgumentException, which ends the
                    // caching.
                    propertyList.Add((string)res["id"], (JObject)res);

                }
                if (properties.Count < 50) break;
            }
        }

        private async Task CacheRecordTypeAsync(SmeRecordType rt)
        {
            var pageNum = 0;

            while (_canceller?.IsCancellationRequested != true)
            {
                var recs = await rt.ListAsync(++pageNum, 50, propertyList).ConfigureAwait(false);
                
                foreach (var rec in recs)
                {
                    _operations.Add(new CursorOperation(CursorOperationType.Added, rec));
                }

                if (recs.Length < 50) break;
            }
        }

        #region ICursor

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Cancelling the caller's token also cancels the fetch loops, which check it before
            // each page.
            cancel.Register(() => _canceller?.Cancel());

            if (_operations.IsCompleted)
                return _error != null ? Task.FromException<CursorOperation[]>(_error) : Task.FromResult(Array.Empty<CursorOperation>());

            var result = new List<CursorOperation>();

            // A negative MaxPageSize means one operation per call.
            while (result.Count < (_parameters.MaxPageSize < 0 ? 1 : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                        break;

                    // Take blocks until an item arrives. It throws InvalidOperationException once
                    // the queue is completed and empty, and OperationCanceledException on
                    // cancellation, and both end the batch.
                    result.Add(_operations.Take(cancel));
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    break;
                }
            }

            // The error is reported only when nothing was gathered, so records already queued are
            // delivered before the failure.
            if (result.Count == 0 && _error != null)
                return Task.FromException<CursorOperation[]>(_error);
            return Task.FromResult(result.ToArray());
        }

        public void Dispose()
        {
            _operations?.Dispose();
            _operations = null;

            _canceller?.Dispose();
            _canceller = null;
        }
        #endregion
    }    
}
