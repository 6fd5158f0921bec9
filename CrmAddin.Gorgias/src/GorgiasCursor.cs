using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Gorgias
{
    // Feeds every customer, page by page along Gorgias' own cursor, through a queue that a background task fills.
    internal class GorgiasCursor : ICursor, IDisposable
    {
        private const int ApiPageSize = 100;
        private readonly GorgiasAddin _addin;
        private readonly CursorParameters _parameters;
        private readonly BlockingCollection<CursorOperation> _operations = new BlockingCollection<CursorOperation>();
        private readonly CancellationTokenSource _canceller = new CancellationTokenSource();
        private Exception _error;

        public GorgiasCursor(GorgiasAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            Task.Run(async () =>
            {
                try
                {
                    string cursor = null;
                    do
                    {
                        var (entities, next) = await GorgiasAddin.Customers.ListAsync(_addin, DateTime.MinValue, cursor, ApiPageSize, _canceller.Token).ConfigureAwait(false);
                        foreach (var e in entities)
                            _operations.Add(new CursorOperation(CursorOperationType.Added, GorgiasAddin.Customers.CreateAbrFromEntity(_addin, e)));
                        cursor = next;
                    }
                    while (!string.IsNullOrEmpty(cursor) && !_canceller.IsCancellationRequested);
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
            var max = _parameters.MaxPageSize < 0 ? ApiPageSize : _parameters.MaxPageSize;
            while (list.Count < max && _operations.TryTake(out var op, Timeout.Infinite, cancel))
                list.Add(op);
            // The queue ends the same way after a failed fetch; that must not look like a finished sync.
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
