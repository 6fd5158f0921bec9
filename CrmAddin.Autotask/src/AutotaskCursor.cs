/*
 * Feeds CRM record changes from Autotask companies, contacts and resources to a consumer through a
 * blocking queue. The constructor advances each entity's cache dates in the settings, starts one
 * query task per entity that pages through REST results and queues operations, and lets a
 * background task mark the queue complete once they all finish. MoveNext takes operations off the
 * queue in batches. A query failure restores that entity's previous cache date and is reported by
 * MoveNext after the queue drains. Cancelling a MoveNext token cancels the shared token source,
 * which stops the query loops.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using CrmAddin.Autotask.Rest;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CrmAddin.Autotask
{
    internal class AutotaskCursor : ICursor, IDisposable
    {
        private readonly CursorParameters _parameters;
        private readonly AutotaskAddin _addin;
        /// <summary>
        /// Written by the query tasks and drained by MoveNext; CompleteAdding in the background
        /// task is what ends the sequence.
        /// </summary>
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        /// <summary>
        /// Set by the background task when a query fails and not cancelled, and read by MoveNext
        /// once no operations remain.
        /// </summary>
        private Exception _error;

        public AutotaskCursor(AutotaskAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();
            StartCacheTasks();
        }
        private void StartCacheTasks()
        {
            var resetAfter = TimeSpan.FromDays(30);
            // A stale first-cache date on any one entity resets every entity. For example, an
            // OriginalCacheUtc 40 days old gives a difference above 30 days, and so does a default
            // DateTime value.
            var shouldResetCache = _addin.Settings.Entities.Any(ent => DateTime.UtcNow - ent.OriginalCacheUtc > resetAfter);

            if (_parameters.StartFromTheBeginning || shouldResetCache)
            {
                // Queued before any query task starts, so the consumer sees Reset ahead of all
                // Changed and Added operations.
                _operations.Add(new CursorOperation(CursorOperationType.Reset, null), _canceller.Token);

                //Reset all the cache dates to start from the beginning
                foreach (var ent in _addin.Settings.Entities)
                {
                    // The Unix epoch acts as the reset marker. With LastCacheUtc also at the
                    // epoch, the queries that follow return every record modified since then.
                    ent.OriginalCacheUtc = DateTimeOffset.FromUnixTimeSeconds(0).UtcDateTime;
                    ent.LastCacheUtc = ent.OriginalCacheUtc;
                }
            }

            var tasks = new List<Task>();
            var previousCacheDates = new List<DateTime>();
            foreach (var entity in _addin.Settings.Entities)
            {
                // Replaces the reset marker with the current time, which restarts the 30-day
                // clock.
                if (DateTimeOffset.FromUnixTimeSeconds(0) == entity.OriginalCacheUtc)
                    entity.OriginalCacheUtc = DateTime.UtcNow;
                // The query uses the previous date while the stored date moves to now, so the next
                // sync starts from the moment this one began.
                var lastCacheUtc = entity.LastCacheUtc;
                entity.LastCacheUtc = DateTime.UtcNow;

                tasks.Add(AddOperationsAsync(entity.Name, lastCacheUtc));
                // Kept in the same order as Settings.Entities, so index i pairs each task with its
                // entity in RestoreFailedCacheDates.
                previousCacheDates.Add(lastCacheUtc);
            }
            // Stores the advanced dates and the reset markers before the queries finish.
            _addin.Settings.Save();

            Task.Run(async () =>
            {
                try
                {
                    // Awaiting rethrows only one failure, but every faulted task still reports
                    // IsFaulted to RestoreFailedCacheDates.
                    await Task.WhenAll(tasks).ConfigureAwait(false);
                }
                catch (AggregateException aggEx)
                {
                    // A failed query is kept for MoveNext to report; a cancelled one is not.
                    if (_canceller?.IsCancellationRequested != true) _error = aggEx;
                    foreach (var ex in aggEx.Flatten().InnerExceptions)
                        Logger.Exception(ex, nameof(StartCacheTasks));
                    RestoreFailedCacheDates(tasks, previousCacheDates);
                }
                catch (Exception ex)
                {
                    if (_canceller?.IsCancellationRequested != true) _error = ex;
                    Logger.Exception(ex, nameof(StartCacheTasks));
                    RestoreFailedCacheDates(tasks, previousCacheDates);
                }
                finally
                {
                    // Runs on success and on failure, so MoveNext stops waiting: once the queue is
                    // empty, Take throws instead of blocking.
                    _operations.CompleteAdding();
                }
            }, _canceller.Token);
        }

        /// <summary>
        /// Puts back the previous cache date of every entity whose query failed, so the next sync
        /// fetches its records again.
        /// </summary>
        private void RestoreFailedCacheDates(List<Task> tasks, List<DateTime> previousCacheDates)
        {
            // Relies on Settings.Entities enumerating in the same order it had when the tasks were
            // created.
            var entities = _addin.Settings.Entities.ToList();
            var restored = false;
            for (var i = 0; i < tasks.Count; i++)
            {
                // Completed tasks keep their new date; only faulted ones go back to the date they
                // queried from.
                if (!tasks[i].IsFaulted)
                    continue;
                entities[i].LastCacheUtc = previousCacheDates[i];
                restored = true;
            }
            if (restored)
                _addin.Settings.Save();
        }

        private async Task AddOperationsAsync(string entityName, DateTime modifiedSinceUtc)
        {
            // Dispatches by comparing the entity name with the record type ids. An unknown name
            // only logs a warning and completes normally, so it is not treated as a failure.
            if (entityName == _addin.ResourceRecordType.Id)
                await AddResourceOperationsAsync().ConfigureAwait(false);
            else if (entityName == _addin.CompanyRecordType.Id)
                await AddCompanyOperationsAsync(modifiedSinceUtc).ConfigureAwait(false);
            else if (entityName == _addin.ContactRecordType.Id)
                await AddContactOperationsAsync(modifiedSinceUtc).ConfigureAwait(false);
            else
                Logger.Warning($"Cannot cache '{entityName}' records");
        }

        private async Task AddResourceOperationsAsync()
        {
            // The filter on Id carries no date, so every sync lists all resources and reports each
            // one as Changed.
            var filter = new ExistFilter(true) {Field = "Id"};
            var response = await _addin.Client.QueryResourcesAsync(filter).ConfigureAwait(false);
            while (!_canceller.IsCancellationRequested)
            {
                foreach (var resource in response.Items)
                {
                    // Adding with the token throws OperationCanceledException after cancellation,
                    // which ends this task.
                    _operations.Add(new CursorOperation(CursorOperationType.Changed, _addin.GetResourceAbr(resource)), _canceller.Token);
                }
                // Paging stops when the response has no next page URL.
                if (string.IsNullOrEmpty(response?.PageDetails?.NextPageUrl))
                    break;
                response = await _addin.Client.QueryMoreResourcesAsync(response.PageDetails.NextPageUrl, filter)
                    .ConfigureAwait(false);
            }
        }

        private async Task AddCompanyOperationsAsync(DateTime modifiedSinceUtc)
        {
            var filter = new ComparisonFilter<DateTime>
                {Field = nameof(Company.LastActivityDate), Op = "gte", Value = modifiedSinceUtc};
            var response = await _addin.Client.QueryCompaniesAsync(filter).ConfigureAwait(false);
            while (!_canceller.IsCancellationRequested)
            {
                foreach (var company in response.Items)
                {
                    // A record created before the since-date counts as Changed, otherwise Added.
                    // With the since-date at day 10, a company created on day 4 and active on day
                    // 12 is Changed, while one created on day 11 is Added. After a reset to the
                    // epoch, nearly every record is Added.
                    var opType = company.CreateDate < modifiedSinceUtc
                        ? CursorOperationType.Changed
                        : CursorOperationType.Added;
                    _operations.Add(new CursorOperation(opType, _addin.GetCompanyAbr(company)),
                        _canceller.Token);
                }

                if (string.IsNullOrEmpty(response?.PageDetails?.NextPageUrl))
                    break;
                response = await _addin.Client.QueryMoreCompaniesAsync(response.PageDetails.NextPageUrl, filter)
                    .ConfigureAwait(false);
            }
        }

        private async Task AddContactOperationsAsync(DateTime modifiedSinceUtc)
        {
            var filter = new ComparisonFilter<DateTime>
                {Field = nameof(Contact.LastActivityDate), Op = "gte", Value = modifiedSinceUtc};
            var response = await _addin.Client.QueryContactsAsync(filter).ConfigureAwait(false);
            // Contacts are collected rather than queued right away, so company names can be filled
            // in for all of them in one call before any contact is queued.
            var contactOps = new List<CursorOperation>();
            var wantedCompanyIds = new HashSet<long>();

            while (!_canceller.IsCancellationRequested)
            {
                foreach (var contact in response.Items)
                {
                    var opType = contact.CreateDate < modifiedSinceUtc
                        ? CursorOperationType.Changed
                        : CursorOperationType.Added;
                    contactOps.Add(new CursorOperation(opType, _addin.GetContactWithoutCompanyNameAbr(contact)));
                    wantedCompanyIds.Add(contact.CompanyID);
                }

                if (string.IsNullOrEmpty(response?.PageDetails?.NextPageUrl))
                    break;
                response = await _addin.Client.QueryMoreContactsAsync(response.PageDetails.NextPageUrl, filter)
                    .ConfigureAwait(false);
            }

            await _addin.SetCompanyNamesAsync(contactOps.Select(op => op.AddressBookRecord)).ConfigureAwait(false);

            foreach (var contactOp in contactOps)
            {
                // Checks cancellation on each contact and stops quietly, so the task completes
                // instead of failing.
                if (_canceller.IsCancellationRequested)
                    break;
                _operations.Add(contactOp);
            }
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Links the caller's token to the internal source, so cancelling any MoveNext call
            // stops the query tasks as well.
            cancel.Register(() => _canceller.Cancel());

            // A completed queue is both closed and empty. The stored error is reported if there is
            // one; otherwise an empty array signals the end.
            if (_operations.IsCompleted)
                return _error != null ? Task.FromException<CursorOperation[]>(_error) : Task.FromResult(Array.Empty<CursorOperation>());

            var batch = new List<CursorOperation>();
            // Batch size is MaxPageSize, with a negative value treated as 1. For example, 50 gives
            // up to 50 operations per call, and 0 returns an empty batch without taking anything.
            while (batch.Count < (_parameters.MaxPageSize < 0 ? 1 : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                        break;
                    // Take blocks the calling thread until an operation arrives or the queue
                    // completes, so MoveNext finishes synchronously. It throws
                    // InvalidOperationException once the queue is closed and empty, which returns
                    // the partial batch.
                    batch.Add(_operations.Take(cancel));
                }
                catch (OperationCanceledException)
                {
                    //Canceled by user
                    break;
                }
                catch (InvalidOperationException)
                {
                    //There are no items waiting for us
                    break;
                }
            }

            // Queued operations are delivered before the error; the error surfaces only on a call
            // that takes nothing.
            if (batch.Count == 0 && _error != null)
                return Task.FromException<CursorOperation[]>(_error);
            return Task.FromResult(batch.ToArray());
        }

        public void Dispose()
        {
            // Clears the fields after disposing them; the background task's null-conditional
            // checks on _canceller accept the null.
            _operations?.Dispose();
            _operations = null;
            _canceller?.Dispose();
            _canceller = null;
        }
    }
}
