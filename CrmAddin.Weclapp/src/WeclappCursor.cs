using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Weclapp.Api;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Weclapp
{
    /// <summary>
    /// Producer/consumer cursor: a background task fills _operations with cache operations while
    /// MoveNext takes them off in pages.
    /// </summary>
    internal class WeclappCursor : ICursor, IDisposable
    {
        #region Fields

        private readonly WeclappAddin _addin;
        private readonly CursorParameters _parameters;
        private BlockingCollection<CursorOperation> _operations;
        private CancellationTokenSource _canceller;
        private Exception _error;

        #endregion

        #region Public Methods

        public WeclappCursor(WeclappAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;

            // Initialize operation queue and cancellation handle.
            _operations = new BlockingCollection<CursorOperation>();
            _canceller = new CancellationTokenSource();

            // Full cache reset requested or configuration is too old.
            if (parameters.StartFromTheBeginning || addin.Settings.FirstCacheUtc < DateTime.UtcNow.AddDays(-7))
            {
                Logger.Info($"Resetting cache (first cache since {addin.Settings.FirstCacheUtc:R})");
                _operations.Add(new CursorOperation(CursorOperationType.Reset), _canceller?.Token ?? CancellationToken.None);
                addin.Settings.LastModifiedTimestamp.Clear();
                addin.Settings.FirstCacheUtc = DateTime.UtcNow;
            }

            // Begin caching.
            StartCacheTasks();
        }

        private void StartCacheTasks()
        {
            // Start caching asynchronously.
            Task.Run(async () =>
            {
                try
                {
                    // Wait for caching to complete.
                    await Task.WhenAll(_addin.RecordTypes.Select(rt =>
                        (rt as WeclappPartyRecordType).CacheAsync(_operations, _canceller?.Token ?? CancellationToken.None))).ConfigureAwait(false);

                    // Save settings.
                    await _addin.Settings.Save().ConfigureAwait(false);
                }
                catch (AggregateException errs)
                {
                    _error = errs;
                    foreach (var err in errs.Flatten().InnerExceptions)
                    {
                        Logger.Exception(err);
                    }
                }
                catch (Exception err)
                {
                    _error = err;
                    Logger.Exception(err);
                }
                finally
                {
                    // Done caching. No new operations will be added; MoveNext throws a kept error.
                    _operations.CompleteAdding();
                }
            });
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            // Translate external cancellation request into internal one.
            cancel.Register(() => _canceller?.Cancel());

            // Caching task completed and there are no more operations?
            if (_operations.IsCompleted)
            {
                if (_error != null)
                {
                    return Task.FromException<CursorOperation[]>(_error);
                }
                return Task.FromResult(Array.Empty<CursorOperation>());
            }

            // Determine number of items to fetch.
            var count = _parameters.MaxPageSize < 0
                ? 1
                : _parameters.MaxPageSize;

            // Fetch results and return to caller.
            List<CursorOperation> results = new List<CursorOperation>();
            while (results.Count < count)
            {
                try
                {
                    if (cancel.IsCancellationRequested)
                    {
                        break;
                    }

                    // Take blocks until an item is added, adding is completed, or the call is
                    // cancelled.
                    results.Add(_operations.Take(cancel));
                }
                catch (Exception err) when (err is OperationCanceledException || err is InvalidOperationException)
                {
                    // Operations means we're done adding new operations and there are no more remaining.
                    // Cancellation means the cancellation token has been cancelled.
                    // Either way break out.
                    break;
                }
            }

            // The queue can complete while Take waits; a failed fetch must not end as an empty page.
            if (results.Count == 0 && _error != null)
            {
                return Task.FromException<CursorOperation[]>(_error);
            }
            return Task.FromResult(results.ToArray());
        }

        public void Dispose()
        {
            // Dispose resources.
            _operations?.Dispose();
            _operations = null;
            _canceller?.Dispose();
            _canceller = null;
        }

        #endregion
    }
}
