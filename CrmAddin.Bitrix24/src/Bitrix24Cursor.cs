/*
 * Feeds a sync cursor from every enabled entity type. The constructor starts one paging task per
 * type, and each task converts fetched entities to address-book records, downloads their photos
 * and pushes Added operations into a shared blocking queue. MoveNext drains that queue in pages. A
 * watcher task closes the queue when all producers end and keeps a failure in _error for MoveNext
 * to rethrow, while _canceller links caller cancellation to the producers.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using IXRIRIX.Common.CrmAddin;
using System.Threading.Tasks;
using System.Collections.Generic;
using CrmAddin.Bitrix24.Api;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Logging;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace CrmAddin.Bitrix24 {
	class Bitrix24Cursor : ICursor, IDisposable {

		readonly CursorParameters _parameters;

		BlockingCollection<CursorOperation> _operations;

		CancellationTokenSource _canceller;

		Exception _error;

		Bitrix24Addin _addin;

		/// <summary>
		/// Page size both for each ListAsync request and for MoveNext when MaxPageSize is negative.
		/// </summary>
		int _ApiPagesize = 100;

		public Bitrix24Cursor(Bitrix24Addin addin, CursorParameters parameters) {
			_addin = addin;
			_parameters = parameters;
			_operations = new BlockingCollection<CursorOperation>();
			_canceller = new CancellationTokenSource();
			StartCacheTasks();
		}

		void StartCacheTasks() {
			var tasks = new List<Task>();
			foreach (CrmEntityTypeCursor entityType in _addin.EnabledEntityTypes)
				tasks.Add(GetOperations(entityType));
			// When every type has finished or failed, the settings are saved and the queue is
			// closed, so MoveNext then returns empty, or throws the error of a failed run.
			Task.Run(async () => {
				try {
					await Task.WhenAll(tasks).ConfigureAwait(false);
					await _addin.Settings.Save().ConfigureAwait(false);
				} catch (AggregateException ae) {
					_error = ae;
					foreach (var e in ae.Flatten().InnerExceptions)
						Logger.Exception(e);
				} catch (Exception e) {
					_error = e;
					Logger.Exception(e);
				} finally {
					_operations.CompleteAdding();
				}
			});
		}


		/// <summary>
		/// Pages through one entity type starting at cursor "0". Cancellation is checked between
		/// pages and after each entity, so an entity already being processed is still queued.
		/// </summary>
		async Task GetOperations(CrmEntityTypeCursor entityType) {
			var cursor = "0";
			while (!_canceller.IsCancellationRequested) {
				var (entities, nextCursor) = await entityType.ListAsync(_addin, DateTime.MinValue, cursor, _ApiPagesize, _canceller.Token).ConfigureAwait(false);
				cursor = nextCursor;
				foreach (var e in entities) {
					var abr = entityType.CreateAbrFromEntity(_addin, e);
					await _addin.DownloadPhotoAsync(abr).ConfigureAwait(false);

					_operations.Add(new CursorOperation(CursorOperationType.Added, abr));
					Console.WriteLine($"bitrix added op {abr.Names?.ToString()} {abr.Id}");
					if (_canceller.IsCancellationRequested)
						break;
				}
				// A null or "0" next cursor marks the last page; any other value is passed to the
				// next request.
				if (cursor == null || cursor == "0")
					break;
			}
		}

		public Task<CursorOperation[]> MoveNext(CancellationToken cancel) {
			// Each call adds a registration, so cancelling any caller's token stops all producers,
			// not just this page.
			cancel.Register(() => _canceller?.Cancel());
			if (_operations.IsCompleted)
				return _error != null ? Task.FromException<CursorOperation[]>(_error) : Task.FromResult(Array.Empty<CursorOperation>());

			var list = new List<CursorOperation>();
			// Page limit examples: MaxPageSize -1 gives up to 100 operations, 20 gives up to 20,
			// and 0 takes none.
			while (list.Count < (_parameters.MaxPageSize < 0 ? _ApiPagesize : _parameters.MaxPageSize))
				try {
					if (cancel.IsCancellationRequested)
						break;
					// Take blocks until an item arrives. Once the queue is completed and empty it
					// throws InvalidOperationException, which ends the page.
					list.Add(_operations.Take(cancel));
				} catch (OperationCanceledException) {
					break;
				} catch (InvalidOperationException) {
					break;
				}

			// The queue can complete while Take waits; a failed run must not end as an empty page.
			if (list.Count == 0 && _error != null)
				return Task.FromException<CursorOperation[]>(_error);
			return Task.FromResult(list.ToArray());
		}

		public void Dispose() {
			_operations?.Dispose();
			_operations = null;
			_canceller?.Dispose();
			_canceller = null;
		}
	}
}
