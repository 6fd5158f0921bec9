using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Mindbody
{
    // A full read of the site's clients, page by page (no delta: each sync starts over).
    internal class MindbodyCursor : ICursor
    {
        private const int PageSize = 200;
        private readonly MindbodyAddin _addin;
        private readonly CursorParameters _parameters;
        private readonly BlockingCollection<CursorOperation> _operations = new BlockingCollection<CursorOperation>();
        private readonly CancellationTokenSource _canceller = new CancellationTokenSource();
        private Exception _error;

        public MindbodyCursor(MindbodyAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            _operations.Add(new CursorOperation(CursorOperationType.Reset));
            Task.Run(ReadAllAsync);
        }

        private async Task ReadAllAsync()
        {
            try
            {
                for (var offset = 0; !_canceller.IsCancellationRequested; offset += PageSize)
                {
                    var page = await _addin.Client.GetClientsAsync(null, default, null, offset, PageSize).ConfigureAwait(false);
                    foreach (var client in page.Clients ?? Array.Empty<Newtonsoft.Json.Linq.JObject>())
                        _operations.Add(new CursorOperation(CursorOperationType.Added, _addin.ClientRecordType.GetAddressBookRecordFromJson(client)));
                    if ((page.Clients?.Length ?? 0) < PageSize || offset + PageSize >= page.TotalResults)
                        break;
                }
            }
            catch (Exception ex)
            {
                _error = ex;
                Logger.Exception(ex);
            }
            finally
            {
                _operations.CompleteAdding();
            }
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            cancel.Register(() => _canceller.Cancel());
            var result = new List<CursorOperation>();
            var max = _parameters.MaxPageSize <= 0 ? PageSize : _parameters.MaxPageSize;
            try
            {
                while (result.Count < max && !_operations.IsCompleted)
                    result.Add(_operations.Take(cancel));
            }
            catch (Exception ex) when (ex is OperationCanceledException || ex is InvalidOperationException)
            {
            }
            // A drained queue after a failed read reports the error, so the run does not end as complete.
            if (result.Count == 0 && _error != null)
                return Task.FromException<CursorOperation[]>(_error);
            return Task.FromResult(result.ToArray());
        }

        public void Dispose()
        {
            _canceller.Cancel();
        }
    }
}
