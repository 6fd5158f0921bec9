/*
 * Searches the web CRM's Person table, joined to Organisation, and turns the rows into address
 * book records. SearchAsync returns nothing for ids of other types and for place searches.
 * Otherwise it builds a query from SelectStatement and AppendFilters and fetches Offset + Count
 * rows from page 1. Record ids gain the organisation id as a suffix,
 * "Person:{person}:{organisation}", and id searches use only the person part. The direct and
 * mobile numbers get their own descriptors, cloned from the phone field.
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
    internal class PersonRecordType : WebCrmRecordType
    {
        internal static string SingularName => "Person";
        internal static string PluralName => "Persons";
        
        public override bool SupportsShowRecordInEditMode => true;
        public override bool SupportsCreatePhoneActivityAndEdit => true;

        /// <summary>
        /// Clones of the phone descriptor under their own names, so the direct and mobile numbers
        /// can be told apart in both maps.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Direct = AddressBookFieldDescriptor.Phone.CloneWithNewName("Direct");
        internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");

        public PersonRecordType(WebCrmAddin addin)
            : base(addin, "Person")
        { }

        protected override string IdProperty => "PersonId";
        protected override string IdFormat => "Person:{0}";

        internal override string SelectStatement {
            get {
                // OrganisationName belongs to the joined Organisation table, so it is dropped here
                // and selected at the end as Organisation.OrganisationName.
                var fields = PropertyToDescriptorMap
                    .Keys.Where(k => k != "OrganisationName") // Organisation Name is selected from the joined Organisation.
                    .Select(k => $"Person.{k}").ToList();

                // Because of the INNER JOIN, a person whose PersonOrganisationId matches no
                // organisation is not returned.
                return $"SELECT Person.PersonId," +
                    $"{(string.Join(",", fields))}," +
                    $"{CreatedFieldName},Person.PersonOrganisationId,Organisation.OrganisationName " +
                    $"FROM Person " +
                    $"INNER JOIN Organisation ON Person.PersonOrganisationId = Organisation.OrganisationId";
            }
        }

        /// <summary>
        /// Used for reading: the whole name comes from PersonName.
        /// </summary>
        override protected Dictionary <string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor> {
            ["PersonDirectPhone"] = Direct,
            ["PersonMobilePhone"] = Mobile,
            ["PersonName"] = AddressBookFieldDescriptor.ContactName,
            ["OrganisationName"] = AddressBookFieldDescriptor.CompanyName,
            ["PersonTitle"] = AddressBookFieldDescriptor.JobTitle,
            ["PersonEmail"] = AddressBookFieldDescriptor.Email,
            ["PersonComment"] = AddressBookFieldDescriptor.Notes,
        };

        /// <summary>
        /// Not a mirror of the map above. Here first and last name map to separate columns, and
        /// there is no entry for PersonName.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string> {
            [Direct] = "PersonDirectPhone",
            [Mobile] = "PersonMobilePhone",
            [AddressBookFieldDescriptor.FirstName] = "PersonFirstName",
            [AddressBookFieldDescriptor.LastName] = "PersonLastName",
            [AddressBookFieldDescriptor.CompanyName] = "OrganisationName",
            [AddressBookFieldDescriptor.JobTitle] = "PersonTitle",
            [AddressBookFieldDescriptor.Email] = "PersonEmail",
            [AddressBookFieldDescriptor.Notes] = "PersonComment",
        };

        /// <summary>
        /// Last name and company name are required for a person.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = { AddressBookFieldDescriptor.LastName, AddressBookFieldDescriptor.CompanyName };

        public override string GetAbrIdFromJson(JObject json)
        {
            var id = base.GetAbrIdFromJson(json);
            // The base id is extended with the organisation id, e.g. "Person:7" with organisation
            // 3 becomes "Person:7:3". A null base id stays null, and a missing
            // PersonOrganisationId formats as empty, giving "Person:7:".
            return id!= null ? string.Format("{0}:{1}", id, json["PersonOrganisationId"]) : null;
        }

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            if (!string.IsNullOrEmpty(searchParameters.Id) && !searchParameters.Id.StartsWith(SingularName + ":"))
                return Enumerable.Empty<AddressBookRecord>();

            // A search with any non-blank place term returns nothing.
            if (searchParameters.Places.SelectNonEmptyAndTrim().Any()) // People don't store an address.
                return Enumerable.Empty<AddressBookRecord>();

            var query = new StringBuilder(SelectStatement).Append(" WHERE ");
            AppendFilters(query, searchParameters);
            // As with organisations, paging is not done on the server: Offset + Count rows are
            // fetched from page 1.
            var results = await Client.QueryAsync(query.ToString(), page: 1, perPage: searchParameters.Offset + searchParameters.Count).ConfigureAwait(false);
            return results.Select(result => GetAddressBookRecordFromJson((JObject) result));
        }

        override protected StringBuilder AppendFilters(StringBuilder query, SearchParameters searchParameters)
        {
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                // For "Person:7:3", Split gives ["Person", "7", "3"], so element 1 filters on
                // person 7 and the organisation suffix is ignored. Text that does not parse adds
                // "1 = 0".
                if (searchParameters.Id.StartsWith(SingularName + ":") && long.TryParse(searchParameters.Id.Split(':')[1], out var personId))
                    query.AppendFormat("PersonId = {0}", personId);
                else
                    query.Append("1 = 0");
            }
            else
            {
                // The email is matched as a substring, with single quotes doubled.
                if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
                    query.AppendFormat("PersonEmail LIKE '%{0}%' AND ", searchParameters.EmailAddress.Replace("'", "''"));

                // Same phone patterns as for organisations, applied to the PersonTelephoneSearch
                // column.
                if (searchParameters.TelephoneNumber?.SearchDigits != null)
                    if (searchParameters.TelephoneNumber.International)
                        query.AppendFormat("(PersonTelephoneSearch LIKE '-{0}-%' OR PersonTelephoneSearch LIKE '-%-{0}') AND ", searchParameters.TelephoneNumber.E164.Substring(1).Replace("'", "''"));
                    else
                    {
                        query.AppendFormat("(PersonTelephoneSearch LIKE '-{0}-%' OR PersonTelephoneSearch LIKE '-%-{0}' OR ", searchParameters.TelephoneNumber.E164.Substring(1).Replace("'", "''"));
                        query.AppendFormat("PersonTelephoneSearch LIKE '-{0}-%' OR PersonTelephoneSearch LIKE '-%-{0}') AND ", (searchParameters.TelephoneNumber.DialString ?? string.Empty).Replace("'", "''"));
                    }

                // The name phrase is matched against PersonName only, not the organisation's name.
                var namesQuery = string.Join(" ", searchParameters.Names.SelectNonEmptyAndTrim()).Trim().Replace("'", "''");
                if (namesQuery.Length > 0)
                    query.AppendFormat("PersonName LIKE '%{0}%' AND ", namesQuery);

                // Other terms are matched against job title and comment.
                var othersQuery = string.Join(" ", searchParameters.Others.SelectNonEmptyAndTrim()).Trim().Replace("'", "''");
                if (othersQuery.Length > 0)
                    query.AppendFormat("(PersonTitle LIKE '%{0}%' OR PersonComment LIKE '%{0}%') AND ", othersQuery);
            }
            // With no filters the filter "1 = 1" is added, which matches every row.
            if (query.ToString().EndsWith(" WHERE "))
                query.Append("1 = 1");
            // Removes the trailing " AND " left by the last filter. Id, "1 = 0" and "1 = 1"
            // endings are left unchanged.
            return query.ToString(query.Length - 5, 5) == " AND " ? query.Remove(query.Length - 5, 5) : query;
        }
    }
}
