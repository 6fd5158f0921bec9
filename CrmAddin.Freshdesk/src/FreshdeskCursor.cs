/*
 * Streams Freshdesk contact changes to a caller in batches through a blocking queue. Construction
 * starts two background listings, one for deleted contacts and one for contacts in the configured
 * state, which push Deleted and Added operations into _operations while MoveNext drains it. When
 * both listings end, the queue is completed, and on success the start time is saved as
 * LastCacheUtc. When company names are wanted, contacts with an unknown company name are parked by
 * company id until a lazily started company listing supplies the name, with _updatingCompanies
 * guarding that hand-off. Listing errors are held in _error and raised from MoveNext once no
 * operations remain.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Freshdesk.Api;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using static System.String;

namespace CrmAddin.Freshdesk
{
    internal class FreshdeskCursor : ICursor
    {
        private readonly FreshdeskAddin _addin;
        private readonly CrmRecordType _contactRecType;
        private readonly CursorParameters _parameters;
        /// <summary>
        /// Operations waiting for a company name, keyed by company id; filled by CacheContacts and
        /// emptied by GetCompanyNamesAsync or at the end of the non-deleted listing.
        /// </summary>
        private readonly ConcurrentDictionary<long, List<CursorOperation>> _pendingCompanyIds;
        private readonly Object _updatingCompanies = new object();
        private Boolean _finishedListingContacts;
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        private ConcurrentDictionary<long, String> _companyNames;
        private Task _getCompanyNames;
        private Exception _error;

        public FreshdeskCursor(FreshdeskAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _contactRecType = _addin.RecordTypes.First() as CrmRecordType;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();

            if (_parameters.StartFromTheBeginning)
            {
                Logger.Info("Cache reset was requested");
                // Resetting before StartCacheTasks means both listings receive DateTime.MinValue
                // as their time argument, and the queued Reset reaches the caller ahead of any
                // contact.
                _addin.Settings.LastCacheUtc = DateTime.MinValue;
                _operations.Add(new CursorOperation(CursorOperationType.Reset, null));
            }

            _pendingCompanyIds = new ConcurrentDictionary<long, List<CursorOperation>>();
            StartCacheTasks();
        }

        private void StartCacheTasks()
        {
            // Captured before any listing request and saved only after both listings succeed, so a
            // failed run leaves the previous LastCacheUtc in place.
            var startUtc = DateTime.UtcNow;
            var tasks = new List<Task>
                        {
                            CacheContacts("deleted"),
                            CacheContacts(_addin.Settings.ContactState),
                        };

            Task.Run(
                async () =>
                {
                    try
                    {
                        await Task.WhenAll(tasks).ConfigureAwait(false);
                        _addin.Settings.LastCacheUtc = startUtc;
                        await _addin.Settings.Save().ConfigureAwait(false);
                    }
                    catch (AggregateException ex)
                    {
                        // A failed listing is kept for MoveNext to report; a cancelled one is not.
                        if (_canceller?.IsCancellationRequested != true) _error = ex;
                        foreach (var x in ex.Flatten().InnerExceptions)
                            Logger.Exception(x);
                    }
                    catch (Exception ex)
                    {
                        if (_canceller?.IsCancellationRequested != true) _error = ex;
                        Logger.Exception(ex);
                    }
                    finally
                    {
                        // Completing the queue in every outcome lets a blocked Take in MoveNext
                        // end instead of waiting forever, and marks the queue IsCompleted once it
                        // is drained.
                        _operations.CompleteAdding();
                    }
                });
        }

        private async Task GetCompanyNamesAsync()
        {
            // This is assigned before the first await, so it is already set when CacheContacts
            // looks up names right after starting this method.
            _companyNames = new ConcurrentDictionary<long, String>();

            Logger.Trace("Listing all company names...");
            var page = await _addin.Client.ListAllCompaniesAsync(_canceller.Token).ConfigureAwait(false);
            while (page.Objects.Count > 0)
            {
                foreach (var company in page.Objects)
                {
                    var id = (Int64) company["id"];
                    var name = (String) company["name"];

                    // The name is added and its parked ops are released in one locked step. A
                    // contact checked under the same lock therefore either finds the name or is
                    // parked before the release, and is never stranded between the two.
                    lock (_updatingCompanies)
                    {
                        _companyNames.TryAdd(id, name);
                        if (_pendingCompanyIds.TryRemove(id, out var ops))
                        {
                            Logger.Trace($"Adding {ops.Count} resolved operations");
                            foreach (var op in ops)
                            {
                                op.AddressBookRecord.CompanyName = name;
                                _operations.Add(op, _canceller.Token);
                            }
                        }
                    }

                    if (_finishedListingContacts && _pendingCompanyIds.IsEmpty)
                    {
                        Logger.Trace("No more company names needed.");
                        return;
                    }
                }

                if (IsNullOrEmpty(page.Link))
                {
                    break;
                }

                page = await _addin.Client.GetPaginated(page.Link, _canceller.Token).ConfigureAwait(false);
            }
            Logger.Trace($"Finished listing {_companyNames.Count} company names");
        }

        private async Task CacheContacts(String contactType)
        {
            var page = await _addin.Client.ListAllContactsAsync(_addin.Settings.LastCacheUtc, contactType, _canceller.Token).ConfigureAwait(false);
            while (page.Objects.Count > 0)
            {
                foreach (var contact in page.Objects)
                {
                    var contactId = (String) contact["id"];
                    // Deleted contacts need only their id, keyed as contacts/{id}; for example, id
                    // 17 gives contacts/17.
                    if (contactType == "deleted")
                    {
                        _operations.Add(new CursorOperation(CursorOperationType.Deleted, new AddressBookRecord(_contactRecType, $"contacts/{contactId}")), _canceller.Token);
                    }
                    else
                    {
                        AddressBookRecord record = null;
                        // With GetExtraData, each contact costs one extra request for its full
                        // data; otherwise the listed JSON is used as it is.
                        if (_addin.Settings.GetExtraData)
                        {
                            var data = await _addin.Client.GetContactAsync(contactId, _addin.Settings.ContactState).ConfigureAwait(false);
                            record = _contactRecType.GetAddressBookRecordFromJson(data);
                        }
                        else
                        {
                            record = _contactRecType.GetAddressBookRecordFromJson(contact);
                        }

                        var op = new CursorOperation(CursorOperationType.Added, record);
                        var companyId = (Int64?) contact["company_id"];
                        // Contacts with no company id, or any contact when names are turned off,
                        // go straight to the queue.
                        if (companyId == null || !_addin.Settings.GetCompanyNames)
                        {
                            _operations.Add(op, _canceller.Token);
                            continue;
                        }

                        // The company listing starts at the first contact that needs a name, so
                        // runs without company ids never list companies.
                        if (_getCompanyNames == null && _addin.Settings.GetCompanyNames)
                        {
                            _getCompanyNames = GetCompanyNamesAsync();
                        }

                        lock (_updatingCompanies)
                        {
                            if (_companyNames.TryGetValue(companyId.Value, out var companyName))
                            {
                                op.AddressBookRecord.CompanyName = companyName;
                                _operations.Add(op, _canceller.Token);
                                continue;
                            }

                            // The name is not known yet, so the op is parked under its company id;
                            // contacts of the same company share one list.
                            _pendingCompanyIds.AddOrUpdate(companyId.Value, new List<CursorOperation> { op}, (cid, ops) =>
                                                                                                             {
                                                                                                                 ops.Add(op);
                                                                                                                 return ops;
                                                                                                             });
                        }
                    }
                }

                if (IsNullOrEmpty(page.Link))
                {
                    break;
                }

                page = await _addin.Client.GetPaginated(page.Link, _canceller.Token).ConfigureAwait(false);
            }

            if (contactType == "deleted")
            {
                Logger.Debug("Finished listing deleted contacts.");
            }
            else
            {
                // Lets GetCompanyNamesAsync stop early once no parked ops remain.
                _finishedListingContacts = true;
                if (_getCompanyNames != null)
                {
                    Logger.Debug($"Waiting for {_pendingCompanyIds.Count} more company names...");
                    // Waiting here lets names the company listing still finds be attached before
                    // the leftover ops are flushed.
                    await _getCompanyNames.ConfigureAwait(false);
                }
                // Operations whose company never appeared in the listing are emitted without a
                // company name.
                foreach (var parked in _pendingCompanyIds.Values)
                {
                    foreach (var parkedOp in parked)
                    {
                        _operations.Add(parkedOp, _canceller.Token);
                    }
                }
                _pendingCompanyIds.Clear();
                Logger.Debug("Finished listing updated contacts.");
            }
        }

        public async Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Links the caller's token to the listings' canceller, so cancelling a MoveNext call
            // also stops the background listings.
            cancel.Register(() => _canceller?.Cancel());
            if (_operations.IsCompleted)
            {
                // Once the queue is drained and completed, a stored listing error is raised;
                // otherwise an empty batch is returned.
                return _error != null ? throw _error : Array.Empty<CursorOperation>();
            }

            var results = new List<CursorOperation>();
            // The batch size is MaxPageSize, or 1 when it is negative. For example, 50 gives up to
            // 50 ops, -1 gives one op per call, and 0 returns an empty batch at once.
            while (results.Count < (_parameters.MaxPageSize < 0 ? 1 : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                    {
                        break;
                    }

                    // Take blocks until an op arrives. It throws OperationCanceledException on
                    // cancel and InvalidOperationException once the queue is completed and empty,
                    // and the catch below ends the batch for both.
                    var op = _operations.Take(cancel);

                    if (op.AddressBookRecord != null)
                    {
                        // The record's photos are awaited before the op is handed out.
                        await FreshdeskAddin.AwaitPhotosAsync(op.AddressBookRecord).ConfigureAwait(false);
                    }

                    results.Add(op);
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    break;
                }
            }

            // An error surfaces only when no ops came back, so ops queued before a failure are
            // still delivered first.
            if (results.Count == 0 && _error != null)
            {
                throw _error;
            }

            return results.ToArray();
        }

        public void Dispose()
        {
            _operations?.Dispose();
            _operations = null;
            _canceller?.Dispose();
            _canceller = null;
            // Task.Dispose throws on a task that has not finished, so only a completed task is
            // disposed.
            if (_getCompanyNames?.IsCompleted == true)
                _getCompanyNames.Dispose();
            _getCompanyNames = null;
        }
    }
}
