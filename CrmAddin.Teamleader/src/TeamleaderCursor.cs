/*
 * Feeds address book records from the CRM to a caller that pulls them in pages. On construction it
 * starts one caching task per enabled entity type; each lists companies or contacts page by page
 * and pushes a Changed operation per record into a shared blocking queue, and when extra data is
 * enabled each listed record is first fetched again in full. When every task has ended, the queue
 * is marked complete and any failure is kept. MoveNext drains the queue up to the page size,
 * returns an empty page once everything is done, and reports a kept failure instead of a page.
 * Cancelling any MoveNext token also stops the caching tasks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Teamleader.Api;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Teamleader
{
	internal class TeamleaderCursor : ICursor, IDisposable
	{
		private readonly CursorParameters _parameters;

		/// <summary>
		/// Shared by every caching task and cancelled through any MoveNext token; Dispose sets it
		/// to null, which the ?. checks allow for.
		/// </summary>
		private CancellationTokenSource _canceller;

		private readonly TeamleaderAddin _addin;

		/// <summary>
		/// Filled by the caching tasks and drained by MoveNext.
		/// </summary>
		private BlockingCollection<CursorOperation> _operations;

		/// <summary>
		/// Set in the catch blocks before the finally block calls CompleteAdding, so a MoveNext
		/// that sees the queue completed can already read it.
		/// </summary>
		private Exception _cacheError;

		public TeamleaderCursor(TeamleaderAddin addin, CursorParameters parameters)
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
			if (_addin.Settings.RetrieveExtraData)
			{
				// Any entity type that is not a company type is cached as contacts. Each task
				// starts running as soon as its method is called, before WhenAll below.
				tasks.AddRange(_addin.EnabledEntityTypes?.Select(et => et is CompanyEntityType ? CacheCompaniesFull() : CacheContactsFull()));
			}
			else
			{
				tasks.AddRange(_addin.EnabledEntityTypes?.Select(et => et is CompanyEntityType ? CacheCompaniesBasic() : CacheContactsBasic()));
			}

			_ = Task.Run(async () =>
			{
				try
				{
					// Await rethrows the first failed task's exception rather than an aggregate of
					// all of them.
					await Task.WhenAll(tasks).ConfigureAwait(false);
				}
				catch (AggregateException ex)
				{
					_cacheError = ex;
					foreach (var iex in ex.Flatten().InnerExceptions)
					{
						Logger.Exception(iex);
					}
				}
				catch (Exception ex)
				{
					_cacheError = ex;
					Logger.Exception(ex);
				}
				finally
				{
					// Force all calls to MoveNext to return; a failure is then reported by MoveNext
					_operations.CompleteAdding();

					Logger.Trace("");
				}
			});
		}

		// ---------------------------------------

		private async Task CacheCompaniesBasic()
		{
			await EnumerateCompanies(company =>
			{
				AddCompanyOp(company);
			}).ConfigureAwait(false);
		}

		private async Task CacheCompaniesFull()
		{	
			using (var extraInfoTasks = new BlockingCollection<Task>())
			{
				// The consumer awaits each detail fetch in the order added, so fetches overlap
				// with listing. Take throws InvalidOperationException once the queue is completed
				// and empty, which ends the loop; a failed fetch instead ends the consumer with
				// its own exception, which the await below passes up.
				var consumer = Task.Run(async () =>
				{
					try
					{
						while (_canceller?.IsCancellationRequested != true)
						{
							await extraInfoTasks.Take(_canceller?.Token ?? CancellationToken.None).ConfigureAwait(false);
						}
					}
					catch(Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException) { }
				});

				await EnumerateCompanies(company =>
				{
					extraInfoTasks.Add(CacheExtraCompanyInfo(company.GetId()));
				}).ConfigureAwait(false);

				// This lets the consumer's Take end once the queue is empty; without it the
				// consumer would wait forever.
				extraInfoTasks.CompleteAdding();
				await consumer.ConfigureAwait(false);
			}
		}

		private async Task EnumerateCompanies(Action<CompanyEntity> gotCompanyCallback)
		{
			// Pages are numbered from 1.
			int pageNumber = 1;
			while (!_canceller.IsCancellationRequested)
			{
				var companies = await _addin.Client.ListCompanies(null, null, pageNumber: pageNumber++, pageSize: ApiClient.MAX_PAGE_SIZE).ConfigureAwait(false);

				foreach (var company in companies)
				{
					if (_canceller.IsCancellationRequested)
						return;

					gotCompanyCallback(company);
				}

				// A page shorter than a full page is the last one: with a page size of 100 and 250
				// companies, pages 1 to 3 hold 100, 100 and 50, and the loop stops after page 3.
				// An exact multiple costs one extra, empty request.
				if ((companies?.Length ?? 0) < ApiClient.MAX_PAGE_SIZE)
					break;
			}
		}

		private async Task CacheExtraCompanyInfo(string id)
		{
			var full = await _addin.Client.GetCompanyAsync(id).ConfigureAwait(false);
			AddCompanyOp(full);
		}

		private void AddCompanyOp(CompanyEntity contact)
		{
			AddressBookRecord newAbr = _addin.GetAbrFromCrmEntity(contact);
			// Every record is queued as Changed, whether it came from a list page or from a full
			// fetch.
			_operations.Add(new CursorOperation(CursorOperationType.Changed, newAbr));
		}


		// ---------------------------------------

		private async Task CacheContactsBasic()
		{
			await EnumerateContacts(contact => 
			{
				AddContactOp(contact);
			}).ConfigureAwait(false);
		}
		private async Task CacheContactsFull()
		{
			// Same consumer arrangement as CacheCompaniesFull, applied to contacts.
			using (var extraInfoTasks = new BlockingCollection<Task>())
			{
				var consumer = Task.Run(async () =>
				{
					try
					{
						while (_canceller?.IsCancellationRequested != true)
						{
							await extraInfoTasks.Take(_canceller?.Token ?? CancellationToken.None).ConfigureAwait(false);
						}
					}
					catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException) { }
				});

				await EnumerateContacts(contact =>
				{
					extraInfoTasks.Add(CacheExtraContactInfo(contact.GetId()));
				}).ConfigureAwait(false);
				
				extraInfoTasks.CompleteAdding();
				await consumer.ConfigureAwait(false);
			}
		}

		private async Task EnumerateContacts(Action<ContactEntity> gotContactCallback)
		{
			int pageNumber = 1;
			while (_canceller?.IsCancellationRequested != true)
			{
				var contacts = await _addin.Client.ListContacts(null, null, pageNumber: pageNumber++, pageSize: ApiClient.MAX_PAGE_SIZE).ConfigureAwait(false);

				foreach (var contact in contacts)
				{
					// A null _canceller, as after Dispose, also stops the enumeration.
					if (_canceller?.IsCancellationRequested ?? true)
						return;

					gotContactCallback(contact);
				}

				if ((contacts?.Length ?? 0) < ApiClient.MAX_PAGE_SIZE)
					break;
			}
		}

		private async Task CacheExtraContactInfo(string id)
		{
			var full = await _addin.Client.GetContactAsync(id).ConfigureAwait(false);
			AddContactOp(full);
		}

		private void AddContactOp(ContactEntity contact)
		{
			AddressBookRecord newAbr = _addin.GetAbrFromCrmEntity(contact);

			_operations.Add(new CursorOperation(CursorOperationType.Changed, newAbr));
		}

		// ---------------------------------------

		public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
		{
			// If cancellation requested, stop the cache tasks
			cancel.Register(() => _canceller?.Cancel());

			// Was the Cache Task complete before Take was called?
			if (_operations.IsCompleted)
			{
				// The cursor is now done
				if (_cacheError != null)
					return Task.FromException<CursorOperation[]>(_cacheError);
				// An empty page tells the caller the cursor is finished.
				return Task.FromResult(Array.Empty<CursorOperation>());
			}

			List<CursorOperation> list = new List<CursorOperation>();
			// A negative MaxPageSize is read as 1, so -1 gives pages of one operation; 0 returns
			// an empty array without waiting.
			while (list.Count < (_parameters.MaxPageSize < 0 ? 1 : _parameters.MaxPageSize))
			{
				try
				{
					if (cancel.IsCancellationRequested)
						break;

					// Take blocks the calling thread until an operation arrives, the queue
					// completes or cancel fires; the method runs synchronously and wraps its
					// result in an already completed task.
					list.Add(_operations.Take(cancel));
				}
				catch (Exception ex) when(ex is OperationCanceledException || ex is InvalidOperationException)
				{
					// Was cancelled, or Take called when collection Complete
					break;
				}
			}

			// A failure that ended the queue while this call waited is reported here.
			if (list.Count == 0 && _cacheError != null)
				return Task.FromException<CursorOperation[]>(_cacheError);
			// A short page means the queue completed or the wait was cancelled partway; the next
			// call then reports completion or the failure.
			return Task.FromResult(list.ToArray());
		}

		public void Dispose()
		{
			// Fields are set to null after disposal so the ?. checks elsewhere treat them as gone,
			// and a second Dispose does nothing.
			_operations?.Dispose();
			_operations = null;

			_canceller?.Dispose();
			_canceller = null;
		}

	}
}
