/*
 * Maps three recruiting record groups to address-book fields and builds search criteria from those
 * mappings. BuildModule chooses a fixed field table by module API name, drops link-type fields,
 * then adds a phone field for each phone-typed entry in the metadata's "fields" array.
 * GetSearchCriteria reads the resulting Fields list: first and middle name fields make the keyword
 * group, and street-to-country fields make the place group. DefaultModuleNames holds the same
 * three names the switch in BuildModule accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.ZohoRecruit
{
    /// <summary>
    /// Links an address-book field to the name of the field in the recruiting API.
    /// </summary>
    public class ApiField
    {
        /// <summary>
        /// Both values are stored as given; BuildModule and GetSearchCriteria read Descriptor
        /// without a null check.
        /// </summary>
        public ApiField(AddressBookFieldDescriptor descriptor, string name)
        {
            Descriptor = descriptor;
            ApiName = name;
        }

        public AddressBookFieldDescriptor Descriptor { get; set; }
        /// <summary>
        /// GetSearchCriteria places this name before ":contains:" in each term.
        /// </summary>
        public string ApiName { get; set; }
    }

    /// <summary>
    /// Describes one record group: its names and which API fields map to address-book fields.
    /// </summary>
    class ZohoRecruitModule
    {
        /// <summary>
        /// Returns null for unsupported module names or bad field metadata, so callers must skip
        /// null modules.
        /// </summary>
        internal static ZohoRecruitModule BuildModule(string moduleApiName, JObject fields)
        {
            // The try covers the metadata loop too, so a missing "fields" array or a non-string
            // property value ends in the catch and gives null instead of a part-built module.
            try
            {
                ZohoRecruitModule module = null;
                // The match is exact and case-sensitive, so "candidates" falls to the default
                // case.
                switch (moduleApiName)
                {
                    // Candidates is the only module that maps a status to ContactType.
                    case "Candidates":
                        module = new ZohoRecruitModule
                        {
                            ApiName = "Candidates",
                            SingularName = "Candidate",
                            PluralName = "Candidates",
                            Enabled = true,
                            Fields = new List<ApiField>()
                            {
                                new ApiField(AddressBookFieldDescriptor.ContactName, "Full_Name"),
                                new ApiField(AddressBookFieldDescriptor.CompanyName, "Current_Employer"),
                                new ApiField(AddressBookFieldDescriptor.ContactType, "Candidate_Status"),
                                new ApiField(AddressBookFieldDescriptor.JobTitle, "Current_Job_Title"),
                                new ApiField(AddressBookFieldDescriptor.Picture, "photoId"),
                                new ApiField(AddressBookFieldDescriptor.Email, "Email"),
                                new ApiField(AddressBookFieldDescriptor.Notes, "Additional_Info"),
                                new ApiField(AddressBookFieldDescriptor.Website, "Website"),
                                new ApiField(AddressBookFieldDescriptor.Street, "Street"),
                                new ApiField(AddressBookFieldDescriptor.City, "City"),
                                new ApiField(AddressBookFieldDescriptor.State, "State"),
                                new ApiField(AddressBookFieldDescriptor.PostalCode, "Zip_Code"),
                                new ApiField(AddressBookFieldDescriptor.Country, "Country")
                            }
                        };
                        break;
                    // Contacts take their company from Client_Name and their address from the
                    // Mailing_ fields.
                    case "Contacts":
                        module = new ZohoRecruitModule
                        {
                            ApiName = "Contacts",
                            SingularName = "Contact",
                            PluralName = "Contacts",
                            Enabled = true,
                            Fields = new List<ApiField>
                            {
                                new ApiField(AddressBookFieldDescriptor.CompanyName, "Client_Name"),
                                new ApiField(AddressBookFieldDescriptor.ContactName, "Full_Name"),
                                new ApiField(AddressBookFieldDescriptor.Department, "Department"),
                                new ApiField(AddressBookFieldDescriptor.JobTitle, "Job_Title"),
                                new ApiField(AddressBookFieldDescriptor.Notes, "Description"),
                                new ApiField(AddressBookFieldDescriptor.Email, "Email"),
                                new ApiField(AddressBookFieldDescriptor.Street, "Mailing_Street"),
                                new ApiField(AddressBookFieldDescriptor.City, "Mailing_City"),
                                new ApiField(AddressBookFieldDescriptor.State, "Mailing_State"),
                                new ApiField(AddressBookFieldDescriptor.PostalCode, "Mailing_Zip"),
                                new ApiField(AddressBookFieldDescriptor.Country, "Mailing_Country"),
                                new ApiField(AddressBookFieldDescriptor.Picture, "photoId"),
                            }
                        };
                        break;
                    // Clients map no person name, email or picture, only company, billing address,
                    // notes and website.
                    case "Clients":
                        module = new ZohoRecruitModule
                        {
                            ApiName = "Clients",
                            SingularName = "Client",
                            PluralName = "Clients",
                            Enabled = true,
                            Fields = new List<ApiField>
                            {
                                new ApiField(AddressBookFieldDescriptor.CompanyName, "Client_Name"),
                                new ApiField(AddressBookFieldDescriptor.Street, "Billing_Street"),
                                new ApiField(AddressBookFieldDescriptor.City, "Billing_City"),
                                new ApiField(AddressBookFieldDescriptor.State, "Billing_State"),
                                new ApiField(AddressBookFieldDescriptor.PostalCode, "Billing_Code"),
                                new ApiField(AddressBookFieldDescriptor.Country, "Billing_Country"),
                                new ApiField(AddressBookFieldDescriptor.Notes, "About"),
                                new ApiField(AddressBookFieldDescriptor.Website, "Website")
                            }
                        };
                        break;
                    // An unsupported name returns before the field metadata is read.
                    default:
                        Logger.Warning($"Module '{moduleApiName}' is not supported.");
                        return null;
                }
                // Link fields are left out of the fixed mappings.
                module.Fields.RemoveAll(f => f.Descriptor.FieldType == FieldType.Link);
                // Every field reported with type phone is added as a Phone field named after its
                // label, so each phone number shows up.
                foreach (var field in fields["fields"])
                {
                    // Casting a missing property gives null; a null data_type then matches no case
                    // and the entry is skipped.
                    var apiName = (string)field["api_name"];
                    var displayName = (string)field["display_label"];
                    var dataType = (string)field["data_type"];
                    // Only one case exists, so entries of any other data type add nothing.
                    switch (dataType)
                    {
                        // The comparison ignores case, so "Phone" and "PHONE" both match.
                        case var _ when "phone".Equals(dataType, StringComparison.OrdinalIgnoreCase):
                            // The display label becomes the field name, for example a phone field
                            // labelled "Mobile" gives a Phone field named "Mobile". Nothing
                            // removes duplicates, so two entries with the same label give two
                            // fields.
                            module.Fields.Add(new ApiField(AddressBookFieldDescriptor.Phone.CloneWithNewName(displayName), apiName));
                            break;
                    }
                }
                return module;
            }
            catch (Exception ex)
            {
                // Logs the whole metadata on one line so the failing input can be read from the
                // log.
                Logger.Error($@"Failed to create {moduleApiName} module: {fields.ToString(Newtonsoft.Json.Formatting.None)}. Exception: {ex}");
                return null;
            }
        }

        public string ApiName { get; set; }
        public string SingularName { get; set; }
        public string PluralName { get; set; }
        /// <summary>
        /// Every module built here starts enabled; older saved settings use this flag to choose
        /// modules.
        /// </summary>
        public bool Enabled { get; set; }
        /// <summary>
        /// BuildModule replaces this empty default with its own list.
        /// </summary>
        public List<ApiField> Fields { get; set; } = new List<ApiField>();

        /// <summary>
        /// Builds a search criteria string from name words and place words, each group of terms
        /// joined with "or", for example
        /// "((First_Name:contains:x)or(Middle_Name:contains:x))and((City:contains:y)or(Country:contains:y))".
        /// </summary>
        internal string GetSearchCriteria(string[] names, string[] places)
        {
            // Holds the name group first; the place group is then joined onto it.
            var sb = new StringBuilder();
            // Counts the terms added so far, across both groups.
            var i = 0;

            // Words are joined with spaces and escaped, so one term is searched for each field.
            var keywords = ZohoRecruitAddin.EscapeCriteriaValue(string.Join(" ", names ?? Enumerable.Empty<string>()));
            // A null or empty list gives an empty string, which skips that whole group.
            var location = ZohoRecruitAddin.EscapeCriteriaValue(string.Join(" ", places ?? Enumerable.Empty<string>()));

            if (!string.IsNullOrEmpty(keywords))
            {
                // The "&&" binds tighter than "||", so first-name fields are used in every module
                // and middle-name fields in every module but Contacts.
                foreach (var field in Fields.Where(f => FieldWellKnownName.FirstName == f.Descriptor.WellKnownName ||
                                                        ApiName != "Contacts" &&
                                                        FieldWellKnownName.MiddleName == f.Descriptor.WellKnownName))
                {
                    // Each term ends with "or", which is trimmed after the loop.
                    sb.Append("(" + field.ApiName + ":contains:" + keywords + ")or");
                    // The counter is shared by both loops, so the two groups together give at most
                    // ten terms.
                    if (++i >= 10)
                        break;
                }
                // Removes the trailing "or". If no field matched, the string is empty and is left
                // as it is.
                if (i > 0)
                    sb.Remove(sb.Length - 2, 2);
                // For example "(A:contains:x)or(B:contains:x)" becomes
                // "((A:contains:x)or(B:contains:x))".
                if (i > 1)
                {
                    // Brackets are added only when there is more than one term.
                    sb.Insert(0, "(").Append(')');
                }
            }

            if (!string.IsNullOrEmpty(location))
            {
                // Read before the place loop, because that loop grows the builder.
                var hasNames = sb.Length > 0;
                if (hasNames)
                {
                    // Opens the outer bracket and adds "and" before the place group; the matching
                    // close comes at the end.
                    sb.Insert(0, "(").Append("and");
                }
                // The place group always gets its own bracket, even with one term.
                sb.Append('(');
                // The range test takes every well-known name whose value lies between Street and
                // Country, so it depends on how FieldWellKnownName orders them.
                foreach (var field in Fields.Where(f => f.Descriptor.WellKnownName >= FieldWellKnownName.Street &&
                                                        f.Descriptor.WellKnownName <= FieldWellKnownName.Country))
                {
                    sb.Append("(" + field.ApiName + ":contains:" + location + ")or");
                    // With ten name terms already counted, one place term is still added before
                    // this test breaks the loop, so i reaches 11.
                    if (++i >= 10)
                        break;
                }
                // For example "((City:contains:y)or" becomes "((City:contains:y)" and then
                // "((City:contains:y))".
                sb.Remove(sb.Length - 2, 2).Append(')');
                if (hasNames)
                {
                    // Closes the outer bracket opened together with "and".
                    sb.Append(')');
                }
            }

            // Both groups empty give an empty string.
            return sb.ToString();
        }

        /// <summary>
        /// ZohoRecruitConfig builds its module checklist from these names.
        /// </summary>
        internal static string[] DefaultModuleNames { get; } = { "Candidates", "Contacts", "Clients" };
    }
}
