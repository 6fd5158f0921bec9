/*
 * Feeds an address-book change cursor from a remote sync. The constructor may reset the stored
 * sync positions and queue a Reset operation, then starts background loops for contacts, accounts
 * and deletions that push CursorOperation items into one blocking queue. MoveNext takes pages from
 * that queue and blocks until a page fills, the queue completes or the caller cancels. The loops
 * advance the timestamps on the shared settings page by page and save them when they finish.
 * Dispose cancels the loops, waits for them and then releases the queue and the canceller.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.ExactOnline.Types;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;

namespace CrmAddin.ExactOnline
{
    class ExactOnlineCursor : ICursor, IDisposable
    {
        private readonly ExactOnlineAddin _addin;
        private readonly CursorParameters _parameters;
        /// <summary>
        /// Producer-consumer queue with the sync loops as producers and MoveNext as the only
        /// consumer; CompleteAdding is called once, when every loop has ended.
        /// </summary>
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        /// <summary>
        /// Written in the catch block before the finally completes the queue, so once MoveNext sees
        /// a completed queue the error is already recorded.
        /// </summary>
        private Exception _syncError;
        private Task _syncing;

        public ExactOnlineCursor(ExactOnlineAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;

            _canceller = new CancellationTokenSource();
            _operations = new BlockingCollection<CursorOperation>();

            // A full resync happens when the caller asks for one, when the client's division move
            // date is later than the stored one, when the stored date is DateTime.MaxValue, or
            // when the last deleted-records sync is more than 60 days old (for example 61 days
            // ago).
            var needToClearCache = _parameters.StartFromTheBeginning
                || addin.RestClient.DivisionMoveDate > addin.Settings.LastDivisionMoveDate
                || addin.Settings.LastDivisionMoveDate == DateTime.MaxValue
                || DateTime.UtcNow - addin.Settings.LastSyncDeletedUtc > TimeSpan.FromDays(60);
            if (needToClearCache)
            {
                addin.Settings.ContactsTimestamp = addin.Settings.AccountsTimestamp = addin.Settings.DeletedTimestamp = 0;
                addin.Settings.LastSyncDeletedUtc = DateTime.MinValue;
                // Queued before any loop starts, so the consumer receives Reset ahead of every
                // change from the fresh sync.
                _operations.Add(new CursorOperation(CursorOperationType.Reset));
                addin.Settings.LastDivisionMoveDate = addin.RestClient.DivisionMoveDate;
                addin.Settings.Save();
            }

            StartCacheTasks();
        }

        private void StartCacheTasks()
        {
            var tasks = new List<Task>();
            // The match is ordinal and case-sensitive; only a record type with Id exactly
            // "Contacts" starts the contacts loop, and any other record type starts the accounts
            // loop, while the deletions loop always runs.
            if (_addin.RecordTypes.Any(rt => "Contacts".Equals(rt.Id, StringComparison.Ordinal)))
            {
                tasks.Add(SyncContacts());
            }
            if (_addin.RecordTypes.Any(rt => !"Contacts".Equals(rt.Id, StringComparison.Ordinal)))
            {
                tasks.Add(SyncAccounts());
            }
            tasks.Add(SyncDeleted());

            // Failures in any sync loop are logged and then reported by MoveNext; CompleteAdding in
            // finally always runs so MoveNext never waits forever on an abandoned queue.
            _syncing = Task.Run(async () =>
            {
                // The await rethrows only the first failure, so the recorded error and the log use
                // whenAll.Exception, which holds every failed loop's exception.
                var whenAll = Task.WhenAll(tasks);
                try
                {
                    await whenAll.ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    _syncError = whenAll.Exception ?? ex;
                    foreach (var exception in whenAll.Exception?.Flatten().InnerExceptions ?? Enumerable.Empty<Exception>())
                    {
                        Logger.Exception(exception);
                    }
                }
                finally
                {
                    _operations.CompleteAdding();
                }
            }, _canceller.Token);
        }

        /// <summary>
        /// Returns the timestamp of the last entity handled, which becomes the next sync position;
        /// it is the given position if none was handled, so the position never falls back.
        /// </summary>
        private long AddOperations(Entity[] entities, long position)
        {
            long max = position;
            foreach (var entity in entities)
            {
                if (_canceller.IsCancellationRequested)
                {
                    break;
                }
                // Entities whose start date lies in the future produce no operation but still move
                // the position forward, so the next page follows them.
                if (entity.StartDate <= DateTime.UtcNow)
                {
                    CursorOperationType type;
                    // No end date (a null leaves the default) or one still ahead maps to
                    // InsertOrUpdate, an end date that has passed to Delete; delete records carry no fields.
                    if (entity.EndDate == default(DateTime) || entity.EndDate > DateTime.UtcNow)
                    {
                        type = CursorOperationType.Changed;
                    }
                    else
                    {
                        type = CursorOperationType.Deleted;
                    }
                    // Entities without a matching record type produce no operation, but the
                    // position below still moves past them.
                    var rt = _addin.GetRecordType(entity);
                    if (rt != null)
                    {
                        var operation = new CursorOperation(type, new AddressBookRecord(rt, entity.ID, type == CursorOperationType.Deleted ? new AddressBookField[0] : entity.GetABFields()));
                        _operations.Add(operation);
                    }
                }
                // The position is taken from the last entity, not the largest, so it assumes each
                // page arrives in timestamp order.
                max = entity.Timestamp;
            }
            return max;
        }

        private async Task SyncAccounts()
        {
            while (!_canceller.IsCancellationRequested)
            {
                // The loop ends on an empty page or on cancellation; each page restarts from the
                // position stored in the settings by the previous page.
                var accounts = await _addin.RestClient.Sync<Account>(_addin.Settings.AccountsTimestamp).ConfigureAwait(false);
                if (accounts.Length == 0)
                {
                    break;
                }
                // Example: with AccountsTimestamp 100 and a page whose last handled entity has
                // timestamp 150, the stored position becomes 150; a cancellation mid-page leaves
                // it at the last entity handled.
                _addin.Settings.AccountsTimestamp = AddOperations(accounts, _addin.Settings.AccountsTimestamp);
            }
            await _addin.Settings.Save().ConfigureAwait(false);
        }

        private async Task SyncContacts()
        {
            while (!_canceller.IsCancellationRequested)
            {
                var contacts = await _addin.RestClient.Sync<Contact>(_addin.Settings.ContactsTimestamp).ConfigureAwait(false);
                if (contacts.Length == 0)
                {
                    break;
                }

                // All pictures of the page are fetched concurrently and stored on the contacts
                // before AddOperations builds records from those same contacts.
                await Task.WhenAll(contacts.Select(c => DownloadContactPictureAsync(c))).ConfigureAwait(false);

                _addin.Settings.ContactsTimestamp = AddOperations(contacts, _addin.Settings.ContactsTimestamp);
            }
            await _addin.Settings.Save().ConfigureAwait(false);
        }

        /// <summary>
        /// Every failure is logged and swallowed, so a bad image cannot fault the Task.WhenAll in
        /// SyncContacts and end the contacts loop.
        /// </summary>
        private async Task DownloadContactPictureAsync(Contact c)
        {
            try
            {
                if (string.IsNullOrEmpty(c.PictureThumbnailUrl))
                {
                    return;
                }
                // Placeholder thumbnails are skipped and leave Picture unchanged.
                if (c.PictureThumbnailUrl.EndsWith("/placeholder_contact_myeol.png", StringComparison.Ordinal))
                {
                    return;
                }
                var image = await _addin.RestClient.DownloadImage(c.PictureThumbnailUrl).ConfigureAwait(false);
                c.Picture = Convert.ToBase64String(image.Buffer);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        private async Task SyncDeleted()
        {
            var contactsAbrt = _addin.RecordTypes.FirstOrDefault(rt => "Contacts".Equals(rt.Id, StringComparison.Ordinal));
            var otherAbrts = _addin.RecordTypes.Where(rt => !"Contacts".Equals(rt.Id, StringComparison.Ordinal));
            // Stamped when the loop starts, which feeds the 60-day check in the constructor on the
            // next cursor.
            _addin.Settings.LastSyncDeletedUtc = DateTime.UtcNow;

            while (!_canceller.IsCancellationRequested)
            {
                var deleted = await _addin.RestClient.SyncDeleted(_addin.Settings.DeletedTimestamp).ConfigureAwait(false);
                if (deleted.Length == 0)
                {
                    break;
                }
                foreach (var item in deleted)
                {
                    if (_canceller.IsCancellationRequested)
                    {
                        break;
                    }
                    // Items from other divisions produce no operation but still advance
                    // DeletedTimestamp.
                    var isMy = item.Division == _addin.RestClient.Division;
                    if (isMy)
                    {
                        // Type 5 yields one delete for the contacts record type, if present; type
                        // 2 yields one delete with the same ID for each non-contact record type;
                        // other types yield nothing.
                        if (item.EntityType == 5)
                        {
                            if (contactsAbrt != null)
                            {
                                _operations.Add(new CursorOperation(CursorOperationType.Deleted, new AddressBookRecord(contactsAbrt, item.ID)));
                            }
                        }
                        else if (item.EntityType == 2)
                        {
                            foreach (var rt in otherAbrts)
                            {
                                _operations.Add(new CursorOperation(CursorOperationType.Deleted, new AddressBookRecord(rt, item.ID)));
                            }
                        }
                    }
                    // Advanced per item, so a cancellation inside a page resumes after the last
                    // item handled.
                    _addin.Settings.DeletedTimestamp = item.Timestamp;
                }
            }
            await _addin.Settings.Save().ConfigureAwait(false);
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Cancelling the token of any MoveNext call cancels the shared source and so stops all
            // sync loops, not only this wait.
            cancel.Register(() => _canceller?.Cancel());

            if (_operations.IsCompleted)
            {
                if (_syncError != null)
                {
                    return Task.FromException<CursorOperation[]>(_syncError);
                }
                return Task.FromResult(new CursorOperation[0]);
            }

            var result = new List<CursorOperation>();

            // A negative MaxPageSize means 100; zero skips the loop and returns an empty page, or
            // the recorded error. The call returns only when the page is full, the queue is
            // completed and empty, or the token is cancelled.
            while (result.Count < (_parameters.MaxPageSize < 0 ? 100 : _parameters.MaxPageSize))
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                    {
                        break;
                    }
                    // Take blocks for the next item; it throws OperationCanceledException on
                    // cancellation and InvalidOperationException once the queue is completed and
                    // drained.
                    result.Add(_operations.Take(cancel));
                }
                catch (Exception e) when (e is OperationCanceledException || e is InvalidOperationException)
                {
                    // Canceled or completed
                    break;
                }
            }

            // A failure that ended the queue while this call waited is reported here.
            if (result.Count == 0 && _syncError != null)
            {
                return Task.FromException<CursorOperation[]>(_syncError);
            }
            return Task.FromResult(result.ToArray());
        }

        public void Dispose()
        {
            // The sync loops are cancelled and awaited first, so none of them touches the queue or
            // the canceller after they are disposed.
            _canceller?.Cancel();
            try
            {
                // Waiting first keeps the loops from adding to the queue after it is disposed.
                _syncing?.Wait();
            }
            catch (AggregateException)
            {
                // Cancelled before it started.
            }
            // Fields are set to null, so a later call to Dispose skips work already done and a
            // cancellation registered by MoveNext finds no source to cancel.
            _operations?.Dispose();
            _operations = null;

            _canceller?.Dispose();
            _canceller = null;
        }
    }
}
