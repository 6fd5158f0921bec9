using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Simplicate.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Logging;
// ReSharper disable InconsistentlySynchronizedField

namespace CrmAddin.Simplicate
{
	/// <summary>
	/// Feeds address book operations to the host page by page while background tasks fill the queue
	/// from the API.
	/// </summary>
	internal class SimplicateCursor : ICursor, IDisposable
	{
		public SimplicateCursor(SimplicateAddin addin, CursorParameters parameters)
		{
			_addin = addin;
			_parameters = parameters;
			_canceller = new CancellationTokenSource();
			_employeePersonIds = new HashSet<string>();

			// If the cache is too old or we are told to start from the
			// beginning, start caching from the start. Otherwise, start by
			// returning the cache from last time.
			_operations = new BlockingCollection<CursorOperation>();
			// A full refresh happens when asked for, or when the last reset is more than seven
			// days old, for example a reset eight days ago.
			if (_parameters.StartFromTheBeginning || DateTime.UtcNow - _addin.Settings.LastCacheResetUtc > TimeSpan.FromDays(7))
			{
				// Ensure that this is the first item in the queue.
				_addin.Settings.LastCacheUtc = default(DateTime);
				// Resetting LastCacheUtc to its minimum value makes the updated_at filter match
				// every record.
				_addin.Settings.LastCacheResetUtc = DateTime.UtcNow;
				// Queued before any caching task starts, so the host empties its cache before any
				// new record arrives.
				_operations.Add(new CursorOperation(CursorOperationType.Reset, null));
			}
			StartCacheTasks();
		}

		private void StartCacheTasks()
		{
			// Employee and person need a special casing, because we
			// need to keep a list of employeeIds to make sure we
			// don't cache both employees and people. This becomes
			// redundant if the query first returns employees and
			// then persons, but I think that's unlikely. We can't
			// use 'Person' as type here because then it would skip
			// employees only if they are returned *after* the persons
			// but there is no guarantee for that.
			var simplicateRecordTypes = _addin.RecordTypes.Cast<SimplicateRecordType>();
			var cacheStartUtc = DateTime.UtcNow;
			Task cacheEmployees = null;
			if (simplicateRecordTypes.Any(rt => rt is SimplicateEmployeeRecordType))
			{
				if (simplicateRecordTypes.Any(rt => rt is SimplicatePersonRecordType))
				{
					// Employees are cached on their own first so their person ids are known before
					// persons are filtered.
					cacheEmployees = CacheRecordsAsync(simplicateRecordTypes.First(rt => rt is SimplicateEmployeeRecordType));
					simplicateRecordTypes = simplicateRecordTypes.Where(srt => !(srt is SimplicateEmployeeRecordType));
				}
			}

			// Let's start iterating all the types now.
			Task.Run(async () =>
			{
				try
				{
					// Cache the employees first if required and before we we get to the people.
					if (cacheEmployees != null)
						await cacheEmployees.ConfigureAwait(false);

					// The remaining types, including persons, are fetched in parallel only after
					// employees are done.
					await Task.WhenAll(simplicateRecordTypes.Select(rt => CacheRecordsAsync(rt))).ConfigureAwait(false);
					// The timestamp is stored only on success; after a failure the next run
					// fetches from the earlier time again, and likewise after a cancelled run.
					if (_canceller?.IsCancellationRequested ?? true)
						return;
					_addin.Settings.LastCacheUtc = cacheStartUtc;
					await _addin.Settings.Save().ConfigureAwait(false);
				}
				catch (AggregateException ex)
				{
					_error = ex;
					foreach (var cur in ex.Flatten().InnerExceptions)
					{
						Logger.Exception(cur, nameof(StartCacheTasks));
					}
				}
				catch (Exception ex)
				{
					_error = ex;
					Logger.Exception(ex, nameof(StartCacheTasks));
				}
				finally
				{
					// CompleteAdding lets a waiting Take end instead of blocking forever once
					// every task has finished or failed; MoveNext then throws a kept error.
					_employeePersonIds.Clear();
					_operations.CompleteAdding();
				}
			});
		}

		private async Task CacheRecordsAsync(SimplicateRecordType recordType)
		{
			// Only get records updated since our last cache.
			var filter = new KeyValuePair<string, string>("q[updated_at][ge]", _addin.Settings.LastCacheUtc.ToString(SimplicateDateTimeConverter.Format));

			// Batch all the records and return them.
			var start = 0;
			// Pages of 100 are fetched by offset, sorted by updated_at, until the offset reaches
			// the reported total.
			while (_canceller?.IsCancellationRequested != true)
			{
				// Try to fetch as many records of the desired type as we can.
				var response = await _addin.Client.ListRecordsAsync(
					recordType.Module,
					recordType.Id,
					start, SimplicateSettings.MaxLimit,
					recordType.Fields,
					"updated_at",
					filter).ConfigureAwait(false);
				foreach (var json in response.Data)
				{
					// Check before potentially being slow.
					if (_canceller?.IsCancellationRequested ?? true)
						return;

					// Let's avoid sending employees as persons as well
					// by making note to ignore employee ids. If it is
					// an employee, save the id and move on.
					// Likewise, if it is a person that is already known
					// to be an employee, skip it now.
					if (recordType is SimplicateEmployeeRecordType)
					{
						// Employees are not queued as persons; their person_id is noted so the
						// matching person record is skipped.
						var pid = (string) json["person_id"];
						if (pid != null)
							_employeePersonIds.Add(pid);
					}
					else if (recordType is SimplicatePersonRecordType)
					{
						var pid = (string) json["id"];
						if (_employeePersonIds.Contains(pid))
							continue;
					}

					// If the record was created, use creation type cache, otherwise update.
					var operationType = (DateTime) json["created_at"] > _addin.Settings.LastCacheUtc ? CursorOperationType.Added : CursorOperationType.Changed;
					_operations.Add(new CursorOperation(
						operationType,
						recordType.GetAbr(json)));
				}
				start += response.Data.Length;

				// Done if this is it.
				if (response.Metadata.Count <= start)
					break;
			}
		}

		/// <summary>
		///     Marshal results for the user. Note that this call intentionally doesn't use
		///     "async" on the method itself because we want to return the Task instance
		///     itself, which is already partially running.
		/// </summary>
		/// <param name="cancel"></param>
		/// <returns></returns>
		public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
		{
			// Set up the cancellation if that wasn't done already.
			cancel.Register(() => _canceller?.Cancel());

			// If the collection is already done, no use moving
			// further (otherwise the slowest possible iteration).
			if (_operations.IsCompleted)
				return _error != null ? Task.FromException<CursorOperation[]>(_error) : Task.FromResult(Array.Empty<CursorOperation>());

			// Now create the page of results for the UC API.
			var results = new List<CursorOperation>();
			// A negative MaxPageSize means a default page of 100 operations.
			while (results.Count < (_parameters.MaxPageSize < 0 ? 100 : _parameters.MaxPageSize))
			{
				// Wait for an item to become available.
				try
				{
					if (cancel.IsCancellationRequested)
						break;

					// Take blocks until an item arrives, the token is cancelled, or adding
					// completes.
					results.Add(_operations.Take(cancel));
				}
				catch (Exception x) when (x is OperationCanceledException || x is InvalidOperationException)
				{
					// InvalidOperationException comes from Take once the queue is empty and
					// complete, which ends the page.
					break;
				}
			}

			// The queue can complete while Take waits; a failed fetch must not end as an empty page.
			if (results.Count == 0 && _error != null)
				return Task.FromException<CursorOperation[]>(_error);
			return Task.FromResult(results.ToArray());
		}

		public void Dispose()
		{
			_operations?.Dispose();
			_operations = null;
			_canceller?.Dispose();
			_canceller = null;
		}

		private readonly CursorParameters _parameters;
		private BlockingCollection<CursorOperation> _operations;
		private CancellationTokenSource _canceller;
		private readonly SimplicateAddin _addin;
		private readonly HashSet<string> _employeePersonIds;
		private Exception _error;
	}
}
