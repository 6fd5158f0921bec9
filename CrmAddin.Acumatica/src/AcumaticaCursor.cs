using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Acumatica.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Acumatica
{
    /// <summary>
    /// Reads every enabled record type page by page in the background (only records modified since
    /// the last pass unless starting from the beginning) and hands the operations out in pages.
    /// </summary>
    internal class AcumaticaCursor : ICursor
    {
        private const int ApiPageSize = 100;
        private readonly AcumaticaAddin _addin;
        private readonly CursorParameters _parameters;
        private readonly BlockingCollection<CursorOperation> _operations = new BlockingCollection<CursorOperation>();
        private Exception _error;

        public AcumaticaCursor(AcumaticaAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
            var since = parameters.StartFromTheBeginning ? DateTime.MinValue : _addin.Settings.LastCacheUtc;
            var started = DateTime.UtcNow;
            if (since == DateTime.MinValue)
                _operations.Add(new CursorOperation(CursorOperationType.Reset));
            Task.Run(async () =>
            {
                try
                {
                    await Task.WhenAll(_addin.RecordTypes.Cast<AcumaticaRecordType>().Select(rt => CacheRecordTypeAsync(rt, since))).ConfigureAwait(false);
                    _addin.Settings.LastCacheUtc = started;
                    if (_addin.Settings.Storage != null)
                        await _addin.Settings.Save().ConfigureAwait(false);
                }
                catch (Exception x)
                {
                    _error = x;
                    Logger.Exception(x);
                }
                finally
                {
                    _operations.CompleteAdding();
                }
            });
        }

        private async Task CacheRecordTypeAsync(AcumaticaRecordType rt, DateTime sinceUtc)
        {
            var filter = sinceUtc == DateTime.MinValue ? null : "LastModifiedDateTime gt datetimeoffset'" + sinceUtc.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture) + "'";
            for (var page = 1; ; page++)
            {
                var list = await _addin.Client.GetList(rt.EntityApiEndPoint, page, ApiPageSize, filter).ConfigureAwait(false);
                foreach (JObject json in list.Cast<JObject>())
                    _operations.Add(new CursorOperation(sinceUtc == DateTime.MinValue ? CursorOperationType.Added : CursorOperationType.Changed, rt.GetAddressBookRecordFromJson(json)));
                if (list.Count < ApiPageSize)
                    break;
            }
        }

        public Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            var list = new List<CursorOperation>();
            try
            {
                while ((list.Count < _parameters.MaxPageSize || _parameters.MaxPageSize < 0) && _operations.TryTake(out var op, Timeout.Infinite, cancel))
                    list.Add(op);
            }
            catch (OperationCanceledException)
            {
            }
            // A drained queue after a failed read reports the error, so the run does not end as complete.
            if (list.Count == 0 && _error != null)
                return Task.FromException<CursorOperation[]>(_error);
            return Task.FromResult(list.ToArray());
        }

        public void Dispose() => _operations.Dispose();
    }
}
