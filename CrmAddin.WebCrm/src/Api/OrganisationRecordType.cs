/*
 * Searches the web CRM's Organisation table and turns the rows into address book records.
 * SearchAsync returns nothing at once for ids of other record types and for email searches.
 * Otherwise it starts from SelectStatement plus " WHERE ", lets AppendFilters add AND-joined
 * conditions, and asks the client for one page of Offset + Count rows. The two maps link CRM
 * column names and address book fields in each direction, and the keys of PropertyToDescriptorMap
 * also decide which columns are selected. Record ids have the form "Organisation:{number}".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.WebCrm.Api
{
    internal class OrganisationRecordType : WebCrmRecordType
    {
        /// <summary>
        /// Also serves as the id prefix: SearchAsync and AppendFilters test ids against
        /// "Organisation:".
        /// </summary>
        internal static string SingularName => "Organisation";
        internal static string PluralName => "Organisations";

        public override bool SupportsShowRecordInEditMode => true;
        public override bool SupportsCreatePhoneActivityAndEdit => true;

        public OrganisationRecordType(WebCrmAddin addin)
            : base(addin,  "Organisation")
        { }

        protected override string IdProperty => "OrganisationId";
        /// <summary>
        /// For example, 42 gives "Organisation:42"; the base type's EmptyAbrId formats it with 0.
        /// </summary>
        protected override string IdFormat => "Organisation:{0}";

        internal override string SelectStatement {
            get {
                // Each mapped column is qualified with its table, e.g. "OrganisationCity" becomes
                // "Organisation.OrganisationCity".
                var fields = PropertyToDescriptorMap.Keys.Select(k => $"Organisation.{k}").ToList();
                // Yields "SELECT
                // Organisation.OrganisationId,OrganisationCreatedAt,Organisation.OrganisationAddress,...
                // FROM Organisation"; only the created-at column is not qualified with the table
                // name.
                return $"SELECT Organisation.OrganisationId," +
                    $"{CreatedFieldName}," +
                    $"{(string.Join(",", fields))} " +
                    $"FROM Organisation";
            }
        }

        /// <summary>
        /// Keys are CRM column names. Adding an entry here also adds that column to
        /// SelectStatement.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor> {
            ["OrganisationAddress"] = AddressBookFieldDescriptor.Street,
            ["OrganisationCity"] = AddressBookFieldDescriptor.City,
            ["OrganisationState"] = AddressBookFieldDescriptor.State,
            ["OrganisationPostCode"] = AddressBookFieldDescriptor.PostalCode,
            ["OrganisationCountry"] = AddressBookFieldDescriptor.Country,
            ["OrganisationName"] = AddressBookFieldDescriptor.CompanyName,
            ["OrganisationTelephone"] = AddressBookFieldDescriptor.Phone,
            ["OrganisationFax"] = AddressBookFieldDescriptor.Fax,
            ["OrganisationWww"] = AddressBookFieldDescriptor.Website,
            ["OrganisationType"] = AddressBookFieldDescriptor.ContactType,
            ["OrganisationComment"] = AddressBookFieldDescriptor.Notes
        };

        /// <summary>
        /// Reverse of the map above, with the same eleven pairs; a field added to one map needs its
        /// pair in the other.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string> {
            [AddressBookFieldDescriptor.Street] = "OrganisationAddress",
            [AddressBookFieldDescriptor.City] = "OrganisationCity",
            [AddressBookFieldDescriptor.State] = "OrganisationState",
            [AddressBookFieldDescriptor.PostalCode] = "OrganisationPostCode",
            [AddressBookFieldDescriptor.Country] = "OrganisationCountry",
            [AddressBookFieldDescriptor.CompanyName] = "OrganisationName",
            [AddressBookFieldDescriptor.Phone] = "OrganisationTelephone",
            [AddressBookFieldDescriptor.Fax] = "OrganisationFax",
            [AddressBookFieldDescriptor.Website] = "OrganisationWww",
            [AddressBookFieldDescriptor.ContactType] = "OrganisationType",
            [AddressBookFieldDescriptor.Notes] = "OrganisationComment",
        };

        /// <summary>
        /// Empty, so no address book field is required for an organisation.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new AddressBookFieldDescriptor[0];

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            // An id such as "Person:5" cannot name an organisation, so no request is sent.
            if (!string.IsNullOrEmpty(searchParameters.Id) && !searchParameters.Id.StartsWith(SingularName + ":"))
                return Enumerable.Empty<AddressBookRecord>();

            if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
                return Enumerable.Empty<AddressBookRecord>();  // Organisations don't store email addresses.

            var query = new StringBuilder(SelectStatement).Append(" WHERE ");
            AppendFilters(query, searchParameters);
            // Paging is not done on the server: with Offset 20 and Count 10, the first 30 rows of
            // page 1 are fetched.
            var results = await Client.QueryAsync(query.ToString(), page: 1, perPage: searchParameters.Offset + searchParameters.Count).ConfigureAwait(false);
            // The rows are converted lazily, each one when the result is enumerated.
            return results.Select(result => GetAddressBookRecordFromJson((JObject) result));
        }

        /// <summary>
        /// Appends the conditions after " WHERE ": either a single id test, or AND-joined phone,
        /// name, place and other-text tests. A trailing " AND " is then removed.
        /// </summary>
        protected override StringBuilder AppendFilters(StringBuilder query, SearchParameters searchParameters)
        {
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                // Split(':')[1] is the text after the first colon. "Organisation:42" filters on
                // 42, while "Organisation:abc" adds "1 = 0", which matches no row. Only the parsed
                // number, never the raw text, reaches the query.
                if (searchParameters.Id.StartsWith(SingularName + ":") && long.TryParse(searchParameters.Id.Split(':')[1], out var organisationId))
                    query.AppendFormat("OrganisationId = {0}", organisationId);
                else
                    query.Append("1 = 0");
            }
            else
            {
                // Each pattern matches a search value that starts with "-number-" or ends with
                // "-number". Substring(1) drops the first character of the E.164 form, so
                // "+4512345678" is searched as "4512345678".
                if (searchParameters.TelephoneNumber?.SearchDigits != null)
                    if (searchParameters.TelephoneNumber.International)
                        query.AppendFormat("(OrganisationTelephoneSearch LIKE '-{0}-%' OR OrganisationTelephoneSearch LIKE '-%-{0}') AND ", searchParameters.TelephoneNumber.E164.Substring(1).Replace("'", "''"));
                    else
                    {
                        // A number that is not international also tries its dial string, in the
                        // same parenthesised OR group. A null dial string becomes empty, which
                        // gives the patterns '--%' and '-%-'.
                        query.AppendFormat("(OrganisationTelephoneSearch LIKE '-{0}-%' OR OrganisationTelephoneSearch LIKE '-%-{0}' OR ", searchParameters.TelephoneNumber.E164.Substring(1).Replace("'", "''"));
                        query.AppendFormat("OrganisationTelephoneSearch LIKE '-{0}-%' OR OrganisationTelephoneSearch LIKE '-%-{0}') AND ", (searchParameters.TelephoneNumber.DialString ?? string.Empty).Replace("'", "''"));
                    }

                // All name terms are joined into one phrase and matched as a substring. For
                // example, ["Acme", " Ltd "] gives "Acme Ltd". Single quotes are doubled so they
                // stay inside the SQL literal.
                var namesQuery = string.Join(" ", searchParameters.Names.SelectNonEmptyAndTrim()).Trim().Replace("'", "''");
                if (namesQuery.Length > 0)
                    query.AppendFormat("OrganisationName LIKE '%{0}%' AND ", namesQuery);

                // The place phrase may match in any one of the four address columns.
                var placesQuery = string.Join(" ", searchParameters.Places.SelectNonEmptyAndTrim()).Trim().Replace("'", "''");
                if (placesQuery.Length > 0)
                    query.AppendFormat("(OrganisationAddress LIKE '%{0}%' OR OrganisationCity LIKE '%{0}%' OR OrganisationState LIKE '%{0}%' OR OrganisationPostCode LIKE '%{0}%') AND ", placesQuery);

                // Other terms are matched against the website and comment columns only.
                var othersQuery = string.Join(" ", searchParameters.Others.SelectNonEmptyAndTrim()).Trim().Replace("'", "''");
                if (othersQuery.Length > 0)
                    query.AppendFormat("(OrganisationWww LIKE '%{0}%' OR OrganisationComment LIKE '%{0}%') AND ", othersQuery);
            }
            // Every filter ends with " AND ", so the last one is cut off. With no filters the
            // filter "1 = 1" is added, which matches every row.
            if (query.ToString().EndsWith(" WHERE "))
                query.Append("1 = 1");
            // Only a trailing " AND " is cut. A query ending in an id test, "1 = 0" or "1 = 1" is
            // returned unchanged. The query always holds at least " WHERE ", so the five-character
            // slice is in range.
            return query.ToString(query.Length - 5, 5) == " AND " ? query.Remove(query.Length - 5, 5) : query;
        }
    }
}
