/*
 * Streams each record type of the add-in as Added operations. The constructor starts one paging
 * task per record type, each pushing records into a shared blocking collection, and MoveNext
 * drains that collection in batches. When all tasks end, settings are saved and the collection is
 * marked complete, so MoveNext then returns an empty batch or the stored error.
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

namespace CrmAddin.HousecallPro
{
	internal class HousecallProCursor : ICursor
	{
		private readonly CursorParameters _parameters;
		private BlockingCollection<CursorOperation> _operations;
		private CancellationTokenSource _canceller;
		private readonly HousecallProAddin _addin;
		/// <summary>
		/// The background task sets this on failure, and MoveNext reports it once the queue is
		/// empty.
		/// </summary>
		private Exception _cacheError;

		public HousecallProCursor(HousecallProAddin addin, CursorParameters parameters)
		{
			_addin = addin;
			_parameters = parameters;
			_operations = new BlockingCollection<CursorOperation>();
			_canceller = new CancellationTokenSource();

			StartCacheTasks();
		}

		private void StartCacheTasks()
		{
			// Select runs inside the List constructor, so every caching task starts here,
			// concurrently, before Task.Run awaits them.
			var tasks = new List<Task>(_addin.RecordTypes.Select(rt => CacheRecordsAsync((CrmRecordType)rt)));
			Task.Run(async () =>
			{
				try
				{
					await Task.WhenAll(tasks).ConfigureAwait(false);
					await _addin.Settings.Save().ConfigureAwait(false);
				}
				// Cache tasks catch any exceptions they throw and store them in the .Exception property.
				// Aggregate those together as well as any exception this task encountered.
				catch (AggregateException agx)
				{
					_cacheError = agx.Flatten();
					foreach (var x in agx.Flatten().InnerExceptions)
					{
						Logger.Exception(x);
					}
				}
				catch (Exception x)
				{
					_cacheError = x;
					Logger.Exception(x);
				}
				finally
				{
					// Completing the collection in every case lets a blocked Take end and lets
					// MoveNext detect the end.
					_operations.CompleteAdding();
				}
			});
		}

		private async Task CacheRecordsAsync(CrmRecordType rt)
		{
			int page = 0;
			// Cancellation is checked only between pages, so records from a page already requested
			// are still queued.
			while (_canceller?.IsCancellationRequested != true)
			{
				var res = await _addin.Client.GetListAsync(rt.Id, "", ++page, HousecallProSettings.MaxPageSize).ConfigureAwait(false);

				foreach (var json in res.GetRecords(rt.Id))
				{
					_operations.Add(new CursorOperation(
						CursorOperationType.Added,
						rt.GetAddressBookRecordFromJson(json)));
				}

				// Final condition may vary. Check API results.
				if (res.TotalPages <= res.Page)
				{
					break;
				}
			}
		}

		public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
		{
			// Cancelling the token of any MoveNext call cancels the whole cursor, which stops all
			// paging tasks before their next page.
			cancel.Register(() =>
			{
				_canceller?.Cancel();
			});
			
			if (_operations.IsCompleted)
			{
				if (_cacheError != null)
				{
					return Task.FromException<CursorOperation[]>(_cacheError);
				}
				return Task.FromResult(Array.Empty<CursorOperation>());
			}
			
			var OpsToTake = new List<CursorOperation>();
			// A negative requested page size means the default of 100.
			var pagesize = _parameters.MaxPageSize < 0 ? HousecallProSettings.MaxPageSize : _parameters.MaxPageSize;
			while (OpsToTake.Count < pagesize)
			{
				try
				{
					if (cancel.IsCancellationRequested)
					{
						break;
					}
					// Don't wait for the maximum number of entries to be cached. Take whatever is there so far.
					OpsToTake.Add(_operations.Take(cancel));
				}
				catch (Exception x) when (x is OperationCanceledException || x is InvalidOperationException)
				{
					break;
				}
			}
			// An empty batch with a stored error reports the error instead of looking like the end
			// of the data.
			if (OpsToTake.Count == 0 && _cacheError != null)
				return Task.FromException<CursorOperation[]>(_cacheError);
			return Task.FromResult(OpsToTake.ToArray());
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
