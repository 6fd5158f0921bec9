/*
 * Produces the stream of address-book changes for a Zendesk sync. Background tasks fetch users
 * page by page and push Added, Changed or Deleted operations into a blocking queue, and MoveNext
 * hands them out in pages. The constructor picks the start time, queues a Reset ahead of
 * everything else when a full resync is needed, and starts fetching at once. Admin accounts use
 * the incremental user export, while other accounts walk the user list and the deleted-user list
 * concurrently. LastCacheEndTime in the add-in settings is the shared resume point: it moves
 * forward on success and is rolled back, or kept at the last finished page, on failure.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using CrmAddin.Zendesk.Api;

using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Zendesk
{
    class ZendeskCursor : ICursor, IDisposable
    {
        readonly CursorParameters _parameters;
        /// <summary>
        /// Filled by the fetch tasks and drained by MoveNext; CompleteAdding is called once all
        /// fetching ends, so Take stops blocking.
        /// </summary>
        BlockingCollection<CursorOperation>? _operations;
        CancellationTokenSource?  _canceller;
        readonly ZendeskAddin     _addin;
        /// <summary>
        /// Wraps all fetch tasks; Dispose waits on it.
        /// </summary>
        Task?                     _cacheTask;
        /// <summary>
        /// Set by whichever fetch task fails; MoveNext turns it into a faulted task once the queue
        /// is empty.
        /// </summary>
        Exception?                _cacheError;
        /// <summary>
        /// Only users created or updated after this moment are reported as new or changed.
        /// </summary>
        readonly DateTime         _startUtc;
        public ZendeskCursor(ZendeskAddin      addin,
                             CursorParameters  parameters)
        {
            _addin      = addin;
            _operations = new BlockingCollection<CursorOperation>();
            _parameters = parameters;

            // A full resync happens when the last sync ended more than 30 days ago or the caller
            // asks for one. For example, an end 45 days ago queues Reset and starts from the Unix
            // epoch, so every user is reported.
            if (DateTimeOffset.UtcNow - addin.Settings.LastCacheEndTime > TimeSpan.FromDays(30) ||
                _parameters.StartFromTheBeginning)
            {
                _operations.Add(new CursorOperation(CursorOperationType.Reset, null));
                _startUtc = DateTimeOffset.FromUnixTimeSeconds(0).UtcDateTime;
            }
            else
            {
                _startUtc = addin.Settings.LastCacheEndTime.UtcDateTime;
            }

            _canceller = new CancellationTokenSource();
            // Fetching starts here, so the queue may already hold operations when MoveNext is
            // first called.
            StartCacheTasks();
        }

        CursorOperationType GetOperationType(UserRecord user)
        {
            // Inactive users are reported as Deleted even when they come from the user list.
            // Otherwise a user created after the start time is Added and any older one is Changed.
            // With a start time at the epoch, every active user comes out Added.
            if (!user.Active)
            {
                return CursorOperationType.Deleted;
            }

            if (user.CreatedAt > _startUtc)
            {
                return CursorOperationType.Added;
            }

            return CursorOperationType.Changed;
        }
        #region Related to fetching the data used to generate the cursor operations

        void StartCacheTasks()
        {
            var tasks = new List<Task>();

            // Only admins use the incremental export, which moves LastCacheEndTime forward page by
            // page by itself.
            if (_addin.IAmAdmin)
            {
                tasks.Add(IncrementalCacheAsync());
            }
            else
            {
                // Non-admin runs stamp the end time as now before fetching and save it alongside
                // the fetches. The three calls start running as soon as they are made; the list
                // only collects them for waiting.
                _addin.Settings.LastCacheEndTime = DateTimeOffset.UtcNow;
                tasks.Add(AddDeletedOperationsAsync());
                tasks.Add(AddOperationsAsync());
                tasks.Add(_addin.Settings.Save());
            }

            // Waits for every fetch and logs failures; in all cases it marks the queue complete,
            // so a blocked Take in MoveNext returns.
            _cacheTask = Task.Run(async () =>
                                  {
                                      try
                                      {
                                          await Task.WhenAll(tasks)
                                                    .ConfigureAwait(false);
                                      }
                                      catch (AggregateException ae)
                                      {
                                          foreach (var e in ae.Flatten()
                                                              .InnerExceptions)
                                              Logger.Exception(e);
                                      }
                                      finally
                                      {
                                          _operations!.CompleteAdding();
                                      }
                                  }, _canceller!.Token);
        }

        async Task IncrementalCacheAsync()
        {
            try
            {
                // Seeded with EndTime set to _startUtc, so the first request starts from there;
                // each response then supplies the EndTime for the next request until EndOfStream.
                IncrementalUsersResult response = new IncrementalUsersResult
                                                  {
                                                      EndTime = _startUtc
                                                  };
                var pendingOperations = new List<CursorOperation>();

                while (!response.EndOfStream)
                {
                    try
                    {
                        // If this call throws RetryAfterException, response keeps its old value,
                        // so after the delay the same EndTime is requested again.
                        response = await _addin.Client!
                                               .GetUsersIncrementalAsync(response.EndTime)
                                               .ConfigureAwait(false);
                        pendingOperations.Clear();

                        foreach (var user in response.Users)
                        {
                            var type   = GetOperationType(user);
                            var record = user.AsAddressBookRecord(_addin.UserRecordType);

                            if (type != CursorOperationType.Deleted)
                            {
                                // Picture downloads start for each record and are awaited for the
                                // whole page below, so records reach the queue with their pictures
                                // finished.
                                _addin.StartDownloadingPicture(record);
                                // The company name comes from the organizations returned with the
                                // same page, matched by organization id; with no match it stays
                                // null.
                                record.CompanyName = response!.Organizations!
                                                              .FirstOrDefault(o => o.Id == user.OrganizationId)
                                                              ?.Name;
                            }

                            pendingOperations.Add(new CursorOperation(type, record));
                        }

                        await ZendeskAddin.FinishDownloadingPicturesAsync(pendingOperations.Select(op => op.AddressBookRecord))
                                          .ConfigureAwait(false);

                        foreach (var operation in pendingOperations)
                        {
                            _operations!.Add(operation, _canceller!.Token);
                        }

                        // Moved forward only after the page is queued, so the saved end time never
                        // covers users not yet handed out.
                        _addin.Settings.LastCacheEndTime = response.EndTime;
                    }
                    catch (RetryAfterException e)
                    {
                        await Task.Delay(e.RetryIn)
                                  .ConfigureAwait(false);
                    }
                }
            }
            catch (Exception e)
            {
                // Any other error ends the loop, including cancellation while adding to the queue.
                // The finally block still saves the end time of the last completed page.
                _cacheError = e;
                Logger.Exception(e);
            }
            finally
            {
                await _addin.Settings.Save()
                            .ConfigureAwait(false);
            }
        }

        async Task AddDeletedOperationsAsync()
        {
            try
            {
                DeletedUsersCursor response = new DeletedUsersCursor
                                              {
                                                  Meta = new Meta
                                                         {
                                                             HasMore = true
                                                         }
                                              };

                // Seeded with HasMore true and no links, so the first request gets the first page;
                // after that, each page's Links.Next selects the following one.
                while (response?.Meta?.HasMore == true)
                {
                    // The inner loop retries the same page after the server's delay and breaks out
                    // once a page has been processed.
                    while (true)
                    {
                        try
                        {
                            response = await _addin.Client!
                                                   .ListDeletedUsersAsync(response?.Links?.Next)
                                                   .ConfigureAwait(false);


                            foreach (var user in response.DeletedUsers)
                            {
                                // Only users whose UpdatedAt is after the start time are reported
                                // as deleted.
                                if (user.UpdatedAt > _startUtc)
                                {
                                    _operations!.Add(new CursorOperation(CursorOperationType.Deleted,
                                                                         user.AsAddressBookRecord(_addin.UserRecordType)
                                                                        ), _canceller!.Token
                                                    );
                                }
                            }
                            break;
                        }
                        catch (RetryAfterException e)
                        {
                            await Task.Delay(e.RetryIn)
                                      .ConfigureAwait(false);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _cacheError = e;
                Logger.Exception(e);
                // The end time stamped before fetching is put back, so the next sync fetches
                // these users again.
                _addin.Settings.LastCacheEndTime = _startUtc;
                await _addin.Settings.Save().ConfigureAwait(false);
            }
        }

        async Task AddOperationsAsync()
        {
            try
            {
                UsersCursor response = new UsersCursor
                                       {
                                           Meta = new Meta
                                                  {
                                                      HasMore = true
                                                  }
                                       };

                var pendingOperations = new List<CursorOperation>();

                // Same paging and retry scheme as the deleted-user walk.
                while ( response?.Meta?.HasMore == true)
                {
                    while (true)
                    {
                        try
                        {
                            response = await _addin.Client!
                                                   .ListUsersAsync(response?.Links?.Next)
                                                   .ConfigureAwait(false);
                            pendingOperations.Clear();

                            foreach (var user in response.Users)
                            {
                                // Users not updated since the start time are skipped; with the
                                // epoch as the start, none are skipped.
                                if (user.UpdatedAt < _startUtc)
                                {
                                    continue;
                                }

                                var type   = GetOperationType(user);
                                var record = user.AsAddressBookRecord(_addin.UserRecordType);

                                if (type != CursorOperationType.Deleted)
                                {
                                    _addin.StartDownloadingPicture(record);
                                    record.CompanyName = response.Organizations!
                                                                 .FirstOrDefault(o => o.Id == user.OrganizationId)
                                                                ?.Name;
                                }

                                pendingOperations.Add(new CursorOperation(type, record));

                            }

                            await ZendeskAddin.FinishDownloadingPicturesAsync(pendingOperations.Select(op => op.AddressBookRecord))
                                              .ConfigureAwait(false);

                            foreach (var operation in pendingOperations)
                            {
                                _operations!.Add(operation, _canceller!.Token);
                            }

                            break;
                        }
                        catch (RetryAfterException e)
                        {
                            await Task.Delay(e.RetryIn)
                                      .ConfigureAwait(false);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _cacheError = e;
                Logger.Exception(e);
                // The end time stamped before fetching is put back, so the next sync fetches
                // these users again.
                _addin.Settings.LastCacheEndTime = _startUtc;
                await _addin.Settings.Save().ConfigureAwait(false);
            }

        }
        #endregion

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Cancelling this call cancels the whole cursor, which stops the fetch tasks as well.
            cancel.Register(() => _canceller!.Cancel());

            // A failed fetch is reported once the queue is drained, so the run counts as failed.
            if (_operations!.IsCompleted)
            {
                return _cacheError != null
                    ? Task.FromException<CursorOperation[]>(_cacheError)
                    : Task.FromResult(Array.Empty<CursorOperation>());
            }

            var next = new List<CursorOperation>();

            // The page size is MaxPageSize, or 1 when it is negative. For example, 50 collects up
            // to 50 operations, and zero collects none and returns an empty page.
            while (next.Count < (_parameters.MaxPageSize < 0 ? 1 : _parameters.MaxPageSize))
            {
                try
                {
                   if(cancel.IsCancellationRequested)
                       break;
                    // Take blocks until an operation arrives. It throws OperationCanceledException
                    // on cancel and InvalidOperationException once the queue is completed and
                    // empty; both end the page early with what was collected so far.
                    next.Add(_operations.Take(cancel));
                }
                catch (Exception ex) when(ex is OperationCanceledException || ex is InvalidOperationException)
                {
                    break;
                }
            }

            // An error is reported only when the page comes back empty, so operations queued
            // before the failure still reach the caller first.
            if (next.Count == 0 && _cacheError != null)
                return Task.FromException<CursorOperation[]>(_cacheError);
            // All waiting happens synchronously above, so the returned task is already complete.
            return Task.FromResult(next.ToArray());
        }

        public void Dispose()
        {
            // The fetch tasks are stopped and awaited first, so neither the queue nor the task is
            // disposed while they still run.
            _canceller?.Cancel();
            try
            {
                _cacheTask?.Wait();
            }
            catch (AggregateException)
            {
            }
            // Nulling each field after disposal turns a second Dispose call into null checks only.
            _operations?.Dispose();
            _operations = null;
            _canceller?.Dispose();
            _canceller = null;
            _cacheTask?.Dispose();
            _cacheTask = null;
        }
    }
}
