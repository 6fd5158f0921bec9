/*
 * Streams added, changed and deleted Carerix records to a cursor consumer. The constructor starts
 * one background fetch for each enabled entity type. Each fetch pages through records modified
 * since the stored mark and adds operations to a blocking queue, which MoveNext drains page by
 * page. A watcher task waits for all fetches, saves the new mark on success, puts back the old
 * mark on cancellation or failure, and completes the queue in every case. Cancelling a token
 * passed to MoveNext cancels the shared source and so stops every fetch.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Carerix.Api;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Carerix
{
    internal class CarerixCursor : ICursor, IDisposable
    {
        private readonly CursorParameters _parameters;
        private readonly CarerixAddin _addin;
        /// <summary>
        /// The queue is unbounded, so producers never wait. Take in MoveNext blocks until an item
        /// arrives or adding is completed.
        /// </summary>
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        /// <summary>
        /// Set by the watcher task before it completes the queue, so MoveNext sees it once
        /// IsCompleted is true.
        /// </summary>
        private Exception _cacheError;

        public CarerixCursor(CarerixAddin addin, CursorParameters parameters)
        {
            _parameters = parameters;
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();
            _addin = addin;
            // Resetting the mark to MinValue makes every record be listed again. This change is
            // only in memory until Settings.Save runs.
            if (parameters.StartFromTheBeginning)
            {
                _addin.Settings.LastCacheUtc = DateTime.MinValue;
            }
            StartCacheTasks(_addin.Settings.LastCacheUtc);
        }

        private void StartCacheTasks(DateTime fromUtc)
        {
            var tasks = new List<Task>();
            foreach (var entityType in _addin.EnabledEntityTypes)
            {
                // Each GetOperations call starts running immediately, so the entity types are
                // fetched concurrently.
                tasks.Add(GetOperations(entityType, fromUtc));
            }
            _ = Task.Run(async () =>
              {
                  try
                  {
                      await Task.WhenAll(tasks).ConfigureAwait(false);
                      // The fetch loops stop without throwing when they see cancellation between
                      // records or pages, so this check is what detects a cancelled run.
                      if (_canceller.IsCancellationRequested)
                      {
                          // A cancelled run keeps the earlier mark, so records not yet delivered
                          // come again next time.
                          _addin.Settings.LastCacheUtc = fromUtc;
                          return;
                      }
                      // Saves the whole settings object, including the mark that GetOperations
                      // moved forward, to the storage the settings were loaded from.
                      await _addin.Settings.Save().ConfigureAwait(false);
                  }
                  catch (AggregateException age)
                  {
                      // A failed run keeps the earlier mark too, and MoveNext reports the failure.
                      _addin.Settings.LastCacheUtc = fromUtc;
                      _cacheError = age;
                      foreach (var e in age.Flatten().InnerExceptions)
                      {
                          Logger.Exception(e, nameof(StartCacheTasks));
                      }
                  }
                  catch (Exception ex)
                  {
                      _addin.Settings.LastCacheUtc = fromUtc;
                      _cacheError = ex;
                      Logger.Exception(ex, nameof(StartCacheTasks));
                  }
                  finally
                  {
                      // Always completes the queue, even on failure, so MoveNext stops waiting and
                      // returns an empty page or the failure.
                      _operations.CompleteAdding();
                  }
              });
        }

        /// <summary>
        /// Pages hold 500 records and start at offset 0. For example, pages of 500, 500 and 120
        /// records use offsets 0, 500 and 1000, and the short third page ends the loop. With
        /// exactly 1000 records, a third request returns nothing and ends the loop. runStartUtc is
        /// taken before the first request so that records changed during the run are picked up next
        /// time.
        /// </summary>
        private async Task GetOperations(CrmEntityType entityType, DateTime modifiedSinceUtc)
        {
            var start = 0;
            var count = 500;
            var runStartUtc = DateTime.UtcNow;
            while (!_canceller.IsCancellationRequested)
            {
                var page = await entityType.ListAsync(_addin, modifiedSinceUtc, start, count, _canceller.Token).ConfigureAwait(false);
                start += count;
                foreach (var entity in page)
                {
                    var op = GetOperationType(entity, modifiedSinceUtc);
                    var abr = entityType.CreateAbrFromEntity(_addin, entity);
                    // Live records wait for their photos before being queued, so consumers receive
                    // loaded images. Deleted records instead have every non-null image field
                    // cleared.
                    if (op != CursorOperationType.Deleted)
                    {
                        await CarerixAddin.AwaitPhotosAsync(abr).ConfigureAwait(false);
                    }
                    else
                    {
                        foreach (var f in abr.Fields.Where((f) => FieldType.Image == f.Descriptor.FieldType && f.Value != null))
                        {
                            f.Value = null;
                        }
                    }
                    _operations.Add(new CursorOperation(op, abr));
                    // Stops partway through a page. The mark below is still set, but the watcher
                    // restores the earlier one because the run was cancelled.
                    if (_canceller.IsCancellationRequested)
                    {
                        break;
                    }
                }
                // Set after each page to the time the run began querying; a cancelled run restores
                // the earlier mark.
                _addin.Settings.LastCacheUtc = runStartUtc;
                if (count > page.Count())
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Deletion wins. Otherwise a record created after the mark is Added and any other record
        /// is Changed. Example: with a mark of 10:00, a record created at 11:00 is Added, and one
        /// created at 09:00 and edited later is Changed. With the MinValue mark, every non-deleted
        /// record of these types counts as Added. Entities of any other type keep MinValue and are
        /// always Changed.
        /// </summary>
        private static CursorOperationType GetOperationType(CrmEntity entity, DateTime modifiedSinceUtc)
        {
            var isDeleted = false;
            var createdUtc = DateTime.MinValue;
            switch (entity)
            {
                case Api.CRCompanyEntity company:
                    isDeleted = company.Deleted;
                    createdUtc = company.CreationDate.UtcDateTime;
                    break;
                case Api.CREmployeeEntity person:
                    isDeleted = person.Deleted;
                    createdUtc = person.CreationDate.UtcDateTime;
                    break;
                case Api.CRUserEntity user:
                    isDeleted = user.Deleted;
                    createdUtc = user.CreationDate.UtcDateTime;
                    break;
            }
            if (isDeleted)
            {
                return CursorOperationType.Deleted;
            }
            else if (createdUtc > modifiedSinceUtc)
            {
                return CursorOperationType.Added;
            }
            else
            {
                return CursorOperationType.Changed;
            }
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Cancelling this token cancels the whole cursor, including the background fetches,
            // not just this call.
            cancel.Register(() => _canceller.Cancel());
            if (_operations.IsCompleted)
            {
                if (_cacheError != null)
                    return Task.FromException<CursorOperation[]>(_cacheError);
                return Task.FromResult(Array.Empty<CursorOperation>());
            }
            var list = new List<CursorOperation>();
            // A negative MaxPageSize is treated as 1. A MaxPageSize of 0 skips the loop and
            // returns an empty page without waiting.
            while (list.Count < (_parameters.MaxPageSize < 0 ? 1 : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                    {
                        break;
                    }
                    // Blocks until an item arrives. InvalidOperationException means adding is
                    // complete and the queue is empty, so the page ends early. A short page
                    // therefore means the queue ended or the call was cancelled.
                    list.Add(_operations.Take(cancel));
                }
                catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    break;
                }
            }
            // A failure that ended the queue while this call waited is reported here.
            if (list.Count == 0 && _cacheError != null)
                return Task.FromException<CursorOperation[]>(_cacheError);
            return Task.FromResult(list.ToArray());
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
