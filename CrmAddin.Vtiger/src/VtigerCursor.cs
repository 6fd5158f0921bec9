using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Vtiger
{
    // Reads each enabled module a page at a time: by query (a delta pass takes what changed since p.From), or with Vtiger's
    // sync operation from the module's last sync time when the server supports it and the settings ask for it.
    class VtigerCursor : ICursor
    {
        private readonly VtigerAddin _addin;
        private readonly CursorParameters _parameters;
        private readonly Queue<VtigerRecordType> _types;
        private int _offset;

        public VtigerCursor(VtigerAddin addin, CursorParameters p)
        {
            _addin = addin;
            _parameters = p;
            _types = new Queue<VtigerRecordType>(addin.Modules);
        }

        public async Task<CursorOperation[]> MoveNext(CancellationToken ct)
        {
            var kind = _parameters.StartFromTheBeginning ? CursorOperationType.Added : CursorOperationType.Changed;
            while (_types.Count > 0 && !ct.IsCancellationRequested)
            {
                var type = _types.Peek();
                var operations = new List<CursorOperation>();
                if (_addin.Settings.UseQueryForCaching || !_addin.Client.SupportsSync)
                {
                    var where = _parameters.StartFromTheBeginning ? "" : FormattableString.Invariant($" WHERE modifiedtime >= '{_parameters.From:yyyy-MM-dd HH:mm:ss}'");
                    var page = await _addin.Client.QueryAsync($"SELECT * FROM {type.Id}{where} LIMIT {_offset}, 100;").ConfigureAwait(false);
                    _offset += page.Length;
                    if (page.Length < 100)
                    {
                        _types.Dequeue();
                        _offset = 0;
                    }
                    foreach (var json in page)
                        operations.Add(new CursorOperation(kind, await _addin.ToRecord(type, json).ConfigureAwait(false)));
                }
                else
                {
                    var sync = await _addin.Client.SyncAsync(type.Id, _parameters.StartFromTheBeginning && _offset == 0 ? 0 : type.Module.LastSyncTime).ConfigureAwait(false);
                    _offset++;
                    type.Module.LastSyncTime = sync.LastModifiedTime;
                    if (!sync.More)
                    {
                        _types.Dequeue();
                        _offset = 0;
                        await _addin.Settings.Save().ConfigureAwait(false);
                    }
                    foreach (var json in sync.Updated)
                        operations.Add(new CursorOperation(kind, await _addin.ToRecord(type, json).ConfigureAwait(false)));
                    operations.AddRange(sync.Deleted.Select(id => new CursorOperation(CursorOperationType.Deleted, new AddressBookRecord(type, id))));
                }
                if (operations.Count > 0)
                    return operations.ToArray();
            }
            return new CursorOperation[0];
        }
    }
}
