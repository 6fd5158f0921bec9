/*
 * Adapts SevenRooms client records to address book records and back. SearchAsync takes one of two
 * paths. An ID that starts with this type's Id is fetched directly. Otherwise phone, name and
 * email are built into a query string, and the search results are checked locally and
 * de-duplicated. Outgoing JSON starts from the base class conversion, and then the email and phone
 * properties are adjusted. The two property maps pair the same eight JSON properties with
 * descriptors, in opposite directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Localization;
using System.Globalization;
using IXRIRIX.Common.Core;

namespace CrmAddin.SevenRooms.Api
{
    internal class ClientRecordType : SevenRoomsRecordType
    {
        public override bool SupportsCreatePhoneActivityAndShow => false;

        internal static string SingularName => "Client";

        internal static string PluralName => "Clients";

        /// <summary>
        /// Record IDs are this type's Id, a slash, then the service's own key. SearchAsync relies
        /// on this form to recognise an ID and split it.
        /// </summary>
        protected override string IdFormat => Id + "/{0}";

        /// <summary>
        /// Used when reading incoming JSON: each service property name is paired with the address
        /// book field it fills. phone_number_alt goes to the shared PhoneAlt descriptor.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor> {
                {"first_name", AddressBookFieldDescriptor.FirstName},
                {"last_name", AddressBookFieldDescriptor.LastName},
                {"company", AddressBookFieldDescriptor.CompanyName},
                {"email", AddressBookFieldDescriptor.Email},
                {"phone_number", AddressBookFieldDescriptor.Phone},
                {"phone_number_alt", PhoneAlt},
                {"mobile", AddressBookFieldDescriptor.Mobile},
                {"photo", AddressBookFieldDescriptor.Picture}
            };

        /// <summary>
        /// Holds the same eight pairs as the map above, reversed, for going from a descriptor to a
        /// service property name.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string> {
                {AddressBookFieldDescriptor.FirstName, "first_name"},
                {AddressBookFieldDescriptor.LastName, "last_name"},
                {AddressBookFieldDescriptor.CompanyName, "company"},
                {AddressBookFieldDescriptor.Email, "email"},
                {AddressBookFieldDescriptor.Phone, "phone_number"},
                {PhoneAlt, "phone_number_alt"},
                {AddressBookFieldDescriptor.Mobile, "mobile"},
                {AddressBookFieldDescriptor.Picture, "photo"}
            };

        /// <summary>
        /// First and last name are the descriptors this type reports as required.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
            new[] { AddressBookFieldDescriptor.FirstName, AddressBookFieldDescriptor.LastName };

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            var addin = (SevenRoomsAddin)Addin;
            // A non-empty ID takes priority, and every other search parameter is then ignored.
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                // IDs of other record types return an empty result without calling the service.
                // The trailing slash stops an Id that only begins with this one from matching.
                if (!searchParameters.Id.StartsWith(Id + "/", StringComparison.Ordinal))
                {
                    return Enumerable.Empty<AddressBookRecord>();
                }

                // The key is the segment after the first slash, so "Id/123" yields "123". Any
                // later slash-separated segments are dropped.
                var client = await addin.Client.GetAsync(Id, searchParameters.Id.Split('/')[1]).
                    ConfigureAwait(false);
                // An empty JSON object from the lookup means no client was found.
                if (client.Count == 0)
                {
                    return Enumerable.Empty<AddressBookRecord>();
                }
                return new[] {GetAddressBookRecordFromJson((JObject) client["data"])};
            }

            // Each set parameter appends its own "&key=value" pair with a URL-escaped value. The
            // query therefore starts with an ampersand, or is empty when no parameter is set.
            var query = "";
            if (searchParameters.TelephoneNumber != null)
            {
                // A telephone number whose Tel is null still sends an empty phone parameter.
                query += "&phone=" + Uri.EscapeDataString(searchParameters.TelephoneNumber.Tel ?? "");
            }

            if (searchParameters.Names?.Any() == true)
            {
                // Several names are joined with spaces, so "Ann" and "Lee" are sent as the name
                // "Ann Lee".
                query += "&name=" + Uri.EscapeDataString(String.Join(" ", searchParameters.Names));
            }

            if (!String.IsNullOrEmpty(searchParameters.EmailAddress))
            {
                query += "&email=" + Uri.EscapeDataString(searchParameters.EmailAddress);
            }

            var response = await addin.Client.SearchAsync(Id, query, 400, "", default(DateTime)).ConfigureAwait(false);

            var results = new List<AddressBookRecord>();
            // Results are checked again locally. A record that fails MatchesSearchParameters is
            // dropped. A record whose Id is already in the list is skipped, so only the first
            // occurrence of each Id is kept.
            foreach (var result in response["data"]["results"].Cast<JObject>())
            {
                var abr = GetAddressBookRecordFromJson(result);
                if (!abr.MatchesSearchParameters(searchParameters) ||
                     results.FirstOrDefault(x => x.Id == abr.Id) != null)
                {
                    continue;
                }
                results.Add(abr);
            }
            return results;
        }

        /// <summary>
        /// Empty email or main phone values remove those properties from the JSON rather than
        /// sending empty strings.
        /// </summary>
        public override JObject GetJsonFromAddressBookRecord(AddressBookRecord abr)
        {
            var addin = (SevenRoomsAddin) Addin;
            var json = base.GetJsonFromAddressBookRecord(abr);

            if (!String.IsNullOrEmpty(abr.Email))
            {
                json["email"] = abr.Email;
            }
            else
            {
                json["email"]?.Remove();
            }

            if (!String.IsNullOrEmpty(abr.GetValue<string>(AddressBookFieldDescriptor.Phone)))
            {
                // A parsed main phone is written in E.164 form, tagged with the two-letter code of
                // the machine's current region. If the number cannot be parsed, the base
                // conversion's value is left unchanged.
                var phoneNumber = addin.TelephonyHost.ParseNumber(abr.GetValue<string>(AddressBookFieldDescriptor.Phone));
                if (phoneNumber != null)
                {
                    json["phone_number"] = phoneNumber.E164;
                    json["phone_number_locale"] = RegionInfo.CurrentRegion.TwoLetterISORegionName;
                }
            }
            else
            {
                json["phone_number"]?.Remove();
            }

            // The alternate phone is read through a descriptor cloned from Phone with the name
            // "Phone Alt", built the same way as PhoneAlt.
            if (!String.IsNullOrEmpty(abr.GetValue<string>(AddressBookFieldDescriptor.Phone.CloneWithNewName("Phone Alt"))))
            {
                var phoneNumber = addin.TelephonyHost.ParseNumber(abr.GetValue<string>(AddressBookFieldDescriptor.Phone.CloneWithNewName("Phone Alt")));
                if (phoneNumber != null)
                {
                    json["phone_number_alt_locale"] = RegionInfo.CurrentRegion.TwoLetterISORegionName;
                }
            }
            else
            {
                json["phone_number_alt"]?.Remove();
            }

            return json;
        }
    }
}
