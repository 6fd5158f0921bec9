/*
 * Streams client records to the host as cursor operations. The constructor picks a full fetch or a
 * delta since Settings.LastCacheUtc and may queue a Reset first. It then starts one background
 * task per record type. Each task pages through the list API, fetches each listed client in full,
 * converts it and adds an operation to a blocking queue that MoveNext drains in batches. When
 * every task ends, settings are saved and the queue is marked complete. The first failure is kept
 * and returned by MoveNext once no items remain.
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
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Canopy
{
  internal class CanopyCursor : ICursor
  {
    private readonly CursorParameters _parameters;
    /// <summary>
    /// The producer-consumer queue between the background fetch tasks and MoveNext.
    /// </summary>
    private BlockingCollection<CursorOperation> _operations;
    private CancellationTokenSource _canceller;
    private readonly CanopyAddin _addin;
    private Exception _error;

    public CanopyCursor(CanopyAddin addin, CursorParameters parameters)
    {
      _addin = addin;
      _parameters = parameters;
      _operations = new BlockingCollection<CursorOperation>();
      _canceller = new CancellationTokenSource();

      bool reset = false;
      // StartFromTheBeginning fetches everything from DateTime.MinValue. Otherwise, if the last
      // reset is more than 14 days old (say 20 days ago), a Reset is queued ahead of all records
      // and the delta start is cleared.
      if(parameters.StartFromTheBeginning)
      {
        _addin.Settings.LastCacheUtc = DateTime.MinValue;
        _addin.Settings.LastCacheResetUtc = DateTime.UtcNow;
      }
      else if(DateTime.UtcNow - _addin.Settings.LastCacheResetUtc > TimeSpan.FromDays(14))
      {
        reset = true;
        Logger.Info("Resetting cache as no reset since " + _addin.Settings.LastCacheResetUtc);
      }
      if(reset)
      {
        _operations.Add(new CursorOperation(CursorOperationType.Reset, null));
        _addin.Settings.LastCacheUtc = default;
        _addin.Settings.LastCacheResetUtc = DateTime.UtcNow;
      }
      StartCacheTasks(_addin.Settings.LastCacheUtc);
    }

    private void StartCacheTasks(DateTime modifiedSinceUtc)
    {
      // The tasks are created before Task.Run, so every record type starts fetching at once and
      // they run concurrently.
      var tasks = new List<Task>(_addin.RecordTypes.Select(rt => CacheRecordTypeAsync(rt as CrmRecordType, modifiedSinceUtc)));
      Task.Run(async () =>
      {
        try
        {
          await Task.WhenAll(tasks).ConfigureAwait(false);
          // save settings may have changed
          await _addin.Settings.Save().ConfigureAwait(false);
        }
        catch(AggregateException ex)
        {
          _error = ex;
          foreach(var iex in ex.Flatten().InnerExceptions)
          {
            Logger.Exception(iex);
          }
        }
        catch(Exception ex)
        {
          _error = ex;
          Logger.Exception(ex);
        }
        finally
        {
          // Adding is marked complete in every case, so MoveNext stops waiting even if a fetch
          // failed; it then reports the kept error.
          _operations.CompleteAdding();
        }
      });
    }

    private async Task CacheRecordTypeAsync(CrmRecordType rt, DateTime modifiedSinceUtc)
    {
      // Captured before the first request, so records changed during this fetch are picked up
      // again by the next delta.
      var startUtc = DateTime.UtcNow;
      // The empty cursor requests the first page.
      string nextCursor = "";
      while (_canceller?.IsCancellationRequested != true)
      {
        var response = await _addin.Client.ListAsync(modifiedSinceUtc, CanopySettings.ApiPageSize, nextCursor).ConfigureAwait(false);
        nextCursor = (string)response["next_cursor"];
        var page = response["clients"] as JArray;
        foreach(JObject record in page.Cast<JObject>())
        {
          // Costs one extra request per listed client; the listing entry itself is still used to
          // decide the operation type.
          var recordAll = await _addin.Client.GetAsync((string)record["id"]).ConfigureAwait(false);
          var rec = rt.GetAddressBookRecordFromJson(recordAll["client"] as JObject);
          var opType = GetOperationType(record, modifiedSinceUtc);
          if(CursorOperationType.Changed == opType)
          {
            // do not update any fields that may have been cahced previously
            foreach(var clearList in rec.Fields.Where(f => FieldType.List == f.Descriptor.FieldType && f.Value != null))
            {
              clearList.Value = null;
            }
          }
          _operations.Add(new CursorOperation(opType, rec));
        }
        // A page shorter than 100 items, or an empty or null cursor, marks the last page.
        if(page.Count < CanopySettings.ApiPageSize || string.IsNullOrEmpty(nextCursor))
        {
          break;
        }
      }
      // On cancellation, LastCacheUtc is left unchanged, so the next cursor refetches this delta.
      if(_canceller?.IsCancellationRequested != false)
      {
        return;
      }
      _addin.Settings.LastCacheUtc = startUtc;
    }

    private static CursorOperationType GetOperationType(JObject obj, DateTime modifiedSinceUtc)
    {
      // Records without "Modified" count as Added. In a full fetch from MinValue, any record with
      // a Modified date counts as Changed; with a start of yesterday midnight, a record modified
      // today is Changed.
      var lastModified = obj["Modified"] != null ? Convert.ToDateTime(obj["Modified"]).ToUniversalTime() : DateTime.MinValue;
      return lastModified > modifiedSinceUtc ? CursorOperationType.Changed : CursorOperationType.Added;
    }

    public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
    {
      cancel.Register(() =>
      {
        _canceller?.Cancel();
      });
      if(_operations.IsCompleted)
      {
        return _error != null ? Task.FromException<CursorOperation[]>(_error) : Task.FromResult(Array.Empty<CursorOperation>());
      }
      var result = new List<CursorOperation>();
      // A negative MaxPageSize means batches of 100; a MaxPageSize of 0 returns an empty batch
      // without taking anything.
      while(result.Count < ((_parameters.MaxPageSize < 0) ? 100 : _parameters.MaxPageSize))
      {
        try
        {
          if(cancel.IsCancellationRequested)
          {
            break;
          }
          // Take blocks until an item arrives. Once adding is complete and the queue is empty,
          // Take throws InvalidOperationException, which ends the batch.
          result.Add(_operations.Take(cancel));
        }
        catch(Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
        {
          break;
        }
      }
      // The error is raised only for an empty batch, so operations queued before the failure are
      // delivered first.
      if(result.Count == 0 && _error != null)
      {
        return Task.FromException<CursorOperation[]>(_error);
      }
      return Task.FromResult(result.ToArray());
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
