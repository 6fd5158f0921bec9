/*
 * Streams every record of each enabled record type to the host in pages. On construction, one
 * listing per type fetches pages from the service and pushes each record as an Added operation
 * into a blocking queue, and MoveNext drains that queue. When all listings end, the settings are
 * saved and the queue is closed. A listing failure is kept and reported by MoveNext once no more
 * records can be returned.
 */
using CrmAddin.Otys.Api;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Otys
{
	class OtysCursor : ICursor
	{
		private readonly CursorParameters _parameters;
		private readonly OtysAddin _addin;
		private int ApiPageSize = 100;
		private BlockingCollection<CursorOperation> _operations;
		private CancellationTokenSource _canceller;
		private Exception _cacheError;

		public OtysCursor(OtysAddin addin, CursorParameters parameters)
		{
			_addin = addin;
			_parameters = parameters;
			_operations = new BlockingCollection<CursorOperation>();
			_canceller = new CancellationTokenSource();
			StartCacheTasks();
		}

		private void StartCacheTasks()
		{
			// Each listing runs on the constructor's thread until its first await. Task.Run only
			// waits for the listings to finish.
			var tasks = new List<Task>(_addin.RecordTypes.Select(rt=>CacheRecordTypeAsync(rt as OtysRecordType)));
			Task.Run(async () => {
				try
				{
					await Task.WhenAll(tasks).ConfigureAwait(false);
					await _addin.Settings.Save().ConfigureAwait(false);
				}
				catch (AggregateException ex)
				{
					_cacheError = ex;
					foreach (var error in ex.Flatten().InnerExceptions)
						Logger.Exception(error);
				}
				catch (Exception ex)
				{
					_cacheError = ex;
					Logger.Exception(ex);
				}
				finally
				{
					// Completing the queue in finally releases any waiting Take, even after a
					// failure, so MoveNext always ends, and then reports the failure.
					_operations.CompleteAdding();
				}
			});
		}

		/// <summary>
		/// Fetches page 1, 2 and so on until a page holds fewer than ApiPageSize records. For
		/// example, 250 records give pages of 100, 100 and 50, and an even 200 ends on an empty
		/// third page. Records are queued before their photos are awaited, so a consumer may get a
		/// record whose image field still holds a pending task.
		/// </summary>
		private async Task CacheRecordTypeAsync(OtysRecordType rt)
		{
			int pageNum = 1;
			while (_canceller?.IsCancellationRequested != true)
			{
				var records = await rt.ListAsync(pageNum, ApiPageSize).ConfigureAwait(false);
				foreach (var record in records)
				{
					_operations.Add(new CursorOperation(CursorOperationType.Added, record));
				}
				await Task.WhenAll(records.Select(abr => OtysAddin.AwaitPhotosAsync(abr))).ConfigureAwait(false);
				if (records.Length < ApiPageSize)
				{
					break;
				}
				++pageNum;
			}
		}

		/// <summary>
		/// Blocks the calling thread until a page is full or the queue closes, even though it
		/// returns a Task. A negative MaxPageSize means ApiPageSize. Take throws
		/// InvalidOperationException once the queue is complete and empty, and
		/// OperationCanceledException on cancel; either one ends the page early. Each call
		/// registers one more callback that stops further page fetches.
		/// </summary>
		public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
		{
			cancel.Register(()=> _canceller?.Cancel());
			if(_operations.IsCompleted)
			{
				if (_cacheError != null)
					return Task.FromException<CursorOperation[]>(_cacheError);
				return Task.FromResult(Array.Empty<CursorOperation>());
			}
			var results = new List<CursorOperation>();
			while(results.Count < (_parameters.MaxPageSize < 0 ? ApiPageSize : _parameters.MaxPageSize))
			{
				try
				{
					if (cancel.IsCancellationRequested)
					{
						break;
					}
					results.Add(_operations.Take(cancel));
				}
				catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
				{
					break;
				}
			}
			// A failure that ended the queue while this call waited is reported here.
			if (results.Count == 0 && _cacheError != null)
				return Task.FromException<CursorOperation[]>(_cacheError);
			return Task.FromResult(results.ToArray());
		}

		/// <summary>
		/// Nulling the fields makes any later Dispose call do nothing.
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
