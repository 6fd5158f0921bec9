using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.BridgeIt.BridgeItApi;
using IXRIRIX.Common;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace CrmAddin.BridgeIt
{
	internal class BridgeItCursor : ICursor
	{
		private readonly BridgeItAddin _addin;
		private readonly CursorParameters _parameters;
		private readonly BlockingCollection<CursorOperation> _operations;
		private readonly CancellationTokenSource _canceller;
		private Exception _error;

		internal BridgeItCursor(BridgeItAddin addin, CursorParameters p)
		{
			_addin = addin;
			_parameters = p;
			_operations = new BlockingCollection<CursorOperation>();
			_canceller = new CancellationTokenSource();

			if (_parameters.StartFromTheBeginning)
			{
				Logger.Info("Resetting cache as requested.");
				// Clearing the delta link makes the cache task queue a Reset and then load the
				// full list.
				_addin.Settings.NextDeltaLink = null; // Reset
			}
			StartCacheTask();
		}


		private void StartCacheTask() => Task.Run(async () =>
		{
			try
			{
				await CacheContactInformationAsync().ConfigureAwait(false);
			}
			catch (AggregateException ex)
			{
				_error = ex;
				foreach (var iex in ex.Flatten().InnerExceptions)
				{
					Logger.Exception(iex);
				}
			}
			catch (Exception ex)
			{
				_error = ex;
				Logger.Exception(ex);
			}
			finally
			{
				// Settings are saved and adding is completed even after a failure, so the delta
				// link is stored and MoveNext stops blocking.
				await _addin.Settings.Save().ConfigureAwait(false);
				_operations.CompleteAdding();
			}
		});

		private async Task CacheContactInformationAsync()
		{
			if (_addin.Settings.NextDeltaLink == null)
			{
				_operations.Add(new CursorOperation(CursorOperationType.Reset));
			}
			var page = await GetPageOrResetAsync(_addin.Settings.NextDeltaLink).ConfigureAwait(false);
			while (_canceller is CancellationTokenSource { IsCancellationRequested: false })
			{
				foreach (var entry in (page.Value as IEnumerable<JObject>) ?? Enumerable.Empty<JObject>())
				{
					var type = _addin.ContactRecordType;
					if (entry.TryGetValue("contactType", out var contactTypeJson) && contactTypeJson.Type == JTokenType.String)
					{
						type = "PATIENT".Equals((string)contactTypeJson, StringComparison.OrdinalIgnoreCase) ? _addin.PatientRecordType : _addin.ContactRecordType;
						// Fields listing in config sheet doesn't include contact type. Not big deal if we somehow blow away the value, so don't bother training the user to know this and skip
						// sending it down. On the other hand, we could make the custom type work for Contact (as hoped with Patient).
						entry.Remove("contactType");
					}

					// An entry flagged as deleted yields a Delete, which needs only the record ID.
					// Any other entry is added or updated.
					if (entry.TryGetValue("deleted", StringComparison.OrdinalIgnoreCase, out var deleted) && deleted.Type == JTokenType.Boolean && (bool)deleted)
					{
						_operations.Add(new CursorOperation(CursorOperationType.Deleted, new AddressBookRecord(type, type.GetAbrIdFromJson(entry))));
					}
					else
					{
						_operations.Add(new CursorOperation(CursorOperationType.Changed, type.GetAddressBookRecordFromJson(entry)));
					}
				}

				// Continue looping over pages until done flagged or cancelation.
				if (_canceller is null or CancellationTokenSource { IsCancellationRequested: true } || string.IsNullOrEmpty(page.NextLink) || (page?.Value?.Length ?? 0) <= 0)
				{
					break;
				}
				page = await GetPageOrResetAsync(page.NextLink).ConfigureAwait(false);
			}
			// The delta link from the last page is kept, so the next run fetches only the changes.
			_addin.Settings.NextDeltaLink = page.DeltaLink;
		}
		/// <summary>
		/// If a stored link fails with an HTTP error, a Reset is queued and the full list is
		/// fetched again from the start.
		/// </summary>
		private async Task<SearchResponse> GetPageOrResetAsync(string link)
		{
			try
			{
				return await _addin.Client.SearchContactsAsync(nextPage: link).ConfigureAwait(false);
			}
			catch (HttpResponseException hrex)
			{
				Logger.Error("Resetting cache due to invalid delta link. Response was: " + hrex.ToString());
				_operations.Add(new CursorOperation(CursorOperationType.Reset));
				return await _addin.Client.SearchContactsAsync().ConfigureAwait(false);
			}
		}
		public Task<CursorOperation[]> MoveNext(CancellationToken ct)
		{
			ct.Register(() => _canceller?.Cancel());

			if (_operations.IsCompleted)
			{
				// The "completed" on IsCancellationRequested is to avoid creating infinite loop of work. It has the side effect of inhibiting MoveNext from seeing nothing as well.
				// The static cursor invariant is what guarantees that nothing is seen.
				return _error != null ? Task.FromException<CursorOperation[]>(_error) : Task.FromResult(Array.Empty<CursorOperation>());
			}

			var page = new System.Collections.Generic.List<CursorOperation>();
			// A negative MaxPageSize means the default of 50. Take blocks until an operation
			// arrives, the collection completes or the token is cancelled.
			while (page.Count < (_parameters.MaxPageSize < 0 ? 50 /* default */ : _parameters.MaxPageSize))
			{
				try
				{
					if (ct.IsCancellationRequested)
					{
						break;
					}
					page.Add(_operations.Take(ct));
				}
				catch (Exception ex) when (ex is InvalidOperationException /* collection has been marked as complete */ || ex is OperationCanceledException)
				{
					break;
				}
			}
			// The queue can complete while Take waits; a failed run must not end as an empty page.
			if (page.Count == 0 && _error != null)
				return Task.FromException<CursorOperation[]>(_error);
			return Task.FromResult(page.ToArray());
		}
	}
}
