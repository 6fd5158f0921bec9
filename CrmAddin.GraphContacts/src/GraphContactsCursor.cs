/*
 * Streams contact changes from Graph delta queries into a blocking queue that MoveNext drains one
 * page at a time. The constructor can clear the stored delta links and queue a Reset, then starts
 * one producer task per record type; each producer follows next links, turns items into Changed or
 * Deleted operations (loading photos for changes) and stores the final delta link. When all
 * producers end, the settings are saved and the queue is completed, so later MoveNext calls return
 * either empty pages or the stored error. Cancelling the token passed to MoveNext also stops the
 * producers.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.GraphContacts
{
    internal class GraphContactsCursor : ICursor
    {
        private readonly CursorParameters _parameters;
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        private readonly GraphContactsAddin _addin;
        /// <summary>
        /// Written by the background task and read by MoveNext once the queue is drained.
        /// </summary>
        private Exception _error;

        public GraphContactsCursor(GraphContactsAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;

            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();

            // Clearing the saved delta links makes every record type start a new delta through
            // BeginContactDeltaAsync, and Reset is queued ahead of all changes.
            if (_parameters.StartFromTheBeginning)
            {
                _addin.Settings.DeltaCursors.Clear();
                _operations.Add(new CursorOperation(CursorOperationType.Reset, null));
            }
            StartCacheTasks();
        }

        private void StartCacheTasks()
        {
            // Each CacheFolderAsync call runs on the constructor's thread until its first await.
            var tasks = new List<Task>(_addin.RecordTypes.Select(rt => CacheFolderAsync((CrmRecordType)rt)));

            _ = Task.Run(async () =>
            {
                try
                {
                    await Task.WhenAll(tasks).ConfigureAwait(false);
                    await _addin.Settings.Save().ConfigureAwait(false);
                }
                catch (AggregateException aggr)
                {
                    _error = aggr;
                    foreach (var ex in aggr.Flatten().InnerExceptions)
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
                    // Completing the queue in all cases lets MoveNext end instead of blocking
                    // forever on Take; a kept error is then thrown instead of an empty page.
                    _operations.CompleteAdding();
                }
            });
        }

        /// <summary>
        /// Continues from the saved delta link for this record type when one exists, otherwise
        /// opens a new delta query.
        /// </summary>
        private async Task CacheFolderAsync(CrmRecordType recordType)
        {
            var page = _addin.Settings.DeltaCursors.TryGetValue(recordType.Id, out var signature)
                ? await _addin.Client.GetNextAsync(signature).ConfigureAwait(false)
                : await _addin.Client.BeginContactDeltaAsync(recordType.Id).ConfigureAwait(false);

            // After Dispose the canceller is null, so "?? false" skips the loop, and the inner "??
            // true" stops the page loop.
            while (!_canceller?.IsCancellationRequested ?? false)
            {
                foreach (var item in page.Value)
                {
                    if (_canceller?.IsCancellationRequested ?? true)
                        break;

                    // Items marked "@removed" carry only an id, so a Deleted operation holds a
                    // record built from that id alone.
                    if (item.ContainsKey("@removed"))
                    {
                        _operations.Add(new CursorOperation(CursorOperationType.Deleted,
                            new AddressBookRecord(recordType, recordType.GetAbrIdFromJson(item))));
                    }
                    else
                    {
                        var record = recordType.GetAddressBookRecordFromJson(item);
                        await _addin.GetPhotoAsync(record).ConfigureAwait(false);
                        _operations.Add(new CursorOperation(CursorOperationType.Changed, record));
                    }
                }
                // The delta link is stored only after the last page, and it is saved only when
                // every producer succeeds; a cancelled or failed run starts again from the earlier
                // link.
                if (!string.IsNullOrEmpty(page.NextLink))
                {
                    page = await _addin.Client.GetNextAsync(page.NextLink).ConfigureAwait(false);
                    continue;
                }
                _addin.Settings.DeltaCursors[recordType.Id] = page.DeltaLink;
                break;
            }
        }

        /// <summary>
        /// The page size is MaxPageSize, or 20 when it is negative (-1 gives up to 20 operations);
        /// a MaxPageSize of 0 always returns an empty page.
        /// </summary>
        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // A registration is added on each call, so cancelling this token cancels every
            // producer.
            cancel.Register(() => _canceller?.Cancel());
            if (_operations.IsCompleted)
                return _error != null ? Task.FromException<CursorOperation[]>(_error) : Task.FromResult(Array.Empty<CursorOperation>());

            var ops = new List<CursorOperation>();
            while (ops.Count < (_parameters.MaxPageSize < 0 ? GraphContactsSettings.DefaultCursorOpsPerPage : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                        break;
                    // Take blocks until an operation arrives; once the queue is completed and
                    // empty it throws InvalidOperationException, which ends the page.
                    ops.Add(_operations.Take(cancel));
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    break;
                }
            }
            // The queue can complete while Take waits; a failed fetch must not end as an empty page.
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
