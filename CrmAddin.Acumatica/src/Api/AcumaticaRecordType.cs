using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using static IXRIRIX.Common.Extensions.AddressBookRecordExtensions;

namespace CrmAddin.Acumatica.Api
{
    /// <summary>
    /// Base of the ERP record types: ids are "{type}/{key}/{system guid}" and searches become OData
    /// filters over the fields of the maps, checked again locally.
    /// </summary>
    internal abstract class AcumaticaRecordType : CrmRecordType
    {
        internal static readonly AddressBookFieldDescriptor Phone2 = AddressBookFieldDescriptor.Phone.CloneWithNewName("Phone 2");
        internal static readonly AddressBookFieldDescriptor Phone3 = AddressBookFieldDescriptor.Phone.CloneWithNewName("Phone 3");
        internal static readonly AddressBookFieldDescriptor Street2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Street 2");

        protected AcumaticaRecordType(ICrmAddin addin, string id, string name) : base(addin, id, name)
        {
        }

        public abstract string EntityApiEndPoint { get; }

        // The key is read by its dotted path; the API's system guid follows it.
        public override string GetAbrIdFromJson(JObject json)
        {
            var key = (string)json.SelectToken(IdProperty);
            return key == null ? null : string.Format(IdFormat, key, (string)json["id"], null);
        }

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            var filter = GetFilter(searchParameters);
            if (filter == null)
                return Enumerable.Empty<AddressBookRecord>();
            var json = await ((AcumaticaAddin)Addin).Client.GetList(EntityApiEndPoint, 1, searchParameters.Offset + searchParameters.Count + 50, filter).ConfigureAwait(false);
            return json.Cast<JObject>().Select(GetAddressBookRecordFromJson).Where(abr => abr.MatchesSearchParameters(searchParameters, NameMatchFlags.Contains)).ToArray();
        }

        // "MainContact.Phone1.value" is the OData property MainContact/Phone1.
        private IEnumerable<string> Paths(params FieldType[] types) =>
            DescriptorToPropertyMap.Where(kv => types.Contains(kv.Key.FieldType)).Select(kv => kv.Value.Replace(".value", "").Replace('.', '/'));

        private IEnumerable<string> Paths(params FieldWellKnownName[] names) =>
            DescriptorToPropertyMap.Where(kv => names.Contains(kv.Key.WellKnownName)).Select(kv => kv.Value.Replace(".value", "").Replace('.', '/'));

        private static string Quote(string s) => "'" + s.Replace("'", "''") + "'";

        private static string Any(IEnumerable<string> paths, System.Func<string, string> condition) => "(" + string.Join(" or ", paths.Select(condition)) + ")";

        private string GetFilter(SearchParameters sp)
        {
            var terms = new List<string>();
            if (!string.IsNullOrEmpty(sp.Id))
            {
                var parts = sp.Id.Split('/');
                if (parts.Length < 2 || parts[0] != Id)
                    return null;
                terms.Add(IdProperty.Replace(".value", "") + " eq " + Quote(parts[1]));
            }
            // Numbers are stored formatted, so the last digits narrow the search and the local check decides.
            var digits = sp.TelephoneNumber?.SearchDigits;
            if (!string.IsNullOrEmpty(digits))
                terms.Add(Any(Paths(FieldType.Phone), p => $"substringof({Quote(digits.Substring(System.Math.Max(0, digits.Length - 4)))}, {p})"));
            if (!string.IsNullOrEmpty(sp.EmailAddress))
                terms.Add(Any(Paths(FieldType.Email), p => $"{p} eq {Quote(sp.EmailAddress)}"));
            foreach (var name in sp.Names.SelectNonEmptyAndTrim())
                terms.Add(Any(Paths(FieldWellKnownName.CompanyName, FieldWellKnownName.FirstName, FieldWellKnownName.LastName), p => $"substringof({Quote(name)}, {p})"));
            return terms.Count == 0 ? null : string.Join(" and ", terms);
        }
    }
}
