/*
 * Streams every record of the add-in's record types to a reader, page by page. The constructor
 * starts a background task that pages through Gripp for all types at once. That task turns each
 * row into an address book record, queues it as an Added operation, and saves the add-in settings
 * once caching ends. MoveNext drains the queue into pages and blocks while records are still
 * arriving. Once the queue is completed and empty, it returns an empty page, or the stored error
 * if loading failed. Cancelling a MoveNext token also stops the background load, and Dispose
 * releases the queue and canceller and sets both to null.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Gripp
{
    internal class GrippCursor : ICursor
    {
        private readonly CursorParameters _parameters;
        /// <summary>
        /// Filled by the background task and drained by MoveNext. Completion of the queue marks the
        /// end of the data.
        /// </summary>
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        /// <summary>
        /// Set by the background task when loading fails, and handed to the reader by MoveNext once
        /// no operations are left.
        /// </summary>
        private Exception _error;

        private readonly GrippAddin _addin;

        public GrippCursor(GrippAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();
            StartCacheTasks();
        }

        private void StartCacheTasks()
        {
            Task.Run(async () =>
            {
                try
                {
                    await CacheRecordsAsync().ConfigureAwait(false);

                    await _addin.Settings.Save().ConfigureAwait(false);
                }
                catch (AggregateException aex)
                {
                    _error = aex;
                    foreach (var ex in aex.Flatten().InnerExceptions)
                        Logger.Exception(ex);
                }
                catch (Exception ex)
                {
                    _error = ex;
                    Logger.Exception(ex);
                }
                finally
                {
                    // Completing the queue on every path, including failure, ends MoveNext's
                    // blocking Take, so a reader never waits forever; a kept error is then thrown.
                    _operations.CompleteAdding();
                }
            });
        }

        private async Task CacheRecordsAsync()
        {
            var recordTypes = _addin.RecordTypes.Select(rt => rt as GrippRecordType).ToArray();

            // Each request is keyed by its index into recordTypes, which is also its request id,
            // so every response maps back to its record type.
            var requests = new Dictionary<int, Api.GetRequest>(recordTypes.Length);

            for (var i = 0; i < recordTypes.Length; i++)
            {
                // Unless inactive records are included, each request filters on the type's active
                // flag. Each first page starts at 0 and is ordered by id.
                requests[i] = new Api.GetRequest(i, recordTypes[i].Id, _addin.Settings.IncludeInactive ? new Api.Filter[0]
                    : new[] { new Api.Filter($"{recordTypes[i].Id}.active", "equals", true) },
                    new Api.Options(0, GrippSettings.MaxCachePageSize, $"{recordTypes[i].Id}.id"));
            }

            // Each round sends all still-open requests together, and a type drops out once its
            // last page has arrived.
            while ((requests.Count > 0) && (_canceller?.IsCancellationRequested != true))
            {
                var responses = await _addin.Client.PostRequestsAsync<Api.ListResult>(requests.Values.ToArray()).ConfigureAwait(false);

                foreach (var response in responses)
                {
                    var recordType = recordTypes[response.Id];

                    // A null canceller means the cursor was disposed, so loading stops as if it
                    // had been cancelled.
                    if ((_canceller?.IsCancellationRequested ?? true)) return;

                    foreach (var row in response.Result.Rows)
                    {
                        if ((_canceller?.IsCancellationRequested ?? true)) return;

                        var abr = recordType.GetAddressBookRecordFromJson(row);

                        _operations.Add(new CursorOperation(IXRIRIX.Common.CursorOperationType.Added, abr));
                    }

                    // While more items remain, the request stays in the set with its start moved
                    // to NextStart for the next round.
                    if (!response.Result.MoreItemsInCollection)
                    {
                        Logger.Debug($"Finished caching {recordType.Id} records.");
                        requests.Remove(response.Id);
                    }
                    else
                        requests[response.Id].Options = new Api.Options(response.Result.NextStart, GrippSettings.MaxCachePageSize, $"{recordType.Id}.id");
                }
            }
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // This links the caller's token to the background load, so cancelling a read also
            // stops the caching.
            cancel.Register(() => _canceller?.Cancel());

            if (_operations.IsCompleted) return _error != null ? Task.FromException<CursorOperation[]>(_error) : Task.FromResult(new CursorOperation[0]);

            var results = new List<CursorOperation>();

            // A negative MaxPageSize gives pages of up to 250. A MaxPageSize of 0 gives an empty
            // page without taking anything.
            while (results.Count < ((_parameters.MaxPageSize < 0) ? 250 : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested) break;
                    // Take blocks until an operation arrives. Once the queue is completed and
                    // empty it throws InvalidOperationException, which ends the page early.
                    results.Add(_operations.Take(cancel));
                }
                catch (OperationCanceledException) { break; }
                catch (InvalidOperationException) { break; }
            }

            // The queue can complete while Take waits; a failed load must not end as an empty page.
            if (results.Count == 0 && _error != null) return Task.FromException<CursorOperation[]>(_error);
            return Task.FromResult(results.ToArray());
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
