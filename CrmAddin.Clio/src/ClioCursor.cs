/*
 * Gives the host a paged stream of every contact as Added cursor operations. The constructor
 * starts a background task that walks all contact pages, builds an abr with photos for each
 * contact, and puts it into a blocking queue that MoveNext takes from. When the walk ends the
 * queue is marked complete, which tells MoveNext no more items will come. A listing error is kept
 * in _error and reported to the caller instead of an empty page.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Clio
{
    class ClioCursor : ICursor, IDisposable
    {
        private readonly CursorParameters _parameters;
        /// <summary>
        /// Filled by the background task and drained by MoveNext.
        /// </summary>
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        private readonly ClioAddin _addin;
        /// <summary>
        /// Listing failure recorded by DoCacheAsync and read by MoveNext.
        /// </summary>
        private Exception _error;

        public ClioCursor(ClioAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();
            StartCacheTasks();
        }

        private void StartCacheTasks()
        {
            _ = Task.Run(async () =>
            {
                try
                {
                    await DoCacheAsync().ConfigureAwait(false);
                }
                catch (AggregateException aggr)
                {
                    foreach (var e in aggr.Flatten().InnerExceptions)
                        Logger.Exception(e);
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex);
                }
                finally
                {
                    // Runs even after a failure, so a MoveNext waiting in Take is released.
                    _operations.CompleteAdding();
                }
            });
        }

        private async Task DoCacheAsync()
        {
            // With one enabled type, only that type is fetched; with two, all contacts are fetched
            // with no type filter (the API's types are Person and Company). An empty list throws here.
            var type = _addin.Settings.EnabledEntityTypeNames.Length < 2
                ? (_addin.Settings.EnabledEntityTypeNames[0] == "People" ? "Person" : "Company")
                : null;
            // An empty pageUrl makes ListContactsAsync build the first-page request; after that
            // each Next link is followed until it is null.
            string pageUrl = "";
            var picTasks = new List<Task>();
            try
            {
                while (pageUrl != null)
                {
                    var contacts = await _addin.Client.ListContactsAsync(type, pageUrl).ConfigureAwait(false);
                    foreach (var c in contacts.Data)
                    {
                        // Started without awaiting, so the next page is listed while photos load.
                        // Contacts reach the queue in the order their photos finish, not in API
                        // order.
                        picTasks.Add(AddOperationAsync(c));
                    }
                    pageUrl = contacts.Meta?.Paging?.Next;
                }
            }
            catch (Exception ex)
            {
                _error = ex;
                throw;
            }
            finally
            {
                // Contacts already listed still reach the queue before it is marked complete.
                await Task.WhenAll(picTasks).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// A contact whose conversion or photo loading fails is logged and left out, and the other
        /// contacts still arrive.
        /// </summary>
        private async Task AddOperationAsync(Api.ContactEntity contact)
        {
            try
            {
                var abr = ClioAddin._Contacts.CreateAbrFromEntity(_addin, contact);
                await ClioAddin.AwaitPhotosAsync(abr).ConfigureAwait(false);
                _operations.Add(new CursorOperation(IXRIRIX.Common.CursorOperationType.Added, abr));
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        /// <summary>
        /// Blocks in Take until the page is full, the queue completes or cancel fires, then returns
        /// what it has. MaxPageSize 50 gives up to 50 operations, and a negative size means 1. An
        /// empty array after completion marks the end of the stream.
        /// </summary>
        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            cancel.Register(() => _canceller?.Cancel());
            if (_operations.IsCompleted)
            {
                if (_error != null)
                    return Task.FromException<CursorOperation[]>(_error);
                return Task.FromResult(Array.Empty<CursorOperation>());
            }
            var ops = new List<CursorOperation>();
            while (ops.Count < (_parameters.MaxPageSize < 0 ? 1 : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested) break;
                    // Take throws InvalidOperationException once the queue is complete and empty,
                    // which ends a partial page.
                    ops.Add(_operations.Take(cancel));
                }
                catch (OperationCanceledException) { break; }
                catch (InvalidOperationException) { break; }
            }
            // The queue can complete while Take waits; a failed fetch must not end as an empty page.
            if (ops.Count == 0 && _error != null)
                return Task.FromException<CursorOperation[]>(_error);
            return Task.FromResult(ops.ToArray());
        }

        public void Dispose()
        {
            _operations?.Dispose(); _operations = null;
            _canceller?.Dispose(); _canceller = null;
        }
    }
}
