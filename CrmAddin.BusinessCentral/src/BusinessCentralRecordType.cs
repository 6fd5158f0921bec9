/*
 * Turns Business Central API JSON into address book records and runs searches for record types
 * built on this base class. Record ids take the form "<Id>/<number>/<api id>". GetAbrIdFromJson
 * builds them through IdFormat, and SearchById splits them apart again to fetch one entity from
 * the company's endpoint. SearchEntities trims a trailing connector from the filter, queries the
 * client, and adds each record that passes local matching to a shared blocking collection. Both
 * searches cast Addin to BusinessCentralAddin, so the addin passed in must be that type.
 */
namespace CrmAddin.BusinessCentral
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using Newtonsoft.Json.Linq;

    using IXRIRIX.Common.Core;
    using IXRIRIX.Common.CrmAddin;
    using IXRIRIX.Common.Extensions;

    using static IXRIRIX.Common.Extensions.AddressBookRecordExtensions;

    internal abstract class BusinessCentralRecordType : CrmRecordType
    {
        /// <summary>
        /// Extra field descriptors, cloned from Phone and Street so they keep those fields'
        /// behaviour under new names.
        /// </summary>
        public static AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");
        public static AddressBookFieldDescriptor Street2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Street2");

        public BusinessCentralRecordType(
            ICrmAddin addin,
            string id,
            string name,
            bool canCreate,
            RelatedDataRecordType[] relatedDataRecordTypes = null)
            : base(addin, id, name, canCreate, false, relatedDataRecordTypes, false)
        {
        }

        protected override string IdFormat
        {
            // Number goes in the first slot and the API id in the second. For example, Id
            // "contacts", number "C001" and API id "abc" give "contacts/C001/abc".
            get { return Id + "/{0}/{1}"; }
        }

        #region Overrides of AddressBookRecordType

        public override string GetAbrIdFromJson(JObject json)
        {
            string id = (string)json.SelectToken(IdProperty);
            string no = (string)json.SelectToken("number");
            // Returns null only when the API id is missing. A missing number still gives an id,
            // with an empty middle segment, because string.Format writes null arguments as empty
            // text.
            return (id != null) ? string.Format(IdFormat, no, id) : null;
        }

        #endregion Overrides of AddressBookRecordType

        public string ToTitleCase(string str)
        {
            // Lower-casing first matters because ToTitleCase leaves all-capital words unchanged,
            // so "ACME LTD" becomes "Acme Ltd". A null str throws.
            return System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(str.ToLower());
        }

        public async Task<IEnumerable<AddressBookRecord>> SearchById(SearchParameters searchParameters)
        {
            BusinessCentralAddin bsAddin = (BusinessCentralAddin)Addin;

            // Stops it sending fake ids.
            if (!searchParameters.Id.StartsWith(Id + "/", StringComparison.Ordinal))
            {
                return Enumerable.Empty<AddressBookRecord>();
            }

            // For "contacts/C001/abc", entity is "contacts" and apiId is "abc". Only those two
            // parts reach the request.
            string[] idParts = searchParameters.Id.Split('/');
            string entity = idParts[0];
            string contactNo = idParts[1];
            string apiId = idParts[2];

            // Then just ask for that contact
            JObject contact =
            await bsAddin.Client.GetResponse(
                $"companies({bsAddin.Settings.CompanyId})/{entity}({apiId})").ConfigureAwait(false);

            AddressBookRecord abr = GetAddressBookRecordFromJson(contact);

            return new[] {abr};
        }

        public async Task SearchEntities(
            string filter,
            BlockingCollection<AddressBookRecord> results,
            SearchParameters searchParameters)
        {
            BusinessCentralAddin bsAddin = (BusinessCentralAddin)Addin;
            // Drops one dangling connector left by the filter builder, so "name eq 'x' or "
            // becomes "name eq 'x'". The " or " check runs before the " and " check.
            if (filter.EndsWith(" or ")) filter = filter.Substring(0, filter.Length - 4);
            if (filter.EndsWith(" and ")) filter = filter.Substring(0, filter.Length - 5);

            JObject result = await bsAddin.Client.GetSearchResponse(Id, filter).ConfigureAwait(false);

            var page = (JArray)result["value"];

            foreach (JObject contact in page.Cast<JObject>())
            {
                AddressBookRecord abr = GetAddressBookRecordFromJson(contact);

                // Server results are filtered again locally, with a contains-match on names
                // against the search parameters.
                if (abr.MatchesSearchParameters(searchParameters, NameMatchFlags.Contains))
                {
                    // Records are added as they are found, so a consumer of the collection can
                    // take them before the search ends.
                    results.Add(abr);
                }
            }
        }
    }
}
