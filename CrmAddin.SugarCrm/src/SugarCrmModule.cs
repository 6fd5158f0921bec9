/*
 * Builds four preset SugarCRM module definitions (Accounts, Contacts, Leads and Employees) and
 * exposes them together through DefaultModules. Each preset lists SugarCrmField entries that pair
 * a CRM column with an address-book descriptor and a length limit. The internal filter properties
 * then pick phone, email, name and address fields out of a module by looking only at each field's
 * descriptor. The presets are static, mutable objects shared by every caller, so any change made
 * through one reference is seen everywhere.
 */
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.SugarCrm;

public class SugarCrmModule
{
    /// <summary>
    /// The Accounts preset uses billing_address_ columns for its address and three phone columns,
    /// each given a Phone descriptor through CloneWithNewName with its label (Fax, Office, Other).
    /// The "deleted" entry has no descriptor, so none of the filter properties below return it.
    /// Fields set without MaxLength, such as account_type, keep the int default of 0.
    /// </summary>
    public static readonly SugarCrmModule Accounts = new SugarCrmModule
    {
        Enabled = true, Name = "Accounts", LabelPlural = "Accounts", LabelSingular = "Account",
        Fields =
        {
            new SugarCrmField { Field = "account_name", Descriptor = AddressBookFieldDescriptor.CompanyName, MaxLength = 150 },
            new SugarCrmField { Field = "description", Descriptor = AddressBookFieldDescriptor.Notes, MaxLength = 480 },
            new SugarCrmField { Field = "deleted" },
            new SugarCrmField { Field = "account_type", Descriptor = AddressBookFieldDescriptor.ContactType },
            new SugarCrmField { Field = "phone_fax", Descriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Fax"), MaxLength = 100 },
            new SugarCrmField { Field = "phone_office", Descriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Office"), MaxLength = 100 },
            new SugarCrmField { Field = "phone_alternate", Descriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Other"), MaxLength = 100 },
            new SugarCrmField { Field = "website", Descriptor = AddressBookFieldDescriptor.Website, MaxLength = 100 },
            new SugarCrmField { Field = "email", Descriptor = AddressBookFieldDescriptor.Email, MaxLength = 100 },
            new SugarCrmField { Field = "billing_address_street", Descriptor = AddressBookFieldDescriptor.Street, MaxLength = 100 },
            new SugarCrmField { Field = "billing_address_city", Descriptor = AddressBookFieldDescriptor.City, MaxLength = 100 },
            new SugarCrmField { Field = "billing_address_state", Descriptor = AddressBookFieldDescriptor.State, MaxLength = 100 },
            new SugarCrmField { Field = "billing_address_postalcode", Descriptor = AddressBookFieldDescriptor.PostalCode, MaxLength = 100 },
            new SugarCrmField { Field = "billing_address_country", Descriptor = AddressBookFieldDescriptor.Country, MaxLength = 100 },
        }
    };

    /// <summary>
    /// Contacts, Leads and Employees share the same layout for their first entries, then differ in
    /// column names, limits and extra fields. Contacts reads its contact-type value from
    /// lead_source.
    /// </summary>
    public static readonly SugarCrmModule Contacts = new SugarCrmModule
    {
        Enabled = true, Name = "Contacts", LabelPlural = "Contacts", LabelSingular = "Contact",
        Fields =
        {
            new SugarCrmField(new[] { "salutation", "first_name", "last_name", "title" }) { Field = "full_name", Descriptor = AddressBookFieldDescriptor.ContactName },
            new SugarCrmField { Field = "account_name", Descriptor = AddressBookFieldDescriptor.CompanyName, CanModify = false },
            new SugarCrmField { Field = "description", Descriptor = AddressBookFieldDescriptor.Notes, MaxLength = 480 },
            new SugarCrmField { Field = "deleted" },
            new SugarCrmField { Field = "department", Descriptor = AddressBookFieldDescriptor.Department, MaxLength = 255 },
            new SugarCrmField { Field = "phone_home", Descriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Home"), MaxLength = 100 },
            new SugarCrmField { Field = "phone_mobile", Descriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile"), MaxLength = 100 },
            new SugarCrmField { Field = "phone_work", Descriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Work"), MaxLength = 100 },
            new SugarCrmField { Field = "phone_other", Descriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Other"), MaxLength = 100 },
            new SugarCrmField { Field = "phone_fax", Descriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Fax"), MaxLength = 100 },
            new SugarCrmField { Field = "assistant_phone", Descriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Assistant"), MaxLength = 100 },
            new SugarCrmField { Field = "picture", Descriptor = AddressBookFieldDescriptor.Picture, MaxLength = 255 },
            new SugarCrmField { Field = "lead_source", Descriptor = AddressBookFieldDescriptor.ContactType },
            new SugarCrmField { Field = "email", Descriptor = AddressBookFieldDescriptor.Email, MaxLength = 100 },
            new SugarCrmField { Field = "primary_address_street", Descriptor = AddressBookFieldDescriptor.Street, MaxLength = 100 },
            new SugarCrmField { Field = "primary_address_city", Descriptor = AddressBookFieldDescriptor.City, MaxLength = 100 },
            new SugarCrmField { Field = "primary_address_state", Descriptor = AddressBookFieldDescriptor.State, MaxLength = 100 },
            new SugarCrmField { Field = "primary_address_postalcode", Descriptor = AddressBookFieldDescriptor.PostalCode, MaxLength = 100 },
            new SugarCrmField { Field = "primary_address_country", Descriptor = AddressBookFieldDescriptor.Country, MaxLength = 100 },
        }
    };

    /// <summary>
    /// Leads take their contact type from status and add a website column with a 255 limit, which
    /// Contacts lacks.
    /// </summary>
    public static readonly SugarCrmModule Leads = new SugarCrmModule
    {
        Enabled = true, Name = "Leads", LabelPlural = "Leads", LabelSingular = "Lead",
        Fields =
        {
            new SugarCrmField(new[] { "salutation", "first_name", "last_name", "title" }) { Field = "full_name", Descriptor = AddressBookFieldDescriptor.ContactName },
            new SugarCrmField { Field = "account_name", Descriptor = AddressBookFieldDescriptor.CompanyName, MaxLength = 255 },
            new SugarCrmField { Field = "description", Descriptor = AddressBookFieldDescriptor.Notes, MaxLength = 480 },
            new SugarCrmField { Field = "deleted" },
            new SugarCrmField { Field = "department", Descriptor = AddressBookFieldDescriptor.Department, MaxLength = 255 },
            new SugarCrmField { Field = "phone_home", Descriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Home"), MaxLength = 100 },
            new SugarCrmField { Field = "phone_mobile", Descriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile"), MaxLength = 100 },
            new SugarCrmField { Field = "phone_work", Descriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Work"), MaxLength = 100 },
            new SugarCrmField { Field = "phone_other", Descriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Other"), MaxLength = 100 },
            new SugarCrmField { Field = "phone_fax", Descriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Fax"), MaxLength = 100 },
            new SugarCrmField { Field = "assistant_phone", Descriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Assistant"), MaxLength = 100 },
            new SugarCrmField { Field = "picture", Descriptor = AddressBookFieldDescriptor.Picture, MaxLength = 255 },
            new SugarCrmField { Field = "status", Descriptor = AddressBookFieldDescriptor.ContactType },
            new SugarCrmField { Field = "email", Descriptor = AddressBookFieldDescriptor.Email, MaxLength = 100 },
            new SugarCrmField { Field = "webtolead_email1", MaxLength = 0, CanModify = false },
            new SugarCrmField { Field = "webtolead_email2", MaxLength = 0, CanModify = false },
            new SugarCrmField { Field = "primary_address_street", Descriptor = AddressBookFieldDescriptor.Street, MaxLength = 100 },
            new SugarCrmField { Field = "primary_address_city", Descriptor = AddressBookFieldDescriptor.City, MaxLength = 100 },
            new SugarCrmField { Field = "primary_address_state", Descriptor = AddressBookFieldDescriptor.State, MaxLength = 100 },
            new SugarCrmField { Field = "primary_address_postalcode", Descriptor = AddressBookFieldDescriptor.PostalCode, MaxLength = 100 },
            new SugarCrmField { Field = "primary_address_country", Descriptor = AddressBookFieldDescriptor.Country, MaxLength = 100 },
            new SugarCrmField { Field = "website", Descriptor = AddressBookFieldDescriptor.Website, MaxLength = 255 },
        }
    };

    /// <summary>
    /// Employees use address_ columns without the primary_ prefix, a 50-character limit on
    /// department and phone columns, and user_type as contact type. There is no assistant_phone
    /// entry.
    /// </summary>
    public static readonly SugarCrmModule Employees = new SugarCrmModule
    {
        Enabled = true, Name = "Employees", LabelPlural = "Employees", LabelSingular = "Employee",
        Fields =
        {
            new SugarCrmField(new[] { "salutation", "first_name", "last_name", "title" }) { Field = "full_name", Descriptor = AddressBookFieldDescriptor.ContactName },
            new SugarCrmField { Field = "account_name", Descriptor = AddressBookFieldDescriptor.CompanyName, MaxLength = 255 },
            new SugarCrmField { Field = "description", Descriptor = AddressBookFieldDescriptor.Notes, MaxLength = 480 },
            new SugarCrmField { Field = "deleted" },
            new SugarCrmField { Field = "department", Descriptor = AddressBookFieldDescriptor.Department, MaxLength = 50 },
            new SugarCrmField { Field = "phone_home", Descriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Home"), MaxLength = 50 },
            new SugarCrmField { Field = "phone_mobile", Descriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile"), MaxLength = 50 },
            new SugarCrmField { Field = "phone_work", Descriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Work"), MaxLength = 50 },
            new SugarCrmField { Field = "phone_other", Descriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Other"), MaxLength = 50 },
            new SugarCrmField { Field = "phone_fax", Descriptor = AddressBookFieldDescriptor.Phone.CloneWithNewName("Fax"), MaxLength = 50 },
            new SugarCrmField { Field = "picture", Descriptor = AddressBookFieldDescriptor.Picture, MaxLength = 255 },
            new SugarCrmField { Field = "user_type", Descriptor = AddressBookFieldDescriptor.ContactType },
            new SugarCrmField { Field = "email", Descriptor = AddressBookFieldDescriptor.Email, MaxLength = 100 },
            new SugarCrmField { Field = "address_street", Descriptor = AddressBookFieldDescriptor.Street, MaxLength = 100 },
            new SugarCrmField { Field = "address_city", Descriptor = AddressBookFieldDescriptor.City, MaxLength = 100 },
            new SugarCrmField { Field = "address_state", Descriptor = AddressBookFieldDescriptor.State, MaxLength = 100 },
            new SugarCrmField { Field = "address_postalcode", Descriptor = AddressBookFieldDescriptor.PostalCode, MaxLength = 100 },
            new SugarCrmField { Field = "address_country", Descriptor = AddressBookFieldDescriptor.Country, MaxLength = 100 },
        }
    };

    /// <summary>
    /// Each read builds a new array, but it holds the same four static instances. Changing Enabled
    /// or Fields on an item therefore changes the shared preset.
    /// </summary>
    public static IEnumerable<SugarCrmModule> DefaultModules => new[] { Accounts, Contacts, Leads, Employees };
    /// <summary>
    /// The property is get-only, yet the list itself is mutable. The collection initializers in the
    /// presets fill it through Add, which works without a setter.
    /// </summary>
    public List<SugarCrmField> Fields { get; } = new List<SugarCrmField>();

    /// <summary>
    /// The setter is public, so a preset's flag can be turned off at run time for every holder of
    /// that instance.
    /// </summary>
    public bool Enabled { get; set; }
    public string Name { get; set; }
    public string LabelPlural { get; set; }
    public string LabelSingular { get; set; }
    /// <summary>
    /// The module-level flag is separate from each field's CanModify. None of the presets set it,
    /// so it stays false on them.
    /// </summary>
    public bool CanModify { get; set; }

    /// <summary>
    /// This is a deferred Where over Fields, so it is evaluated again on each enumeration and
    /// reflects later changes to the list. Entries with a null descriptor, such as "deleted", are
    /// excluded before FieldType is read.
    /// </summary>
    internal IEnumerable<SugarCrmField> PhoneFields => Fields.Where(f => f.Descriptor != null && f.Descriptor.FieldType == IXRIRIX.Common.CrmAddin.FieldType.Phone);
    /// <summary>
    /// This returns the first descriptor of Email type in list order, or null when the module has
    /// none. Callers must handle null.
    /// </summary>
    internal SugarCrmField EmailField => Fields.FirstOrDefault(f => f.Descriptor != null && f.Descriptor.FieldType == IXRIRIX.Common.CrmAddin.FieldType.Email);
    /// <summary>
    /// Selection is by WellKnownName only, matching either ApplicationDisplayName or
    /// SenderDisplayAs. A field counts whatever its Field name, provided its descriptor carries one
    /// of those two values.
    /// </summary>
    internal IEnumerable<SugarCrmField> NameFields => Fields.Where(f => f.Descriptor != null && (f.Descriptor.WellKnownName == IXRIRIX.Common.CrmAddin.FieldWellKnownName.ApplicationDisplayName || f.Descriptor.WellKnownName == IXRIRIX.Common.CrmAddin.FieldWellKnownName.SenderDisplayAs));
    /// <summary>
    /// This is an inclusive range test on the FieldWellKnownName enum values from Street through
    /// Country. It depends on the enum's member order, so adding or reordering members between
    /// those two changes which fields match.
    /// </summary>
    internal IEnumerable<SugarCrmField> AddressFields => Fields.Where(f => f.Descriptor != null && f.Descriptor.WellKnownName >= IXRIRIX.Common.CrmAddin.FieldWellKnownName.Street && f.Descriptor.WellKnownName <= IXRIRIX.Common.CrmAddin.FieldWellKnownName.Country);

    public override string ToString()
    {
        // This falls back to Name only when LabelPlural is null; an empty label is returned as is.
        // For the Accounts preset it yields "Accounts".
        return LabelPlural ?? Name;
    }
}
