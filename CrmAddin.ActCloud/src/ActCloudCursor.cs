using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using CrmAddin.ActCloud.Api;

namespace CrmAddin.ActCloud
{
    // Reads every record of the enabled record types, one page of the Web API's list per MoveNext.
    internal class ActCloudCursor : ICursor
    {
        private readonly ActCloudAddin _addin;
        private readonly Queue<ActCloudRecordType> _types;
        private readonly int _pageSize;
        private int _skip;

        public ActCloudCursor(ActCloudAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _types = new Queue<ActCloudRecordType>(addin.RecordTypes.OfType<ActCloudRecordType>());
            _pageSize = parameters.MaxPageSize > 0 ? parameters.MaxPageSize : 500;
        }

        public async Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            while (_types.Count > 0 && !cancel.IsCancellationRequested)
            {
                var type = _types.Peek();
                var page = await _addin.Client.GetListAsync(type.Id, null, null, _skip, _pageSize, null).ConfigureAwait(false);
                _skip += page.Length;
                if (page.Length < _pageSize)
                {
                    _types.Dequeue();
                    _skip = 0;
                }
                if (page.Length > 0)
                    return page.Select(json => new CursorOperation(CursorOperationType.Added, type.GetAddressBookRecordFromJson(json))).ToArray();
            }
            return new CursorOperation[0];
        }
    }
}
