/*
 * Streams every cached record of the add-in as Changed cursor operations, filled by one background
 * task started in the constructor. Non-contact record types are paged concurrently, then contacts,
 * so company slugs and stage ids in contacts can be replaced by names; records with a picture URL
 * pass through a download queue first. MoveNext drains batches from the shared operation queue,
 * and completion or a stored failure marks the end.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.RecruitCrm.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using Nito.AsyncEx;

namespace CrmAddin.RecruitCrm
{
	class RecruitCrmCursor : ICursor
	{
		private readonly CursorParameters _parameters;
		/// <summary>
		/// Filled only while companies are paged and read by contacts afterwards, so writes and
		/// reads never overlap.
		/// </summary>
		private readonly Dictionary<string, string> _companySlugsToNames;
		private readonly RecruitCrmAddin _addin;
		private readonly AsyncCollection<AddressBookRecord> _needsPictureQueue;

		private BlockingCollection<CursorOperation> _operations;
		private CancellationTokenSource _canceller;
		private Task _queuedPictureDownloader;
		private Task _cacheTask;
		private Exception _failure;

		public RecruitCrmCursor(RecruitCrmAddin addin, CursorParameters parameters)
		{
			_addin = addin;
			_parameters = parameters;
			_operations = new BlockingCollection<CursorOperation>();
			_canceller = new CancellationTokenSource();
			_companySlugsToNames = new Dictionary<string, string>();
			_needsPictureQueue = new AsyncCollection<AddressBookRecord>();
			StartCacheTasks();
		}

		private void StartCacheTasks()
		{
			_queuedPictureDownloader = ProcessPictureDownloadQueueAsync();
			_cacheTask = Task.Run(async () =>
			{
				try
				{
					// Contacts run last because they look up company names gathered while
					// companies are paged.
					await Task.WhenAll(_addin.RecordTypes.Where(rt => rt.Id != "contacts")
						.Select(rt => CacheRecordTypeAsync(rt as RecruitRecordType))).ConfigureAwait(false);
					await CacheRecordTypeAsync(_addin.FindAddressBookRecordTypeById("contacts") as
						RecruitRecordType).ConfigureAwait(false);
					// Completing the queue lets the downloader exit once it has drained, so
					// awaiting it can finish.
					_needsPictureQueue.CompleteAdding();
					await _queuedPictureDownloader.ConfigureAwait(false);
					await _addin.Settings.Save().ConfigureAwait(false);
				}
				catch (AggregateException exs)
				{
					_failure = exs;
					foreach (var ex in exs.Flatten().InnerExceptions) Logger.Exception(ex);
				}
				catch (Exception ex)
				{
					_failure = ex;
					Logger.Exception(ex);
				}
				finally
				{
					// Completing operations always, even on failure, lets MoveNext stop blocking;
					// a recorded failure is then reported instead of an empty batch.
					_operations.CompleteAdding();
				}
			});
		}

		private async Task ProcessPictureDownloadQueueAsync()
		{
			while (!_canceller?.IsCancellationRequested ?? false)
			{
				AddressBookRecord abr;
				try
				{
					if (!await _needsPictureQueue.OutputAvailableAsync(_canceller.Token).ConfigureAwait(false)) break;
					abr = await _needsPictureQueue.TakeAsync(_canceller.Token).ConfigureAwait(false);
				}
				catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
				{
					break; // complete
				}

				Logger.Trace("Downloading picture for cached record " + abr.Id + "...");
				// Pictured records are queued only after their download, so they can arrive later
				// than picture-less records read after them.
				await RecruitCrmAddin.DownloadPhotosAsync(abr).ConfigureAwait(false);
				Logger.Trace("Downloaded picture for cached record " + abr.Id + ".");

				_operations.Add(new CursorOperation(CursorOperationType.Changed, abr));
			}

			Logger.Trace("No more pictures to download for cache.");
		}

		private async Task CacheRecordTypeAsync(RecruitRecordType crt)
		{
			var isCompanies = crt?.Id == "companies";
			var isContacts = crt?.Id == "contacts";
			if (crt == null) return;
			var pageNumber = 1;
			// pageNumber starts at 1 and grows per request: with CachePageSize 100 and 250
			// records, pages 1, 2 and 3 are fetched.
			while (!_canceller?.IsCancellationRequested ?? false)
			{
				var result = await _addin.Client.GetPageAsync(crt.Id, RecruitCrmSettings.CachePageSize,
					pageNumber++).ConfigureAwait(false);
				foreach (JObject record in result.Data ?? Array.Empty<JObject>())
				{
					if (_canceller?.IsCancellationRequested ?? true) return;
					if (isCompanies
					    && record.TryGetValue("slug", out var slug)
					    && slug.Type == JTokenType.String
					    && !string.IsNullOrEmpty((string)slug))
					{
						_companySlugsToNames[(string)slug] = (string)record["company_name"];
					}
					else if (isContacts)
					{
						if (record.TryGetValue("company_slug", out var companySlug)
						    && companySlug.Type == JTokenType.String
						    && !string.IsNullOrEmpty((string)companySlug))
						{
							_companySlugsToNames.TryGetValue((string)companySlug, out var compName);
							// An unknown slug leaves compName null, so the field is set to null
							// rather than keeping the slug.
							record["company_slug"] = compName;
						}

						if (record.TryGetValue("stage_id", out var contactStageId) &&
						    contactStageId.Type == JTokenType.Integer)
						{
							_addin.ContactStages.TryGetValue((long)contactStageId, out var stageName);
							record["stage_id"] = stageName;
						}
					}

					var abr = crt.GetAddressBookRecordFromJson(record);
					// A missing picture fails this check, so the record is emitted right away.
					if (Uri.IsWellFormedUriString(
						abr.GetValue<string>(AddressBookFieldDescriptor.Picture), UriKind.Absolute))
					{
						_needsPictureQueue.Add(abr);
					}
					else
					{
						_operations.Add(new CursorOperation(CursorOperationType.Changed, abr));
					}
				}

				if (string.IsNullOrEmpty(result.NextPageUrl)) return;
			}
		}

		public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
		{
			// Cancelling the token cancels the whole cursor's background work, not only this call;
			// each call adds another registration.
			cancel.Register(() => _canceller?.Cancel());
			// IsCompleted means adding is done and the queue is empty, so an empty array signals
			// the end unless a failure was recorded.
			if (_operations.IsCompleted)
				return _failure != null
					? Task.FromException<CursorOperation[]>(_failure)
					: Task.FromResult(Array.Empty<CursorOperation>());

			var list = new List<CursorOperation>();
			// A negative MaxPageSize means batches of 100; Take blocks the thread until an
			// operation arrives and throws once the queue is completed and drained, ending a
			// partial batch.
			while (list.Count <
			       (_parameters.MaxPageSize < 0 ? 100 : _parameters.MaxPageSize))
			{
				try
				{
					if (cancel.IsCancellationRequested) break;
					list.Add(_operations.Take(cancel));
				}
				catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
				{
					break;
				}
			}

			// A failure is reported only on a call that gathered nothing, so records already
			// queued are delivered first.
			if (list.Count == 0 && _failure != null) return Task.FromException<CursorOperation[]>(_failure);
			return Task.FromResult(list.ToArray());
		}

		public void Dispose()
		{
			_canceller?.Cancel();
			// If background tasks are still running, disposal is retried after they finish, so the
			// queues and canceller are released only once they stop.
			var pending = new[] { _cacheTask, _queuedPictureDownloader }
				.Where(t => t != null && !t.IsCompleted).ToArray();
			if (pending.Length > 0)
			{
				// Releases resources once the background work has stopped.
				Task.WhenAll(pending).ContinueWith(_ => Dispose());
				return;
			}
			_operations?.Dispose();
			_operations = null;
			_canceller?.Dispose();
			_canceller = null;
			_queuedPictureDownloader?.Dispose();
			_queuedPictureDownloader = null;
		}
	}
}
