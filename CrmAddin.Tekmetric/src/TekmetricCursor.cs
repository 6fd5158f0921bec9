/*
 * Produces an incremental customer sync as a queue of cursor operations. The constructor may queue
 * a Reset and clear the last sync time. It then starts two background fetches, one for customers
 * updated since that time and one for customers deleted since then. Each fetch pages through the
 * API and adds Added, Changed or Deleted operations to a shared blocking queue, which MoveNext
 * drains in pages while the fetches keep filling it. When both fetches finish, the newest update
 * date is saved as the next start. Any failure is kept so MoveNext can raise it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Tekmetric
{
    internal class TekmetricCursor : ICursor, IDisposable
    {
        private readonly CursorParameters _parameters;
        /// <summary>
        /// Filled by both fetch tasks and emptied by MoveNext. Dispose sets it to null.
        /// </summary>
        private BlockingCollection<CursorOperation> _operations;
        /// <summary>
        /// Cancelled by Dispose or by a token passed to MoveNext. The fetches check it before each
        /// record and each page.
        /// </summary>
        private CancellationTokenSource _canceller;
        /// <summary>
        /// Set by the background task when a fetch fails. MoveNext raises it once no operations
        /// remain.
        /// </summary>
        private Exception _error;

        private readonly TekmetricAddin _addin;

        public TekmetricCursor(TekmetricAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;

            _operations = new BlockingCollection<CursorOperation>();

            // A full resync happens when the last reset is 120 or more days old, or when the
            // caller asks for one. For example, a reset 121 days ago triggers it. Setting
            // LastCacheUtc to the minimum makes every existing customer come back as Added and
            // every deleted one fail the created-date check. These changes are saved only when
            // both fetches succeed.
            if ((DateTime.UtcNow - _addin.Settings.LastCacheResetUtc).TotalDays >= 120 || _parameters.StartFromTheBeginning)
            {
                Logger.Info($"Resetting cache due to {(_parameters.StartFromTheBeginning ? "parameters" : "time since last reset")}. Last cache reset: {_addin.Settings.LastCacheResetUtc}.");

                _addin.Settings.LastCacheUtc = DateTime.MinValue.ToUniversalTime();
                _addin.Settings.LastCacheResetUtc = DateTime.UtcNow;
                // Queued before the fetches start, so the consumer sees the Reset before any Added
                // operation.
                _operations.Add(new CursorOperation(CursorOperationType.Reset, null));
            }

            _canceller = new CancellationTokenSource();

            // Fetching starts in the constructor, so operations build up before the first
            // MoveNext.
            StartCacheTasks();
        }

        private void StartCacheTasks()
        {
            // The two fetches run at the same time. Both compare against the same LastCacheUtc,
            // because it is not changed until both finish.
            var tasks = new[]{
                CacheCustomersAsync(false),
                CacheCustomersAsync(true)
            };

            _ = Task.Run(
                async () =>
                {
                    try
                    {
                        var times = await Task.WhenAll(tasks).ConfigureAwait(false);
                        // A null canceller, meaning the cursor was disposed, also skips the save.
                        if (_canceller?.IsCancellationRequested != false) return;
                        // The newest update date across both fetches becomes the next sync start.
                        // It is only saved if both fetches succeed and were not cancelled; otherwise
                        // the next sync repeats the same window.
                        _addin.Settings.LastCacheUtc = times.Max();
                        await _addin.Settings.Save().ConfigureAwait(false);
                    }
                    catch (AggregateException ex)
                    {
                        // Keeps the error for MoveNext and logs each flattened inner exception.
                        _error = ex;
                        foreach (var innerEx in ex.Flatten().InnerExceptions)
                        {
                            Logger.Exception(innerEx);
                        }
                    }
                    catch (Exception ex)
                    {
                        _error = ex;
                        Logger.Exception(ex);
                    }
                    finally
                    {
                        // Always marks the queue complete, even on failure, so a consumer blocked
                        // in Take is released; MoveNext then throws a kept error.
                        _operations?.CompleteAdding();
                    }
                });
        }

        /// <summary>
        /// Requests 100 customers per page, starting at page 0, filtered by updated or deleted date
        /// from LastCacheUtc. It stops on the last page or on cancellation. It returns the newest
        /// UpdatedDate seen, or LastCacheUtc when nothing is newer.
        /// </summary>
        private async Task<DateTime> CacheCustomersAsync(bool deleted)
        {
            var newest = _addin.Settings.LastCacheUtc;

            var kind = deleted ? "deletedDateStart" : "updatedDateStart";
            // The literal Z treats LastCacheUtc as UTC. The invariant culture keeps the digits and
            // separators fixed.
            var date = _addin.Settings.LastCacheUtc.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);

            var page = 0;
            while (_canceller?.IsCancellationRequested == false)
            {
                var records = await _addin.Client.ListCustomersAsync(kind, date, page++, 100).ConfigureAwait(false);
                foreach (var rec in records.Content)
                {
                    // This leaves only the record loop; the while condition then ends paging.
                    if (_canceller?.IsCancellationRequested ?? true) break;

                    var dates = rec.ToObject<CustomerDates>();
                    // Records skipped below still advance the newest date, so the next sync starts
                    // after them.
                    if (dates.UpdatedDate > newest) newest = dates.UpdatedDate;

                    if (deleted)
                    {
                        // A customer created after the last sync was never sent as Added. For
                        // example, with the last sync at T, a customer created and deleted after T
                        // yields no operation.
                        if (dates.CreatedDate > _addin.Settings.LastCacheUtc)
                        {
                            Logger.Debug($"Not adding cursor operation for deleted record {dates.Id} - we never cached it.");
                        }
                        else if (dates.DeletedDate <= _addin.Settings.LastCacheUtc)
                        {
                            Logger.Debug($"Not adding cursor operation for deleted record {dates.Id} - we already deleted it from the cache.");
                        }
                        else
                        {
                            var id = dates.Id.ToString(CultureInfo.InvariantCulture);
                            _operations.Add(new CursorOperation(CursorOperationType.Deleted, new AddressBookRecord(_addin.CustomerRecordType, id)));
                        }
                    }
                    else
                    {
                        if (dates.UpdatedDate <= _addin.Settings.LastCacheUtc)
                        {
                            Logger.Debug($"Not adding cursor operation for record {dates.Id} - it hasn't changed since the last cache.");
                        }
                        else
                        {
                            // For example, a customer created before the last sync and updated
                            // after it gives Changed.
                            var operationType = dates.CreatedDate > _addin.Settings.LastCacheUtc
                                ? CursorOperationType.Added
                                : CursorOperationType.Changed;
                            _operations.Add(new CursorOperation(operationType, _addin.CustomerRecordType.GetAddressBookRecordFromJson(rec)));
                        }
                    }
                }

                // The page number was already advanced in the call above, so the next loop
                // requests the following page.
                if (records.Last) break;
            }

            return newest;
        }

        /// <summary>
        ///     Gets the next available set of contacts from the integrated CRM database.
        /// </summary>
        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Cancelling the caller's token stops both fetches through the shared canceller, not
            // just this call.
            cancel.Register(() => _canceller?.Cancel());

            // IsCompleted means the queue is marked complete and empty. An empty array then
            // signals the end, unless an error was kept.
            if (_operations.IsCompleted) return _error != null ? Task.FromException<CursorOperation[]>(_error) : Task.FromResult(Array.Empty<CursorOperation>());

            var results = new List<CursorOperation>();
            // A negative MaxPageSize means 100. A value of 0 returns an empty page at once.
            while (results.Count < (_parameters.MaxPageSize < 0 ? 100 : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested) break;
                    // Take blocks the calling thread until an operation arrives. The page ends
                    // early only on cancellation or when the queue completes, which raises
                    // InvalidOperationException.
                    results.Add(_operations.Take(cancel));
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    break;
                }
            }

            // The queue can complete while Take waits; a failed fetch must not end as an empty page.
            if (results.Count == 0 && _error != null) return Task.FromException<CursorOperation[]>(_error);
            return Task.FromResult(results.ToArray());
        }

        /// <summary>
        ///     Releases all resources used by this <see cref="TekmetricCursor" />.
        /// </summary>
        public void Dispose()
        {
            // Cancels before disposing. The fields are then set to null, which the fetch task's
            // null-conditional checks treat as cancelled.
            _canceller?.Cancel();
            _operations?.Dispose();
            _operations = null;
            _canceller?.Dispose();
            _canceller = null;
        }
    }
}
