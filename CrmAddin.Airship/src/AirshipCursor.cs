/*
 * Streams CRM entities through a cursor. The constructor starts one paging fetch per enabled
 * entity type, and each fetch pushes Changed operations into a shared blocking queue. A background
 * task waits for all fetches, saves the settings, records any failure and then marks the queue
 * complete. MoveNext takes a page of operations from the queue and reports the stored error once
 * nothing is left. Cancelling the token passed to MoveNext also stops the fetches through the
 * shared token source.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Http;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Naming;
using IXRIRIX.Common.Storage;
using static IXRIRIX.Common.Util;


namespace CrmAddin.Airship
{
	class AirshipCursor : ICursor, IDisposable
	{
		private readonly CursorParameters _parameters;
		private BlockingCollection<CursorOperation> _operations;
		private CancellationTokenSource _canceller;
		/// <summary>
		/// Written by the background task and read by MoveNext on another thread.
		/// </summary>
		private volatile Exception _fetchError;
		AirshipAddin _addin;
		int _ApiPagesize = 100;

		public AirshipCursor(AirshipAddin addin, CursorParameters parameters)
		{
			this._addin = addin;
			this._parameters = parameters;
			_operations = new BlockingCollection<CursorOperation>();
			_canceller = new CancellationTokenSource();
			StartCacheTasks();
		}

		void StartCacheTasks()
		{
			var tasks = new List<Task>();
			foreach (var entityType in _addin.EnabledEntityTypes)
			{
				tasks.Add(GetOperations(entityType));
			}
			Task.Run(async () =>
			{
				try
				{
					await Task.WhenAll(tasks).ConfigureAwait(false);
					await _addin.Settings.Save().ConfigureAwait(false);
				}
				catch (AggregateException ex)
				{
					_fetchError = ex;
					foreach (var innerEx in ex.Flatten().InnerExceptions)
					{
						Logger.Exception(innerEx, "StartCacheTasks");
					}
				}
				catch (Exception ex)
				{
					// Cancellation is not stored as an error, so MoveNext then returns an empty
					// page instead of throwing.
					if (!(ex is OperationCanceledException))
						_fetchError = ex;
					Logger.Exception(ex, "StartCacheTasks");
				}
				finally
				{
					// This runs even after a failure, so a blocked Take wakes up and throws
					// InvalidOperationException, which ends MoveNext's loop.
					_operations.CompleteAdding();
				}
			});

		}

		async Task GetOperations(CrmEntityTypeCursor entityType)
		{
			string token = null;
			while (!_canceller.IsCancellationRequested)
			{
				(IEnumerable<CrmEntity> entities, string nextToken) = await entityType.ListAsync(_addin, DateTime.MinValue, token, _ApiPagesize, _canceller.Token).ConfigureAwait(false);

				foreach (var entity in entities)
				{
					var ab = entityType.CreateAbrFromEntity(_addin, entity);
					_operations.Add(new CursorOperation(CursorOperationType.Changed, ab));

					if (_canceller.IsCancellationRequested)
					{
						break;
					}
				}

				// A null token marks the last page of this entity type.
				if (nextToken is null)
				{
					break;
				}
				token = nextToken;
			}
		}

		public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
		{
			cancel.Register(() =>
			{
				_canceller?.Cancel();
			});

			if (_operations.IsCompleted)
				return _fetchError != null
					? Task.FromException<CursorOperation[]>(_fetchError)
					: Task.FromResult(Array.Empty<CursorOperation>());

			var operations = new List<CursorOperation>();
			// MaxPageSize 50 gives up to 50 operations, and -1 gives one.
			while (operations.Count < (_parameters.MaxPageSize < 0 ? 1 : _parameters.MaxPageSize))
			{
				try
				{
					if (cancel.IsCancellationRequested)
						break;
					operations.Add(_operations.Take(cancel));
				}
				catch (OperationCanceledException) { break; }
				catch (InvalidOperationException) { break; }
			}

			// Operations already taken are returned first, and the error surfaces on a later call.
			if (operations.Count == 0 && _fetchError != null)
				return Task.FromException<CursorOperation[]>(_fetchError);
			return Task.FromResult(operations.ToArray());
		}

		#region IDisposable Support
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
