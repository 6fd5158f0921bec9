using CrmAddin.WebCrm.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CrmAddin.WebCrm
{
	internal class WebCrmCursor : ICursor
	{
		private readonly CursorParameters _parameters;
		private BlockingCollection<CursorOperation> _operations;
		private CancellationTokenSource _canceller;

		private readonly WebCrmAddin _addin;
		private readonly DateTime _startUtc;
		private readonly DateTime _cacheUtc;
		private Exception _error;

		public WebCrmCursor(WebCrmAddin addin, CursorParameters parameters)
		{
			_addin = addin;
			_parameters = parameters;

			// Operations are produced by background tasks and drained by MoveNext; CompleteAdding
			// marks the end of the feed.
			_operations = new BlockingCollection<CursorOperation>();
			_canceller = new CancellationTokenSource();

			if (!_parameters.StartFromTheBeginning)
			{
				// We do not support deleted records, so our cache would contain outdated records for some time.
				// Therefore we reset the cache and start from the beginning after some time.
				if ((_addin.Settings.LastCacheUtc - _addin.Settings.LastCacheResetUtc) > TimeSpan.FromDays(30))
				{
					Logger.Info("Resetting cache...");
					_startUtc = DateTime.MinValue;
					_operations.Add(new CursorOperation(CursorOperationType.Reset, null), _canceller.Token);
				}
				else
				{
					_startUtc = _addin.Settings.LastCacheUtc;
				}
			}
			else
			{
				_startUtc = DateTime.MinValue;
			}

			// The cache time is taken before fetching so records changed during the fetch are picked
			// up again next time rather than missed.
			_cacheUtc = DateTime.UtcNow;

			StartCacheTasks();
		}

		private void StartCacheTasks()
		{
			var tasks = new List<Task>(_addin.Settings.EnabledRecordTypeNames.Select(n => CacheRecords(n, _startUtc)));

			Task.Run(async () =>
			{
				try
				{
					// Update last cache date.
					await Task.WhenAll(tasks).ConfigureAwait(false);
					if (_canceller?.IsCancellationRequested != false) return;
					if (_startUtc == DateTime.MinValue) _addin.Settings.LastCacheResetUtc = _cacheUtc;
					_addin.Settings.LastCacheUtc = _cacheUtc;
					// The updated timestamps are saved only when every type finished; on failure
					// the next cursor starts from the previous point.
					await _addin.Settings.Save().ConfigureAwait(false);
				}
				catch (AggregateException ex)
				{
					// A failed fetch is kept for MoveNext to report; a cancelled one is not.
					if (_canceller?.IsCancellationRequested != true) _error = ex;
					foreach (var e in ex.Flatten().InnerExceptions)
					{
						Logger.Exception(e);
					}
				}
				catch (Exception ex)
				{
					if (_canceller?.IsCancellationRequested != true) _error = ex;
					Logger.Exception(ex);
				}
				finally
				{
					// Always completes the feed, even on error, so MoveNext never blocks forever; it
					// then reports the kept error.
					_operations.CompleteAdding();
				}
			});
		}

		private async Task CacheRecords(string recordTypeName, DateTime sinceUtc)
		{
			var rt = (WebCrmRecordType)_addin.FindAddressBookRecordTypeById((recordTypeName == PersonRecordType.PluralName) ? "Person" : "Organisation");
			// DateTime.MinValue equals default, so a reset or first run fetches everything without
			// a date filter. The "u" format writes the time with a trailing Z.
			string query = (sinceUtc == default) ? rt.SelectStatement : $"{rt.SelectStatement} WHERE {rt.UpdatedFieldName} > '{sinceUtc:u}'";

			int page = 1;
			while (_canceller?.IsCancellationRequested != true)
			{
				var j = await _addin.Client.QueryAsync(query, page++, 1000).ConfigureAwait(false);

				foreach (JObject obj in j)
				{
					var abr = rt.GetAddressBookRecordFromJson(obj);
					// Records created after the start point are new to the cache; older ones that
					// changed are sent as deltas.
					var opId = ((DateTime)obj[rt.CreatedFieldName] > sinceUtc) ? CursorOperationType.Added : CursorOperationType.Changed;

					_operations.Add(new CursorOperation(opId, abr), _canceller.Token);
				}

				// A page shorter than 1000 rows is the last one; the page limit stops an endless
				// loop if the server keeps returning full pages.
				if (j.Count < 1000 || (page > 1000000)) break;
			}

			Logger.Debug("Finished adding " + recordTypeName + " operations");
		}

		public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
		{
			// The caller's token also stops the background fetch loops, not only this call.
			cancel.Register(() => _canceller?.Cancel());

			if (_operations.IsCompleted)
			{
				return _error != null ? Task.FromException<CursorOperation[]>(_error) : Task.FromResult(new CursorOperation[] { });
			}

			var result = new List<CursorOperation>();

			// A negative MaxPageSize means one operation per call; zero returns an empty batch.
			while (result.Count < (_parameters.MaxPageSize < 0 ? 1 : _parameters.MaxPageSize))
			{
				try
				{
					if (cancel.IsCancellationRequested) break;

					result.Add(_operations.Take(cancel));
				}
				catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
				{
					break;
				}
			}

			if (result.Count == 0 && _error != null)
			{
				return Task.FromException<CursorOperation[]>(_error);
			}

			return Task.FromResult(result.ToArray());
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
