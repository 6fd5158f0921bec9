/*
 * Streams every enabled company and contact record into a blocking queue as Added operations.
 * Background loads fill the queue from the constructor on, and MoveNext drains it page by page.
 * Contacts linked to a company wait until all companies are loaded, so their company id can be
 * replaced with the name from a shared dictionary. Settings are saved only after every load has
 * finished. Dispose nulls the queue and the canceller, and the loads stop when the canceller is
 * null or cancelled.
 */
using CrmAddin.Kommo.Api;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Kommo
{
	internal class KommoCursor : ICursor, IDisposable
	{
		private readonly CursorParameters _parameters;

		private BlockingCollection<CursorOperation> _operations;
		private CancellationTokenSource _canceller;
		private readonly KommoAddin _addin;
		/// <summary>
		/// Set only when companies are enabled; the contact load checks it to decide whether to
		/// hold records back for name lookup.
		/// </summary>
		private Task _cacheCompaniesTask;
		/// <summary>
		/// Filled by the company load and read by the contact load only after it has awaited that
		/// load, so the two never use it at the same time.
		/// </summary>
		private readonly Dictionary<string, string> _companyNames = new();
		private Exception _error;

		public KommoCursor(KommoAddin addin, CursorParameters parameters)
		{
			_addin = addin;
			_parameters = parameters;

			_operations = new BlockingCollection<CursorOperation>();
			_canceller = new CancellationTokenSource();

			StartCacheTasks();
		}

		private void StartCacheTasks()
		{
			var tasks = new List<Task>();
			// Each load starts only if its record type is enabled in the add-in.
			if (_addin.RecordTypes.Any(rt => rt.Id == KommoCompanyRecordType.PluralName.ToLowerInvariant()))
			{
				_cacheCompaniesTask = CacheCompaniesAsync();
				tasks.Add(_cacheCompaniesTask);
			}

			if (_addin.RecordTypes.Any(rt => rt.Id == KommoContactRecordType.PluralName.ToLowerInvariant()))
			{
				tasks.Add(CacheContactsAsync());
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
					_error = ex;
					foreach (var inner in ex.Flatten().InnerExceptions)
						Logger.Exception(inner, "StartCacheTasks");
				}
				catch (Exception ex)
				{
					_error = ex;
					Logger.Exception(ex, "StartCacheTasks");
				}
				finally
				{
					// Completing in finally lets MoveNext end even when a load threw; it then
					// reports the kept error instead of an empty page.
					_operations.CompleteAdding();
				}
			});
		}

		private async Task CacheContactsAsync()
		{
			var contactRT = _addin.FindAddressBookRecordTypeById(KommoContactRecordType.PluralName.ToLowerInvariant()) as KommoContactRecordType;
			var pendingContacts = new List<AddressBookRecord>();
			var result = await _addin.Client.QueryAsync(KommoContactRecordType.PluralName.ToLowerInvariant(), null).ConfigureAwait(false);
			// A null canceller counts as cancelled here and in the inner checks, so loading stops
			// once Dispose has run.
			while (!_canceller?.IsCancellationRequested ?? false)
			{
				var records = (result?.SelectToken("_embedded.contacts", false) ?? Enumerable.Empty<JToken>()).Cast<JObject>();

				foreach (var j in records)
				{
					if (_canceller?.IsCancellationRequested ?? true)
						break;
					var record = contactRT.GetAddressBookRecordFromJson(j);
					var field = record.GetFields(FieldWellKnownName.CompanyName)
					                 .FirstOrDefault();
					if (field?.Value is string val && !string.IsNullOrEmpty(val))
					{
						// While companies are loading, the record is held back. Without a company
						// load, the raw id is cleared so it never shows as a company name.
						if (_cacheCompaniesTask != null)
						{
							pendingContacts.Add(record);
							continue;
						}

						field.Value = null;
					}

					_operations.Add(new CursorOperation(CursorOperationType.Added, record));
				}

				var href = (string)result?.SelectToken("_links.next.href", false);
				if (string.IsNullOrEmpty(href))
					break;

				result = await _addin.Client.GetNextPageAsync(href).ConfigureAwait(false);
			}

			// Names can be resolved only after every company page has been read, so the held
			// contacts wait on the company load.
			if (_cacheCompaniesTask != null)
				await _cacheCompaniesTask.ConfigureAwait(false);
			foreach (var record in pendingContacts)
			{
				if (_canceller?.IsCancellationRequested ?? true)
					break;

				var companyId = record.GetFields(FieldWellKnownName.CompanyName).FirstOrDefault()?.Value as string;
				// The key follows the "companies:{id}" form of company record ids. A contact
				// linked to company 42 looks up "companies:42" and gets null if that company was
				// not loaded.
				if (_companyNames.TryGetValue($"companies:{companyId}", out var companyName))
				{
					record.CompanyName = companyName;
				}
				else
				{
					record.CompanyName = null;
				}

				_operations.Add(new CursorOperation(CursorOperationType.Added, record));
			}
			pendingContacts.Clear();
		}

		private async Task CacheCompaniesAsync()
		{
			var companyRT = _addin.FindAddressBookRecordTypeById(KommoCompanyRecordType.PluralName.ToLowerInvariant()) as KommoCompanyRecordType;
			var result = await _addin.Client.QueryAsync(KommoCompanyRecordType.PluralName.ToLowerInvariant(), null).ConfigureAwait(false);
			while (!_canceller?.IsCancellationRequested ?? false)
			{
				var records = (result?.SelectToken("_embedded.companies", false) ?? Enumerable.Empty<JToken>()).Cast<JObject>();

				foreach (var j in records)
				{
					if (_canceller?.IsCancellationRequested ?? true)
						break;
					var record = companyRT.GetAddressBookRecordFromJson(j);
					_operations.Add(new CursorOperation(CursorOperationType.Added, record));
					_companyNames[record.Id] = record.CompanyName;
				}

				var href = (string)result?.SelectToken("_links.next.href", false);
				if (string.IsNullOrEmpty(href))
					break;

				result = await _addin.Client.GetNextPageAsync(href).ConfigureAwait(false);
			}
		}

		public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
		{
			cancel.Register(() => _canceller?.Cancel());

			if (_operations.IsCompleted)
				return _error != null ? Task.FromException<CursorOperation[]>(_error) : Task.FromResult(Array.Empty<CursorOperation>());

			var list = new List<CursorOperation>();
			// A negative MaxPageSize means one operation per page. Take blocks until an item
			// arrives or the token is cancelled. If the queue is completed and empty, Take throws
			// InvalidOperationException, which ends the page.
			while (list.Count < (_parameters.MaxPageSize < 0 ? 1 : _parameters.MaxPageSize))
			{
				try
				{
					if (cancel.IsCancellationRequested)
						break;
					list.Add(_operations.Take(cancel));
				}
				catch (Exception exception) when (exception is OperationCanceledException or InvalidOperationException)
				{
					break;
				}
			}

			// A partial page is returned as it is; the kept error surfaces only on a call that
			// finds nothing left.
			if (list.Count == 0 && _error != null)
				return Task.FromException<CursorOperation[]>(_error);
			return Task.FromResult(list.ToArray());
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
