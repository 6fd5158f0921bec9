using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using CrmAddin.MethodCrm.Api;

namespace CrmAddin.MethodCrm
{
	/// <summary>
	/// Fills a blocking queue from background fetch tasks started in the constructor, and MoveNext
	/// drains it in batches.
	/// </summary>
	class MethodCrmCursor : ICursor
	{
		readonly CursorParameters _parameters;
		BlockingCollection<CursorOperation> _operations;
		CancellationTokenSource _canceller;
		Exception _cacheError;
		readonly MethodCrmAddin _addin;
		readonly int apiPageSize = 100;

		public MethodCrmCursor(MethodCrmAddin addin, CursorParameters parameters)
		{
			_addin = addin;
			_parameters = parameters;
			_operations = new BlockingCollection<CursorOperation>();
			_canceller = new CancellationTokenSource();

			bool forgetCache = false;
			if (_parameters.StartFromTheBeginning)
			{
				// This forces every record to be fetched again but does not queue a cache reset.
				_addin.Settings.LastCacheUtc = DateTime.MinValue;
			}
			else if (DateTime.UtcNow - _addin.Settings.LastCacheResetUtc > TimeSpan.FromDays(14D))
			{
				// If the last cache reset was not within the last 14 days,
				// delete our entire record cache and start over.
				forgetCache = true;
				Logger.Info("Resetting cache as no reset since " + _addin.Settings.LastCacheResetUtc.ToString());
			}
			if (forgetCache)
			{
				// Queued before the fetch tasks start, so the reset always comes ahead of any
				// record operation.
				_operations.Add(new CursorOperation(CursorOperationType.Reset, null));
				_addin.Settings.LastCacheResetUtc = DateTime.UtcNow;
				_addin.Settings.LastCacheUtc = default(DateTime);
			}
			StartCacheTasks(_addin.Settings.LastCacheUtc);
		}

		private void StartCacheTasks(DateTime fromUtc)
		{
			var cacheStartUtc = DateTime.UtcNow;
			List<Task> tasks = new
				List<Task>(_addin.RecordTypes.Select(rt => CacheRecordTypeAsync(rt as ContactRecordType, fromUtc)));

			// Settings are saved only if every record type finished. CompleteAdding runs in all
			// cases so that a blocked Take wakes up instead of waiting forever.
			Task.Run(async () =>
			{
				try
				{
					await Task.WhenAll(tasks).ConfigureAwait(false);
					// Note the LastCacheUtc AFTER everything has done well, as we don't want to cache
					// anything if we didn't make it to the end. It is the time the fetch started, so
					// records changed during the sync are fetched again.
					if (_canceller?.IsCancellationRequested == false)
						_addin.Settings.LastCacheUtc = cacheStartUtc;
					await _addin.Settings.Save().ConfigureAwait(false);
				}
				catch (AggregateException ex)
				{
					foreach (Exception inner in ex.Flatten().InnerExceptions)
					{
						Logger.Exception(inner);
					}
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

		private async Task CacheRecordTypeAsync(ContactRecordType rt, DateTime modifiedSinceUtc)
		{
			// The API query filters based on when the CONTACT record was modified, not when
			// any of its details (Activities etc) were modified, so the kind of change is
			// worked out client-side.
			int page = 0;
			while (_canceller?.IsCancellationRequested != true)
			{
				// The pre-increment makes the first request page 1.
				var result = await _addin.Client.GetAsync(
					rt.ApiResource, ++page, apiPageSize, modifiedSinceUtc).ConfigureAwait(false);

				var records = (JArray)result["value"] ?? new JArray();
				foreach (JObject obj in records.Cast<JObject>())
				{
					var record = rt.GetAddressBookRecordFromJson(obj);

					CursorOperationType operationType = GetOperationType(obj, modifiedSinceUtc);

					if (operationType == CursorOperationType.Deleted)
					{
						// The record was only updated due to an Activities modification,
						// and we stash that in Detail, so get rid of the detail.
						foreach (AddressBookField f in record.Fields.Where(
							f => f.Descriptor.FieldType == FieldType.Text && f.Value != null))
							f.Value = null;
					}
					_operations.Add(new CursorOperation(operationType, record));
				}

				// A short page is taken as the last one. A full final page costs one more request
				// that comes back empty.
				if (records.Count < apiPageSize)
					break;
			}
		}

		public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
		{
			// Each call links the caller's token to the fetch loops through _canceller.
			cancel.Register(() => _canceller?.Cancel());

			// An empty array tells the caller there is nothing more to read; a failed fetch is
			// reported instead.
			if (_operations.IsCompleted)
				return _cacheError != null ? Task.FromException<CursorOperation[]>(_cacheError) : Task.FromResult(Array.Empty<CursorOperation>());

			var ret = new List<CursorOperation>();

			// A negative MaxPageSize means a batch of up to 100.
			while (ret.Count < (_parameters.MaxPageSize < 0 ? apiPageSize : _parameters.MaxPageSize))
			{
				try
				{
					if (cancel.IsCancellationRequested)
						break;

					ret.Add(_operations.Take(cancel));
				}
				catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
				{
					// InvalidOperationException means the BlockingCollection.Take() call
					// pulled the rug from underneath us: _operations was marked completed. 

					// OperationCanceledException means the user pressed cancel.

					// In either case, break and send out what we have.
					break;
				}
			}
			return Task.FromResult(ret.ToArray());
		}

		private static CursorOperationType GetOperationType(JObject obj, DateTime modifiedSinceUtc)
		{
			var createDate = (string)obj["EntityCreatedDate"] != null
					? Convert.ToDateTime(obj["EntityCreatedDate"]).ToUniversalTime()
					: DateTime.MinValue;

			// A record created after the cutoff is new (Save) and any other is Reply. A record
			// with no create date is never new.
			return createDate > modifiedSinceUtc ? CursorOperationType.Added : CursorOperationType.Changed;
		}

		public void Dispose()
		{
			// Nulling the fields lets the cancel callback's null checks skip objects that are
			// already disposed.
			_operations?.Dispose(); _operations = null;
			_canceller?.Dispose(); _canceller = null;
		}
	}
}
