using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.ServiceTitan.Api;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.ServiceTitan
{
    // Runs each cached record type's export from its saved continuation token and keeps the new token once the export
    // is through; the operations come out of a queue that the exports fill.
    internal class ServiceTitanCursor : ICursor, IDisposable
    {
        private readonly CursorParameters _parameters;
        private readonly BlockingCollection<CursorOperation> _operations = new BlockingCollection<CursorOperation>();
        private readonly CancellationTokenSource _canceller = new CancellationTokenSource();
        private Exception _error;

        public ServiceTitanCursor(ServiceTitanAddin addin, CursorParameters parameters)
        {
            _parameters = parameters;
            var tokens = addin.Settings.ContinuationTokens;
            Task.Run(async () =>
            {
                try
                {
                    var next = new Dictionary<string, string>();
                    foreach (var type in addin.RecordTypes.OfType<IServiceTitanCacheable>())
                    {
                        var id = ((AddressBookRecordType)type).Id;
                        var from = parameters.StartFromTheBeginning || !tokens.TryGetValue(id, out var t) ? null : t;
                        next[id] = await type.CacheAsync(from, _operations, _canceller.Token).ConfigureAwait(false);
                    }
                    // A cancelled run keeps the saved tokens: what it queued may never have been taken.
                    if (_canceller.IsCancellationRequested)
                        return;
                    foreach (var token in next)
                        tokens[token.Key] = token.Value;
                    await addin.Settings.Save().ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    _error = e;
                    Logger.Exception(e);
                }
                finally
                {
                    _operations.CompleteAdding();
                }
            });
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            cancel.Register(() => _canceller.Cancel());
            var list = new List<CursorOperation>();
            var max = _parameters.MaxPageSize > 0 ? _parameters.MaxPageSize : 500;
            while (list.Count < max && _operations.TryTake(out var op, Timeout.Infinite, cancel))
                list.Add(op);
            // The queue ends the same way after a failed export; that must not look like a finished sync.
            if (list.Count == 0 && _error != null)
                return Task.FromException<CursorOperation[]>(_error);
            return Task.FromResult(list.ToArray());
        }

        public void Dispose()
        {
            _canceller.Cancel();
            _operations.Dispose();
            _canceller.Dispose();
        }
    }
}
