/*
 * Maps between address book records and CRM customers. SearchAsync first tries a direct lookup by
 * id; otherwise it builds an "and" filter from phone, email, name, place and other terms, posts it
 * once, and pages the returned data locally. GetAbrFromCustomer turns each customer into a record,
 * naming repeated emails, phones, URLs and address parts by their type and position. The
 * descriptors built for those names are kept in _dynamicDescriptors, so a name maps to the same
 * descriptor across records. GetParamsFromAbr goes the other way, building creation parameters
 * from a record's standard single fields, typed "other" or "website".
 */
using CrmAddin.Kustomer.Api.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Telephony;

namespace CrmAddin.Kustomer
{
    internal class KustomerCustomerRecordType : AddressBookRecordType
    {
        private readonly Api.KustomerApiClient _client;

        /// <summary>
        /// Builds {attribute: {comparator: value}}. For example, Criteria("customer_email",
        /// "contains", "a@b") gives {"customer_email": {"contains": "a@b"}}. The overload below
        /// wraps sub-criteria as {operator: [ ... ]}.
        /// </summary>
        private static JObject Criteria(string attribute, string comparator, string value) => new(new JProperty(attribute, new JObject(new JProperty(comparator, value))));
        private static JObject Criteria(string @operator, params JObject[] criteria) => new(new JProperty(@operator, new JArray(criteria)));
        /// <summary>
        /// Descriptor for a second street line, cloned from Street and named "Street 2". It is used
        /// both when reading and when writing records.
        /// </summary>
        private static readonly AddressBookFieldDescriptor Street_2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Street 2");
        /// <summary>
        /// Cache of generated field descriptors, keyed by their full display name, such as "Work
        /// Email 2".
        /// </summary>
        private readonly Dictionary<string, AddressBookFieldDescriptor> _dynamicDescriptors = new();

        public KustomerCustomerRecordType(KustomerAddin addin) : base(
            addin, "Customer", "Customer",
            true, false)
        {
            _client = addin.Client;
        }
        public async Task<IEnumerable<AddressBookRecord>> SearchAsync(IXRIRIX.Common.Core.SearchParameters searchParameters)
        {
            // If an id is given but the lookup returns null, the method falls through to the
            // criteria search below.
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                var record = await _client.GetCustomerByIdAsync(searchParameters.Id!).ConfigureAwait(false);
                if (record != null)
                {
                    return new[] { GetAbrFromCustomer(searchParameters.WithPictures, record) };
                }
            }
            var criteria = new JArray();
            if (!string.IsNullOrEmpty(searchParameters.TelephoneNumber?.E164))
            {
                // The phone must match exactly in E.164 form, while the other terms below use
                // "contains".
                criteria.Add(Criteria("customer_phone", "equals", searchParameters.TelephoneNumber.E164));
            }
            if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
            {
                criteria.Add(Criteria("customer_email", "contains", searchParameters.EmailAddress!));
            }
            // Name parts are trimmed, empty ones are dropped, and the rest are joined with spaces.
            // The joined text may match either the customer name or the company name.
            var name = string.Join(" ", searchParameters.Names.SelectNonEmptyAndTrim());
            if (!string.IsNullOrEmpty(name))
            {
                criteria.Add(Criteria("or", Criteria("customer_name", "contains", name), Criteria("company_name", "contains", name)));
            }
            var place = string.Join(" ", searchParameters.Places.SelectNonEmptyAndTrim());
            if (!string.IsNullOrEmpty(place))
            {
                criteria.Add(Criteria("customer_address", "contains", place));
            }
            var word = string.Join(" ", searchParameters.Others.SelectNonEmptyAndTrim());
            if (!string.IsNullOrEmpty(word))
            {
                criteria.Add(Criteria("customer_urls", "contains", word));
            }
            // All collected criteria are combined with "and". If no search field was set, the
            // array is empty.
            var filter = new JObject(new JProperty("and", criteria));
            var results = await _client.SearchCustomersAsync(filter).ConfigureAwait(false);
            // Offset and Count are applied here to the data returned by that single search call.
            return results.Data
                .Skip(searchParameters.Offset)
                .Take(searchParameters.Count)
                .Select(c => GetAbrFromCustomer(searchParameters.WithPictures, c));
        }

        /// <summary>
        /// Gets the descriptor stored under this name, or clones the base descriptor with the name,
        /// through the dictionary's GetOrAdd extension.
        /// </summary>
        private AddressBookFieldDescriptor GetDynamicDescriptor(string name, AddressBookFieldDescriptor baseDescriptor)
            => _dynamicDescriptors.GetOrAdd(name, () => baseDescriptor.CloneWithNewName(name));

        private IEnumerable<AddressBookField> GetDynamicFields(IEnumerable<TypeAndValue>? objects, AddressBookFieldDescriptor baseDescriptor)
        {
            if (objects == null) yield break;
            // Blank values are dropped before grouping, so they never take up a numbered slot.
            var typeGroups = objects.Where(o => !string.IsNullOrWhiteSpace(o.Value)).GroupBy(o => o.Type);
            foreach (var group in typeGroups)
            {
                // With type "Work" and base "Email", the first field is "Work Email" and the
                // second is "Work Email 2". An empty type trims down to just "Email".
                var baseName = CultureInfo.InvariantCulture.TextInfo.ToTitleCase($"{group.Key} {baseDescriptor.Name}".Trim());
                var objectsOfType = group.ToArray();
                for (var i = 0; i < objectsOfType.Length; i++)
                {
                    var fullName = i == 0 ? baseName : $"{baseName} {i + 1}";
                    yield return new AddressBookField(GetDynamicDescriptor(fullName, baseDescriptor), objectsOfType[i].Value!);
                }
            }
        }

        /// <summary>
        /// Template listing every standard field, including Street 2, with null values.
        /// </summary>
        internal AddressBookRecord GetEmptyRecord() => new(
            this, null,
            new AddressBookField(AddressBookFieldDescriptor.CompanyName, null!),
            new AddressBookField(AddressBookFieldDescriptor.ContactName, null!),
            new AddressBookField(AddressBookFieldDescriptor.Email, null!),
            new AddressBookField(AddressBookFieldDescriptor.Phone, null!),
            new AddressBookField(AddressBookFieldDescriptor.Website, null!),
            new AddressBookField(AddressBookFieldDescriptor.Street, null!),
            new AddressBookField(Street_2, null!),
            new AddressBookField(AddressBookFieldDescriptor.City, null!),
            new AddressBookField(AddressBookFieldDescriptor.State, null!),
            new AddressBookField(AddressBookFieldDescriptor.PostalCode, null!),
            new AddressBookField(AddressBookFieldDescriptor.Country, null!)
            );

        internal AddressBookRecord GetAbrFromCustomer(bool withPictures, Data<CustomerAttributes> c)
        {
            var abr = new List<AddressBookField>();
            if (!string.IsNullOrWhiteSpace(c.Attributes.CompanyName))
            {
                abr.Add(new AddressBookField(AddressBookFieldDescriptor.CompanyName, c.Attributes.CompanyName!));
            }
            // The contact name falls back to DisplayName when Name is blank.
            abr.Add(new AddressBookField(AddressBookFieldDescriptor.ContactName, c.Attributes.Name.OrDefaultIfNullOrWhiteSpace(c.Attributes.DisplayName)));
            abr.AddRange(GetDynamicFields(c.Attributes.Emails?.Select(o => TypeAndValue.Deserialize(o, "email")), AddressBookFieldDescriptor.Email));
            abr.AddRange(GetDynamicFields(c.Attributes.Phones?.Select(o => TypeAndValue.Deserialize(o, "phone")), AddressBookFieldDescriptor.Phone));
            // Only URLs whose type, title-cased by Deserialize, is exactly "Website" are kept.
            abr.AddRange(GetDynamicFields(c.Attributes.Urls?.Select(o => TypeAndValue.Deserialize(o, "url"))?.Where(o => o.Type == "Website"), AddressBookFieldDescriptor.Website));
            // Empty locations are skipped, and the rest are grouped by their type.
            var locations = from l in c.Attributes.Locations ?? Array.Empty<Location>() where !l.IsEmpty() group l by l.Type;
            foreach (var group in locations)
            {
                var typeName = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(group.Key ?? "");
                var types = group.ToArray();
                for (var i = 0; i < types.Length; i++)
                {
                    // An untyped first location gets plain names such as "City". Later untyped
                    // ones become "Address 2 City". Typed ones read "Home City", then "Home 2
                    // City".
                    if (i > 0 && string.IsNullOrWhiteSpace(typeName))
                    {
                        typeName = "Address";
                    }
                    var prefix = typeName + (i > 0 ? $" {i + 1}" : "") + " ";
                    if (!string.IsNullOrWhiteSpace(types[i].Address))
                    {
                        abr.Add(new AddressBookField(GetDynamicDescriptor((prefix + AddressBookFieldDescriptor.Street.Name).Trim(), AddressBookFieldDescriptor.Street),
                            types[i].Address!));
                    }
                    if (!string.IsNullOrWhiteSpace(types[i].Address2))
                    {
                        abr.Add(new AddressBookField(GetDynamicDescriptor((prefix + Street_2.Name).Trim(), Street_2), types[i].Address2!));
                    }
                    if (!string.IsNullOrWhiteSpace(types[i].CityName))
                    {
                        abr.Add(new AddressBookField(GetDynamicDescriptor((prefix + AddressBookFieldDescriptor.City.Name).Trim(), AddressBookFieldDescriptor.City), types[i].CityName!));
                    }
                    if (!string.IsNullOrWhiteSpace(types[i].RegionName))
                    {
                        abr.Add(new AddressBookField(GetDynamicDescriptor((prefix + AddressBookFieldDescriptor.State.Name).Trim(), AddressBookFieldDescriptor.State), types[i].RegionName!));
                    }
                    if (!string.IsNullOrWhiteSpace(types[i].ZipCode))
                    {
                        abr.Add(new AddressBookField(GetDynamicDescriptor((prefix + AddressBookFieldDescriptor.PostalCode.Name).Trim(), AddressBookFieldDescriptor.PostalCode), types[i].ZipCode!));
                    }
                    if (!string.IsNullOrWhiteSpace(types[i].CountryName))
                    {
                        abr.Add(new AddressBookField(GetDynamicDescriptor((prefix + AddressBookFieldDescriptor.Country.Name).Trim(), AddressBookFieldDescriptor.Country), types[i].CountryName!));
                    }
                }
            }
            // A picture is added only when requested and when AvatarUrl is an absolute URI. The
            // field holds the download task, which is not awaited here.
            if (withPictures && Uri.TryCreate(c.Attributes.AvatarUrl, UriKind.Absolute, out var uri))
            {
                abr.Add(new AddressBookField(AddressBookFieldDescriptor.Picture, _client.DownloadAvatarAsync(uri)));
            }
            // The record's id is the customer id, so a later lookup by id can find the customer
            // again.
            return new AddressBookRecord(this, c.Id, abr.ToArray());
        }

        internal CreateCustomerParams GetParamsFromAbr(AddressBookRecord addressBookRecord)
        {
            var cp = new CreateCustomerParams();
            if (!string.IsNullOrWhiteSpace(addressBookRecord.ContactName))
            {
                cp.Name = addressBookRecord.ContactName;
            }
            if (!string.IsNullOrWhiteSpace(addressBookRecord.CompanyName))
            {
                cp.Company = addressBookRecord.CompanyName;
            }
            if (!string.IsNullOrEmpty(addressBookRecord.Email))
            {
                // The email is sent as a single object of type "other" under the "email" key.
                cp.Emails = new[] { new TypeAndValue("other", addressBookRecord.Email).SerializeAs("email") };
            }
            var phoneStr = addressBookRecord.GetValue<string>(AddressBookFieldDescriptor.Phone);
            if (!string.IsNullOrEmpty(phoneStr))
            {
                try
                {
                    // The number is parsed through the addin's ParseNumber delegate and sent in
                    // E.164 form. A parse failure surfaces as an ArgumentException quoting the raw
                    // text.
                    var telNr = ((KustomerAddin)Addin).ParseNumber!(phoneStr);
                    cp.Phones = new[] { new TypeAndValue("other", telNr.E164).SerializeAs("phone") };
                }
                catch (Exception x)
                {
                    throw new ArgumentException("Cannot parse the given telephone number: " + phoneStr, x);
                }
            }
            if (!string.IsNullOrEmpty(addressBookRecord.Website))
            {
                cp.Urls = new[] { new TypeAndValue("website", addressBookRecord.Website).SerializeAs("url") };
            }
            // A single location of type "other" is built from the record's standard address
            // fields. It is attached only when at least some part is filled, according to IsEmpty.
            var location = new Location
            {
                Address = addressBookRecord.Street,
                Address2 = addressBookRecord.GetValue<string>(Street_2),
                CityName = addressBookRecord.City,
                CountryName = addressBookRecord.Country,
                RegionName = addressBookRecord.State,
                ZipCode = addressBookRecord.PostalCode,
                Type = "other"
            };
            if (!location.IsEmpty())
            {
                cp.Locations = new[] { location };
            }
            return cp;
        }
    }
}
