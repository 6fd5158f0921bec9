/*
 * Streams every enabled record type into a queue of change operations that callers drain in
 * batches. Construction starts one paging fetch per record type at once, all adding to one
 * blocking queue. A follow-up task awaits them, saves the settings on success, logs failures and
 * then marks the queue complete. MoveNext takes batches from that queue and reports a failed fetch
 * once nothing is left.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using CrmAddin.Zendesk.Sell.Api;

namespace CrmAddin.Zendesk.Sell
{
    internal class ZendeskSellCursor : ICursor, IDisposable
    {
        private readonly CursorParameters _parameters;
        /// <summary>
        /// All fetch tasks add to this queue and MoveNext takes from it; CompleteAdding marks the
        /// end.
        /// </summary>
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        private readonly ZendeskSellAddin _addin;
        /// <summary>
        /// Combined fetch of all record types; MoveNext reads IsFaulted to report a failed run.
        /// </summary>
        private Task _fetchTask;
        private Task _cacheTask;

        public ZendeskSellCursor(ZendeskSellAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();
            StartCacheTasks();
        }

        #region Caching Address Book Contents

        private void StartCacheTasks()
        {
            // Each record type is fetched concurrently; the as cast gives null for a type that
            // isn't a Zendesk Sell one.
            _fetchTask = Task.WhenAll(_addin.RecordTypes.Select(rt => CacheRecordsAsync(rt as ZendeskSellRecordType)));
            // The finally step completes the queue whether fetching succeeded or failed, so a Take
            // blocked in MoveNext returns instead of waiting forever.
            _cacheTask = Task.Run(async () =>
            {
                try
                {
                    await _fetchTask.ConfigureAwait(false);
                    // Reached only when every fetch succeeded, since a failure throws out of the
                    // await above.
                    await _addin.Settings.Save().ConfigureAwait(false);
                }
                catch (AggregateException flattenable)
                {
                    // Flattening nested aggregates logs each inner failure on its own.
                    foreach (var e in flattenable.Flatten().InnerExceptions) Logger.Exception(e);
                }
                catch (Exception e) { Logger.Exception(e); }
                finally { _operations.CompleteAdding(); }
            });
        }

        private async Task CacheRecordsAsync(ZendeskSellRecordType rt)
        {
            // is returns false for null, so the nulls from the as cast in StartCacheTasks are
            // logged and skipped here.
            if (!(rt is ZendeskSellRecordType))
            {
                Logger.Error("Cannot cache record type - not a Zendesk Sell Record Type.");
                return;
            }

            // Only contact types build these: organisation id to name, and contacts parked until
            // their organisation's name is known.
            var _companyNames = default(Dictionary<long, string>);
            var _contactsPendingCompanyName = default(Dictionary<long, List<AddressBookRecord>>);
            if (rt is ContactRecordType)
            {
                _companyNames = new Dictionary<long, string>();
                _contactsPendingCompanyName = new Dictionary<long, List<AddressBookRecord>>();
            }

            var parameters = HttpUtility.ParseQueryString("page=1");
            // Page size is MaxPageSize capped at 100, with negatives meaning 100: 250 gives 100,
            // -1 gives 100, 40 gives 40.
            parameters["per_page"] = (_parameters.MaxPageSize < 0 ? 100 : (_parameters.MaxPageSize > 100 ? 100 : _parameters.MaxPageSize)).ToString(System.Globalization.CultureInfo.InvariantCulture);
            parameters["sort_by"] = "id";
            var page = await _addin.Client.GetRecordsAsync(rt.Id, parameters).ConfigureAwait(false);

            // Checked once per page, so cancellation stops before the next request but finishes
            // the current page.
            while (!(_canceller?.IsCancellationRequested == true))
            {
                foreach (var record in page.Items)
                {
                    var data = record.Data;
                    var contact = rt.GetAddressBookRecordFromJson(data);
                    if (rt is LeadRecordType)
                        _operations.Add(new CursorOperation(CursorOperationType.Changed, contact));
                    else if ("Organisation" == contact.ContactType)
                    {
                        // The organisation's id keys the name cache, so contacts met later resolve
                        // at once, and it releases contacts already parked under it.
                        var id = (long)data["id"];
                        _companyNames[id] = contact.CompanyName;
                        _operations.Add(new CursorOperation(CursorOperationType.Changed, contact));
                        if (_contactsPendingCompanyName.TryGetValue(id, out var abrs))
                        {
                            Logger.Debug($"Setting company name of {abrs.Count} contacts to '{contact.CompanyName}' and adding operations...");
                            abrs.ForEach(pending =>
                            {
                                pending.CompanyName = contact.CompanyName;
                                _operations.Add(new CursorOperation(CursorOperationType.Changed, pending));
                            });
                            _contactsPendingCompanyName.Remove(id);
                        }
                    }
                    else
                    {
                        // For a person, the company field holds the organisation's id, read as a
                        // nullable long; no id means nothing to resolve.
                        var companyId = contact.GetValue<long?>(AddressBookFieldDescriptor.CompanyName);
                        var companyName = default(string);
                        if (!companyId.HasValue)
                            _operations.Add(new CursorOperation(CursorOperationType.Changed, contact));
                        else if (_companyNames.TryGetValue(companyId.Value, out companyName))
                        {
                            contact.CompanyName = companyName;
                            _operations.Add(new CursorOperation(CursorOperationType.Changed, contact));
                        }
                        else
                        {
                            // An organisation not seen yet may arrive on a later page; until then
                            // the contact waits under its id.
                            if (!_contactsPendingCompanyName.TryGetValue(companyId.Value, out var abrs))
                            {
                                abrs = new List<AddressBookRecord>();
                                _contactsPendingCompanyName[companyId.Value] = abrs;
                            }
                            abrs.Add(contact);
                        }
                    }
                }
                if (page.Meta?.Links?.NextPage == null) break;
                page = await _addin.Client.GetNextPageAsync(page.Meta.Links.NextPage).ConfigureAwait(false);
            }

            // If there are any pending contacts, get their company names and add the operations.
            // Do this only once at the end, not every page.
            if (rt is ContactRecordType cr)
            {
                var allPendingContacts = _contactsPendingCompanyName.Values.SelectMany(abr => abr).ToArray();
                if (allPendingContacts.Length > 0)
                {
                    Logger.Debug($"Setting company names of {allPendingContacts.Length} contacts...");
                    // The cache is tried first; only ids still missing after it are fetched from
                    // the API.
                    var uncachedCompanyIds = ContactRecordType.PopulateCompanyNamesFromCache(allPendingContacts, _companyNames);
                    if (uncachedCompanyIds.Any())
                    {
                        Logger.Debug($"Getting names of {uncachedCompanyIds.Count()} organisations...");
                        await cr.PopulateRemainingCompanyNames(allPendingContacts, uncachedCompanyIds).ConfigureAwait(false);
                    }
                    Logger.Debug($"Adding final {allPendingContacts.Length} operations...");
                    // Parked contacts were never queued before, so each one is queued once, after
                    // its name is set.
                    allPendingContacts.ForEach(contact => _operations.Add(new CursorOperation(CursorOperationType.Changed, contact)));
                }
            }
        }

        #endregion

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Cancelling the caller's token also stops the background fetch; after Dispose the
            // null check makes the callback do nothing.
            cancel.Register(() => _canceller?.Cancel());
            // An empty batch signals the end once the queue is completed and drained; a failed fetch
            // is reported then, so the run counts as failed.
            if (_operations.IsCompleted) return _fetchTask.IsFaulted ? Task.FromException<CursorOperation[]>(_fetchTask.Exception.InnerException) : Task.FromResult(Array.Empty<CursorOperation>());

            var results = new List<CursorOperation>();
            // Batch size is MaxPageSize, or 1 when negative; Take blocks, so a batch returns only
            // when full, cancelled or the queue ends.
            while (results.Count < (_parameters.MaxPageSize < 0 ? 1 : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested) break;
                    var op = _operations.Take(cancel);
                    results.Add(op);
                }
                catch (SystemException e) when (e is OperationCanceledException || e is InvalidOperationException)
                {
                    // Take throws OperationCanceledException on cancel and
                    // InvalidOperationException once the queue is completed and empty; either way
                    // the partial batch is returned.
                    break;
                }
            }
            // A failure surfaces only on an empty batch, so operations queued before it are still
            // delivered first.
            if (results.Count == 0 && _fetchTask.IsFaulted) return Task.FromException<CursorOperation[]>(_fetchTask.Exception.InnerException);
            return Task.FromResult(results.ToArray());
        }

        public void Dispose()
        {
            // The fetch is stopped and awaited first, so the queue is not disposed while it still runs.
            _canceller?.Cancel();
            _cacheTask?.Wait();
            _operations?.Dispose();
            // Nulling the fields turns the later null-conditional uses, such as the callback
            // registered in MoveNext, into no-ops.
            _operations = null;
            _canceller?.Dispose();
            _canceller = null;
        }
    }
}
