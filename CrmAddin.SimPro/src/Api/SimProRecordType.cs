using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.SimPro.Api
{
    // A simPRO record list of the configured company ("contacts", "customers/companies"...); ids are "<endpoint>/<ID>".
    internal abstract class SimProRecordType : CrmRecordType
    {
        protected static readonly AddressBookFieldDescriptor WorkPhone = AddressBookFieldDescriptor.Phone.CloneWithNewName("Work Phone");
        protected static readonly AddressBookFieldDescriptor CellPhone = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");
        protected static readonly AddressBookFieldDescriptor AltPhone = AddressBookFieldDescriptor.Phone.CloneWithNewName("Alt Phone");

        protected SimProRecordType(ICrmAddin addin, string singularName, string pluralName, bool canCreate) : base(addin, singularName, pluralName, canCreate)
        {
        }

        public abstract string EntityApiEndPoint { get; }

        protected override string IdProperty => "ID";

        protected override string IdFormat => EntityApiEndPoint + "/{0}";

        private SimProAddin SimPro => (SimProAddin)Addin;

        // The list answers only ID and Name unless the other columns are asked for.
        private string Columns => string.Join(",", new[] { "ID" }.Concat(PropertyToDescriptorMap.Keys.Select(k => k.Split('.')[0])).Distinct());

        internal async Task<AddressBookRecord[]> ListAsync(int page, int pageSize)
        {
            var query = HttpUtility.ParseQueryString(string.Empty);
            query["columns"] = Columns;
            query["page"] = page.ToString(CultureInfo.InvariantCulture);
            query["pageSize"] = pageSize.ToString(CultureInfo.InvariantCulture);
            var list = await SimPro.Client.ListAsync(SimPro.Settings.CompanyId, EntityApiEndPoint, query).ConfigureAwait(false);
            return list.Cast<Newtonsoft.Json.Linq.JObject>().Select(GetAddressBookRecordFromJson).ToArray();
        }

        // Filters the list on the mapped fields the search names (search=any: one of them must hold the value; a number's
        // digits with anything between them, as numbers are kept as typed);
        // the records that come back are matched again against the whole search.
        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                if (!searchParameters.Id.StartsWith(EntityApiEndPoint + "/", StringComparison.Ordinal))
                    return Enumerable.Empty<AddressBookRecord>();
                return new[] { GetAddressBookRecordFromJson(await SimPro.Client.GetObject(SimPro.Settings.CompanyId, searchParameters.Id + "/").ConfigureAwait(false)) };
            }
            var query = HttpUtility.ParseQueryString("search=any");
            query["columns"] = Columns;
            foreach (var map in PropertyToDescriptorMap)
            {
                var wkn = map.Value.WellKnownName;
                var value = searchParameters.TelephoneNumber != null ? (map.Value.FieldType == FieldType.Phone ? string.Join("%", searchParameters.TelephoneNumber.SearchDigits.ToCharArray()) : null)
                    : !string.IsNullOrEmpty(searchParameters.EmailAddress) ? (wkn == FieldWellKnownName.Email ? searchParameters.EmailAddress : null)
                    : AddressBookRecordExtensions.NameFieldNames.Contains(wkn) ? searchParameters.Names?.SelectNonEmptyAndTrim().FirstOrDefault() : null;
                if (!string.IsNullOrEmpty(value))
                    query[map.Key] = "%" + value + "%";
            }
            if (query.Count < 3)
                return Enumerable.Empty<AddressBookRecord>();
            var list = await SimPro.Client.ListAsync(SimPro.Settings.CompanyId, EntityApiEndPoint, query).ConfigureAwait(false);
            return list.Cast<Newtonsoft.Json.Linq.JObject>().Select(GetAddressBookRecordFromJson).Where(r => r.MatchesSearchParameters(searchParameters)).ToArray();
        }
    }
}
