/*
 * Delivers customer changes to the host through a producer-consumer queue. The constructor picks a
 * start time, queues a Reset when a full sync is needed, and starts a background task that pages
 * through customers updated after that time, turning each one into an Added, Changed or Deleted
 * operation. MoveNext takes queued operations in batches, blocking until items arrive or the
 * producer completes the queue. On success, the newest update time seen is stored as LastCacheUtc;
 * on failure, the error is kept and comes out of MoveNext once the queue is drained.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Kustomer.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
#pragma warning disable 1591


namespace CrmAddin.Kustomer
{
    internal class KustomerCursor : ICursor
    {
        private readonly CursorParameters _parameters;
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        /// <summary>
        /// Written by the background task and read by MoveNext on other threads, hence volatile.
        /// </summary>
        private volatile Exception _fetchError;
        private readonly KustomerAddin _addin;


        public KustomerCursor(KustomerAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();

            var lastSync = _addin.Settings.LastCacheUtc;

            // The start point is reset on request or when more than 180 days have passed, and a
            // setting that was never synced is already at default. DateTime.MinValue equals
            // default, so all three cases lead to the Reset below.
            if (_parameters.StartFromTheBeginning)
            {
                Logger.Warning("Resetting cache (as per the given cursor parameter).");
                lastSync = DateTime.MinValue;
            }
            else if (lastSync == default)
            {
                Logger.Info("Performing initial cache (as per the settings).");
            }
            else if ((DateTime.UtcNow - lastSync) > TimeSpan.FromDays(180))
            {
                Logger.Warning($"Resetting cache as a long time ({(DateTime.UtcNow - lastSync).Days} days) has passed since the previous cache.");
                lastSync = default;
            }

            if (lastSync == default)
            {
                // Queued before the fetch task starts, so Reset is always the first operation the
                // consumer sees.
                _operations.Add(new CursorOperation(CursorOperationType.Reset, null));
            }

            StartCacheTasks(lastSync);
        }

        private void StartCacheTasks(DateTime lastSync)
        {
            // Runs without being awaited. CompleteAdding in finally ends MoveNext's blocking
            // whether the fetch succeeds or fails, and LastCacheUtc is saved only on success.
            Task.Run(async () =>
            {
                try
                {
                    var settings = _addin.Settings;
                    settings.LastCacheUtc = await CacheCustomersAsync(lastSync).ConfigureAwait(false);

                    await _addin.Settings.Save().ConfigureAwait(false);
                }
                catch (AggregateException ae)
                {
                    _fetchError = ae;
                    foreach (var ex in ae.Flatten().InnerExceptions)
                    {
                        Logger.Exception(ex);
                    }
                }
                catch (Exception ex)
                {
                    _fetchError = ex;
                    Logger.Exception(ex);
                }
                finally
                {
                    _operations.CompleteAdding();
                }
            });
        }

        private async Task<DateTime> CacheCustomersAsync(DateTime updatedSince)
        {
            var mostRecentUpdate = updatedSince;

            // Asks for customers updated strictly after the start time, oldest first. Deleted
            // customers are included only on incremental runs, since a full run follows a Reset.
            var cacheCriteria = new JObject
            {
                {
                    "and",
                    new JArray(new JObject
                    {
                        {"customer_updated_at", new JObject {{"gt", updatedSince}}}
                    })
                },
                {"includeDeleted", (updatedSince > DateTime.MinValue)},
                {
                    "sort",
                    new JArray( new JObject {{"customer_updated_at", "asc"}})
                }
            };

            var page = await _addin.Client.SearchCustomersAsync(cacheCriteria).ConfigureAwait(false);
            var syncPointHeld = false;

            while (true)
            {
                foreach (var customer in page.Data)
                {
                    // Ascending order means the last customer seen holds the newest update time,
                    // which becomes the next start point unless an earlier customer failed.
                    var previousUpdate = mostRecentUpdate;
                    // Once a customer's photos fail, syncPointHeld stops later customers from
                    // moving the start point. For example, with updates at 10:00, 10:05 and 10:10
                    // and photos failing at 10:05, the result is 10:00, so the next run fetches
                    // 10:05 and 10:10 again. A null UpdatedAt never advances it.
                    if (!syncPointHeld && customer.Attributes.UpdatedAt > updatedSince)
                    {
                        mostRecentUpdate = (customer.Attributes.UpdatedAt ?? DateTimeOffset.MinValue).UtcDateTime;
                    }

                    if (customer.Attributes.Deleted == true)
                    {
                        // The kustomer api doesn't report when a customer is deleted, only that it's been updated and is now deleted...!!
                        // There's no reason to believe these will be very numerous but there's no efficient way of discovering this information
                        // other than by a full cache
                        // so we only send delete ops for items that were created before the previous cache.
                        if ((customer.Attributes.CreatedAt ?? DateTimeOffset.MinValue) <= updatedSince)
                        {
                            _operations.Add(new CursorOperation(CursorOperationType.Deleted,
                                new AddressBookRecord(_addin.Customers, customer.Id)));
                        }
                    }
                    else
                    {
                        var abr = _addin.Customers.GetAbrFromCustomer(true, customer);

                        try
                        {
                            await KustomerAddin.AwaitPhotosAsync(abr).ConfigureAwait(false);
                            // Customers created at or before the previous sync point become
                            // Changed and newer ones Added; on a full run updatedSince is
                            // MinValue, so customers that have a CreatedAt count as Added.
                            _operations.Add(new CursorOperation(
                                (customer.Attributes.CreatedAt ?? DateTimeOffset.MinValue) <= updatedSince ? CursorOperationType.Changed : CursorOperationType.Added, abr));
                        }
                        catch (Exception ex)
                        {
                            Logger.Exception(ex);
                            mostRecentUpdate = previousUpdate;
                            syncPointHeld = true;
                        }
                    }
                }

                // Pages are followed through Links.Next, reusing the same criteria, until that
                // link is empty.
                if (string.IsNullOrEmpty(page.Links.Next))
                {
                    break;
                }

                page = await _addin.Client.SearchCustomersAsync(cacheCriteria, page.Links.Next).ConfigureAwait(false);
            }

            return mostRecentUpdate;
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Cancelling the caller's token also cancels the cursor's own source.
            cancel.Register(() =>
            {
                _canceller?.Cancel();
            });

            if (_operations.IsCompleted)
            {
                // A failed sync ends with its error, so the consumer does not take it for a full run.
                return _fetchError != null
                    ? Task.FromException<CursorOperation[]>(_fetchError)
                    : Task.FromResult(Array.Empty<CursorOperation>());
            }

            var list = new List<CursorOperation>();
            // A negative MaxPageSize means one operation per batch; zero skips the loop and
            // returns an empty batch.
            var size = _parameters.MaxPageSize < 0 ? 1 : _parameters.MaxPageSize;

            while (list.Count < size)
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                    {
                        break;
                    }

                    // Take blocks until an operation arrives. It throws OperationCanceledException
                    // on cancellation and InvalidOperationException once the queue is completed
                    // and empty, and either one ends the batch early.
                    list.Add(_operations.Take(cancel));
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    break;
                }
            }

            // The error is returned only with an empty batch, so operations taken before the
            // failure are still delivered first.
            if (list.Count == 0 && _fetchError != null)
            {
                return Task.FromException<CursorOperation[]>(_fetchError);
            }

            return Task.FromResult(list.ToArray());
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
