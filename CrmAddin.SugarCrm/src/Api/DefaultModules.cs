using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SugarCrm.Api
{
    /// <summary>
    /// The modules offered before the server's own list is read, with the properties of their known
    /// fields. A field without properties is never shown.
    /// </summary>
    public static class DefaultModules
    {
        public static readonly SugarCrmModule Accounts = Module("Accounts", "Account",
            F("name", AddressBookFieldDescriptor.CompanyName), F("deleted"),
            F("account_type", AddressBookFieldDescriptor.ContactType),
            F("phone_office", AddressBookFieldDescriptor.Phone, "Office"), F("phone_alternate", AddressBookFieldDescriptor.Phone, "Other"),
            F("phone_fax", AddressBookFieldDescriptor.Fax),
            F("billing_address_street", AddressBookFieldDescriptor.Street), F("billing_address_city", AddressBookFieldDescriptor.City),
            F("billing_address_state", AddressBookFieldDescriptor.State), F("billing_address_postalcode", AddressBookFieldDescriptor.PostalCode),
            F("billing_address_country", AddressBookFieldDescriptor.Country));

        public static readonly SugarCrmModule Contacts = Person("Contacts", "Contact", "primary_address_", F("lead_source", AddressBookFieldDescriptor.ContactType));
        public static readonly SugarCrmModule Leads = Person("Leads", "Lead", "primary_address_", F("status", AddressBookFieldDescriptor.ContactType), F("webtolead_email1"), F("webtolead_email2"));
        public static readonly SugarCrmModule Employees = Person("Employees", "Employee", "address_", F("user_type", AddressBookFieldDescriptor.ContactType));

        public static IEnumerable<SugarCrmModule> All => new[] { Accounts, Contacts, Leads, Employees };

        private static SugarCrmModule Person(string name, string singular, string addressPrefix, params SugarCrmField[] more) => Module(name, singular, new[]
        {
            F("full_name", AddressBookFieldDescriptor.ContactName), F("account_name", AddressBookFieldDescriptor.CompanyName), F("deleted"),
            F("department", AddressBookFieldDescriptor.Department), F("title", AddressBookFieldDescriptor.JobTitle),
            F("phone_home", AddressBookFieldDescriptor.Phone, "Home"), F("phone_mobile", AddressBookFieldDescriptor.Phone, "Mobile"),
            F("phone_work", AddressBookFieldDescriptor.Phone, "Work"), F("phone_other", AddressBookFieldDescriptor.Phone, "Other"),
            F("phone_fax", AddressBookFieldDescriptor.Fax), F("picture", AddressBookFieldDescriptor.Picture),
            F(addressPrefix + "street", AddressBookFieldDescriptor.Street), F(addressPrefix + "city", AddressBookFieldDescriptor.City),
            F(addressPrefix + "state", AddressBookFieldDescriptor.State), F(addressPrefix + "postalcode", AddressBookFieldDescriptor.PostalCode),
            F(addressPrefix + "country", AddressBookFieldDescriptor.Country),
        }.Concat(more).ToArray());

        internal static SugarCrmModule Module(string name, string singular, params SugarCrmField[] fields)
        {
            var module = new SugarCrmModule { Enabled = true, Name = name, LabelPlural = name, LabelSingular = singular };
            module.Fields.AddRange(fields);
            return module;
        }

        internal static SugarCrmField F(string field, AddressBookFieldDescriptor descriptor = null, string name = null) =>
            new SugarCrmField { Field = field, Properties = descriptor == null ? null : new SugarCrmFieldProperties(descriptor, name) };
    }
}
