/*
 * Streams address-book changes from the server as pages of cursor operations. The constructor
 * queues a reset when asked to, or when the last cache is over 14 days old, then starts one fetch
 * task per record type. Records with a photo go to a second queue; all others go straight to the
 * operations queue. When every fetch ends, each held record gets its photo, the new cache times
 * are applied and saved, and the operations queue is completed. MoveNext blocks while it takes up
 * to a page of operations, and it reports a stored error only when it has nothing else to return.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Vantagepoint.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Vantagepoint
{
    internal class VantagepointCursor : ICursor
    {
        public VantagepointCursor(VantagepointAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _needPhotos = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();

            // A cache that was never made has a default time, so the age in days is huge and a
            // reset follows; one made 15 days ago also resets.
            if (_parameters.StartFromTheBeginning || (DateTime.UtcNow - _addin.Settings.LastCacheUtc).TotalDays > 14)
            {
                Logger.Info("Resetting cache. Last cache: " + (_addin.Settings.LastCacheUtc == default ? "never" : _addin.Settings.LastCacheUtc.ToString("u")));
                // Queued first, so the consumer sees Reset before any Added or Changed record.
                _operations.Add(new CursorOperation(CursorOperationType.Reset, null));
                // Setting the three times to default makes every type fetch all its records.
                _addin.Settings.LastContactCache = default;
                _addin.Settings.LastFirmCache = default;
                _addin.Settings.LastEmployeeCache = default;
            }
            // Changed in memory now and saved only on the success path below.
            _addin.Settings.LastCacheUtc = DateTime.UtcNow;
            StartCacheTasks();
        }


        void StartCacheTasks()
        {
            // The List constructor enumerates the Select, so every fetch starts here at once.
            var tasks = new List<Task<Action>>(_addin.RecordTypes
                .Select(rt => CacheRecordsAsync((VantagepointRecordType) rt)));

            // Cache photos and complete cursor!
            _ = Task.Run(async () => 
            {
                try
                {
                    // Each result is an action that writes one type's cache time; none runs until
                    // the photos are done.
                    var setCacheTimes = await Task.WhenAll(tasks).ConfigureAwait(false);
                    await DownloadPhotos().ConfigureAwait(false);
                    // Cache times are applied and saved only when nothing was cancelled; a
                    // disposed canceller counts as cancelled.
                    if (!(_canceller?.IsCancellationRequested ?? true))
                    {
                        foreach (var setCacheTime in setCacheTimes)
                            setCacheTime();
                        await _addin.Settings.Save().ConfigureAwait(false);
                    }
                }
                catch (AggregateException ex)
                {
                    // A failed fetch is kept for MoveNext to report; a cancelled one is not.
                    if (_canceller?.IsCancellationRequested != true) _error = ex;
                    foreach (var e in ex.Flatten().InnerExceptions)
                        Logger.Exception(e);
                }
                catch (Exception ex)
                {
                    if (_canceller?.IsCancellationRequested != true) _error = ex;
                    Logger.Exception(ex);
                }
                finally
                {
                    // Always completes the queue, even after errors, so MoveNext stops waiting and
                    // returns an empty page, or the kept error.
                    _operations.CompleteAdding();
                }
            });
        }

        /// <summary>
        /// Pages through records changed after this type's last cache time, then returns what sets
        /// the newest ModDate seen as the next starting point, once the held-back photo records are
        /// added too.
        /// </summary>
        async Task<Action> CacheRecordsAsync(VantagepointRecordType recordType)
        {
            // Any type that is neither firm nor employee uses the contact time.
            var after = recordType is VantagepointFirmRecordType ? _addin.Settings.LastFirmCache :
                recordType is VantagepointEmployeeRecordType ? _addin.Settings.LastEmployeeCache :
                _addin.Settings.LastContactCache;
            var newestModDate = after;

            var page = 1;
            while (_canceller?.IsCancellationRequested != true)
            {
                // Page numbers start at 1 and go up by one for each request.
                var items = await _addin.Client.ListAsync(recordType.Id, recordType.FieldList, after, page++, _canceller?.Token ?? CancellationToken.None).ConfigureAwait(false);
                foreach (JObject item in items.Cast<JObject>())
                {
                    if (_canceller?.IsCancellationRequested ?? true)
                        break;

                    var ar = recordType.GetAddressBookRecordFromJson(item);
                    var modDate = (DateTime)item["ModDate"];
                    if (modDate > newestModDate)
                        newestModDate = modDate;

                    // A record created after the last cache time is Added, even if it was also
                    // modified; an older record that was modified is Changed. With after at
                    // default, as on a full fetch, nearly every record is Added.
                    var op = new CursorOperation((DateTime)item["CreateDate"] > after ? CursorOperationType.Added : CursorOperationType.Changed, ar);
                    
                    // Records with a photo are held back and reach the consumer only after all
                    // fetches finish, behind the records without one.
                    if ((int)item["HasPhoto"] == 1)
                        _needPhotos.Add(op);
                    else
                        _operations.Add(op);
                }

                // A short page ends paging. For example, 450 records come as pages of 200, 200 and
                // 50; exactly 400 records need a fourth, empty page.
                if (items.Count < VantagepointSettings.CachePageSize)
                    break;
            }

            // Returned as an action so the time is written only after every type and every photo
            // has succeeded.
            if (recordType is VantagepointFirmRecordType)
                return () => _addin.Settings.LastFirmCache = newestModDate;
            else if (recordType is VantagepointEmployeeRecordType)
                return () => _addin.Settings.LastEmployeeCache = newestModDate;
            else
                return () => _addin.Settings.LastContactCache = newestModDate;
        }

        async Task GetPhotoAndAddOpAsync(CursorOperation cop)
        {
            try
            {
                var ar = cop.AddressBookRecord;
                var photoField = ar.GetFields(FieldWellKnownName.Picture).FirstOrDefault();
                if (photoField != null)
                {
                    // Only the part of the id after the first ':' is sent; with no ':', IndexOf
                    // gives -1, plus one is 0, and the whole id is used.
                    var photo = await _addin.Client.GetPhotoAsync(ar.Type.Id, ar.Id.Substring(ar.Id.IndexOf(':') + 1), _canceller?.Token ?? CancellationToken.None).ConfigureAwait(false);
                    photoField.Value = photo;
                }

                _operations.Add(cop);
            }
            catch (Exception ex)
            {
                // A record whose photo download fails is logged and added without its photo.
                Logger.Warning($"Failed to download photo for {cop.AddressBookRecord?.Id}: {ex}");
                var photoField = cop.AddressBookRecord?.GetFields(FieldWellKnownName.Picture).FirstOrDefault();
                if (photoField != null)
                    photoField.Value = null;
                _operations.Add(cop);
            }
        }

        async Task DownloadPhotos()
        {
            // Safe to complete here because all fetch tasks have ended, and it lets the loop stop
            // once the queue is empty.
            _needPhotos.CompleteAdding();
            Logger.Info($"Downloading {_needPhotos.Count} photos and adding operations...");
            // Photos are fetched one at a time, in queue order.
            while (_needPhotos?.IsCompleted != true && _canceller?.IsCancellationRequested != true)
            {
                try
                {
                    // Take on an empty, completed queue throws InvalidOperationException, which
                    // ends the loop through the filter below.
                    var op = _needPhotos.Take(_canceller?.Token ?? CancellationToken.None);
                    await GetPhotoAndAddOpAsync(op).ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    // Ignore.
                    return;
                }
            }
        }

        /// <summary>
        /// Every call registers its token, so cancelling any call's token also stops the background
        /// fetching.
        /// </summary>
        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            cancel.Register(() => _canceller?.Cancel());
            // Once the queue is drained and completed, later calls get the stored error or an
            // empty page.
            if (_operations.IsCompleted)
                return _error != null ? Task.FromException<CursorOperation[]>(_error) : Task.FromResult(Array.Empty<CursorOperation>());

            var ops = new List<CursorOperation>();

            // A negative MaxPageSize means 200; for example, -1 allows up to 200 operations.
            while (ops.Count < (_parameters.MaxPageSize < 0 ? 200 : _parameters.MaxPageSize))
            {
                if (cancel.IsCancellationRequested)
                    break;

                try
                {
                    // Blocks until an operation arrives, the queue completes or the token fires;
                    // the last two throw and end the page early.
                    ops.Add(_operations.Take(cancel));
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    break;
                }
            }
            // The error is raised only on an empty page, so operations queued before the failure
            // are delivered first.
            if (ops.Count == 0 && _error != null)
                return Task.FromException<CursorOperation[]>(_error);
            return Task.FromResult(ops.ToArray());
        }


        /// <summary>
        /// Background code checks _canceller for null and treats a disposed cursor as cancelled.
        /// </summary>
        public void Dispose()
        {
            _operations?.Dispose();
            _operations = null;
            _canceller?.Dispose();
            _canceller = null;
            _needPhotos?.Dispose();
            _needPhotos = null;
        }


        readonly CursorParameters _parameters;
        BlockingCollection<CursorOperation> _operations;
        BlockingCollection<CursorOperation> _needPhotos;
        CancellationTokenSource _canceller;
        readonly VantagepointAddin _addin;
        Exception _error;
    }
}
