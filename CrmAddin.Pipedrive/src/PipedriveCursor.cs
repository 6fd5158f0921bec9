using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Pipedrive
{
    // Reads every person, one page of Pipedrive's list per MoveNext, following its pagination.
    internal class PipedriveCursor : ICursor
    {
        private readonly PipedriveAddin _addin;
        private readonly int _pageSize;
        private int? _start = 0;

        public PipedriveCursor(PipedriveAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _pageSize = parameters.MaxPageSize > 0 ? parameters.MaxPageSize : 100;
        }

        public async Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            if (_start == null || cancel.IsCancellationRequested)
                return new CursorOperation[0];
            var query = HttpUtility.ParseQueryString("");
            query["start"] = _start.ToString();
            query["limit"] = _pageSize.ToString();
            var page = await _addin.Get<List<Api.PersonEntity>>("persons", query).ConfigureAwait(false);
            var pagination = page.AdditionalData?["pagination"];
            _start = (bool?)pagination?["more_items_in_collection"] == true ? (int?)pagination["next_start"] : null;
            return (page.Data ?? new List<Api.PersonEntity>()).Select(p => new CursorOperation(CursorOperationType.Added, _addin.CreateAbr(p))).ToArray();
        }
    }
}
