using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Hubspot.Api.Entities;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

#nullable enable

namespace CrmAddin.Hubspot
{
    /// <summary>
    /// Produces address-book operations from a fixed snapshot of work started in the constructor;
    /// batches are drained by MoveNext until the producer task completes adding.
    /// </summary>
    internal class HubspotCursor : ICursor
    {
        private readonly CursorParameters _parameters;
        private BlockingCollection<CursorOperation>? _operations;
        private CancellationTokenSource? _canceller;
        private volatile Exception? _fetchError;
        private readonly HubspotAddin _addin;

        public HubspotCursor(HubspotAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();
            StartCacheTasks();
        }

        /// <summary>
        /// Runs once per entity in parallel with the others, so operations from different entities
        /// interleave in the shared queue.
        /// </summary>
        private async Task AddOperationsAsync(HubspotEntity entity, DateTimeOffset lastCache)
        {
            // Check for records we've already cached to delete any that have been removed
            // Do this first in case lots of records have been added since then and fill up the
            // cursor queue leaving no space for removal notifications
            if (lastCache > DateTimeOffset.MinValue)
            {
                // Archived records changed since the last cache become deletes; on a first cache
                // (MinValue) this pass is skipped because nothing was cached to remove.
                foreach (var record in await entity.ListAsync(archivedOnly: true, deletedSince: lastCache)
                    .ConfigureAwait(false))
                {
                    _operations!.Add(new CursorOperation(CursorOperationType.Deleted, entity.GetAddressBookRecord(record)), _canceller!.Token);
                }
            }

            // Add any company names we don't already know about
            // Do this before adding contacts so that contacts can add the names of their companies if necessary
            var recordsWithCreatedDates =
                (await entity.ListAsync(modifiedSince: lastCache).ConfigureAwait(false))
                .Select(e => (record: entity.GetAddressBookRecord(e), createdAt: (DateTime)e["createdAt"]!))
                .ToList();
            // Must finish before any Create or Update for this entity is queued, so consumers
            // already know the company names those records refer to.
            await _addin.GetUnknownContactCompanyNames(recordsWithCreatedDates.Select(rec => rec.record))
                .ConfigureAwait(false);

            // Add changed/new records
            foreach (var (record, createdAt) in recordsWithCreatedDates)
            {
                // A record created before the last cache was already cached, so it is an update;
                // anything created since is new. On a full cache every record is a Create.
                var action = createdAt < lastCache ? CursorOperationType.Changed : CursorOperationType.Added;
                _operations!.Add(new CursorOperation(action, record), _canceller!.Token);
            }
        }

        /// <summary>
        /// Stamps the entity's cache date with the start time before fetching, and puts the
        /// previous date back when the fetch fails, so the next run fetches its records again.
        /// </summary>
        private async Task StampAndAddOperationsAsync(HubspotEntity entity, DateTimeOffset lastCache, Action<DateTimeOffset> setLastCache)
        {
            setLastCache(DateTimeOffset.UtcNow);
            try
            {
                await AddOperationsAsync(entity, lastCache).ConfigureAwait(false);
            }
            catch
            {
                setLastCache(lastCache);
                await _addin.Settings.Save().ConfigureAwait(false);
                throw;
            }
        }

        /// <summary>
        /// Decides between an incremental and a full cache, starts one producer task per enabled
        /// entity and saves the new cache times before any of them finish.
        /// </summary>
        private void StartCacheTasks()
        {
            var tasks = new List<Task>();
            // A cache older than 90 days forces a full reset for every entity, not just the stale
            // one.
            var oldestAllowedCache = DateTime.UtcNow - TimeSpan.FromDays(90);

            // Check the last cache date to detect requests to change field mappings, in which case we need a full re-cache
            if (_parameters.StartFromTheBeginning || _addin.Settings.Companies && _addin.Settings.LastCompanyCache < oldestAllowedCache
                    || _addin.Settings.Contacts && _addin.Settings.LastContactCache < oldestAllowedCache
                    || (_addin.Settings.CustomObjects?.Any(co => co.Enabled && co.LastCache < oldestAllowedCache) ?? false))
            {
                // Reset goes in first so the consumer clears its cache before any records from the
                // fresh pass arrive.
                _operations!.Add(new CursorOperation(CursorOperationType.Reset, null), _canceller!.Token);
                _addin.Settings.LastCompanyCache = DateTimeOffset.MinValue;
                _addin.Settings.LastContactCache = DateTimeOffset.MinValue;
                // Disabled custom objects are reset too, so re-enabling one later also starts from
                // scratch.
                foreach (var customObject in _addin.Settings.CustomObjects ?? Array.Empty<CustomObjectSettings>())
                {
                    customObject.LastCache = DateTimeOffset.MinValue;
                }
            }

            if (_addin.Settings.Companies)
            {
                // Stamped when the work starts, so records changed during the pass are fetched
                // again; a failed pass puts the older date back.
                tasks.Add(StampAndAddOperationsAsync(_addin.Company, _addin.Settings.LastCompanyCache, lastCache => _addin.Settings.LastCompanyCache = lastCache));
            }

            if (_addin.Settings.Contacts)
            {
                tasks.Add(StampAndAddOperationsAsync(_addin.Contact, _addin.Settings.LastContactCache, lastCache => _addin.Settings.LastContactCache = lastCache));
            }

            foreach (var entity in _addin.CustomObjects)
            {
                var correspondingSettingsObject = _addin.Settings.CustomObjects?.FirstOrDefault(co => co.FullyQualifiedName == entity.ObjectName);
                if (correspondingSettingsObject != null)
                {
                    tasks.Add(StampAndAddOperationsAsync(entity, correspondingSettingsObject.LastCache, lastCache => correspondingSettingsObject.LastCache = lastCache));
                }
                else
                {
                    // A custom object with no settings entry is skipped and keeps no cache date.
                    Logger.Warning($"Addin config is corrupt. Not caching {entity.ObjectName}");
                }
            }

            _addin.Settings.Save();

            // Wait for all the tasks asynchronously, then mark operations complete when all done
            _ = Task.Run(async () =>
            {
                try
                {
                    // Any entity failing is logged and the others still complete; MoveNext then
                    // ends with the error instead of a normal end of data.
                    await Task.WhenAll(tasks).ConfigureAwait(false);
                }
                catch (AggregateException ae)
                {
                    _fetchError = ae;
                    foreach (var x in ae.Flatten().InnerExceptions)
                    {
                        Logger.Exception(x);
                    }
                }
                catch (Exception x)
                {
                    if (!(x is OperationCanceledException))
                        _fetchError = x;
                    Logger.Exception(x);
                }
                finally
                {
                    // Runs even on failure so MoveNext's Take cannot block forever waiting for
                    // more items.
                    _operations!.CompleteAdding();
                }
            }, _canceller!.Token);
        }

        /// <summary>
        /// Blocks the calling thread while waiting for items, despite returning a Task. Returns an
        /// empty array once the queue is completed and drained, which marks the end.
        /// </summary>
        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            if (_canceller == null)
                return Task.FromCanceled<CursorOperation[]>(cancel);

            // Cancelling any caller token also stops the producers, since they add with the shared
            // token.
            cancel.Register(() => _canceller.Cancel());
            
            if (_operations!.IsCompleted)
            {
                return _fetchError != null
                    ? Task.FromException<CursorOperation[]>(_fetchError)
                    : Task.FromResult(Array.Empty<CursorOperation>());
            }

            var batchOperations = new List<CursorOperation>();
            // A negative MaxPageSize means the default batch of 100; zero returns an empty batch.
            while (batchOperations.Count < (_parameters.MaxPageSize < 0 ? 100 : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                    {
                        break;
                    }
                    // InvalidOperationException during take means adding is complete and the queue is empty
                    batchOperations.Add(_operations.Take(cancel));
                }
                catch (Exception e) when (e is OperationCanceledException || e is InvalidOperationException)
                {
                    break;
                }
            }
            
            if (batchOperations.Count == 0 && _fetchError != null)
                return Task.FromException<CursorOperation[]>(_fetchError);
            return Task.FromResult(batchOperations.ToArray());
        }

        public void Dispose()
        {
            _operations?.Dispose();
            _operations = null;
            this._canceller?.Dispose();
            this._canceller = null;
        }
    }
}
