/*
 * Maps lookup results to address book contacts and answers contact searches for the add-in. A
 * search sends one text query and an optional E.164 phone number through the add-in's API client.
 * Each returned JSON object becomes a record through the property map. Only records that match the
 * full search parameters are kept, and paging is then applied locally.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.FuseMetrix.Api
{
    internal class FuseMetrixContactRecordType : CrmRecordType
    {
        internal static string SingularName => "Contact";
        internal static string PluralName => SingularName + "s";

        public FuseMetrixContactRecordType(FuseMetrixAddin addin)
            : base(addin, SingularName, SingularName, false, false)
        {
        }

        /// <summary>
        /// The Id shortcut in SearchAsync stores the requested id under this "link" key.
        /// </summary>
        protected override string IdProperty => "link";

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            ["firstname"] = AddressBookFieldDescriptor.FirstName,
            ["lastname"] = AddressBookFieldDescriptor.LastName,
            ["company"] = AddressBookFieldDescriptor.CompanyName,
            ["email"] = AddressBookFieldDescriptor.Email,
            ["tel"] = AddressBookFieldDescriptor.Phone,
        };

        /// <summary>
        /// Phone has no entry here, unlike "tel" in the map above.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            [AddressBookFieldDescriptor.FirstName] = "firstname",
            [AddressBookFieldDescriptor.LastName] = "lastname",
            [AddressBookFieldDescriptor.CompanyName] = "company",
            [AddressBookFieldDescriptor.Email] = "email"
        };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = Array.Empty<AddressBookFieldDescriptor>();

        public async override Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            // Special case: An Id is specified.
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                // No request is made, and the record holds only the id.
                return new[] { GetAddressBookRecordFromJson(new JObject(new JProperty(IdProperty, searchParameters.Id))) };
            }

            var records = new List<AddressBookRecord>();

            var names = string.Join(" ", searchParameters.Names.SelectNonEmptyAndTrim());
            var places = string.Join(" ", searchParameters.Places.SelectNonEmptyAndTrim());
            var others = string.Join(" ", searchParameters.Others.SelectNonEmptyAndTrim());
            // Only one text source is sent, chosen in the order email, names, places, others; for
            // example, with no email and names "Ann Lee", the query is "Ann Lee" even when places
            // are set.
            var query = !string.IsNullOrWhiteSpace(searchParameters.EmailAddress) ? searchParameters.EmailAddress :
                        !string.IsNullOrWhiteSpace(names) ? names :
                        !string.IsNullOrWhiteSpace(places) ? places :
                        !string.IsNullOrWhiteSpace(others) ? others :
                        "";

            var phone = searchParameters.TelephoneNumber?.E164;

            var response = await ((FuseMetrixAddin)Addin).Client.SearchAsync(phone, query).ConfigureAwait(false);

            foreach (var item in response.Matches ?? Array.Empty<JObject>())
            {
                if (!string.IsNullOrEmpty(phone))
                {
                    // Overwrites each match's phone with the searched number in display form, so
                    // the record shows the number that was looked up.
                    item["tel"] = searchParameters.TelephoneNumber.DisplayTel;
                }

                var rec = GetAddressBookRecordFromJson(item);

                // Special: Checking for search parameter matches because we search more than just the name.

                if (rec.MatchesSearchParameters(searchParameters))
                {
                    records.Add(rec);
                }
            }

            // Paging runs after filtering, so Offset 10 and Count 5 give the 11th to 15th matching
            // records.
            return records.Skip(searchParameters.Offset).Take(searchParameters.Count).ToArray();
        }
    }
}
