using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.ZohoDesk.Api;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ZohoDesk
{
    // Pages through each enabled module, newest change first; a delta pass stops at records not changed since p.From.
    class ZohoDeskCursor : ICursor
    {
        private readonly ZohoDeskAddin _addin;
        private readonly CursorParameters _parameters;
        private readonly Queue<CrmRecordType> _types;
        private int _from;

        public ZohoDeskCursor(ZohoDeskAddin addin, CursorParameters p)
        {
            _addin = addin;
            _parameters = p;
            _types = new Queue<CrmRecordType>(addin.RecordTypes.OfType<CrmRecordType>());
        }

        public async Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            var limit = _parameters.MaxPageSize < 0 ? 100 : Math.Min(100, _parameters.MaxPageSize);
            while (_types.Count > 0 && !cancel.IsCancellationRequested)
            {
                var type = _types.Peek();
                var fields = type is ZohoDeskAccountRecordType account ? account.Fields : ((ZohoDeskContactRecordType)type).Fields;
                var includes = type is ZohoDeskContactRecordType ? ZohoDeskContactRecordType.Includes : null;
                var page = await _addin.Client.ListAsync(type.Id, fields, includes, _from, limit).ConfigureAwait(false);
                var changed = _parameters.StartFromTheBeginning ? page : page.TakeWhile(j => (DateTime?)j["modifiedTime"] >= _parameters.From).ToArray();
                _from += limit;
                if (page.Length < limit || changed.Length < page.Length)
                {
                    _types.Dequeue();
                    _from = 0;
                }
                if (changed.Length > 0)
                    return changed.Select(j => new CursorOperation(_parameters.StartFromTheBeginning ? CursorOperationType.Added : CursorOperationType.Changed, type.GetAddressBookRecordFromJson(j))).ToArray();
            }
            return Array.Empty<CursorOperation>();
        }
    }
}
