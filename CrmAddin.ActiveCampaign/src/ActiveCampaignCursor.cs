/*
 * Streams contacts to the host as cursor operations: a background task pages through the API and
 * adds operations to a blocking queue, and MoveNext takes them off in pages. The constructor may
 * queue a Reset first and rewind the stored watermark, so the fetch then runs without an
 * updated-after filter. After a full run the settings, with the advanced watermark and reset time,
 * are saved; any failure is kept in _error and reported by MoveNext once the queue is drained.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Networking;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Logging;
using CrmAddin.ActiveCampaign.Api;

namespace CrmAddin.ActiveCampaign
{
  internal class ActiveCampaignCursor : ICursor, IDisposable
  {
    private readonly CursorParameters _parameters;
    private BlockingCollection<CursorOperation> _operations;
    private CancellationTokenSource _canceller;
    private readonly ActiveCampaignAddin _addin;
    private Exception _error;

    public ActiveCampaignCursor(ActiveCampaignAddin addin, CursorParameters parameters)
    {
      _addin = addin;
      _parameters = parameters;
      _operations = new BlockingCollection<CursorOperation>();
      _canceller = new CancellationTokenSource();

      // Decide if we need to reset the cache, in which case the cursor needs to emit a reset first.
      bool doReset = false;
      if(_parameters.StartFromTheBeginning)
      {
        doReset = true;
        Logger.Info($"Resetting cache as requested by cursor parameters");
      }
      else if ((DateTime.UtcNow - _addin.Settings.LastCacheResetUtc) > TimeSpan.FromDays(7))
      {
        doReset = true;
        Logger.Info($"Resetting cache as no reset since {_addin.Settings.LastCacheResetUtc}");
      }
      if(doReset)
      {
        _operations.Add(new CursorOperation(CursorOperationType.Reset, null));
        _addin.Settings.LastCacheResetUtc = DateTime.UtcNow;
        // Default means no updated-after filter, so every contact is fetched again.
        _addin.Settings.NextCacheStartUtc = default;
      }

      StartCacheTasks();
    }

    private void StartCacheTasks()
    {
      Task.Run(async () =>
      {
        try
        {
          await CacheContactsAsync().ConfigureAwait(false);
          // Saved only once every page is queued, so a run that throws leaves the stored watermark
          // unchanged.
          await _addin.Settings.Save().ConfigureAwait(false);
        }
        catch (AggregateException e)
        {
          _error = e;
          foreach (var ex in e.Flatten().InnerExceptions)
          {
            Logger.Exception(ex);
          }
        }
        catch (Exception e)
        {
          _error = e;
          Logger.Exception(e);
        }
        finally
        {
          // The queue is always completed, even on failure, so Take in MoveNext ends instead of
          // blocking forever; MoveNext then throws a kept error.
          _operations.CompleteAdding();
        }
      });
    }

    private async Task CacheContactsAsync()
    {
      // The filter stays fixed for the whole run while NextCacheStartUtc climbs to the newest
      // udate seen, which becomes the next cursor's filter.
      var since = _addin.Settings.NextCacheStartUtc;
      int cacheOffset = 0;
      while (_canceller?.IsCancellationRequested != true)
      {
        var results = await _addin.Client.GetContactsAsync(updatedAfterUtc: since, limit: ActiveCampaignSettings.ApiMaxLimit, offset: cacheOffset)
              .ConfigureAwait(false);

        foreach (var row in results.Contacts)
        {
          var created = (DateTime)row["cdate"];
          var updated = (DateTime)row["udate"];
          if (updated > _addin.Settings.NextCacheStartUtc)
          {
            _addin.Settings.NextCacheStartUtc = updated;
          }
          // A contact created after the filter time is new; an older one is a change. After a
          // reset since is default, so every contact comes out as Added.
          var operation = created > since ? CursorOperationType.Added : CursorOperationType.Changed;
          var rec = _addin.ContactRecordType.GetAddressBookRecordFromJson(row);
          _operations.Add(new CursorOperation(operation, rec));
        }
        cacheOffset += ActiveCampaignSettings.ApiMaxLimit;
        // Offsets step by 100 until they reach the reported total; for a total of 250 the offsets
        // are 0, 100 and 200, then 300 ends the loop.
        if (cacheOffset >= results.Meta.Total)
        {
          break;
        }
      }
    }

    public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
    {
      // Each call links its token to the shared canceller, which the fetch loop checks before
      // every page.
      cancel.Register(() => _canceller?.Cancel());
      if (_operations.IsCompleted)
      {
        if (_error != null)
        {
          return Task.FromException<CursorOperation[]>(_error);
        }
        // No more to do!
        return Task.FromResult(Array.Empty<CursorOperation>());
      }

      var results = new List<CursorOperation>();
      // A negative MaxPageSize means the default page of 100 operations.
      while (results.Count < (_parameters.MaxPageSize < 0 ? 100 : _parameters.MaxPageSize))
      {
        try
        {
          // Wait for next
          if(cancel.IsCancellationRequested)
          {
            break;
          }
          results.Add(_operations.Take(cancel));
        }
        catch(InvalidOperationException)
        {
          // Take throws this once the queue is completed and empty, which ends a final short page.
          break;
        }
        catch(OperationCanceledException)
        {
          break;
        }
      }
      // The queue can complete while Take waits; a failed fetch must not end as an empty page.
      if (results.Count == 0 && _error != null)
      {
        return Task.FromException<CursorOperation[]>(_error);
      }
      return Task.FromResult(results.ToArray());
    }

    #region Implementation of IDisposable
    public void Dispose()
    {
      _operations?.Dispose();
      _operations = null;
      _canceller?.Dispose();
      _canceller = null;
    }
    #endregion
  }
}
