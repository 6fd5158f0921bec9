using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Rezi.Api;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Rezi
{
    // Reads the agency's group interests page by page; each MoveNext gives the people of one page's groups.
    internal class ReziCursor : ICursor
    {
        private readonly ReziAddin _addin;
        private readonly int _pageSize;
        private int _page = 1;
        private bool _done;

        public ReziCursor(ReziAddin addin, CursorParameters parameters)
        {
            _addin = addin;
            _pageSize = parameters.MaxPageSize > 0 ? parameters.MaxPageSize : 100;
        }

        public async Task<CursorOperation[]> MoveNext(CancellationToken cancel)
        {
            var ops = new List<CursorOperation>();
            while (ops.Count == 0 && !_done && !cancel.IsCancellationRequested)
            {
                var interests = (JArray)(await _addin.Client.ListGroupInterestsAsync(_page++, _pageSize).ConfigureAwait(false))["Collection"] ?? new JArray();
                _done = interests.Count < _pageSize;
                foreach (var groupId in interests.Select(i => (long)i["GroupId"]).Distinct())
                {
                    var people = (JArray)(await _addin.Client.ListPeopleByGroupId(groupId).ConfigureAwait(false))["Collection"] ?? new JArray();
                    ops.AddRange(people.OfType<JObject>().Select(p => new CursorOperation(CursorOperationType.Added, _addin.People.GetAddressBookRecordFromJsonCache(p))));
                }
            }
            return ops.ToArray();
        }
    }
}
