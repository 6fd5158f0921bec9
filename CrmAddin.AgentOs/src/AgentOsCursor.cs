/*
 * Streams address book records from the contacts api into a blocking queue that a caller drains
 * page by page. The constructor starts the fetching at once. Person record types are fetched
 * concurrently, while the branches of each type are fetched one after another. Each type pages
 * through its people and, when enabled, through each person's linked contacts, queuing a Changed
 * operation per record. When every fetch has ended, the settings are saved and the queue is
 * closed. MoveNext pulls up to one page of queued operations, and a stored error is reported only
 * by a call that gathers nothing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.AgentOs.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.AgentOs
{
    internal class AgentOsCursor : ICursor
    {
        private readonly CursorParameters _parameters;
        /// <summary>
        /// The background fetches fill this queue and MoveNext drains it. CompleteAdding marks the
        /// end of the data, after which Take throws once the queue is empty.
        /// </summary>
        private BlockingCollection<CursorOperation> _operations;
        /// <summary>
        /// Cancelled through the token given to MoveNext; the fetch loops check it between records
        /// and stop.
        /// </summary>
        private CancellationTokenSource _canceller;
        private readonly AgentOsAddin _addin;
        /// <summary>
        /// The last failure stored by the fetches; MoveNext turns it into a faulted task once it
        /// has no entries to return.
        /// </summary>
        private Exception _error;

        public AgentOsCursor(AgentOsAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();
            // Fetching begins in the constructor, so records may already be queued before the
            // first MoveNext.
            StartCacheTasks();
        }

        /// <summary>Starts the background process that will fill the cursor with entries from the api.</summary>
        private void StartCacheTasks()
        {
            // Selecting the tasks starts them at once, so every record type is fetched
            // concurrently; record types that are not person types are skipped.
            var tasks = new List<Task>(_addin.RecordTypes.OfType<AgentOsPersonRecordType>().Select(
                rt => CacheRecordsAsync(rt)));
            // Waits for all fetches, then saves the settings and closes the queue whether or not
            // anything failed.
            Task.Run(async () =>
            {
                try
                {
                    await Task.WhenAll(tasks).ConfigureAwait(false);
                    // The settings are saved only when the awaited fetch tasks complete without
                    // throwing.
                    await _addin.Settings.Save().ConfigureAwait(false);
                }
                catch (AggregateException agx)
                {
                    _error = agx;
                    foreach (var iex in agx.Flatten().InnerExceptions)
                        Logger.Exception(iex, "StartCacheTasks");
                }
                catch (Exception ex)
                {
                    _error = ex;
                    Logger.Exception(ex, "StartCacheTasks");
                }
                finally
                {
                    // Closing the queue in finally lets a Take that is blocked in MoveNext end
                    // even after a failure; otherwise it would wait until its token is cancelled.
                    _operations.CompleteAdding();
                }
            });
        }

        /// <summary>
        /// Catches every failure of its own type, so one type failing neither stops the other types
        /// nor faults WhenAll.
        /// </summary>
        private async Task CacheRecordsAsync(AgentOsPersonRecordType recordType)
        {
            try
            {
                var branches = _addin.Settings.Branches;
                // If Branches is null, the loop throws and the catch below logs it, so this type
                // queues nothing.
                foreach (var branchId in branches)
                {
                    // Stops when cancellation is requested, and also when the cursor has been
                    // disposed and the canceller is null.
                    if (_canceller?.IsCancellationRequested != false) return;
                    await CacheRecordsOfBranchAsync(recordType, branchId).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed while caching: {recordType.Id}: {ex}");
            }
        }

        private async Task CacheRecordsOfBranchAsync(AgentOsPersonRecordType recordType, string branchId)
        {
            try
            {
                int offset = 0;
                while (_canceller?.IsCancellationRequested != true)
                {
                    var response = await _addin.Client.GetPeopleAsync(recordType.Id, offset, AgentOsSettings.CachePageSize, branchId).ConfigureAwait(false);
                    foreach (var record in response.Data)
                    {
                        // Cancellation can stop the work in the middle of a page.
                        if (_canceller?.IsCancellationRequested != false) return;
                        await CachePersonAsync(recordType, record).ConfigureAwait(false);
                    }
                    // Paging ends once offset plus page size reaches Count. With a Count of 2500
                    // and a page size of 1000, the calls use offsets 0, 1000 and 2000, and the
                    // check 2500 <= 3000 ends the loop.
                    if (response.Count <= offset + AgentOsSettings.CachePageSize)
                        break;
                    offset += AgentOsSettings.CachePageSize;
                }
            }
            catch (Exception ex)
            {
                // A failed page is kept for MoveNext to report, so the run does not end as complete.
                _error = ex;
                Logger.Error($"Failed to cache {recordType.Id} of branch {branchId}: {ex}");
            }
        }

        private async Task CachePersonAsync(AgentOsPersonRecordType recordType, JObject record)
        {
            try
            {
                var abr = recordType.GetAddressBookRecordFromJson(record);
                // The person is queued before its contacts are fetched, so its contacts follow it
                // in the queue.
                _operations.Add(new CursorOperation(CursorOperationType.Changed, abr));

                if (_addin.Settings.IncludePersonContacts)
                {
                    // These are the same OID and PersonURL fields that the person record type puts
                    // into the person's id.
                    string personId = (string)record["OID"];
                    string popUrl = (string)record["PersonURL"];
                    await CachePersonContactsAsync(personId, recordType.Id, popUrl).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // Failures for a single person are only logged, not stored, so they never fault
                // the cursor.
                Logger.Error($"Failed to cache {recordType.Id} person: {ex}.");
            }
        }

        private async Task CachePersonContactsAsync(string personId, string recordTypeId, string popUrl)
        {
            try
            {
                var contacts = await _addin.Client.GetPersonContactsAsync(personId).ConfigureAwait(false);
                for (var i = 0; i < contacts.LinkedContacts.Length; i++)
                {
                    if (_canceller?.IsCancellationRequested != false) return;
                    // For record type sales, contacts OID P1 and index 2, the id is the contact
                    // type's id, then #sales;P1#2; and then the person's URL.
                    CacheContact($"{_addin.PersonContactRecordType.Id}#{recordTypeId};{contacts.OID}#{i};{popUrl}", contacts.LinkedContacts[i]);
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to cache contacts of {recordTypeId} person {personId}: {ex}");
            }
        }

        private void CacheContact(string abrId, JObject contact)
        {
            try
            {
                var abr = _addin.PersonContactRecordType.GetAddressBookRecordFromJson(contact);
                // Contacts with neither a first name nor a last name are dropped.
                if (string.IsNullOrWhiteSpace(abr.FirstName) && string.IsNullOrWhiteSpace(abr.LastName))
                    return;
                // The contact type cannot build an id from the contact JSON alone, so the id
                // derived from the owning person is assigned here.
                abr = abr.AssignId(abrId);
                _operations.Add(new CursorOperation(CursorOperationType.Changed, abr));
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed to cache contact {abrId}: {ex}");
            }
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Each call links the caller's token to the background fetches, so cancelling that
            // token also stops them.
            cancel.Register(() => _canceller?.Cancel());

            // IsCompleted is true only when the queue is closed and empty. At that point a stored
            // error faults the task; otherwise an empty array signals the end.
            if (_operations.IsCompleted)
                return _error != null ? Task.FromException<CursorOperation[]>(_error) : Task.FromResult(Array.Empty<CursorOperation>());

            var entries = new List<CursorOperation>();
            // A negative MaxPageSize means a page of up to 40; a MaxPageSize of zero gathers
            // nothing.
            while (entries.Count < (_parameters.MaxPageSize < 0 ? 40 : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                        break;
                    // Take blocks until an operation arrives, the token is cancelled, or the queue
                    // is closed and empty.
                    entries.Add(_operations.Take(cancel));
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    // Cancellation and a closed, empty queue both end the page with whatever was
                    // gathered so far.
                    break;
                }
            }

            // Entries already gathered are returned first, and the error surfaces on a later call.
            if (entries.Count == 0 && _error != null)
                return Task.FromException<CursorOperation[]>(_error);
            return Task.FromResult(entries.ToArray());
        }

        /// <summary>
        /// Disposes and clears the queue and the canceller. After that, the per-record checks in
        /// the fetch loops find the canceller null and stop.
        /// </summary>
        public void Dispose()
        {
            _operations?.Dispose();
            _operations = null;
            _canceller?.Dispose();
            _canceller = null;
        }
    }
}
