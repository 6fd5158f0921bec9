using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Pipedrive.Api
{
    // A list that Pipedrive keeps for a person (its deals, activities, ...), read as related data.
    internal abstract class PipedriveRelatedRecordType : RelatedDataRecordType
    {
        private readonly PipedriveAddin _addin;

        protected PipedriveRelatedRecordType(PipedriveAddin addin, string id, string name, RelatedDataKind kind) : base(addin, id, name, kind)
        {
            _addin = addin;
        }

        internal virtual bool SupportsShow => true;

        // The list's resource for one person, e.g. "persons/7/deals".
        protected virtual string Resource(string personId) => $"persons/{personId}/{Id}";

        protected abstract string Title(JObject json);

        protected abstract string Description(JObject json);

        protected virtual string Date(JObject json) => (string)json["add_time"];

        internal async Task<IEnumerable<RelatedDataRecord>> GetRelatedDataAsync(string personId, int count)
        {
            var query = HttpUtility.ParseQueryString("");
            query["limit"] = count.ToString(CultureInfo.InvariantCulture);
            var items = (await _addin.Get<JArray>(Resource(personId), query).ConfigureAwait(false)).Data ?? new JArray();
            return items.OfType<JObject>().Take(count).Select(json => new RelatedDataRecord(this, (string)json["id"], PipedriveAddin.GetImage(Name),
                DateTime.TryParse(Date(json), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var d) ? d : DateTime.MinValue,
                Title(json), Description(json), json.Properties().ToDictionary(p => p.Name, p => (object)p.Value.ToString())));
        }
    }
}
