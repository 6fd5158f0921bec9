using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Freshsales.Api;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Freshsales
{
    // Reads every record of the enabled types, a page of the filtered search at a time (no delta).
    internal class FreshsalesCursor : ICursor
    {
        private readonly FreshsalesAddin _addin;
        private readonly Queue<FreshsalesRecordType> _types;
        private bool _reset;
        private int _page = 1;

        public FreshsalesCursor(FreshsalesAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _types = new Queue<FreshsalesRecordType>(addin.RecordTypes.OfType<FreshsalesRecordType>());
            _reset = parameters.StartFromTheBeginning;
        }

        public async Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            var operations = new List<CursorOperation>();
            if (_reset)
            {
                _reset = false;
                operations.Add(new CursorOperation(CursorOperationType.Reset));
            }
            while (operations.Count == 0 && _types.Count > 0 && !cancel.IsCancellationRequested)
            {
                var type = _types.Peek();
                var page = await _addin.Client.DoFilteredSearchAsync(type.ResourceType, new FilteredSearchBody { FilterRule = Array.Empty<FilterRule>() }, type.Id, type.IncludeResources, _page).ConfigureAwait(false);
                operations.AddRange(page.Records.Select(r => new CursorOperation(CursorOperationType.Added, type.GetAddressBookRecordFromJson(r))));
                if (page.Records.Length == 0 || _page >= (page.Meta?.TotalPages ?? 1))
                {
                    _types.Dequeue();
                    _page = 1;
                }
                else
                    _page++;
            }
            return operations.ToArray();
        }
    }
}
