/*
 * Describes one CRM entity type from its metadata and uses it in two ways: building an OData query
 * for a contact search, and turning each JSON row of the result into an address book record.
 * BuildSearchRequest gathers the $select list, an $expand for contacts and system users, and a
 * $filter. The Add*Filter helpers append the filter's parts to one StringBuilder, each part ending
 * in " and ", and pass the searched values as @ aliases in the query. GetAddressBookRecord
 * collects address fields first, then maps every other attribute through GetFieldFromAttribute.
 * The metadata properties and Addin must be set before either path runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Dynamics365Crm.Api
{
    [JsonObject]
    public class Entity
    {
        /// <summary>
        /// Cache for AbrType; stays null until the first read builds it.
        /// </summary>
        private AddressBookRecordType _abrType;
        public bool HasActivities { get; set; }
        public bool Enabled { get; set; }
        public string PrimaryIdAttribute { get; set; }
        public string PrimaryNameAttribute { get; set; }
        public string PrimaryImageAttribute { get; set; }
        public Label DisplayCollectionName { get; set; }
        public Label DisplayName { get; set; }
        public string LogicalName { get; set; }
        public string LogicalCollectionName { get; set; }
        public IEnumerable<Attribute> Attributes { get; set; }

        public string DeltaLink { get; set; }

        internal bool CanPop { get; set; } = true;

        internal static string NotesFieldName => "description";

        /// <summary>
        /// Picks the attribute shown as the record's type for each entity: account gives
        /// industrycode, contact jobtitle and lead statuscode. Any other entity falls back to
        /// "type". GetSelectFields requests this attribute and GetFieldFromAttribute maps it
        /// through GetContactType.
        /// </summary>
        internal string TypeFieldName
        {
            get
            {
                if (LogicalName.Equals("account", StringComparison.Ordinal))
                {
                    return "industrycode";
                }
                else if (LogicalName.Equals("contact", StringComparison.Ordinal))
                {
                    return "jobtitle";
                }
                else if (LogicalName.Equals("lead", StringComparison.Ordinal))
                {
                    return "statuscode";
                }

                return "type";
            }
        }

        internal Dynamics365Addin Addin { get; set; }

        /// <summary>
        /// Built on first read and reused afterwards, so Addin, LogicalName and DisplayName must
        /// already be set by then. The fourth argument is false only for systemuser.
        /// </summary>
        internal AddressBookRecordType AbrType
        {
            get
            {
                if (_abrType == null)
                {
                    _abrType = new AddressBookRecordType(Addin, LogicalName, DisplayName.UserLocalizedLabel.Label,
                        !"systemuser".Equals(LogicalName, StringComparison.Ordinal),
                        false, BuiltInRelationships.GetRelationsOfEntity(Addin, LogicalName).ToArray(), false);
                }
                return _abrType;
            }
        }

        /// <summary>
        /// Contacts get their company from the expanded parent account (see the $expand in
        /// BuildSearchRequest), not from the lookup value itself. Returns null when the expansion
        /// is absent or empty, so no field is added.
        /// </summary>
        private static AddressBookField GetParentCustomerAccountName(Attribute attribute, JObject json)
        {
            var acc = (string)json.SelectToken($"parentcustomerid_account.name");
            if (!string.IsNullOrEmpty(acc))
            {
                return new AddressBookField(new AddressBookFieldDescriptor(attribute.LogicalName, FieldType.Text,
                    FieldWellKnownName.CompanyName, FixFieldLabel(attribute.DisplayName?.UserLocalizedLabel?.Label) ?? attribute.LogicalName, AddressBookFieldDescriptor.CompanyName.Ordinal),
                    acc);
            }
            return null;
        }

        /// <summary>
        /// The primary name is a company name for accounts and a full name for every other entity.
        /// The account branch passes the label without the logical-name fallback that the other
        /// branch uses.
        /// </summary>
        private AddressBookFieldDescriptor GetPrimaryNameDescriptor(Attribute attribute)
        {
            // ACCOUNT uses name, but it doesn't have a first and last name
            if (LogicalName.Equals("account", StringComparison.Ordinal))
            {
                return new AddressBookFieldDescriptor(attribute.LogicalName, FieldType.Text, FieldWellKnownName.CompanyName, attribute.DisplayName?.UserLocalizedLabel?.Label, AddressBookFieldDescriptor.CompanyName.Ordinal);
            }

            return new AddressBookFieldDescriptor(attribute.LogicalName, FieldType.Text, FieldWellKnownName.FullName,
                attribute.DisplayName?.UserLocalizedLabel?.Label ?? attribute.LogicalName, AddressBookFieldDescriptor.ContactName.Ordinal);
        }

        private static AddressBookFieldDescriptor GetPhoneDescriptor(Attribute attribute)
        {
            return new AddressBookFieldDescriptor(attribute.LogicalName, FieldType.Phone, FieldWellKnownName.Phone, attribute.DisplayName?.UserLocalizedLabel?.Label ?? attribute.LogicalName, AddressBookFieldDescriptor.Phone.Ordinal);
        }

        private static AddressBookFieldDescriptor GetEmailDescriptor(Attribute attribute)
        {
            return new AddressBookFieldDescriptor(attribute.LogicalName, FieldType.Email, FieldWellKnownName.Email,
                attribute.DisplayName?.UserLocalizedLabel?.Label ?? attribute.LogicalName, AddressBookFieldDescriptor.Email.Ordinal);
        }

        private static AddressBookFieldDescriptor GetWebsiteDescriptor(Attribute attribute)
        {
            return new AddressBookFieldDescriptor(attribute.LogicalName, FieldType.Text, FieldWellKnownName.Website, attribute.DisplayName?.UserLocalizedLabel?.Label ?? attribute.LogicalName, AddressBookFieldDescriptor.Website.Ordinal);
        }

        /// <summary>
        /// The value is base64 image data. A malformed string throws here, and GetAddressBookRecord
        /// logs it and drops only this field.
        /// </summary>
        private static AddressBookField GetImage(Attribute attribute, string value)
        {
            using (var stream = new MemoryStream(Convert.FromBase64String(value)))
            {
                return new AddressBookField(new AddressBookFieldDescriptor(attribute.LogicalName, FieldType.ImageTitle, FieldWellKnownName.Picture,
                    attribute.DisplayName?.UserLocalizedLabel?.Label ?? attribute.LogicalName, AddressBookFieldDescriptor.Picture.Ordinal),
                    RawImage.FromStream(stream));
            }
        }

        private static AddressBookFieldDescriptor GetNotesDescriptor(Attribute attribute)
        {
            return new AddressBookFieldDescriptor(attribute.LogicalName, FieldType.Text, FieldWellKnownName.Notes, attribute.DisplayName?.UserLocalizedLabel?.Label ?? attribute.LogicalName, AddressBookFieldDescriptor.Notes.Ordinal);
        }

        private AddressBookField GetContactType(Attribute attribute, JObject json, JToken valueToken)
        {
            var value = (string)valueToken;
            // The formatted-value annotation carries the display text for coded values, so a lead
            // statuscode comes out as its label rather than as the raw number. The raw value stays
            // when the annotation is missing, null or empty.
            if (json.TryGetValue($"{TypeFieldName}@OData.Community.Display.V1.FormattedValue", out var token) &&
                token.Type != JTokenType.Null && !string.IsNullOrEmpty((string)token))
            {
                value = (string) token;
            }
            return new AddressBookField(new AddressBookFieldDescriptor(attribute.LogicalName, FieldType.Text, FieldWellKnownName.ContactType, attribute.DisplayName?.UserLocalizedLabel?.Label ?? attribute.LogicalName, AddressBookFieldDescriptor.ContactType.Ordinal), value);
        }

        private static AddressBookFieldDescriptor GetLeadCompanyNameDescriptor(Attribute attribute)
        {
            return new AddressBookFieldDescriptor(attribute.LogicalName, FieldType.Text, FieldWellKnownName.CompanyName, attribute.DisplayName?.UserLocalizedLabel?.Label ?? attribute.LogicalName, AddressBookFieldDescriptor.CompanyName.Ordinal);
        }

        /// <summary>
        /// Maps one attribute to a field, or returns null to skip it. The branches are tried in
        /// order and the first match wins. The primary name is checked before the formats, so it
        /// never becomes a phone or e-mail field. The formats are checked before the primary id,
        /// image, notes and type names.
        /// </summary>
        private AddressBookField GetFieldFromAttribute(Attribute attribute, JObject json)
        {
            if (attribute.LogicalName.Equals("parentcustomerid", StringComparison.Ordinal))
            {
                return GetParentCustomerAccountName(attribute, json);
            }
            // Absent, JSON null and empty values yield no field. The one exception is
            // parentcustomerid, handled above, whose value comes from the expanded account
            // instead.
            if (!json.TryGetValue(attribute.LogicalName, out var valueToken) || (valueToken != null && valueToken.Type == JTokenType.Null) || string.IsNullOrEmpty((string)valueToken))
            {
                return null;
            }

            var format = attribute.FormatName?.Value;
            AddressBookFieldDescriptor descriptor;
            if (attribute.LogicalName.Equals(PrimaryNameAttribute, StringComparison.Ordinal))
            {
                descriptor = GetPrimaryNameDescriptor(attribute);
            }
            else if ("Phone".Equals(format, StringComparison.Ordinal))
            {
                descriptor = GetPhoneDescriptor(attribute);
            }
            else if ("Email".Equals(format, StringComparison.Ordinal))
            {
                descriptor = GetEmailDescriptor(attribute);
            }
            else if ("Url".Equals(format, StringComparison.Ordinal))
            {
                descriptor = GetWebsiteDescriptor(attribute);
            }
            else if (attribute.LogicalName.Equals(PrimaryIdAttribute, StringComparison.Ordinal))
            {
                // The id becomes the record id in GetAddressBookRecord, not a field.
                return null;
            }
            else if (attribute.LogicalName.Equals(PrimaryImageAttribute, StringComparison.Ordinal))
            {
                return GetImage(attribute, (string)valueToken);
            }
            else if (attribute.LogicalName.Equals(NotesFieldName, StringComparison.Ordinal))
            {
                descriptor = GetNotesDescriptor(attribute);
            }
            else if (attribute.LogicalName.Equals(TypeFieldName, StringComparison.Ordinal))
            {
                return GetContactType(attribute, json, valueToken);
            }
            else if ("lead".Equals(LogicalName, StringComparison.Ordinal) && attribute.LogicalName.Equals("companyname", StringComparison.Ordinal))
            {
                descriptor = GetLeadCompanyNameDescriptor(attribute);
            }
            else
            {
                // Attributes that match none of the rules are dropped. This includes the address
                // attributes that GetAddressFields has already added.
                return null;
            }

            return new AddressBookField(descriptor, (string) valueToken);
        }

        /// <summary>
        /// Address fields come first, then one field for each mapped attribute, in Attributes
        /// order. An attribute that throws is logged and skipped, so one bad value does not lose
        /// the whole record.
        /// </summary>
        public AddressBookRecord GetAddressBookRecord(JObject json)
        {
            // Throws ArgumentNullException on a null row before any field is read.
            var fields = GetAddressFields(json ?? throw new ArgumentNullException(nameof(json)));
            foreach (var attribute in Attributes)
            {
                try
                {
                    var abField = GetFieldFromAttribute(attribute, json);
                    if (abField != null)
                    {
                        fields.Add(abField);
                    }
                }
                catch (Exception e)
                {
                    Logger.Error($"Failed to get '{attribute}' field: " + e, "GetAddressBookRecord");
                }
            }

            // The record id is the primary id value; it is null when the row lacks it.
            return new AddressBookRecord(AbrType, (string)json?[PrimaryIdAttribute], fields.ToArray());
        }

        /// <summary>
        /// Fixed mapping from the standard address1 attributes to address roles. Three lines share
        /// Street, and county and state-or-province share State. Only attributes present in this
        /// entity's metadata yield a descriptor, in the table's order, labelled through
        /// FixFieldLabel.
        /// </summary>
        public IEnumerable<AddressBookFieldDescriptor> GetAddressDescriptors()
        {
            var ret = new List<AddressBookFieldDescriptor>();
            foreach (var tuple in new (AddressBookFieldDescriptor, string)[] {
                (AddressBookFieldDescriptor.Street, "address1_line1"),
                (AddressBookFieldDescriptor.Street, "address1_line2"),
                (AddressBookFieldDescriptor.Street, "address1_line3"),
                (AddressBookFieldDescriptor.City, "address1_city"),
                (AddressBookFieldDescriptor.State, "address1_county"),
                (AddressBookFieldDescriptor.State, "address1_stateorprovince"),
                (AddressBookFieldDescriptor.PostalCode, "address1_postalcode"),
                (AddressBookFieldDescriptor.Country, "address1_country")
            })
            {
                var (predefinedDescriptor, Name) = tuple;

                // The first attribute with exactly this logical name is used; names are compared
                // case-sensitively.
                var attribute = Attributes.FirstOrDefault(a => a.LogicalName.Equals(Name, StringComparison.Ordinal));
                if (attribute != null)
                {
                    ret.Add(new AddressBookFieldDescriptor(attribute.LogicalName, predefinedDescriptor.FieldType,
                        predefinedDescriptor.WellKnownName, FixFieldLabel(attribute.DisplayName.UserLocalizedLabel.Label),
                        predefinedDescriptor.Ordinal));
                }
            }

            return ret;
        }
        /// <summary>
        /// Drops everything up to and including the first colon, then trims. For example, "Address
        /// 1: City" gives "City". A label without a colon is only trimmed, and null stays null.
        /// </summary>
        internal static string FixFieldLabel(string label)
        {
            return label?.Substring((label?.IndexOf(':') ?? -1)+1)?.Trim();
        }
        /// <summary>
        /// Only address attributes with a non-empty value in the row become fields.
        /// </summary>
        private List<AddressBookField> GetAddressFields(JObject result)
        {
            var fields = new List<AddressBookField>();
            foreach (var descriptor in GetAddressDescriptors())
            {
                var val = (string)result[descriptor.Id];
                if (!string.IsNullOrEmpty(val))
                {
                    fields.Add(new AddressBookField(descriptor, val));
                }
            }

            return fields;
        }

        /// <summary>
        /// Produces a relative request: the entity set path followed by the encoded query options.
        /// The msdyn_conversationparticipantinsightses collection is addressed by its logical name
        /// instead.
        /// </summary>
        internal string BuildSearchRequest(SearchParameters searchParameters)
        {
            var ret = LogicalCollectionName == "msdyn_conversationparticipantinsightses" ? LogicalName : LogicalCollectionName;
            var query = HttpUtility.ParseQueryString("");
            query["$select"] = GetSelectFields(searchParameters.WithPictures);
            // Contacts expand their parent account's name for GetParentCustomerAccountName; system
            // users expand their organization's name.
            if ("contact".Equals(LogicalName, StringComparison.OrdinalIgnoreCase))
            {
                query["$expand"] = "parentcustomerid_account($select=name)";
            }
            else if ("systemuser".Equals(LogicalName, StringComparison.OrdinalIgnoreCase))
            {
                query["$expand"] = "organizationid_organization($select=name)";
            }
            AddFilter(searchParameters ?? throw new ArgumentNullException(nameof(searchParameters)), query);
            ret += "?" + query.XamarinSafeQueryToString();
            return ret;
        }

        private void AddFilter(SearchParameters searchParameters, NameValueCollection query)
        {
            var filter = new StringBuilder();
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                filter.Append("(" + PrimaryIdAttribute + " eq @id) and ");
                query["@id"] = searchParameters.Id ?? "";
            }
            if (searchParameters.TelephoneNumber != null)
            {
                // The value searched depends on the search mode. Default keeps the search digits,
                // which AddPhoneFilter then wildcards. E164 prefixes Tel with "+". LastTwoDigits
                // keeps the last two characters of Tel, so "4930123456" gives "56". Any other mode
                // keeps the search digits.
                var phone = searchParameters.TelephoneNumber.SearchDigits;
                if (TelephoneSearchMode.E164 == Addin.Settings.SearchMode)
                {
                    phone = "+" + searchParameters.TelephoneNumber.Tel;
                }
                else if (Addin.Settings.SearchMode == TelephoneSearchMode.Default)
                {
                    phone = searchParameters.TelephoneNumber.SearchDigits;
                }
                else if (TelephoneSearchMode.LastTwoDigits == Addin.Settings.SearchMode)
                {
                    phone = searchParameters.TelephoneNumber.Tel.Substring(Math.Max(searchParameters.TelephoneNumber.Tel.Length - 2, 0));
                }

                AddPhoneFilter(phone, query, filter);
            }
            if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
            {
                AddEmailFilter(searchParameters.EmailAddress, query, filter);
            }
            if (searchParameters.Names?.Length > 0)
            {
                AddNamesFilter(searchParameters.Names, query, filter);
            }
            if (searchParameters.Places?.Length > 0)
            {
                AddPlacesFilter(searchParameters.Places, query, filter);
            }
            // Free words are not searched on system users.
            if (searchParameters.Others?.Length > 0 && !"systemuser".Equals(LogicalName, StringComparison.Ordinal))
            {
                AddWordsFilter(searchParameters.Others, query, filter);
            }
            // Cuts the final " and " (five characters) left by the last group. With no criteria at
            // all, the filter stays empty.
            if (filter.ToString().EndsWith(" and ", StringComparison.Ordinal))
            {
                filter.Remove(filter.Length - 5, 5);
            }

            query["$filter"] = filter.ToString();
        }

        private void AddWordsFilter(string[] others, NameValueCollection query, StringBuilder filter)
        {
            var index = 0;
            foreach (var word in others)
            {
                filter.Append('(');
                foreach (var name in Attributes.Where(a => "Url".Equals(a.FormatName?.Value, StringComparison.Ordinal) || a.LogicalName.Equals(NotesFieldName, StringComparison.Ordinal)).Select(a => a.LogicalName))
                {
                    filter.AppendFormat(CultureInfo.InvariantCulture, "contains({0}, @word{1}) or ", name, index);
                }
                if (filter.ToString().EndsWith(") or ", StringComparison.Ordinal))
                {
                    filter.Remove(filter.Length - 4, 4).Append(") and ");
                }
                else
                {
                    filter.Remove(filter.Length - 1, 1);
                }

                // Wrapped in % for a substring match, with single quotes doubled for an OData
                // string literal. For example, O'Neil becomes '%O''Neil%'.
                query["@word" + (index++)] = "'%" + word?.Replace("'", "''") + "%'";
            }
        }

        private void AddPlacesFilter(string[] places, NameValueCollection query, StringBuilder filter)
        {
            var index = 0;
            foreach (var name in places)
            {
                filter.Append('(');
                foreach (var fieldName in GetAddressDescriptors().Select(d => d.Id))
                {
                    filter.AppendFormat(CultureInfo.InvariantCulture, "contains({0}, @place{1}) or ", fieldName, index);
                }
                query["@place" + (index++)] = "'%" + name?.Replace("'", "''") + "%'";
                if (filter.ToString().EndsWith(") or ", StringComparison.Ordinal))
                {
                    filter.Remove(filter.Length - 4, 4).Append(") and ");
                }
                else
                {
                    filter.Remove(filter.Length - 1, 1);
                }
            }
        }

        private void AddNamesFilter(string[] names, NameValueCollection query, StringBuilder filter)
        {
            var index = 0;
            foreach (var name in names)
            {
                if ("lead".Equals(LogicalName, StringComparison.Ordinal))
                {
                    filter.AppendFormat(CultureInfo.InvariantCulture, "(contains(companyname, @name{0}) or contains(fullname, @name{0})) and ", index);
                }
                else
                {
                    filter.AppendFormat(CultureInfo.InvariantCulture, "contains({0}, @name{1}) and ", PrimaryNameAttribute, index);
                }
                query["@name" + (index++)] = "'%" + name?.Replace("'", "''") + "%'";
            }
        }

        private void AddEmailFilter(string emailAddress, NameValueCollection query, StringBuilder filter)
        {
            filter.Append('(');
            foreach (var name in Attributes.Where(a => "Email".Equals(a.FormatName?.Value, StringComparison.Ordinal)).Select(a => a.LogicalName))
            {
                filter.AppendFormat(CultureInfo.InvariantCulture, "contains({0}, @email) or ", name);

            }
            // With no e-mail attributes, the lone "(" appended above is removed. Otherwise the
            // group is closed here.
            if (filter.ToString().EndsWith(") or ", StringComparison.Ordinal))
            {
                filter.Remove(filter.Length - 4, 4).Append(") and ");
            }
            else
            {
                filter.Remove(filter.Length - 1, 1);
            }
            query["@email"] = "'%"+ emailAddress.Replace("'", "''") + "%'";
        }

        /// <summary>
        /// Builds a group of tests over the phone attributes enabled for search, joined with OR. In
        /// Default mode every character is surrounded by %, so "123" becomes "%1%2%3%" and matches
        /// stored numbers with separators between the digits. E164 numbers must equal the attribute
        /// exactly, LastTwoDigits uses endswith, and every other case uses contains.
        /// </summary>
        private void AddPhoneFilter(string phone, NameValueCollection query, StringBuilder filter)
        {
            filter.Append('(');
            var processing = phone;
            var searchFormat = "contains({0}, @tel) or ";
            if (Addin.Settings.SearchMode == TelephoneSearchMode.Default)
            {
                processing = "%";
                foreach (var c in phone)
                {
                    processing += c + "%";
                }
            }
            else if (TelephoneSearchMode.E164 == Addin.Settings.SearchMode && phone.StartsWith("+", StringComparison.Ordinal))
            {
                searchFormat = "{0} eq @tel or ";
            }
            else if (TelephoneSearchMode.LastTwoDigits == Addin.Settings.SearchMode)
            {
                searchFormat = "endswith({0}, @tel) or ";
            }

            var names = Attributes.Where(a => "Phone".Equals(a.FormatName?.Value, StringComparison.Ordinal) && a.EnabledForSearch).Select(a => a.LogicalName);
            foreach (var name in names)
            {
                filter.AppendFormat(CultureInfo.InvariantCulture, searchFormat, name);
            }

            // Cuts the trailing "or " and the space before it. If no phone attribute is enabled
            // for search, only the lone "(" is removed.
            if (names.Any())
            {
                filter.Remove(filter.Length - 4, 4).Append(") and ");
            }
            else
            {
                filter.Remove(filter.Length - 1, 1);
            }
            // Unlike the other aliases, no % is added here, so only Default mode gets wildcards.
            query["@tel"] = "'" + processing + "'";
        }

        /// <summary>
        /// Returns a comma-separated $select list in Attributes order. It includes phone attributes
        /// enabled for search, all e-mail and URL attributes, and the wanted names. A wanted name
        /// is selected only if the entity has an attribute of that name, so missing ones drop out.
        /// The image attribute is wanted only when pictures are requested.
        /// </summary>
        public string GetSelectFields(bool withPictures)
        {
            var wantedFields = new List<string>{ PrimaryIdAttribute, PrimaryNameAttribute, "companyname", TypeFieldName, NotesFieldName, "createdon" };
            wantedFields.AddRange(GetAddressDescriptors().Select(d => d.Id));
            if (withPictures)
            {
                wantedFields.Add(PrimaryImageAttribute);
            }

            return string.Join(", ",
                Attributes.Where(a => ("Phone".Equals(a.FormatName?.Value, StringComparison.Ordinal) &&
                    a.EnabledForSearch) ||
                    "Email".Equals(a.FormatName?.Value, StringComparison.Ordinal) ||
                    "Url".Equals(a.FormatName?.Value, StringComparison.Ordinal) ||
                    wantedFields.Contains(a.LogicalName)
                   ).Select(a => a.LogicalName)
            );
        }

        /// <summary>
        /// Prefers the localized plural display name, and falls back to the logical collection name
        /// when that is missing or empty.
        /// </summary>
        public override string ToString()
        {
            var ret = DisplayCollectionName?.UserLocalizedLabel?.Label;
            if (string.IsNullOrEmpty(ret))
            {
                ret = LogicalCollectionName;
            }
            return ret;
        }
    }
}
