/*
 * Streams address-book changes from the Apex27 API to a consumer, one page per MoveNext call. The
 * constructor picks the starting point: a full load, a periodic reset, or a delta since the last
 * successful cache. It then starts one background fetch per record type, and each fetch adds
 * CursorOperations to a shared blocking collection. MoveNext drains up to a page of those
 * operations, blocking until items arrive or the collection is completed. A background
 * continuation completes the collection once every fetch ends and records any failure in
 * _cacheError, which MoveNext raises once the queue is empty.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Apex27.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Apex27
{
    internal class Apex27Cursor : ICursor, IDisposable
    {
        private readonly CursorParameters _parameters;
        /// <summary>
        /// Queue shared between the producer tasks and MoveNext; Dispose sets it to null.
        /// </summary>
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        private readonly Apex27Addin _addin;
        private DateTime _cacheStartUtc;
        /// <summary>
        /// Volatile because the background continuation writes it while a MoveNext caller may be
        /// reading it on another thread.
        /// </summary>
        private volatile Exception _cacheError;

        public Apex27Cursor(Apex27Addin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();
            var resetCache = false;

            // MinValue equals default(DateTime), so ListAsync sends no minDtsUpdated filter and
            // every record is fetched and classified as Added. This path also skips the periodic
            // reset even when one is due.
            if (parameters.StartFromTheBeginning)
            {
                _addin.Settings.LastCacheUtc = DateTime.MinValue;
            }
            else if (DateTime.UtcNow - _addin.Settings.LastCacheResetUtc > TimeSpan.FromDays(14))
            {
                // A reset is due more than 14 days after the last one. A reset 15 days ago
                // qualifies, and so does a never-set LastCacheResetUtc, because its MinValue is
                // far in the past.
                resetCache = true;
                Logger.Info($"Resetting cache as no reset since {_addin.Settings.LastCacheResetUtc}");
            }

            if (resetCache)
            {
                // Queued before any producer starts, so the consumer sees the Reset ahead of every
                // record.
                _operations.Add(new CursorOperation(CursorOperationType.Reset, null));
                _addin.Settings.LastCacheResetUtc = DateTime.UtcNow;
                // Resetting to default makes the fetch below unfiltered, so the whole data set is
                // reloaded after the reset.
                _addin.Settings.LastCacheUtc = default;
            }

            StartCacheTasks(_addin.Settings.LastCacheUtc);
        }

        private void StartCacheTasks(DateTime fromUtc)
        {
            // Captured before any request is sent, so records modified while the fetch runs fall
            // after the next cursor's starting point and are fetched again.
            _cacheStartUtc = DateTime.UtcNow;
            // Materializing the Select into a list starts every record type's fetch at once, and
            // they run concurrently.
            var tasks = new List<Task>(_addin.RecordTypes.Select(rt => CacheRecordTypeAsync(rt as Apex27RecordType, fromUtc)));

            Task.Run(async () =>
            {
                try
                {
                    await Task.WhenAll(tasks).ConfigureAwait(false);
                    // LastCacheUtc moves to the time the cache tasks started, and is saved, only
                    // when every record type finished; on any failure the next cursor covers the
                    // same interval again.
                    _addin.Settings.LastCacheUtc = _cacheStartUtc;
                    await _addin.Settings.Save().ConfigureAwait(false);
                }
                catch (AggregateException aex)
                {
                    // Stored so that MoveNext can return the failure to the consumer once the
                    // queue is drained.
                    _cacheError = aex;
                    foreach (var exception in aex.Flatten().InnerExceptions)
                        Logger.Exception(exception);
                }
                catch (Exception roex)
                {
                    _cacheError = roex;
                    Logger.Exception(roex);
                }
                finally
                {
                    // Completing the collection in finally is what lets MoveNext end, with the
                    // failure if there was one; without it a consumer would block forever.
                    _operations.CompleteAdding();
                }
            });
        }

        /// <summary>
        /// Pages through one record type's endpoint from page 1, converts each JSON object and
        /// queues it. Cancellation is checked between pages, and a cancelled run throws
        /// OperationCanceledException, which fails the combined task.
        /// </summary>
        private async Task CacheRecordTypeAsync(Apex27RecordType rt, DateTime modifiedSinceUtc)
        {
            var pageNumber = 1;
            var recordsLoaded = 0;
            // Local time, used only in the debug message below.
            var cacheStart = DateTime.Now;
            while (_canceller?.IsCancellationRequested != true)
            {
                try
                {
                    var records = await _addin.Client.ListAsync(rt.EntityApiEndPoint, pageNumber, modifiedSinceUtc).ConfigureAwait(false);
                    recordsLoaded += records.Count;
                    foreach (var obj in records.Cast<JObject>())
                    {
                        var addressBookRecord = rt.GetAddressBookRecordFromJson(obj);
                        var operationType = GetOperationType(obj, modifiedSinceUtc);
                        if (CursorOperationType.Deleted == operationType)
                        {
                            // Records marked Deleted have every non-null password field cleared
                            // before they are queued.
                            foreach (var clearField in addressBookRecord.Fields.Where(f => FieldType.Password == f.Descriptor.FieldType && f.Value != null))
                                clearField.Value = null;
                        }
                        _operations.Add(new CursorOperation(operationType, addressBookRecord));
                    }
                    // A short page ends the loop. With 60 records, pages of 25, 25 and 10 are read
                    // and the third stops it; with exactly 50, a third, empty page is requested
                    // before stopping.
                    if (records.Count < Apex27Settings.CursorPageSize)
                        break;
                    pageNumber++;
                }
                catch (IXRIRIX.Common.Exceptions.HttpResponseException hrx)
                {
                    // Unauthorized aborts the whole cache; any other HTTP error is logged and then
                    // also aborts it, so the next cursor covers the same interval again.
                    if (hrx.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                        throw;
                    Logger.Exception(hrx);
                    throw;
                }
            }
            // The check `!= false` is also true when _canceller is null after Dispose, so that
            // case throws as well.
            if (_canceller?.IsCancellationRequested != false)
                throw new OperationCanceledException();
            Logger.Debug($"Cache {rt.Id} started at {cacheStart}, finished at {DateTime.Now}.");
        }

        /// <summary>
        /// An archived record is always Deleted. Otherwise it is Added if created after the since
        /// time and Changed if not, so with a since time of MinValue every live record counts as
        /// Added.
        /// </summary>
        private static CursorOperationType GetOperationType(JObject obj, DateTime modifiedSinceUtc)
        {
            var archived = Convert.ToBoolean(obj["archived"]);
            var dtsCreated = Convert.ToDateTime(obj["dtsCreated"]).ToUniversalTime();
            return archived ? CursorOperationType.Deleted
                : dtsCreated > modifiedSinceUtc ? CursorOperationType.Added
                : CursorOperationType.Changed;
        }

        /// <summary>
        /// Each call registers the caller's token, so cancelling any MoveNext token also stops all
        /// the producers.
        /// </summary>
        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            cancel.Register(() => _canceller?.Cancel());
            // Once the collection is completed and empty, the end is signalled by the stored
            // error, or else by an empty array.
            if (_operations.IsCompleted)
                return _cacheError != null
                    ? Task.FromException<CursorOperation[]>(_cacheError)
                    : Task.FromResult(Array.Empty<CursorOperation>());

            var results = new List<CursorOperation>();
            // A negative MaxPageSize falls back to 25: -1 gives pages of 25, while 10 gives pages
            // of 10.
            while (results.Count < (_parameters.MaxPageSize < 0 ? Apex27Settings.CursorPageSize : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                        break;
                    // Take blocks until an item arrives. After completion with nothing left it
                    // throws InvalidOperationException, which ends the page with whatever has been
                    // gathered.
                    results.Add(_operations.Take(cancel));
                }
                catch (SystemException ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    break;
                }
            }
            // The error is returned only when this call gathered nothing, so operations queued
            // before a failure still reach the consumer first.
            if (results.Count == 0 && _cacheError != null)
                return Task.FromException<CursorOperation[]>(_cacheError);
            return Task.FromResult(results.ToArray());
        }

        /// <summary>
        /// Nulls the fields after disposing them, so later null-conditional uses in the fetch loop
        /// and MoveNext skip them.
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
