/*
 * Translates contact records between the API's JSON and the add-in's AddressBookRecord fields, and
 * searches contacts through the add-in's client. Two static maps pair JSON paths with field
 * descriptors, one for reading and one for writing. The write path then reshapes the flat result
 * into the Addresses and Phones arrays the API takes. SearchAsync either fetches one contact by
 * id, or builds a text filter from the search parameters, pages through the results and rechecks
 * each hit locally. EnsureFieldsAreShortEnough is a separate static check of each field against
 * its length limit.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;

namespace CrmAddin.Xero.Accounting.Api
{
    class ContactRecordType : CrmRecordType
    {
        /// <summary>
        /// Cloned descriptors give the four address lines and the extra phone kinds their own named
        /// fields. Each must be a distinct dictionary key, or the initializers below would throw on
        /// a duplicate key.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor
            Line_1 = AddressBookFieldDescriptor.Street.CloneWithNewName("Line 1"),
            Line_2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Line 2"),
            Line_3 = AddressBookFieldDescriptor.Street.CloneWithNewName("Line 3"),
            Line_4 = AddressBookFieldDescriptor.Street.CloneWithNewName("Line 4"),
            Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile"),
            Ddi = AddressBookFieldDescriptor.Phone.CloneWithNewName("DDI");

        internal static string SingularName      { get { return "Contact"; } }
        /// <summary>
        /// Yields "Contacts".
        /// </summary>
        internal static string PluralName        { get { return SingularName + "s"; } }

        /// <summary>
        /// Set by an as-cast in the constructor, so it is null unless the addin is a
        /// XeroAccountingAddin. Search, get and phone handling all dereference it.
        /// </summary>
        private readonly XeroAccountingAddin _xero;

        /// <summary>
        /// Read-side paths are resolved against one contact object. Only the first address is
        /// mapped. Phone entries are picked by a JSONPath filter on PhoneType.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            { "Addresses[0].AddressLine1",              Line_1 },
            { "Addresses[0].AddressLine2",              Line_2 },
            { "Addresses[0].AddressLine3",              Line_3 },
            { "Addresses[0].AddressLine4",              Line_4 },
            { "Addresses[0].City",                      AddressBookFieldDescriptor.City },
            { "Addresses[0].Region",                    AddressBookFieldDescriptor.State },
            { "Addresses[0].PostalCode",                AddressBookFieldDescriptor.PostalCode },
            { "Addresses[0].Country",                   AddressBookFieldDescriptor.Country },
            { "Name",                                   AddressBookFieldDescriptor.CompanyName },
            { "FirstName",                              AddressBookFieldDescriptor.FirstName },
            { "LastName",                               AddressBookFieldDescriptor.LastName },
            { "EmailAddress",                           AddressBookFieldDescriptor.Email },
            { "Phones[?(@.PhoneType=='DEFAULT')]",      AddressBookFieldDescriptor.Phone },
            { "Phones[?(@.PhoneType=='MOBILE')]",       Mobile },
            { "Phones[?(@.PhoneType=='DDI')]",          Ddi },
            { "Phones[?(@.PhoneType=='FAX')]",          AddressBookFieldDescriptor.Fax }
        };

        /// <summary>
        /// Write-side paths differ from the read side for phones: "Phones.TYPE" produces a Phones
        /// object keyed by type name. GetJsonFromAddressBookRecord expects that object, plus a
        /// literal "Addresses[0]" property, and reshapes both into arrays.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            { Line_1,                                   "Addresses[0].AddressLine1" },
            { Line_2,                                   "Addresses[0].AddressLine2" },
            { Line_3,                                   "Addresses[0].AddressLine3" },
            { Line_4,                                   "Addresses[0].AddressLine4" },
            { AddressBookFieldDescriptor.City,          "Addresses[0].City" },
            { AddressBookFieldDescriptor.State,         "Addresses[0].Region" },
            { AddressBookFieldDescriptor.PostalCode,    "Addresses[0].PostalCode" },
            { AddressBookFieldDescriptor.Country,       "Addresses[0].Country" },
            { AddressBookFieldDescriptor.CompanyName,   "Name" },
            { AddressBookFieldDescriptor.FirstName,     "FirstName" },
            { AddressBookFieldDescriptor.LastName,      "LastName" },
            { AddressBookFieldDescriptor.Email,         "EmailAddress" },
            { AddressBookFieldDescriptor.Phone,         "Phones.DEFAULT" },
            { Mobile,                                   "Phones.MOBILE" },
            { Ddi,                                      "Phones.DDI" },
            { AddressBookFieldDescriptor.Fax,           "Phones.FAX" }
        };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[] { AddressBookFieldDescriptor.CompanyName };

        /// <summary>
        /// Limits apply only to descriptors listed here. State, for example, has no entry and is
        /// never checked.
        /// </summary>
        static readonly Dictionary<AddressBookFieldDescriptor, int> _maxFieldLengths = new Dictionary<AddressBookFieldDescriptor, int>
        {
            { AddressBookFieldDescriptor.CompanyName,  255 },
            { AddressBookFieldDescriptor.FirstName,    255 },
            { AddressBookFieldDescriptor.LastName,     255 },
            { AddressBookFieldDescriptor.Email,        255 },
            { Line_1,                                  500 },
            { Line_2,                                  500 },
            { Line_3,                                  500 },
            { Line_4,                                  500 },
            { AddressBookFieldDescriptor.City,         255 },
            { AddressBookFieldDescriptor.County,       255 },
            { AddressBookFieldDescriptor.PostalCode,    50 },
            { AddressBookFieldDescriptor.Country,       50 },
            { AddressBookFieldDescriptor.Phone,         80 },
            { Mobile,                                   80 },
            { Ddi,                                      80 },
            { AddressBookFieldDescriptor.Fax,           80 }
        };

        protected override string IdProperty => "ContactID";

        public ContactRecordType(ICrmAddin addin) : base(addin, "Contact", "Contact", true, false, null, false)
        {
            // See _xero: a different addin type leaves it null.
            _xero = addin as XeroAccountingAddin;
        }

        /// <summary>
        /// Throws on the first string field longer than its limit. A 51-character PostalCode fails
        /// with "Maximum length allowed is 50 characters". Non-string values and unlisted
        /// descriptors pass.
        /// </summary>
        internal static void EnsureFieldsAreShortEnough(AddressBookRecord addressBookRecord)
        {
            foreach (var field in addressBookRecord.Fields)
            {
                if (_maxFieldLengths.TryGetValue(field.Descriptor, out var maxLength) && field.Value is string s && s.Length > maxLength)
                    throw new ArgumentException($"{field.Descriptor.Name} is too long. Maximum length allowed is {maxLength} characters.");
            }
        }

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            // An id short-circuits the search: every other parameter is ignored, and the result
            // has zero or one record.
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                var contact = await GetAsync(searchParameters.Id);
                if (contact != null)
                    return new[] { contact };
                return Enumerable.Empty<AddressBookRecord>();

            }

            // Each clause appended below ends in "&&". The trailing pair is cut once all clauses
            // are in.
            StringBuilder where = new StringBuilder();
            if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
            {
                where.Append("EmailAddress!=null&&EmailAddress.ToUpper().Contains(\"" + searchParameters.EmailAddress.ToUpper().Replace("\"", "\"\"") + "\")&&");
            }
            // Blank names are dropped; the rest are trimmed, uppercased and quote-doubled the same
            // way as the email.
            var names = searchParameters.Names?.Where(n => !string.IsNullOrWhiteSpace(n))?.Select(n => n.Trim().ToUpper().Replace("\"", "\"\""))?.ToArray() ?? new string[] { };
            if (names.Length > 0)
            {
                where.Append('(');
                where.Append("Name.ToUpper().Contains(\"" + string.Join(" ", names) + "\")||(");
                for (int n = 0; n < names.Length; ++n)
                {
                    where.Append("(FirstName!=null&&FirstName.ToUpper().Contains(\"" + names[n] + "\"))||(LastName!=null&&LastName.ToUpper().Contains(\"" + names[n] + "\"))&&");
                }
                where.Remove(where.Length - 2, 2).Append("))&&");
            }
            // A phone filter is added only when the number has search digits.
            if (!string.IsNullOrEmpty(searchParameters.TelephoneNumber?.SearchDigits))
            {
                // Fallback match text: the right-hand end of DialString via SafeRight(2).
                string phoneBit = searchParameters.TelephoneNumber.DialString.SafeRight(2);
                if (searchParameters.TelephoneNumber.IsValid)
                {
                    // For a valid number, scans DisplayTel back from the end to the last non-digit
                    // and keeps the trailing digit run. "+44 20 7946 0123" gives "0123".
                    var i = searchParameters.TelephoneNumber.DisplayTel.Length;
                    while (--i > 0)
                    {
                        if (!char.IsDigit(searchParameters.TelephoneNumber.DisplayTel[i]))
                            break;
                    }
                    phoneBit = searchParameters.TelephoneNumber.DisplayTel.Substring(i + 1);
                }
                // X is replaced by each index 0 to 3, so only the first four phone entries of a
                // contact are tested. The tests are ORed together.
                string phoneWhere = "(Phones[X].PhoneNumber!=null&&Phones[X].PhoneNumber.EndsWith(\"" + phoneBit + "\"))";
                where.Append('(');
                for (var i = 0; i < 4; ++i)
                {
                    where.Append(phoneWhere.Replace("X", i.ToString())).Append("||");
                }
                where.Remove(where.Length - 2, 2).Append(")&&");
            }
            // Places are normalised like names. Each place adds its own clause, so every place
            // must appear somewhere among these seven fields of the first address.
            var places = searchParameters.Places?.Where(p => !string.IsNullOrWhiteSpace(p))?.Select(p => p.Trim().ToUpper().Replace("\"", "\"\""))?.ToArray() ?? new string[] { };
            if (places.Length > 0)
            {
                foreach (var p in places)
                {
                    where.Append('(');
                    foreach (var a in new[] { "City", "AddressLine1", "AddressLine2", "AddressLine3", "AddressLine4", "Region", "PostalCode" })
                    {
                        where.Append("(Addresses[0]." + a + "!=null&&Addresses[0]." + a + ".ToUpper().Contains(\"" + p + "\"))||");
                    }
                    where.Remove(where.Length - 2, 2).Append(")&&");
                }
            }
            // Drops the final "&&". With no criteria the filter stays empty.
            if (where.Length > 2)
                where = where.Remove(where.Length - 2, 2);

            var results = new List<AddressBookRecord>();
            var page = 1;
            // Collects Offset + Count matches, then skips Offset. Offset 20 and Count 10 gather 30
            // records and return the last 10. A total of zero skips the loop and returns nothing.
            var maxResults = (searchParameters.Offset + searchParameters.Count);
            while (results.Count < maxResults)
            {
                // Pages are numbered from 1, and page is advanced after each request.
                var contacts = (JArray)(await _xero.Client.GetContactsAsync(where.ToString(), page++)
                    .ConfigureAwait(false))["Contacts"];
                foreach (JObject c in contacts)
                {
                    var abr = GetAddressBookRecordFromJson(c);
                    // Server hits are rechecked against the full parameters with Contains name
                    // matching. Records that fail are not counted toward maxResults.
                    if (abr.MatchesSearchParameters(searchParameters, AddressBookRecordExtensions.NameMatchFlags.Contains))
                    {
                        results.Add(abr);
                        if (results.Count >= maxResults)
                            break;
                    }
                }
                // A page with fewer than 100 contacts is treated as the last one.
                if (contacts.Count < 100)
                    break;
            }
            return results.Skip(searchParameters.Offset).Take(searchParameters.Count);
        }

        public override object GetFieldValue(AddressBookFieldDescriptor descriptor, string property, JObject json)
        {
            // Phone fields are rebuilt from their three parts rather than read as one value. The
            // property path selects the phone entry object.
            if (descriptor.FieldType == FieldType.Phone)
            {
                var jo = (JObject)json.SelectToken(property);
                var code = (string)jo["PhoneCountryCode"];
                // A country code without "+" gets one. Code "64", area "9" and number "1234567"
                // give "+64 91234567". With no code the string starts with a space.
                if (code != null && !code.StartsWith("+"))
                    code = "+" + code;
                var area = (string)jo["PhoneAreaCode"];
                var remainder = (string)jo["PhoneNumber"];
                var dialString = code + " " + area + remainder;
                // Returns the parsed DisplayTel when parsing succeeds, else the assembled string
                // as is.
                var telephone = _xero.ParseNumber(dialString);
                if (telephone != null)
                    return telephone.DisplayTel;
                else
                    return dialString;
            }
            return base.GetFieldValue(descriptor, property, json);
        }

        internal async Task<AddressBookRecord> GetAsync(string id)
        {
            var c = await _xero.Client.GetContactAsync(id)
                .ConfigureAwait(false);
            // Null from the client maps to a null record, which SearchAsync turns into an empty
            // result.
            return c == null ? null : GetAddressBookRecordFromJson(c);
        }

        public override JObject GetJsonFromAddressBookRecord(AddressBookRecord abr)
        {
            var json = base.GetJsonFromAddressBookRecord(abr);
            // The first address is moved from the flat "Addresses[0]" property into a one-element
            // Addresses array. The clone detaches it from the property removed next.
            var address = json["Addresses[0]"]?.DeepClone();
            if (address != null)
            {
                json.Remove("Addresses[0]");
                json.Add(new JProperty("Addresses", new JArray(address)));
            }

            // we can handle any phone number, but if it's international then it must fit the capabilities of the target system
            // those are: PhoneCountryCode (10 chars) - PhoneAreaCode (10) - PhoneNumber (50)

            var newPhoneArray = new JArray();
            // These are declared outside the loop only to receive the SafeTake out values.
            string remainder = default, area = default;
            // The base output's Phones object is walked property by property; the name is the
            // phone type. With no Phones, an empty JObject means no entries, but an empty Phones
            // array is still written.
            foreach (JProperty pp in json["Phones"] ?? new JObject())
            {
                var value = (string)pp.Value;
                // Blank numbers produce no phone entry.
                if (string.IsNullOrWhiteSpace(value))
                    continue;
                var phone = new JObject(new JProperty("PhoneType", pp.Name));
                var tn = _xero.ParseNumber(value);
                if (tn != null && tn.IsValid)
                {
                    // PhoneCountryCode is set only for international numbers, and only when the
                    // country has a phone code, so code is longer than "+".
                    var code = "+" + tn.Area?.Country?.PhoneCode;
                    if (tn.International && code.Length > 1)
                        phone.Add(new JProperty("PhoneCountryCode", code));
                    // National numbers prefix the area code with the country's StdAccess, so an
                    // access digit "0" and area "20" give "020".
                    var areaCode = (tn.International ? "" : tn.Area?.Country?.StdAccess) + (tn?.Area?.Code);
                    if (areaCode?.Length > 0)
                        phone.Add(new JProperty("PhoneAreaCode", areaCode));
                    if (tn.Remainder?.Length > 0)
                        phone.Add(new JProperty("PhoneNumber", tn.Remainder));
                }
                else
                {
                    // An unparsed or invalid number is split with SafeTake at the 50- and
                    // 10-character limits from the comment above. Empty parts are omitted.
                    value = value.SafeTake(-50, out remainder);
                    var code = value.SafeTake(-10, out area);
                    if (code.Length > 0)
                        phone.Add(new JProperty("PhoneCountryCode", code));
                    if (area.Length > 0)
                        phone.Add(new JProperty("PhoneAreaCode", area));
                    if (remainder.Length > 0)
                        phone.Add(new JProperty("PhoneNumber", remainder));
                }
                newPhoneArray.Add(phone);
            }
            // The keyed Phones object is replaced by the array of per-type objects built above.
            json.Remove("Phones");
            json.Add(new JProperty("Phones", newPhoneArray));
            return json;
        }
    }
}
