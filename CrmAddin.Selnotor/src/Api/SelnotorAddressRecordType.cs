/*
 * Turns the service's address objects into address book records and runs address searches for the
 * add-in. SearchAsync first tries a direct fetch by record id. Otherwise it picks one search key
 * and value from the search parameters, sends them through the add-in's SelnotorApiClient, and
 * filters the returned array locally with MatchesSearchParameters. It applies Offset and Count
 * while it walks those results. The static descriptors and the property map describe how the
 * service's JSON property names line up with address book fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Selnotor.Api
{
    internal class SelnotorAddressRecordType : CrmRecordType
    {
        internal static string SingularName => "Address";
        internal static string PluralName => SingularName + "es";
        /// <summary>
        /// Cloning a base descriptor under a new name keeps its field kind (street or phone) but
        /// gives a distinct field, so a second street line and the extra phone numbers stay
        /// separate from Street and Phone.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Street_2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Street 2");
        internal static readonly AddressBookFieldDescriptor Other = AddressBookFieldDescriptor.Phone.CloneWithNewName("Other");
        internal static readonly AddressBookFieldDescriptor Cell = AddressBookFieldDescriptor.Phone.CloneWithNewName("Cell");
        internal static readonly AddressBookFieldDescriptor Modem = AddressBookFieldDescriptor.Phone.CloneWithNewName("Modem");
        /// <summary>
        /// Keys are the property names used in the service's address JSON. Several keys share a
        /// field kind through the cloned descriptors above, for example phone1 maps to Phone while
        /// phone2, mobile_phone and modem map to Other, Cell and Modem.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            // Address
            { "street", AddressBookFieldDescriptor.Street },
            { "street2", Street_2 },
            { "town", AddressBookFieldDescriptor.City },
            { "zip", AddressBookFieldDescriptor.PostalCode },
            { "country", AddressBookFieldDescriptor.Country },

            // Client
            {"name", AddressBookFieldDescriptor.CompanyName },
            {"url", AddressBookFieldDescriptor.Website },
            {"email", AddressBookFieldDescriptor.Email },
            {"phone1", AddressBookFieldDescriptor.Phone },
            {"phone2", Other },
            {"mobile_phone", Cell },
            {"fax", AddressBookFieldDescriptor.Fax },
            {"modem", Modem},
            
            // Client person
            {"first_name", AddressBookFieldDescriptor.FirstName },
            {"contact_person", AddressBookFieldDescriptor.LastName },
            {"master_title", AddressBookFieldDescriptor.JobTitle },
            {"academic_title", AddressBookFieldDescriptor.Title },

            // User comments
            {"comment_main", AddressBookFieldDescriptor.Notes },
        };

        /// <summary>
        /// No descriptor is mapped back to a service property, and RequiredDescriptors below is
        /// empty.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; }
            = new Dictionary<AddressBookFieldDescriptor, string>
            {
            };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = Array.Empty<AddressBookFieldDescriptor>();
        public SelnotorAddressRecordType(ICrmAddin addin) : base(addin, "addresses", SingularName, false, false)
        { }

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            // The cast assumes this record type was created by a SelnotorAddin, which is what Load
            // does.
            var client = (Addin as SelnotorAddin).Client;
            string key = string.Empty;
            string value = string.Empty;
            // An id lookup wins over every other criterion. If the service returns null for the
            // id, the method falls through to the text criteria below instead of returning
            // nothing.
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                JObject json = await client.GetAddressAsync(searchParameters.Id).ConfigureAwait(false);
                if (json != null)
                {
                    return new[] { GetAddressBookRecordFromJson(json) };
                }
            }

            // Only the first non-blank criterion is used, in this order: email, phone digits,
            // names, places, others. For example, a search with both an email and a name sends
            // only the email, under keyword64. Any name is then checked only in the local filter
            // further down.
            if (!string.IsNullOrWhiteSpace(searchParameters.EmailAddress))
            {
                key = "keyword64";
                value = searchParameters.EmailAddress;
            }
            else if (!string.IsNullOrWhiteSpace(searchParameters.TelephoneNumber?.SearchDigits))
            {
                key = "phone";
                value = searchParameters.TelephoneNumber.SearchDigits;
            }
            else if (searchParameters.Names.Any(n => !string.IsNullOrWhiteSpace(n)))
            {
                key = "name64";
                value = string.Join(" ", searchParameters.Names.SelectNonEmptyAndTrim());
            }
            else if (searchParameters.Places.Any(p => !string.IsNullOrWhiteSpace(p)))
            {
                key = "keyword64";
                value = string.Join(" ", searchParameters.Places.SelectNonEmptyAndTrim());
            }
            else if (searchParameters.Others.Any(w => !string.IsNullOrWhiteSpace(w)))
            {
                key = "keyword64";
                value = string.Join(" ", searchParameters.Others.SelectNonEmptyAndTrim());
            }
            else
            {
                // Reached when no id result was returned and every text criterion is blank.
                throw new UserFriendlyException("Nothing to search for.");
            }

            // Keys ending in "64" carry their value base64-encoded from UTF-8. For example, the
            // name value "Ann Lee" is sent as its base64 text, while a "phone" value is sent as
            // plain digits.
            if (key.EndsWith("64"))
            {
                value = Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
            }

            var records = new List<AddressBookRecord>();
            // Offset counts only results that pass the local filter, not raw service results. With
            // Offset 2 and Count 3, the first two matching records are skipped, the next three are
            // collected, and the loop stops there.
            int toSkip = searchParameters.Offset;
            JArray response = await client.SearchAsync(key, value).ConfigureAwait(false);
            foreach (JObject address in response.Values<JObject>())
            {
                var abr = GetAddressBookRecordFromJson(address);

                // The service result is checked again against all search parameters, matching
                // names against both company and person names, so hits from a broad keyword search
                // that don't fit are dropped.
                if (abr.MatchesSearchParameters(searchParameters, AddressBookRecordExtensions.NameMatchFlags.CompanyName | AddressBookRecordExtensions.NameMatchFlags.PersonName))
                {
                    if (toSkip > 0)
                    {
                        toSkip--;
                    }
                    else
                    {
                        records.Add(abr);
                        if (records.Count >= searchParameters.Count)
                        {
                            break;
                        }
                    }
                }
            }

            return records;
        }
    }
}
