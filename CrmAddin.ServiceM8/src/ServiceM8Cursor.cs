/*
 * Produces the add-in's full contact listing as pages of Added operations. The constructor starts
 * one background task that first fills a company uuid-to-name map, then lists every enabled record
 * type at the same time, converting each JSON record and queueing it. MoveNext takes queued
 * operations up to the page size. When the background task finishes or fails it marks the queue
 * complete and keeps any exception in _error, which MoveNext reports once the queue is drained.
 * Cancellation from MoveNext's token, or disposal, stops the paging loops.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using CrmAddin.ServiceM8.Api;
using Newtonsoft.Json.Linq;

namespace CrmAddin.ServiceM8
{
    internal class ServiceM8Cursor : ICursor, IDisposable
    {
        private readonly ServiceM8Addin _addin;
        private readonly CursorParameters _parameters;

        /// <summary>
        /// Filled by the background task and drained by MoveNext. With no backing collection given,
        /// BlockingCollection uses a FIFO queue, so operations come out in the order they were
        /// added.
        /// </summary>
        private BlockingCollection<CursorOperation> _operations;

        /// <summary>
        /// Cancelled through the tokens passed to MoveNext; the paging loops check it and also stop
        /// when Dispose has set it to null.
        /// </summary>
        private CancellationTokenSource _canceller;

        /// <summary>
        /// Written by the background task and read by MoveNext to turn the end of the listing into
        /// a failure.
        /// </summary>
        private Exception _error;

        // A cache of client names, keyed by client uuid.
        private Dictionary<string, string> _clientNames;

        public ServiceM8Cursor(ServiceM8Addin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;

            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();

            // Fetching starts at once, before the first MoveNext call.
            StartCacheTasks();
        }

        private void StartCacheTasks()
        {
            // Client names are loaded first because every record task reads _clientNames. Once the
            // map is complete it is only read, so the parallel record tasks can share it.
            Task.Run(async () =>
            {
                try
                {
                    // Get all the client names, which we'll need later.

                    await CacheClientNamesAsync()
                        .ConfigureAwait(false);

                    // For each record type, start a task to add the records to the operations stack.
                    await Task.WhenAll(new List<Task>(
                        _addin.RecordTypes
                              .Select(rt => CacheRecordsAsync(rt as CrmRecordType)))
                        .Select(t => t)).ConfigureAwait(false);

                    // Save the settings if necessary (and this is the only place we should save them once loaded),
                    // in case they have been updated.
                    await _addin.Settings.Save().ConfigureAwait(false);
                }
                catch (AggregateException ae)
                {
                    // The error is kept so the consumer sees it; with logging alone, MoveNext
                    // would report a normal end.
                    _error = ae;
                    foreach (var ex in ae.Flatten().InnerExceptions)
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
                    // CompleteAdding runs even after a failure, so MoveNext stops waiting and
                    // reports the end, or the kept error, instead of blocking forever.
                    _operations.CompleteAdding();
                    // The name map is only needed while records are converted, so it is emptied
                    // once no more can be added.
                    _clientNames.Clear();
                }
            });
        }

        private async Task CacheClientNamesAsync()
        {
            _clientNames = new Dictionary<string, string>();

            var cursor = "-1";

            // Through the null-conditional, the condition is false both when cancellation is
            // requested and when Dispose has set _canceller to null. The loop also ends when the
            // API gives back no next cursor; "-1" is the start value.
            while(!_canceller?.IsCancellationRequested == true 
                  && !string.IsNullOrEmpty(cursor))
            {
                Logger.Trace("Getting a page of client names...");
                var response = await _addin.Client.ListRecordsAsync("company.json", null, cursor).ConfigureAwait(false);

                foreach (var y in response.Records)
                {
                    // Here a null _canceller compares unequal to false, so disposal breaks the
                    // loop just as cancellation does.
                    if (_canceller?.IsCancellationRequested != false)
                        break;
                    // Keyed by company uuid; a uuid seen again overwrites the earlier name.
                    _clientNames[(string)y["uuid"]] = (string)y["name"];
                }
                
                cursor = response.NextCursor;
            }

            Logger.Trace($"Finished getting {_clientNames.Count} client names.");
        }

        private async Task<Dictionary<string, string>> GetJobClientNamesAsync()
        {
            // Maps each job uuid to the name of the job's company.
            var jobIdToClientName = new Dictionary<string, string>();

            var cursor = "-1";
            
            while(!_canceller?.IsCancellationRequested == true 
                  && !string.IsNullOrEmpty(cursor))
            {
                Logger.Trace("Getting a page of jobs...");
                ListResponse response = await _addin.Client.ListRecordsAsync("job.json", null, cursor)
                                                          .ConfigureAwait(false);
                
                foreach (var job in response.Records)
                {
                    // A job without company_uuid casts to null and fails the pattern, and one
                    // whose company is not in the map is skipped. Such jobs get no entry, so their
                    // contacts end up without a company.
                    if((string)job["company_uuid"] is string companyUuid
                       && _clientNames.TryGetValue(companyUuid, out string name))
                    {
                        jobIdToClientName[(string)job["uuid"]] = name;
                    }
                }
                
                cursor = response.NextCursor;
            }

            Logger.Trace($"Finished getting client names of {jobIdToClientName.Count} jobs.");

            return jobIdToClientName;
        }

        private async Task CacheRecordsAsync(CrmRecordType recordType)
        {
            // Stays null for other types; only the job-contact branch below reads it.
            Dictionary<string, string> jobClientNames = null;
            if (recordType is ServiceM8JobContactRecordType)
            {
                // It's a job contact, so we'll need to link them back to the clients
                // using ids and not names (as 2 clients could have the same name).

                jobClientNames = await GetJobClientNamesAsync().ConfigureAwait(false);
            }
            
            var cursor = "-1";
            
            while(!_canceller?.IsCancellationRequested == true 
                  && !string.IsNullOrEmpty(cursor))
            {
                Logger.Trace("Getting a page of " + recordType.Name + " records...");
                // Pages of one type arrive in API order, but operations of different types
                // interleave in the queue because all types run at once.
                var response = await _addin.Client.ListRecordsAsync(recordType.Id, null, cursor).ConfigureAwait(false);

                foreach (var y in response.Records)
                {
                    if (_canceller?.IsCancellationRequested != false)
                        break;

                    // A record that fails to convert or link is logged with its JSON and skipped,
                    // without stopping the rest of the page.
                    try
                    {
                        var record = recordType.GetAddressBookRecordFromJson(y);

                        // If they don't have at least 1 phone number, skip.
                        if (!record.TelephoneNumbers.Any())
                        {
                            // Contacts with no telephone number are never queued.
                            continue;
                        }

                        if (string.IsNullOrWhiteSpace(record.FirstName) 
                            && string.IsNullOrWhiteSpace(record.LastName))
                        {
                            // Applies only when both names are blank; a single name is kept as the
                            // mapper set it.
                            record.ContactName = "No Name";
                        }

                        if (recordType is ServiceM8ClientContactRecordType)
                        {
                            // Before this point CompanyName holds the company uuid from the JSON,
                            // since it is looked up in a map keyed by uuid. It is replaced by the
                            // readable name, or cleared.
                            if (!_clientNames.TryGetValue(record.CompanyName, out string name))
                            {
                                // We couldn't find their client, so don't link them to it.
                                record.CompanyName = null;
                            }
                            else
                            {
                                record.CompanyName = name;
                            }
                        }
                        else if (recordType is ServiceM8JobContactRecordType)
                        {
                            // For job contacts, CompanyName holds the job uuid, which the job map
                            // turns into the company name.
                            if (jobClientNames.TryGetValue(record.CompanyName, out var name))
                            {
                                record.CompanyName = name;
                            }
                            else
                            {
                                // We couldn't find their client, so don't link them to it.
                                record.CompanyName = null;
                            }
                        }

                        // BlockingCollection allows these concurrent Adds from the parallel record
                        // tasks.
                        _operations.Add(new CursorOperation(CursorOperationType.Added, record));
                    }
                    catch (Exception ex)
                    {
                        Logger.Error($"Failed to cache record. JSON: {y.ToString(Newtonsoft.Json.Formatting.None)}. Exception: {ex}");
                    }
                }

                cursor = response.NextCursor;
            }

            Logger.Trace("Finished caching " + recordType.Name + " records.");
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Allow the provided cancellation token to cancel the source cts as well.
            cancel.Register(() =>
            {
                _canceller?.Cancel();
            });

            // IsCompleted is true only after CompleteAdding and once the queue is empty. The empty
            // array then tells the caller the listing has ended, unless a kept error is reported
            // instead.
            if (_operations.IsCompleted)
            {
                if (_error != null)
                {
                    return Task.FromException<CursorOperation[]>(_error);
                }
                // All done. Return an empty array to indicate we have finished.
                return Task.FromResult(Array.Empty<CursorOperation>());
            }

            var answer = new List<CursorOperation>();
            // A negative MaxPageSize falls back to CachePageSize, so -1 gives pages of up to 500.
            var maxPageSize = _parameters.MaxPageSize < 0 
                              ? ServiceM8Settings.CachePageSize 
                              : _parameters.MaxPageSize;

            while (answer.Count < maxPageSize)
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                    {
                        break;
                    }

                    // Take blocks the calling thread until an item arrives, so MoveNext does its
                    // waiting synchronously and returns an already finished task. Cancellation
                    // ends the wait with OperationCanceledException and completion of an empty
                    // queue with InvalidOperationException; either one just closes the page.
                    answer.Add(_operations.Take(cancel));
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

            // The queue can complete while Take waits; a failed fetch must not end as an empty page.
            if (answer.Count == 0 && _error != null)
            {
                return Task.FromException<CursorOperation[]>(_error);
            }
            return Task.FromResult(answer.ToArray());
        }

        public void Dispose()
        {
            // Fields are nulled after disposal so the background loops, which test _canceller
            // through null-conditionals, stop at their next check.
            _operations?.Dispose();
            _operations = null;

            _canceller?.Dispose();
            _canceller = null;

            _clientNames = null;
        }
    }
}
