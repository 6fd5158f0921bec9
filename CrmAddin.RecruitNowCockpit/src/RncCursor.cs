/*
 * Delivers every record of the addin's record types as Added cursor operations. The constructor
 * starts one caching task per record type; each pages through search results 1000 ids at a time,
 * fetches each record's JSON, converts it and queues it. When all the tasks end, the settings are
 * saved, the queue is closed, and any failure is kept in _cacheFailure. MoveNext blocks while
 * draining the queue in pages; once the queue is closed and empty, it returns the stored failure
 * or an empty array to mark the end.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.RecruitNowCockpit.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.RecruitNowCockpit
{
	/// <summary>
	/// A provider-specific <see cref="ICursor" />
	/// </summary>
	class RncCursor : ICursor
	{
		private readonly CursorParameters _parameters;

		/// <summary>
		/// Unbounded queue between the caching tasks and MoveNext, so the producers never wait for
		/// the consumer.
		/// </summary>
		private BlockingCollection<CursorOperation> _operations;

		private CancellationTokenSource _canceller;

		/// <summary>
		/// Volatile because the background task writes it and MoveNext reads it on the caller's
		/// thread.
		/// </summary>
		private volatile Exception _cacheFailure;

		private readonly RecruitNowCockpitAddin _addin;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="addin">RecruitNow Cockpit addin.</param>
		/// <param name="parameters">Cursor parameters.</param>
		public RncCursor(RecruitNowCockpitAddin addin, CursorParameters parameters)
		{
			_addin = addin;
			_parameters = parameters;
			_operations = new BlockingCollection<CursorOperation>();
			_canceller = new CancellationTokenSource();
			StartCacheTasks();
		}

		private void StartCacheTasks()
		{
			// Calling CacheRecordsAsync here starts every record type's download at once, so they
			// run concurrently.
			var tasks = new List<Task>(_addin.RecordTypes.Select(rt => CacheRecordsAsync((RncRecordType) rt)));
			Task.Run(async () =>
			{
				try
				{
					await Task.WhenAll(tasks).ConfigureAwait(false);
					// Settings are saved only after every record type finished without error.
					await _addin.Settings.Save().ConfigureAwait(false);
				}
				catch (AggregateException ae)
				{
					// Kept so MoveNext can return this failure to the consumer once the queue is
					// drained.
					_cacheFailure = ae;
					foreach (var unwrapped in ae.Flatten().InnerExceptions)
					{
						Logger.Exception(unwrapped);
					}
				}
				catch (Exception ex)
				{
					_cacheFailure = ex;
					Logger.Exception(ex);
				}
				finally
				{
					// Closing the queue in finally ends any blocked Take call and lets MoveNext
					// see completion, whether caching succeeded or failed.
					_operations.CompleteAdding();
				}
			});
		}

		private async Task CacheRecordsAsync(RncRecordType recordType)
		{
			var start = 0;
			while (_canceller?.IsCancellationRequested != true)
			{
				var page = await _addin.Client.SearchAsync(recordType.Id, null, start, 1000).ConfigureAwait(false);
				// All records of one page are fetched concurrently and queued as each arrives, so
				// their order within the page is not kept.
				await Task.WhenAll(page.Results.Select(async id =>
				{
					var json = await _addin.Client.GetAsync(recordType.Id, id.Id).ConfigureAwait(false);
					var abr = recordType.GetAddressBookRecordFromJson(json);
					_operations.Add(new CursorOperation(CursorOperationType.Added, abr));
				})).ConfigureAwait(false);

				// For example, with 2500 total results, pages start at 0, 1000 and 2000, and start
				// reaches 2500 after the third page, which ends the loop.
				start += page.ResultCount;
				if (start >= page.TotalResults) break;
			}
		}

		/// <summary>
		/// Returns the next page of cached cursor operations.
		/// </summary>
		/// <param name="cancel">Cancellation token.</param>
		/// <returns>The operations taken, empty once all records are delivered.</returns>
		public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
		{
			// Registered on every call, so cancelling any MoveNext token also stops the background
			// caching for good, not just this call.
			cancel.Register(() =>
			{
				_canceller?.Cancel();
			});

			// True only after CompleteAdding was called and every queued item was taken.
			if (_operations.IsCompleted)
			{
				if (_cacheFailure != null)
				{
					return Task.FromException<CursorOperation[]>(_cacheFailure);
				}
				return Task.FromResult(Array.Empty<CursorOperation>());
			}

			var ops = new List<CursorOperation>();
			// A negative MaxPageSize means the default page size of 1000. MoveNext blocks on the
			// calling thread and returns a task that is already complete.
			while (ops.Count < (_parameters.MaxPageSize < 0 ? 1000 : _parameters.MaxPageSize))
			{
				try
				{
					if (cancel.IsCancellationRequested) break;

					// Take waits for an item. It throws InvalidOperationException once the queue
					// is closed and empty, and OperationCanceledException on cancellation; both
					// end the page with whatever was collected.
					ops.Add(_operations.Take(cancel));
				}
				catch (Exception ex) when (ex is OperationCanceledException
				|| ex is InvalidOperationException)
				{
					break;
				}
			}

			// A failure is reported only on an empty page, so the records queued before the
			// failure are delivered first.
			if (ops.Count == 0 && _cacheFailure != null)
				return Task.FromException<CursorOperation[]>(_cacheFailure);
			return Task.FromResult(ops.ToArray());
		}

		/// <summary>
		/// Cleans up cached entries from the cursor.
		/// </summary>
		public void Dispose()
		{
			// Fields are set to null after disposal, and the ?. in the cancel registration
			// tolerates that.
			_operations?.Dispose();
			_operations = null;
			_canceller?.Dispose();
			_canceller = null;
		}
	}
}
