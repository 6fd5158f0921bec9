using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Redtail.Api;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Redtail
{
    /// <summary>
    /// Lists every contact, one page of the server's per MoveNext, until the last page (meta.total_pages).
    /// </summary>
    internal class RedtailCursor : ICursor
    {
        private readonly RedtailAddin _addin;
        private readonly CursorParameters _parameters;
        private int _page;
        private bool _done;

        public RedtailCursor(RedtailAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _parameters = parameters;
        }

        public async Task<CursorOperation[]> MoveNext(CancellationToken ct)
        {
            var contacts = _addin.RecordTypes.OfType<ContactRecordType>().FirstOrDefault();
            if (_done || contacts == null || ct.IsCancellationRequested)
                return Array.Empty<CursorOperation>();
            var res = await _addin.Client.GetList(++_page, _parameters.MaxPageSize).ConfigureAwait(false);
            _done = _page >= ((int?)res.SelectToken("meta.total_pages") ?? 0);
            return contacts.FromList(res, false).Select(r => new CursorOperation(CursorOperationType.Added, r)).ToArray();
        }
    }
}
