using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using CrmAddin.SuiteCrm.RecordTypes;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.SuiteCrm
{
    // Pages through each enabled module in turn; a delta pass asks only for records modified since p.From.
    internal class SuiteCrmCursor : ICursor
    {
        private readonly SuiteCrmAddin _addin;
        private readonly CursorParameters _parameters;
        private readonly SuiteCrmRecordTypeBase[] _types;
        private int _typeIndex;
        private string _url;

        public SuiteCrmCursor(SuiteCrmAddin addin, CursorParameters p)
        {
            _addin = addin;
            _parameters = p;
            _types = addin.RecordTypes.OfType<SuiteCrmRecordTypeBase>().ToArray();
        }

        public async Task<CursorOperation[]> MoveNext(CancellationToken ct)
        {
            while (_typeIndex < _types.Length)
            {
                ct.ThrowIfCancellationRequested();
                var type = _types[_typeIndex];
                var response = await _addin.Client.GetRecordsAsync(_url ?? FirstUrl(type)).ConfigureAwait(false);
                _url = response.Links?.Next?.StripPrefix("V8/", StringComparison.OrdinalIgnoreCase);
                if (_url == null || (response.Data?.Length ?? 0) == 0)
                {
                    _url = null;
                    _typeIndex++;
                }
                var ops = (response.Data ?? Array.Empty<Api.SuiteCrmRecord>()).Select(r =>
                {
                    r.Attributes["id"] = r.Id;
                    return new CursorOperation(_parameters.StartFromTheBeginning ? CursorOperationType.Added : CursorOperationType.Changed, type.GetAddressBookRecordFromJson(r.Attributes));
                }).ToArray();
                if (ops.Length > 0)
                    return ops;
            }
            return Array.Empty<CursorOperation>();
        }

        private string FirstUrl(SuiteCrmRecordTypeBase type)
        {
            var query = HttpUtility.ParseQueryString("");
            query[$"fields[{type.Id}]"] = type.FieldNamesCsv;
            query["page[size]"] = (_parameters.MaxPageSize > 0 ? _parameters.MaxPageSize : SuiteCrmSettings.CachePageSize).ToString();
            query["page[number]"] = "1";
            if (!_parameters.StartFromTheBeginning && _parameters.From > DateTime.MinValue)
                query["filter[date_modified][GT]"] = _parameters.From.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            return $"module/{type.Id}?{query.XamarinSafeQueryToString()}";
        }
    }
}
