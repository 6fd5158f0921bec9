/*
 * Streams records from the Gorilla API into a queue as soon as the cursor is built, and hands them
 * out in batches. One background task waits for a paging task per record type; company contacts
 * are fetched inside the company task, one company at a time. Once all tasks finish it saves the
 * settings, and in every case it closes the queue. MoveNext drains the queue, blocking until
 * records arrive, and reports the kept error instead of an empty batch. Cancelling a MoveNext
 * token also stops the paging, and Dispose releases the queue and the token source.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Gorilla.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Gorilla
{
    internal class GorillaCursor : ICursor, IDisposable
    {
        private readonly CursorParameters _parameters;

        /// <summary>
        /// Filled by the paging tasks and emptied by MoveNext; the background task completes it
        /// when loading ends.
        /// </summary>
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        private readonly GorillaAddin _addin;
        /// <summary>
        /// Page size asked of the API. It is also the short-page threshold that ends paging, and
        /// the batch size when MaxPageSize is negative.
        /// </summary>
        private readonly int apiPageSize = 100;
        /// <summary>
        /// Last failure recorded by any paging task. The tasks run concurrently, so a later failure
        /// replaces an earlier one.
        /// </summary>
        private Exception _error;

        public GorillaCursor(GorillaAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
           _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();

            StartCacheTasks();
        }

        private void StartCacheTasks()
        {
            // Company contacts are left out because each company's contacts are fetched inside the
            // company task. Building the list calls every CacheRecordTypeAsync, so all types page
            // at once.
            var tasks = new List<Task>(_addin.RecordTypes
                .Where(x => x.Id != "CompanyContact")
                .Select(rt => CacheRecordTypeAsync(rt as GorillaRecordType)));

            Task.Run(async () =>
            {
                try
                {
                    await Task.WhenAll(tasks).ConfigureAwait(false);
                    // Settings are saved only if no paging task threw. Errors that a task kept in
                    // _error and swallowed do not prevent the save.
                    await _addin.Settings.Save().ConfigureAwait(false);
                }
                catch (AggregateException a)
                {
                    _error = a;
                    foreach (var e in a.Flatten().InnerExceptions)
                    {
                        Logger.Exception(e);
                    }
                }
                catch (Exception e)
                {
                    _error = e;
                    Logger.Exception(e);
                }
                finally
                {
                    // Completing the queue in every case lets MoveNext stop blocking and report an
                    // empty batch, or the kept error, once it has been drained.
                    _operations.CompleteAdding();
                }
            });
        }

        private async Task CacheRecordTypeAsync(GorillaRecordType rt)
        {
            // Looked up once per type; if it is absent, companies load without their contacts.
            var compcallback = _addin.RecordTypes.FirstOrDefault(x => x.Id == "CompanyContact") as GorillaRecordType;
            var timeTaken = DateTime.Now;
            // Pages start at 1 and continue until a short page or cancellation. For example, 250
            // records take pages of 100, 100 and 50, while exactly 200 need a third, empty request
            // to stop.
            for (int pageNo = 1;
                _canceller?.IsCancellationRequested != true;
                pageNo++)
            {
                try
                {
                    var response = await _addin.Client.ListAsync(rt.EntityApiEndPoint, pageNo, apiPageSize).ConfigureAwait(false);
                    // A reply without data counts as an empty page and ends paging below.
                    var results = (JArray)response["data"] ?? new JArray();

                    Logger.Debug($"Cached {rt.EntityApiEndPoint} page {response["current_page"]} of {response["last_page"]} - total records = {response["total"]}");

                    foreach (var r in results.Cast<JObject>())
                    {
                        var record = rt.GetAddressBookRecordFromJson(r);
                        _operations.Add(new CursorOperation(CursorOperationType.Added, record));
                        if (rt.Id == "Company" && compcallback != null) // also create CompanyContacts for each company
                        {
                            for ( int compPageNo = 1;
                                 _canceller?.IsCancellationRequested != true;
                                 compPageNo++)
                            {
                                // Contacts are looked up by the company's id property with spaces
                                // removed; an empty id skips the company.
                                var compId = Convert.ToString(r["id"]).Trim();
                                if (compId.Contains(" ")) { Logger.Trace("Contact Id contains space - removing"); compId = compId.Replace(" ", ""); }
                                if (String.IsNullOrEmpty(compId)) break;

                                try
                                {

                                    var compresponse = await _addin.Client.ListAsync(string.Format(compcallback.EntityApiEndPoint, compId), compPageNo, apiPageSize).ConfigureAwait(false);
                                    var compresults = (JArray)compresponse["data"] ?? new JArray();
                                    foreach (var c in compresults.Cast<JObject>())
                                    {
                                        // Stamped here so
                                        // CompanyContactRecordType.GetAbrIdFromJson can put the
                                        // company id into the contact's id.
                                        c["companyId"] = compId;
                                        record = compcallback.GetAddressBookRecordFromJson(c);
                                        _operations.Add(new CursorOperation(CursorOperationType.Added, record));
                                    }
                                    if (compresults.Count < apiPageSize) break;
                                }
                                catch (Exception Ex)
                                {
                                    Logger.Exception(Ex, $"Failed to lookup company contacts for id {compId}.");
                                    // A failure for one company's contacts is logged, kept and
                                    // skipped, so the remaining companies still load.
                                    _error = Ex;
                                    break;
                                }
                            }
                        }
                    }

                    if (results.Count < apiPageSize) break;
                }
                catch (HttpResponseException hre)
                {
                    // An authorisation failure is rethrown so it fails the whole load and the
                    // settings are not saved; any other HTTP error ends paging for this type and is
                    // kept, so the run still ends with it.
                    if (hre.StatusCode == System.Net.HttpStatusCode.Unauthorized) throw;
                    Logger.Exception(hre);
                    _error = hre;
                    break;
                }
            }                
            Logger.Debug($"Cache {rt.Id} started at {timeTaken}, finished at {DateTime.Now}.");
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Each call registers the caller's token, so cancelling any of those tokens stops all
            // paging loops.
            cancel.Register(() => { _canceller?.Cancel(); });
            // IsCompleted is true only once adding has ended and the queue is empty, so queued
            // records are still delivered before the end or the error is reported.
            if (_operations.IsCompleted)
            {
                if (_error != null)
                {
                    return Task.FromException<CursorOperation[]>(_error);
                }
                return Task.FromResult(Array.Empty<CursorOperation>());
            }

            var batch = new List<CursorOperation>();

            // Batch limit: a MaxPageSize of -1 gives up to 100 items, and 20 gives up to 20.
            while (batch.Count < (_parameters.MaxPageSize < 0 ? apiPageSize : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested) break;

                    // Take waits for the next item. Cancellation throws OperationCanceledException
                    // and a completed, empty queue throws InvalidOperationException; either one
                    // ends the batch with what it already holds.
                    batch.Add(_operations.Take(cancel));
                }
                catch (Exception e) when (e is OperationCanceledException || e is InvalidOperationException)
                {
                    break;
                }
            }

            // The queue can complete while Take waits; a failed fetch must not end as an empty batch.
            if (batch.Count == 0 && _error != null)
            {
                return Task.FromException<CursorOperation[]>(_error);
            }
           return Task.FromResult(batch.ToArray());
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
