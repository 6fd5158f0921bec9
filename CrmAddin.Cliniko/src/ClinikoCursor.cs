/*
 * Streams the records of the enabled types to the host as Added operations. The constructor starts
 * one paging task per record type, and all of them feed a shared blocking queue. A wrap-up task
 * waits for them, saves the settings, keeps any error and then marks the queue complete. MoveNext
 * drains the queue in batches, blocking until items arrive, and returns an empty batch once the
 * queue is complete and empty.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Cliniko
{
	using Api;

	internal class ClinikoCursor : ICursor
	{
		private readonly CursorParameters _parameters;

		private BlockingCollection<CursorOperation> _operations = null;
		private CancellationTokenSource _canceller = null;
		private volatile Exception _cacheError = null;

		private readonly ClinikoAddin _addin;

		public ClinikoCursor(ClinikoAddin addin, CursorParameters parameters)
		{
			_addin = addin;
			_parameters = parameters;

			_operations = new BlockingCollection<CursorOperation>();
			_canceller = new CancellationTokenSource();

			StartCacheTasks();
		}

		private void StartCacheTasks()
		{
			var tasks = new List<Task>(_addin.RecordTypes.Select(rt => CacheRecordTypeAsync(rt as Api.ClinikoRecordType)));

			// Start a task to wait on compeletion of all overall caching and wrap up once done
			Task.Run(async () =>
			{
				try
				{
					await Task.WhenAll(tasks).ConfigureAwait(false);
					// Settings are saved only after every producer finishes. Errors are logged and
					// kept for MoveNext to report, and the finally block always completes the queue
					// so MoveNext can see the end.
					await _addin.Settings.Save().ConfigureAwait(false);
				}
				catch (AggregateException ex)
				{
					foreach (var inner in ex.Flatten().InnerExceptions)
						Logger.Exception(inner);
					_cacheError = ex;
				}
				catch (Exception ex)
				{
					Logger.Exception(ex);
					_cacheError = ex;
				}
				finally
				{
					_operations.CompleteAdding();
				}
			});
		}

		private async Task CacheRecordTypeAsync(ClinikoRecordType rt)
		{
			var pageNum = 0;
			// Loops until cancellation or a short page; page numbers start at 1.
			while (_canceller?.IsCancellationRequested != true)
			{
				var results = await rt.ListAsync(++pageNum, ClinikoSettings.PageSize).ConfigureAwait(false);
				foreach (var item in results)
				{
					_operations.Add(new CursorOperation(IXRIRIX.Common.CursorOperationType.Added, item));
				}
				// A page with fewer than 50 records is taken as the last one.
				if (results.Length < 50)
					break;
			}
		}

		#region ICursor Members

		public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
		{
			// Cancelling the caller's token also makes the producers stop before fetching their
			// next page.
			cancel.Register(() => _canceller?.Cancel());

			// IsCompleted is true only after CompleteAdding has run and the queue is drained. An
			// empty array then marks the end, unless a stored error is returned through the task
			// instead.
			if (_operations.IsCompleted)
			{
				if (_cacheError != null)
					return Task.FromException<CursorOperation[]>(_cacheError);
				return Task.FromResult(Array.Empty<CursorOperation>());
			}

			List<CursorOperation> opList = new List<CursorOperation>();
			// A negative MaxPageSize means batches of 100. With 0 the loop does not run, and an
			// empty batch comes back.
			int max = (_parameters.MaxPageSize < 0) ? 100 : _parameters.MaxPageSize;
			while (opList.Count < max)
			{
				try
				{
					if (cancel.IsCancellationRequested)
						break;
					opList.Add(_operations.Take(cancel));
				}
				catch (OperationCanceledException)
				{
					break;
				}
				catch (InvalidOperationException)
				{
					// Take throws this when the queue is completed and empty, so the batch ends
					// with what was gathered.
					break;
				}
			}

			return Task.FromResult(opList.ToArray());
		}
		#endregion

		#region IDisposable Members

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
