/*
 * Runs a background sync that fills a queue of cursor operations, which callers drain in pages
 * through MoveNext. The constructor chooses the starting timestamp: a full resync, a periodic
 * reset, or an incremental fetch from the last cache time. It then starts one paged load per
 * record type. Each load turns the JSON for each changed record into an address-book record and
 * queues an Added or Changed operation. Once every load ends, the queue is closed; on success the
 * settings are saved, and any error is kept to be raised by MoveNext.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Itris.Api;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Itris
{
    internal class ItrisCursor : ICursor
    {
        private readonly CursorParameters _parameters;
        /// <summary>
        /// Filled by the per-record-type loads and drained by MoveNext. Nothing can be added after
        /// CompleteAdding, which runs once all loads have finished.
        /// </summary>
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        /// <summary>
        /// Written by the background task and read by MoveNext. Once set, it is raised only when a
        /// MoveNext call ends up with no operations.
        /// </summary>
        private Exception _cacheError;

        private readonly ItrisAddin _addin;

        /// <summary>
        /// The settings changed here are held in memory only; they are written when the background
        /// task's Save runs after all loads succeed.
        /// </summary>
        public ItrisCursor(ItrisAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;

            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();

            var resetCache = false;

            // A full resync starts from MinApiDateTime and queues no Reset operation.
            if (parameters.StartFromTheBeginning)
            {
                _addin.Settings.LastCacheResetUtc = DateTime.UtcNow;
                _addin.Settings.LastCacheUtc = _addin.Settings.MinApiDateTime;
            }
            else if (DateTime.UtcNow - _addin.Settings.LastCacheResetUtc > TimeSpan.FromDays(14))
            {
                // For example, a last reset 20 days ago triggers a reset and one 3 days ago does
                // not.
                resetCache = true;
                Logger.Info("Resetting cache as no reset since " + _addin.Settings.LastCacheResetUtc);
            }

            if (resetCache)
            {
                // Queued before any load starts, so the Reset is the first operation a caller
                // receives.
                _operations.Add(new CursorOperation(CursorOperationType.Reset, null));
                _addin.Settings.LastCacheResetUtc = DateTime.UtcNow;
                // The default DateTime is DateTime.MinValue, so the reset fetch asks for every
                // record modified since then.
                _addin.Settings.LastCacheUtc = new DateTime();
            }

            // Switches every ItrisRecordType to the cached dynamic field rules.
            _addin.CachedMode = true;
            StartCacheTasks(_addin.Settings.LastCacheUtc);
        }

        private void StartCacheTasks(DateTime fromUtc)
        {
            try
            {
                // Taken before any request, so records changed while the fetch runs fall after the
                // saved time and are fetched again next time.
                var cacheStartUtc = DateTime.UtcNow;
                // Each load starts here, when Select is enumerated into the list, so all record
                // types are fetched at the same time.
                var tasks = new List<Task>(_addin.RecordTypes.Select(rt => CacheRecordTypeAsync(rt as ItrisRecordType, fromUtc)));

                Task.Run(async () =>
                {
                    try
                    {
                        // Settings are saved only when every record type finishes. LastCacheUtc
                        // becomes the time the fetch started, unless the sync was cancelled.
                        await Task.WhenAll(tasks).ConfigureAwait(continueOnCapturedContext: false);
                        // After Dispose, _canceller is null and this test is false, so
                        // LastCacheUtc is left unchanged.
                        if (_canceller?.IsCancellationRequested == false)
                            _addin.Settings.LastCacheUtc = cacheStartUtc;
                        await _addin.Settings.Save().ConfigureAwait(continueOnCapturedContext: false);
                    }
                    catch (AggregateException ex)
                    {
                        // When a load fails, the await above throws before the timestamp and the
                        // Save, so the next sync starts again from the old LastCacheUtc.
                        _cacheError = ex;
                        foreach (var inner in ex.Flatten().InnerExceptions)
                        {
                            Logger.Exception(inner, nameof(StartCacheTasks));
                        }
                    }
                    catch (Exception ex)
                    {
                        _cacheError = ex;
                        Logger.Exception(ex, nameof(StartCacheTasks));
                    }
                    finally
                    {
                        // Always runs, so MoveNext's blocking Take stops waiting once the queue is
                        // empty, even after a failure.
                        _operations.CompleteAdding();
                    }
                });
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, nameof(StartCacheTasks));
            }
        }

        /// <summary>
        /// Fetches one record type page by page. For each record it adds the company name (contacts
        /// only) and the profile picture attachment id, builds the record, and queues one
        /// operation.
        /// </summary>
        private async Task CacheRecordTypeAsync(ItrisRecordType rt, DateTime modifiedSinceUtc)
        {
            var pageIndex = 1;
            var cacheStarted = DateTime.Now;

            // A failing page ends this record type's load, after logging unless it is
            // Unauthorized; the loop ends on a short page or on cancellation.
            while (_canceller?.IsCancellationRequested != true)
            {
                try
                {

                    // Pages are numbered from 1 and are filtered to records modified since
                    // modifiedSinceUtc.
                    var json = await _addin.Client.ListAsyncModified(rt.EntityApiEndPoint + "/lastmodified", modifiedSinceUtc, pageIndex).ConfigureAwait(false);
                    // A response with no "result" array is treated as an empty page, which also
                    // ends the loop below.
                    var result = (JArray)json["result"] ?? new JArray();

                    foreach (var item in result.Cast<JObject>())
                    {
                        // Because contacts have a company different to the company they are listed under, we need to correct the company name.
                        if (rt.EntityApiEndPoint == "contact")
                        {
                            // A contact whose companyId matches no entry gets the Value of a
                            // default pair.
                            item["companyName"] = _addin.companyNames.FirstOrDefault(x => x.Key == Convert.ToInt32(item["companyId"])).Value;
                        }

                        // Grab the profile picture attachment ID from the attachments endpoint.
                        var attachmentResponse = await _addin.Client.ListAryAsync($"{rt.EntityApiEndPoint}/{item["id"]}/attachments").ConfigureAwait(false);
                        // Holds the attachment id that GetAddressBookField later downloads, or
                        // null when no attachment has that category. SelectToken throws if more
                        // than one matches.
                        item["profilePicture"] = attachmentResponse.SelectToken("$[?(@.categoryName == 'Profile Picture')]")?["id"];

                        var record = rt.GetAddressBookRecordFromJson(item);
                        await _addin.AwaitPhotosAsync(record).ConfigureAwait(false);
                        // Uses the same timestamp that the request was filtered by.
                        var operationType = GetOperationType(item, modifiedSinceUtc);

                        // Photos of removed records are cleared
                        if (operationType == CursorOperationType.Deleted)
                        {
                            foreach (var field in record.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image && f.Value != null))
                            {
                                field.Value = null;
                            }
                        }

                        _operations.Add(new CursorOperation(operationType, record));
                    }

                    // With a page size of 100, 250 records give pages of 100, 100 and 50, and the
                    // 50 ends the loop. 200 records take a third request that returns 0.
                    if (result.Count < ItrisSettings.ApiPageSize)
                        break;

                    pageIndex++;
                }
                catch (HttpResponseException ex)
                {
                    if (ex.StatusCode == HttpStatusCode.Unauthorized)
                        throw;

                    Logger.Exception(ex, nameof(CacheRecordTypeAsync));
                    throw;
                }
            }

            Logger.Debug($"Cache {rt.Id} started at {cacheStarted}, finished at {DateTime.Now}.", nameof(CacheRecordTypeAsync));
        }

        /// <summary>
        /// With modifiedSinceUtc at 10:00, a record created at 09:00 gives Changed and one created
        /// at 10:05 gives Added. The created time is converted to UTC first so both sides compare
        /// in UTC.
        /// </summary>
        private static CursorOperationType GetOperationType(JObject obj, DateTime modifiedSinceUtc)
        {
            var createdUtc = Convert.ToDateTime(obj["createdDateTime"]).ToUniversalTime();

            // If the LastCacheUtc is close to the time that a contact is created then you can get
            // both a Create and a ReplaceAll. I am pretty sure this needs to be a ReplaceAll.
            if (createdUtc <= modifiedSinceUtc)
                return CursorOperationType.Changed;

            return CursorOperationType.Added;
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Each call registers again, so cancelling any token passed in stops the background
            // loads as well as this call.
            cancel.Register(() =>
            {
                _canceller?.Cancel();
            });

            // The queue is closed and empty, so the sync is over: the stored error is raised if
            // there is one, otherwise an empty array is returned.
            if (_operations.IsCompleted)
            {
                if (_cacheError != null)
                    return Task.FromException<CursorOperation[]>(_cacheError);
                return Task.FromResult(Array.Empty<CursorOperation>());
            }

            var result = new List<CursorOperation>();
            // A negative MaxPageSize means 100 per call, and zero returns at once with no
            // operations.
            while (result.Count < (_parameters.MaxPageSize < 0 ? 100 : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                        break;

                    // Blocks until an operation arrives, the queue is closed and empty, or the
                    // token is cancelled.
                    result.Add(_operations.Take(cancel));
                }
                catch (Exception ex) when (ex is InvalidOperationException || ex is OperationCanceledException)
                {
                    // we were cancelled or the collection is completed with no items remaining
                    break;
                }
            }

            // Operations already taken are returned first, and the error surfaces on a later call.
            if (result.Count == 0 && _cacheError != null)
                return Task.FromException<CursorOperation[]>(_cacheError);
            return Task.FromResult(result.ToArray());
        }

        /// <summary>
        /// After this, _canceller is null, and the background task's null checks skip cancellation
        /// and leave LastCacheUtc unchanged.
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
