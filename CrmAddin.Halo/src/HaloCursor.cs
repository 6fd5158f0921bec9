/*
 * Streams every record of every record type as Added operations through a producer-consumer queue.
 * The constructor starts one paged loading task per record type, and each task pushes records into
 * a blocking collection. A background task waits for all loads, saves the add-in settings, keeps
 * any error and then completes the queue. MoveNext drains up to one page of operations, blocking
 * until enough arrive, the queue completes or the caller cancels. Cancelling any MoveNext token
 * cancels the shared source, which stops further page requests.
 */
namespace CrmAddin.Halo
{
	using IXRIRIX.Common;
	using IXRIRIX.Common.Exceptions;
	using IXRIRIX.Common.Logging;
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Linq;
	using System.Net.Http;
	using System.Threading;
	using System.Threading.Tasks;
	using IXRIRIX.Common.CrmAddin;
	using Api;
	using Api.RecordTypes;

	class HaloCursor : ICursor, IDisposable
	{
		private readonly HaloAddinBase _addin;
		private readonly CursorParameters _parameters;

		private BlockingCollection<CursorOperation> _operations;
		private CancellationTokenSource _canceller;
		/// <summary>
		/// Set by the background task. MoveNext reads it once the queue completes.
		/// </summary>
		private Exception _error;

		public HaloCursor(HaloAddinBase addin, CursorParameters parameters)
		{
			this._addin = addin;
			this._parameters = parameters;
			this._operations = new BlockingCollection<CursorOperation>();
			this._canceller = new CancellationTokenSource();

			this.StartCacheTasks();
		}

		private void StartCacheTasks()
		{
			var tasks = new List<Task>(
				this._addin.RecordTypes.Select(
					rt => this.CacheRecordTypeAsync(rt as HaloRecordType)
				));
			// CompleteAdding in the finally block makes MoveNext stop waiting once every load has
			// ended, whether or not it succeeded; a kept error is then thrown from MoveNext.
			Task.Run(async () =>
			{
				try
				{
					await Task.WhenAll(tasks).ConfigureAwait(false);
					await this._addin.Settings.Save().ConfigureAwait(false);
				}
				catch (AggregateException ex)
				{
					this._error = ex;
					foreach (var inner in ex.Flatten().InnerExceptions)
					{
						Logger.Exception(inner);
					}
				}
				catch (Exception ex)
				{
					this._error = ex;
					Logger.Exception(ex);
				}
				finally
				{
					this._operations.CompleteAdding();
				}
			});
		}

		/// <summary>
		/// Pages are numbered from 1 with 50 records each, and a short page ends the loop. Example:
		/// 120 records load as 50, 50 and 20, and the third page stops it. With exactly 100
		/// records, an empty third page is requested.
		/// </summary>
		private async Task CacheRecordTypeAsync(HaloRecordType rt)
		{
            int pageNum = 0;
            // Cancellation is checked only between pages, so a page already requested is still
            // queued.
            while (this._canceller?.IsCancellationRequested != true)
			{
				var records = await rt.ListAsync(++pageNum, 50).ConfigureAwait(false);

				foreach (var record in records)
				{
					// Photos finish before the record is queued.
					await HaloAddinBase.AwaitPhotosAsync(record).ConfigureAwait(false);
					this._operations.Add(new CursorOperation(CursorOperationType.Added, record));
				}
				if (records.Length < 50) break;
			}
		}

		public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
		{
			// A registration is added on every call, and each one cancels the same shared source.
			cancel.Register(() => this._canceller?.Cancel());

			if (_operations.IsCompleted) return _error != null ? Task.FromException<CursorOperation[]>(_error) : Task.FromResult(new CursorOperation[] { });
			var ops = new List<CursorOperation>();

			// A negative MaxPageSize means 50. Zero adds nothing, so the page is empty, or the
			// error is thrown.
			while (ops.Count < (_parameters.MaxPageSize < 0 ? 50 : _parameters.MaxPageSize))
			{
				try
				{
					if (cancel.IsCancellationRequested) break;
					// Take blocks until an item arrives. It throws InvalidOperationException once
					// the queue is completed and empty, and both exceptions end the page early
					// with what it holds.
					ops.Add(_operations.Take(cancel));
				}
				catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
				{
					break;
				}
			}
			// The queue can complete while Take waits; a failed load must not end as an empty page.
			if (ops.Count == 0 && _error != null) return Task.FromException<CursorOperation[]>(_error);
			return Task.FromResult(ops.ToArray());
		}

		/// <summary>
		/// Releases the queue and the cancellation source.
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
