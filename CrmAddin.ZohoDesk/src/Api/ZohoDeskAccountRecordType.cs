using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.ZohoDesk.Api
{
    class ZohoDeskAccountRecordType : CrmRecordType
    {
        internal string[] Fields { get; }

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            { "accountName", AddressBookFieldDescriptor.CompanyName },
            { "phone", AddressBookFieldDescriptor.Phone },
            { "fax", AddressBookFieldDescriptor.Fax },
            { "email", AddressBookFieldDescriptor.Email },
            { "website", AddressBookFieldDescriptor.Website },
            { "street", AddressBookFieldDescriptor.Street },
            { "city", AddressBookFieldDescriptor.City },
            { "code", AddressBookFieldDescriptor.PostalCode },
            { "state", AddressBookFieldDescriptor.State },
            { "country", AddressBookFieldDescriptor.Country },
            { "description", AddressBookFieldDescriptor.Notes },
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; }

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = { AddressBookFieldDescriptor.CompanyName };

        internal ZohoDeskAccountRecordType(ZohoDeskAddin addin, RelatedDataRecordType[] relatedTypes, JObject[] jfields)
            : base(addin, "accounts", "Account", true, false, relatedTypes)
        {
            Fields = ZohoDeskContactRecordType.AlwaysFields.Concat(jfields.Select(j => (string)j["apiName"])).Distinct().ToArray();
            DescriptorToPropertyMap = PropertyToDescriptorMap.ToDictionary(kv => kv.Value, kv => kv.Key);
        }

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            var api = ((ZohoDeskAddin)Addin).Client;
            var id = searchParameters.Id?.StartsWith(Id + "|") ?? false ? searchParameters.Id.Split('|')[1] : null;
            // The name goes to accountName (prefix match); a number, email or other word to the all-fields search.
            var name = searchParameters.Names?.FirstOrDefault(n => !string.IsNullOrWhiteSpace(n));
            var all = searchParameters.TelephoneNumber?.SearchDigits ?? searchParameters.EmailAddress ?? searchParameters.Others?.FirstOrDefault();
            var results = new List<AddressBookRecord>();
            for (int from = 0; from < 5000 && results.Count < searchParameters.Offset + searchParameters.Count; from += 100)
            {
                var r = await api.AccountsSearchAsync(id, name, all, from, 100).ConfigureAwait(false);
                results.AddRange(r.Data.Select(GetAddressBookRecordFromJson).Where(abr => abr.MatchesSearchParameters(searchParameters)));
                if (r.Count <= from + 100)
                    break;
            }
            return results.Take(searchParameters.Offset + searchParameters.Count);
        }

        public override string GetAbrIdFromJson(JObject json)
        {
            return json != null ? $"accounts|{json["id"]}|{json["webUrl"]}" : null;
        }
    }
}
