using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Common.Settings;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Common
{
	/// <summary>
	/// Pages cache operations out to callers while background tasks, one per record type, fill the
	/// queue.
	/// </summary>
	public abstract class CursorBase : ICursor
	{
		public CursorBase(
			CrmAddinBase addin,
			SettingsBase settings,
			CursorParameters parameters)
		{
			this._addin = addin;
			this._settings = settings;
			this._parameters = parameters;

			this._operations = new BlockingCollection<CursorOperation>();
			this._canceller = new CancellationTokenSource();

			// Caching starts in the constructor, so subclass overrides run before the subclass
			// constructor body has executed.
			this.StartCacheTasks();
		}

		/// <summary>
		/// Cursor parameters.
		/// </summary>
		private readonly CursorParameters _parameters;

		/// <summary>
		/// Cache operations.
		/// </summary>
		private readonly BlockingCollection<CursorOperation> _operations;

		/// <summary>
		/// Canceller.
		/// </summary>
		private readonly CancellationTokenSource _canceller;

		private readonly CrmAddinBase _addin;
		private readonly SettingsBase _settings;

		/// <summary>
		/// Error of a failed caching run, reported by MoveNext once the queue is drained.
		/// </summary>
		private Exception _error;

		protected abstract int DefaultPageSize { get; }

		/// <summary>
		/// Create cache task per record type.
		/// </summary>
		/// <returns></returns>
		protected virtual IEnumerable<Task> CreateCacheTasks() { return this._addin.RecordTypes.Select(rt => this.CacheRecordTypeAsync(rt)); }

		protected abstract Task CacheRecordTypeAsync(AddressBookRecordType abrt);

		/// <summary>
		/// Start cache tasks.
		/// </summary>
		protected virtual void StartCacheTasks() {
			_ = Task.Run(
				async () => {
					try
					{
						// Settings are saved only after every cache task succeeds; any failure
						// skips the save, is logged and kept for MoveNext to report.
						await Task.WhenAll(this.CreateCacheTasks()).ConfigureAwait(false);
						await this._settings.Save().ConfigureAwait(false);
					}
					catch (AggregateException ae)
					{
						this._error = ae;
						foreach (var itemException in ae.Flatten().InnerExceptions)
						{
							Logger.Exception(itemException);
						}
					}
					catch (Exception ex)
					{
						this._error = ex;
						Logger.Exception(ex);
					}
					finally
					{
						// Marking the queue complete in finally guarantees MoveNext eventually
						// returns an empty page instead of blocking forever, even when caching
						// throws.
						this._operations.CompleteAdding();
					}
				});
		}

		public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
		{
			// Caller cancellation also cancels the shared canceller, which is never reset.
			cancel.Register(() => { this._canceller?.Cancel(); });

			// An empty page signals the end of the cursor.
			if (this._operations.IsCompleted) { return this._error != null ? Task.FromException<CursorOperation[]>(this._error) : Task.FromResult(Array.Empty<CursorOperation>()); }

			var outputList = new List<CursorOperation>();
			// A negative MaxPageSize selects DefaultPageSize; a zero MaxPageSize yields an empty
			// page, which reads as the end.
			while (outputList.Count < (this._parameters.MaxPageSize < 0 ? this.DefaultPageSize : this._parameters.MaxPageSize))
			{
				try
				{
					if (cancel.IsCancellationRequested) { break; }

					outputList.Add(this._operations.Take(cancel));
				}
				catch (Exception e) when (e is OperationCanceledException || e is InvalidOperationException) { break; }
			}

			// The queue can complete while Take waits; a failed run must not end as an empty page.
			if (outputList.Count == 0 && this._error != null) { return Task.FromException<CursorOperation[]>(this._error); }

			return Task.FromResult(outputList.ToArray());
		}
	}
}
