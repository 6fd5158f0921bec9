/*
 * Maps CRM modules to address-book fields and builds search criteria over them. BuildModules takes
 * module descriptions (JSON with a module name and a fields array) and starts each supported
 * module from BuildModule's fixed field map. It then replaces the module's phone and email fields
 * with one field per phone or email field in the description. An unsupported module is skipped
 * with a warning, and a description that fails to parse is logged and skipped without stopping the
 * rest. GetSearchCriteria turns name words and place words into a starts_with criteria string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.ZohoCrm
{
    /// <summary>
    /// Pairs an address-book field descriptor with the API field name whose value fills it.
    /// </summary>
    public class Field
    {
        public AddressBookFieldDescriptor Descriptor { get; set; }
        public string ApiName { get; set; }

        public Field(AddressBookFieldDescriptor descriptor, string name)
        {
            Descriptor = descriptor;
            ApiName = name;
        }
    }

    class ZohoCrmModule
    {
        internal static IEnumerable<ZohoCrmModule> BuildModules(JObject[] moduleDescriptions)
        {
            var result = new List<ZohoCrmModule>();
            foreach (var desc in moduleDescriptions)
            {
                try
                {
                    var moduleApiName = (string)desc["module"];
                    var module = BuildModule(moduleApiName);
                    if (module == null) {
                        Logger.Warning ("Module '" + moduleApiName + "' is not supported.");
                        continue;
                    }
                    // Phone and email fields come only from the description, so any already on the
                    // module are removed first.
                    module.Fields.RemoveAll (f => f.Descriptor.FieldType == FieldType.Phone || f.Descriptor.FieldType == FieldType.Email);
                    foreach (var field in desc["fields"])
                    {
                        var name = (string)field["api_name"];
                        var label = (string)field["display_label"];
                        // data_type is compared as text and other types are ignored; a field
                        // without data_type throws here, and the catch then skips the whole
                        // module.
                        if (field["data_type"].ToString () == "phone")
                        {
                            // Each phone or email field gets a fresh random id (a GUID as 32 hex
                            // digits without dashes), the well-known Phone or Email name, the
                            // display label and int.MaxValue.
                            module.Fields.Add (new Field (new AddressBookFieldDescriptor (Guid.NewGuid ().ToString ("N"), FieldType.Phone, FieldWellKnownName.Phone, label, int.MaxValue), name));
                            Logger.Info ($"Added {moduleApiName} phone field: {name}.");
                        }
                        else if (field["data_type"].ToString () == "email")
                        {
                            module.Fields.Add (new Field (new AddressBookFieldDescriptor (Guid.NewGuid ().ToString ("N"), FieldType.Email, FieldWellKnownName.Email, label, int.MaxValue), name));
                            Logger.Info ($"Added {moduleApiName} email field: {name}.");
                        }
                    }
                    result.Add (module);
                }
                catch(Exception ex)
                {
                    Logger.Error($"Failed to parse module description: {desc.ToString (Newtonsoft.Json.Formatting.None)}. Exception: {ex}");
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a new module for Accounts, Contacts or Leads (exact, case-sensitive match) and
        /// null for any other name; each call builds a new module and field list, so callers may
        /// change Fields.
        /// </summary>
        internal static ZohoCrmModule BuildModule(string moduleApiName)
        {
            if ("Accounts" == moduleApiName) return new ZohoCrmModule
            {
                ApiName = "Accounts",
                SingularName = "Account",
                PluralName = "Accounts",
                Enabled = true,
                Fields =
                {
                    new Field (AddressBookFieldDescriptor.CompanyName, "Account_Name"),
                    new Field (AddressBookFieldDescriptor.ContactType, "Account_Type"),
                    new Field (AddressBookFieldDescriptor.Street, "Billing_Street"),
                    new Field (AddressBookFieldDescriptor.City, "Billing_City"),
                    new Field (AddressBookFieldDescriptor.State, "Billing_State"),
                    new Field (AddressBookFieldDescriptor.PostalCode, "Billing_Code"),
                    new Field (AddressBookFieldDescriptor.Country, "Billing_Country"),
                    new Field (AddressBookFieldDescriptor.Notes, "Description"),
                    new Field (AddressBookFieldDescriptor.Website, "Website"),
                    new Field (AddressBookFieldDescriptor.Picture, "Record_Image"),
                },
            };

            if ("Contacts" == moduleApiName) return new ZohoCrmModule
            {
                ApiName = "Contacts",
                SingularName = "Contact",
                PluralName = "Contacts",
                Enabled = true,
                Fields =
                {
                    new Field (AddressBookFieldDescriptor.CompanyName, "Account_Name"),
                    new Field (AddressBookFieldDescriptor.ContactName, "Full_Name"),
                    new Field (AddressBookFieldDescriptor.FirstName, "First_Name"),
                    new Field (AddressBookFieldDescriptor.LastName, "Last_Name"),
                    new Field (AddressBookFieldDescriptor.ContactType, "Lead_Source"),
                    new Field (AddressBookFieldDescriptor.Street, "Mailing_Street"),
                    new Field (AddressBookFieldDescriptor.City, "Mailing_City"),
                    new Field (AddressBookFieldDescriptor.State, "Mailing_State"),
                    new Field (AddressBookFieldDescriptor.PostalCode, "Mailing_Zip"),
                    new Field (AddressBookFieldDescriptor.Country, "Mailing_Country"),
                    new Field (AddressBookFieldDescriptor.Notes, "Description"),
                    new Field (AddressBookFieldDescriptor.Website, "Website"),
                    new Field (AddressBookFieldDescriptor.Picture, "Record_Image"),
                },
            };

            if ("Leads" == moduleApiName) return new ZohoCrmModule
            {
                ApiName = "Leads",
                SingularName = "Lead",
                PluralName = "Leads",
                Enabled = true,
                Fields =
                {
                    new Field (AddressBookFieldDescriptor.CompanyName, "Company"),
                    new Field (AddressBookFieldDescriptor.ContactName, "Full_Name"),
                    new Field (AddressBookFieldDescriptor.FirstName, "First_Name"),
                    new Field (AddressBookFieldDescriptor.LastName, "Last_Name"),
                    new Field (AddressBookFieldDescriptor.ContactType, "Rating"),
                    new Field (AddressBookFieldDescriptor.Street, "Street"),
                    new Field (AddressBookFieldDescriptor.City, "City"),
                    new Field (AddressBookFieldDescriptor.State, "State"),
                    new Field (AddressBookFieldDescriptor.PostalCode, "Zip_Code"),
                    new Field (AddressBookFieldDescriptor.Country, "Country"),
                    new Field (AddressBookFieldDescriptor.Notes, "Description"),
                    new Field (AddressBookFieldDescriptor.Website, "Website"),
                    new Field (AddressBookFieldDescriptor.Picture, "Record_Image"),
                },
            };

            return null;
        }

        /// <summary>
        /// The three names BuildModule supports; they are also the default EnabledModuleNames and
        /// the initial items of the config form's module list.
        /// </summary>
        internal static string[] DefaultModuleNames { get; } = new string[] { "Accounts", "Contacts", "Leads" };

        public string ApiName { get; set; }
        public string SingularName { get; set; }
        public string PluralName { get; set; }
        public bool Enabled { get; set; }

        /// <summary>
        /// Name words and place words are each joined with spaces and escaped into one value. Name
        /// clauses cover the contact, first and last name fields, plus the company field outside
        /// Contacts. Place clauses cover the address fields. A single counter caps both groups at
        /// 10 clauses in total.
        /// </summary>
        internal string GetSearchCriteria(string[] names, string[] places)
        {
            StringBuilder result = new StringBuilder();
            var count = 0;
            string first = ZohoCrmAddin.EscapeCriteriaValue(String.Join(" ", names ?? Enumerable.Empty<string>()));
            string last = ZohoCrmAddin.EscapeCriteriaValue(String.Join(" ", places ?? Enumerable.Empty<string>()));

            if (!String.IsNullOrEmpty(first))
            {
                // For Leads, with v the escaped names and no places, this gives
                // ((Company:starts_with:v)or(Full_Name:starts_with:v)or(First_Name:starts_with:v)or(Last_Name:starts_with:v)).
                foreach (var field in this.Fields.Where(f => f.Descriptor.WellKnownName == FieldWellKnownName.ContactName
                        || f.Descriptor.WellKnownName == FieldWellKnownName.LastName
                        || f.Descriptor.WellKnownName == FieldWellKnownName.FirstName
                        || (ApiName != "Contacts" && f.Descriptor.WellKnownName == FieldWellKnownName.CompanyName)))
                {
                    result.Append ("(" + field.ApiName + ":starts_with:" + first + ")or");
                    count++;
                    if (count >= 10)
                        break;
                }

                // Cuts the trailing "or"; at least one clause exists for every module BuildModule
                // returns, since each has a company or name field.
                result.Remove (result.Length - 2, 2);
                // A single clause stays bare; two or more are wrapped so the group reads as one
                // term.
                if (count > 1)
                    result.Insert (0, "(").Append (')');
            }

            if (!String.IsNullOrEmpty(last))
            {
                // With both groups the result takes the form ((names)and(places)), the outer
                // parentheses closing below.
                if (!String.IsNullOrEmpty(first))
                    result.Insert (0, "(").Append ("and");

                result.Append ('(');
                // Selects fields by enum value from Street to Country inclusive, so which fields
                // match depends on the declared order of FieldWellKnownName.
                foreach (var field in this.Fields.Where(f => f.Descriptor.WellKnownName >= FieldWellKnownName.Street
                        && f.Descriptor.WellKnownName <= FieldWellKnownName.Country))
                {
                    result.Append ("(" + field.ApiName + ":starts_with:" + last + ")or");
                    // The count carries over from the name group, so e.g. 4 name clauses leave
                    // room for 6 place clauses.
                    count++;
                    if (count >= 10)
                        break;
                }

                // Unlike the name group, the place group is always wrapped in parentheses, even
                // with one clause.
                result.Remove (result.Length - 2, 2).Append (')');

                if (!String.IsNullOrEmpty(first))
                    result.Append (')');
            }

			return result.ToString();
        }

        public List<Field> Fields { get; set; } = new List<Field>();
    }
}
