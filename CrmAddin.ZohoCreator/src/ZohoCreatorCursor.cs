/*
 * Streams address book records from Zoho Creator to a caller one page at a time. A background task
 * started by the constructor fetches record pages one after another, converts each record, waits
 * for its photos and queues it as an Added operation. MoveNext drains that queue into pages,
 * blocking until items arrive or the producer completes. A fetch error is kept and surfaced once
 * no queued records remain.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.ZohoCreator.Api;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.ZohoCreator
{
	/// <summary>
	/// Zoho Creator cursor
	/// </summary>
	internal class ZohoCreatorCursor : ICursor, IDisposable
	{
		private readonly CursorParameters _parameters;
		/// <summary>
		/// Filled by the background task and drained by MoveNext; CompleteAdding marks the end of
		/// data.
		/// </summary>
		private BlockingCollection<CursorOperation>? _operations;
		private CancellationTokenSource? _canceller;
		private Exception? _error;

		private readonly ZohoCreatorAddin _addin;

		/// <summary> </summary>
		public ZohoCreatorCursor(ZohoCreatorAddin addin, CursorParameters parameters)
		{
			_addin = addin;
			_parameters = parameters;

			_operations = new BlockingCollection<CursorOperation>();

			_canceller = new CancellationTokenSource();

			StartCacheTasks();
		}

		private void StartCacheTasks()
		{
			// Create a task to fetch records.
			_ = Task.Run(async () =>
				{
					try
					{
						await CacheRecordsAsync().ConfigureAwait(false);
						// Settings are saved only after every page was cached without error.
						await _addin.Settings.Save().ConfigureAwait(false);
					}
					catch (AggregateException ae)
					{
						_error = ae;
						foreach (var ex in ae.Flatten().InnerExceptions)
							Logger.Exception(ex);
					}
					catch (Exception ex)
					{
						_error = ex;
						Logger.Exception(ex);
					}
					finally
					{
						// CompleteAdding runs even after a failure, so MoveNext stops blocking and
						// reports the kept error instead of an empty page.
						_operations!.CompleteAdding();
					}
				});
		}

		private async Task CacheRecordsAsync()
		{
			var cursor = "";
			// Stops when cancellation is requested or the canceller has been disposed and set to
			// null.
			while (!(_canceller?.IsCancellationRequested ?? true))
			{
				var page = await _addin.RecordType.CacheAsync(cursor).ConfigureAwait(false);

				foreach (var json in page.Data)
				{
					if (_canceller?.IsCancellationRequested ?? true)
						break;

					var abr = _addin.RecordType.GetAddressBookRecordFromJson(json);
					await ZohoCreatorAddin.AwaitPhotosAsync(abr).ConfigureAwait(false);
					_operations!.Add(new CursorOperation(CursorOperationType.Added, abr));
				}
				// An empty NextCursor marks the last page.
				if (String.IsNullOrEmpty(page.NextCursor))
					break;
				cursor = page.NextCursor;
			}
		}

		/// <inheritdoc />
		public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
		{
			// Hook cancellation
			cancel.Register(() =>
			{
				_canceller?.Cancel();
			});

			if (_operations!.IsCompleted)
				return _error != null ? Task.FromException<CursorOperation[]>(_error) : Task.FromResult(Array.Empty<CursorOperation>());

			var pageOps = new List<CursorOperation>();
			// A negative MaxPageSize means 1000 per page, so -1 gives pages of at most 1000.
			while (pageOps.Count < (_parameters.MaxPageSize < 0 ? 1000 : _parameters.MaxPageSize))
			{
				try
				{
					if (cancel.IsCancellationRequested)
						break;
					// Take blocks until an item arrives, and throws InvalidOperationException once
					// adding is complete and the queue is empty, which ends the page.
					pageOps.Add(_operations.Take(cancel));
				}
				catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
				{
					break;
				}
			}
			// Records fetched before a failure are returned first; the error is raised only once a
			// page comes back empty.
			if (pageOps.Count == 0 && _error != null)
				return Task.FromException<CursorOperation[]>(_error);
			return Task.FromResult(pageOps.ToArray());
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
