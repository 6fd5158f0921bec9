/*
 * Produces a paged stream of add, change and delete operations for each configured record type,
 * resuming from positions saved in the add-in settings. The constructor starts one
 * CacheRecordsAsync task per record type. Each task pages through records updated since its saved
 * timestamp, pushes operations into the shared blocking queue, then stages its new position in
 * _pendingCacheInfo under _settingsWriter. MoveNext takes pages from the queue. When the queue is
 * complete, MoveNext copies the staged positions into the settings and saves them, or returns the
 * recorded failure.
 */
using CrmAddin.Workbooks.Api;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Workbooks
{
    class WorkbooksCursor : ICursor, IDisposable
    {
        readonly CursorParameters _parameters;
        BlockingCollection<CursorOperation> _operations;
        CancellationTokenSource _canceller;
        readonly WorkbooksAddin _addin;
        readonly object _settingsWriter = new object();
        /// <summary>
        /// Positions from finished producers that are not yet committed; read and written only
        /// under _settingsWriter.
        /// </summary>
        readonly Dictionary<string, CacheInfo> _pendingCacheInfo = new Dictionary<string, CacheInfo>();
        /// <summary>
        /// Set by the background task when caching fails; MoveNext reports it once the queue is
        /// empty.
        /// </summary>
        Exception _cacheError;

        public WorkbooksCursor(WorkbooksAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();
            // On a full restart Reset is queued first, so it comes before every record operation,
            // and all saved positions are dropped.
            if (_parameters.StartFromTheBeginning)
            {
                _operations.Add(new CursorOperation(CursorOperationType.Reset, null));
                _addin.Settings.CacheInfo = new Dictionary<string, CacheInfo>();
            }
            if (_addin.Settings.CacheInfo == null)
                _addin.Settings.CacheInfo = new Dictionary<string, CacheInfo>();
            StartCacheTasks();
        }

        void StartCacheTasks()
        {
            var tasks = new List<Task>(_addin.RecordTypes.Select(
                (AddressBookRecordType rt) => CacheRecordsAsync((WorkbooksRecordType)rt)));

            // Settings are saved once every record type finishes, and positions are committed when
            // MoveNext drains the queue; CompleteAdding runs even on failure so MoveNext stops blocking
            // and then reports the failure.
            Task.Run(async () =>
            {
                try
                {
                    await Task.WhenAll(tasks).ConfigureAwait(false);
                    await _addin.Settings.Save().ConfigureAwait(false);
                }
                catch (AggregateException aex)
                {
                    _cacheError = aex;
                    foreach (Exception ex in aex.Flatten().InnerExceptions)
                        Logger.Exception(ex);
                }
                catch (Exception ex)
                {
                    _cacheError = ex;
                    Logger.Exception(ex);
                }
                finally
                {
                    _operations.CompleteAdding();
                }
            });
        }

        async Task CacheRecordsAsync(WorkbooksRecordType recordType)
        {
            var cachedInfo = _addin.Settings.CacheInfo.GetOrAdd(recordType.Id, () => new CacheInfo());
            if (_parameters.StartFromTheBeginning)
            {
                cachedInfo.LastUpdatedAtUtc = default(DateTime);
                cachedInfo.RecordIds = new string[] { };
            }
            // startUtc is the resume point sent to the server. lastUpdatedAtValue and the id list
            // track the newest timestamp seen and the ids emitted at exactly that timestamp.
            var startUtc = cachedInfo.LastUpdatedAtUtc;
            var lastUpdatedAtValue = cachedInfo.LastUpdatedAtUtc;
            var listOfIdsUpdatedAtLastValue = new List<string>(cachedInfo.RecordIds);
            int start = 0;

            // Ops where the record must wait for its photo to download before
            // being emitted, so the add-in never sees a record without its image.
            var pendingOps = new List<CursorOperation>();

            // Support for People_Leads (Sales Leads - People)
            // These must be resolved into operations with URLs, so hold them out of pendingOps and add them after
            var pendingLeadParties = new List<(CursorOperationType opType, AddressBookRecord record, long? salesLeadId)>();
            var leadUrls = new Dictionary<long, string>();

            while (_canceller?.IsCancellationRequested != true)
            {
                var result = await _addin.Client.GetRecordsForCacheAsync(
                    recordType.Id, recordType.Columns, startUtc, start, WorkbooksSettings.CachePageLimit).ConfigureAwait(false);
                foreach (var j in result.Data)
                {
                    if (_canceller?.IsCancellationRequested ?? true)
                        break;
                    var updatedAt = WorkbooksDateTimeStringConverter.Deserialize((string)j["updated_at"]);

                    string recordId = recordType.GetAbrIdFromJson(j);
                    // Timestamps are not unique, so records at the resume timestamp that were
                    // emitted last run are skipped. Example: saved time 10:00 with ids 5 and 7.
                    // Record 5 at 10:00 is skipped, record 9 at 10:00 is emitted and joins the
                    // list, and a record at 10:05 replaces the list with its own id.
                    if (updatedAt == startUtc && listOfIdsUpdatedAtLastValue.Contains(recordId))
                        continue;

                    if (lastUpdatedAtValue != updatedAt)
                    {
                        lastUpdatedAtValue = updatedAt;
                        listOfIdsUpdatedAtLastValue.Clear();
                    }
                    listOfIdsUpdatedAtLastValue.Add(recordId);
                    long? salesLeadId = null;
                    if (recordType.Metadata.ClassName == "Private::Crm::PersonLeadParty")
                    {
                        // A lead party carries its sales lead id in the flattened sales_lead[id]
                        // column, used later to look up the lead's URL.
                        salesLeadId = (long?)j["sales_lead[id]"];
                    }
                    var ab = recordType.GetAddressBookRecordFromJson(j);
                    if ((bool)j["is_deleted"])
                    {
                        _operations.Add(new CursorOperation(CursorOperationType.Deleted, ab));
                    }
                    else
                    {
                        // A record created after the resume point is Added, otherwise Changed. On
                        // a full restart startUtc is the default DateTime, so records created
                        // after it come out as Added.
                        var op = new CursorOperation(
                            WorkbooksDateTimeStringConverter.Deserialize((string)j["created_at"]) > startUtc
                            ? CursorOperationType.Added : CursorOperationType.Changed,
                                ab);

                        // Lead parties wait until paging ends so their sales lead URLs can be
                        // fetched in batches. Each distinct lead id is recorded once, with a null
                        // URL.
                        if (recordType.Metadata.ClassName == "Private::Crm::PersonLeadParty")
                        {
                            pendingLeadParties.Add((op.OperationType, op.AddressBookRecord, salesLeadId));
                            if (salesLeadId.HasValue && !leadUrls.ContainsKey(salesLeadId.Value))
                                leadUrls.Add(salesLeadId.Value, null);
                        }
                        else if (ab.GetFields(FieldWellKnownName.Picture)
                                   .Any(f => f.Value != null))
                        {
                            // Hold the record back until its photo arrives.
                            pendingOps.Add(op);
                        }
                        else
                        {
                            _operations.Add(op);
                        }
                    }
                }
                // Pages by offset. With a limit of 100 and 250 matches, requests use offsets 0,
                // 100 and 200, and the 50-row page ends the loop.
                start += result.Data.Length;
                // Stop when no data was received or it is less than the page limit
                if (result.Data.Length < WorkbooksSettings.CachePageLimit) break;

            }
            // Resolve URLs for sales lead people
            if (pendingLeadParties.Count > 0)
            {
                int slSize = 100;
                // Lead ids are resolved 100 per request. For example, 250 ids take three requests:
                // positions 0–99, 100–199 and 200–249 of the key list.
                for (int page = 0; page < leadUrls.Count; page += slSize)
                {
                    long[] pageIds = leadUrls.Keys.Skip(page).Take(slSize).ToArray();
                    foreach (var kvp in await _addin.Client.GetSalesLeadsObjectUrlsByIds(pageIds).ConfigureAwait(false))
                        leadUrls[kvp.Key] = kvp.Value;
                }

                // apply urls
                foreach (var (opType, record, salesLeadId) in pendingLeadParties)
                {
                    // When a non-empty URL was found, the record is given a new id made by
                    // appending the URL to its id; otherwise it keeps its id.
                    var op = new CursorOperation(opType,
                    salesLeadId.HasValue && leadUrls.TryGetValue(salesLeadId.Value, out string url)
                    && !string.IsNullOrEmpty(url)
                        ? record.AssignId(record.Id + url) : record);
                    if (op.AddressBookRecord.GetFields(FieldWellKnownName.Picture)
                                   .Any(f => f.Value != null))
                        pendingOps.Add(op);
                    else
                        _operations.Add(op);
                }

                pendingLeadParties.Clear();
                leadUrls.Clear();
            }

            // download photos
            foreach (var co in pendingOps)
            {
                // Photos are awaited one record at a time. Within a record type, records with
                // pictures are therefore queued after all records without them.
                await WorkbooksAddin.AwaitPhotosAsync(co.AddressBookRecord).ConfigureAwait(false);
                _operations.Add(co);
            }
            pendingOps.Clear();

            // The new position is only staged here; it reaches Settings.CacheInfo in
            // CommitPositionsAsync.
            lock (_settingsWriter)
            {
                _pendingCacheInfo[recordType.Id] = new CacheInfo
                {
                    LastUpdatedAtUtc = lastUpdatedAtValue,
                    RecordIds = listOfIdsUpdatedAtLastValue.ToArray()
                };
            }
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Cancelling the caller's token also cancels the producers through _canceller.
            cancel.Register(() => { _canceller?.Cancel(); });
            // Once the queue is finished, every later call returns the stored failure, or an empty
            // page after committing positions.
            if (_operations.IsCompleted)
                return _cacheError != null ? Task.FromException<CursorOperation[]>(_cacheError) : CommitPositionsAsync(new CursorOperation[] { });
            var list = new List<CursorOperation>();
            // A negative MaxPageSize means a page of 100. Take blocks until an operation arrives,
            // the token is cancelled, or the queue is complete and empty; that last case throws
            // InvalidOperationException and ends the page.
            while (list.Count < (_parameters.MaxPageSize < 0 ? 100 : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                        break;
                    list.Add(_operations.Take(cancel));
                }
                catch (OperationCanceledException)
                {
                    break;
                }
                catch (InvalidOperationException)
                {
                    break;
                }
            }
            var page = list.ToArray();
            // A failure that ended the queue while this call waited is reported here.
            if (page.Length == 0 && _cacheError != null)
                return Task.FromException<CursorOperation[]>(_cacheError);
            // The page that empties a completed queue also commits the staged positions before it
            // is returned.
            if (_operations.IsCompleted)
                return CommitPositionsAsync(page);
            return Task.FromResult(page);
        }

        async Task<CursorOperation[]> CommitPositionsAsync(CursorOperation[] page)
        {
            bool changed;
            // Staged positions are moved under the lock so producers can't add entries while the
            // dictionary is copied and cleared; the save runs outside the lock.
            lock (_settingsWriter)
            {
                changed = _pendingCacheInfo.Count > 0;
                foreach (var kvp in _pendingCacheInfo)
                    _addin.Settings.CacheInfo[kvp.Key] = kvp.Value;
                _pendingCacheInfo.Clear();
            }
            if (changed)
            {
                try
                {
                    // A failed save is only logged. The positions stay in the in-memory settings
                    // and the page is still returned.
                    await _addin.Settings.Save().ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex);
                }
            }
            return page;
        }

        public void Dispose()
        {
            // Fields are set to null so the null-conditional checks elsewhere treat the cursor as
            // disposed.
            _operations?.Dispose();
            _operations = null;
            _canceller?.Dispose();
            _canceller = null;
        }
    }
}
