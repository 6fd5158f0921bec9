/*
 * Holds the add-in's persisted settings, reading and writing them as one indented JSON document
 * under the key "config.json" in a key-value store. LoadAsync returns defaults when that key is
 * absent; otherwise it deserialises the JSON and attaches the store so that a later Save writes
 * back to it. Newtonsoft's default contract serialises the public instance properties here, so the
 * constants, the static tables and the internal _storage field are not written. The static tables
 * supply table names, tab identifiers, candidate column names and the default column mappings that
 * ActEntity turns into field descriptors.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Act
{
  class ActSettings
  {
    /// <summary>
    /// CurrentVersion is a const and is not serialised; Version carries it into config.json, and a
    /// loaded file's value replaces it when present.
    /// </summary>
    public const int CurrentVersion = 1;
    public int Version { get; set; } = CurrentVersion;

    /// <summary>
    /// Keys are tab labels and values are the Act! identifiers they stand for, used as written; the
    /// contact and company sets differ, e.g. Web Info maps to a different identifier in each.
    /// </summary>
    internal static readonly IReadOnlyDictionary<string, string> ContactTabs = new Dictionary<string, string>
    { { "Note", "NOTE" }, { "History", "HISTORY" }, { "Activity", "ACTIVITY" }, { "Opportunity", "OPPORTUNITY" }, { "Group", "act-ui://com.act/application/menu/view/groupcompanytab" }, { "Secondary Contact", "SECONDARYCONTACT" }, { "Relationship", "RELATION" }, { "Web Info", "WEB INFO" } };
    internal static readonly IReadOnlyDictionary<string, string> CompanyTabs = new Dictionary<string, string>
    { { "Note", "NOTE" }, { "History", "HISTORY" }, { "Activity", "ACTIVITY" }, { "Opportunity", "OPPORTUNITY" }, { "Web Info", "WEB INFORMATION" } };

    /// <summary>
    /// Defaults to the first entry of CallActivityTypes; the setter itself accepts any string.
    /// </summary>
    public string CallActivityType { get; set; } = "History";
    internal static readonly string[] CallActivityTypes = { "History", "Note" };

    /// <summary>
    /// ActEntity compares its table name against these to choose between contact and company
    /// entities and to decide whether CompanyName counts as a name field.
    /// </summary>
    internal const string ContactsTableName = "TBL_CONTACT", CompaniesTableName = "TBL_COMPANY";
    public string Database { get; set; }
    public string Username { get; set; }
    public string Password { get; set; }
    public bool UseContacts { get; set; } = true;
    /// <summary>
    /// The default is the shared static array itself, not a copy, so changing an element through
    /// one default instance changes it for every instance still using the default.
    /// </summary>
    public FieldMap.Mapping[] ContactMappings { get; set; } = DefaultContactFieldMappings;

    public string PopTab { get; set; }
    /// <summary>
    /// Candidate contact column names; every column used by DefaultContactFieldMappings appears
    /// here.
    /// </summary>
    internal static readonly string[] ContactColumns =
        {"Mobile_Phone", "Business_Phone", "Alternate_Phone", "Home_Phone", "Pager_Phone", "Fax_Phone", "ContactWebAddress", "Department",
         "Business_Email", "Personal_Email", "JobTitle", "Business_Line1", "Business_Line2", "Business_Line3", "Business_City", "Business_State",
         "Business_PostalCode", "Business_CountryName", // Work
         "Home_Line1", "Home_Line2", "Home_Line3", "Home_City", "Home_State", "Home_PostalCode", "Home_CountryName", // Home
         "FullName", "CompanyName"// Other
        };

    /// <summary>
    /// ColumnName picks the Act! column, and DescriptorName becomes the descriptor's name.
    /// ActEntity parses DescriptorTypeName, with spaces removed, into a well-known name. "Phone"
    /// and "Fax" entries become phone fields searched by digit pattern, "Email" entries become
    /// email fields, and the rest are grouped by their well-known name.
    /// </summary>
    internal static readonly FieldMap.Mapping[] DefaultContactFieldMappings =
    {
        new FieldMap.Mapping{ ColumnName = "FullName", DescriptorName = "Contact Full Name", DescriptorTypeName = "Contact Name" },
        new FieldMap.Mapping{ ColumnName = "CompanyName", DescriptorName = "Company Name", DescriptorTypeName = "Company Name" },
        new FieldMap.Mapping{ ColumnName = "Business_Phone", DescriptorName = "Business Phone", DescriptorTypeName = "Phone" },
        new FieldMap.Mapping{ ColumnName = "Mobile_Phone", DescriptorName = "Mobile Phone", DescriptorTypeName = "Phone" },
        new FieldMap.Mapping{ ColumnName = "Alternate_Phone", DescriptorName = "Other Phone", DescriptorTypeName = "Phone" },
        new FieldMap.Mapping{ ColumnName = "Home_Phone", DescriptorName = "Home Phone", DescriptorTypeName = "Phone" },
        new FieldMap.Mapping{ ColumnName = "Fax_Phone", DescriptorName = "Fax Phone", DescriptorTypeName = "Fax" },
        new FieldMap.Mapping{ ColumnName = "Pager_Phone", DescriptorName = "Pager Phone", DescriptorTypeName = "Phone" },
        new FieldMap.Mapping{ ColumnName = "Business_Line1", DescriptorName = "Business Street", DescriptorTypeName = "Street" },
        new FieldMap.Mapping{ ColumnName = "Business_Line2", DescriptorName = "Business Street 2", DescriptorTypeName = "Street" },
        new FieldMap.Mapping{ ColumnName = "Business_Line3", DescriptorName = "Business Street 3", DescriptorTypeName = "Street" },
        new FieldMap.Mapping{ ColumnName = "Business_City", DescriptorName = "Business Town", DescriptorTypeName = "City" },
        new FieldMap.Mapping{ ColumnName = "Business_State", DescriptorName = "Business County", DescriptorTypeName = "State" },
        new FieldMap.Mapping{ ColumnName = "Business_PostalCode", DescriptorName = "Business Postal Code", DescriptorTypeName = "Postal Code" },
        new FieldMap.Mapping{ ColumnName = "Business_CountryName", DescriptorName = "Business Country", DescriptorTypeName = "Country" },
        new FieldMap.Mapping{ ColumnName = "Home_Line1", DescriptorName = "Home Street", DescriptorTypeName = "Street" },
        new FieldMap.Mapping{ ColumnName = "Home_Line2", DescriptorName = "Home Street 2", DescriptorTypeName = "Street" },
        new FieldMap.Mapping{ ColumnName = "Home_Line3", DescriptorName = "Home Street 3", DescriptorTypeName = "Street" },
        new FieldMap.Mapping{ ColumnName = "Home_City", DescriptorName = "Home Town", DescriptorTypeName = "City" },
        new FieldMap.Mapping{ ColumnName = "Home_PostalCode", DescriptorName = "Home Postal Code", DescriptorTypeName = "Postal Code" },
        new FieldMap.Mapping{ ColumnName = "Home_State", DescriptorName = "Home County", DescriptorTypeName = "State" },
        new FieldMap.Mapping{ ColumnName = "Home_CountryName", DescriptorName = "Home Country", DescriptorTypeName = "Country" },
        new FieldMap.Mapping{ ColumnName = "Business_Email", DescriptorName = "Email", DescriptorTypeName = "Email" },
        new FieldMap.Mapping{ ColumnName = "Personal_Email", DescriptorName = "Email 2", DescriptorTypeName = "Email" },
        new FieldMap.Mapping{ ColumnName = "Department", DescriptorName = "Department", DescriptorTypeName = "Department" },
        new FieldMap.Mapping{ ColumnName = "JobTitle", DescriptorName = "Title", DescriptorTypeName = "Job Title" },
        new FieldMap.Mapping{ ColumnName = "ContactWebAddress", DescriptorName = "Web", DescriptorTypeName = "Website" }
    };

    public bool UseCompanies { get; set; } = true;
    /// <summary>
    /// Shares the default array the same way ContactMappings does, here
    /// DefaultCompanyFieldMappings.
    /// </summary>
    public FieldMap.Mapping[] CompanyMappings { get; set; } = DefaultCompanyFieldMappings;

    public bool UseCustomFieldMaps { get; set; } = false;

    /// <summary>
    /// Candidate company column names; every column used by DefaultCompanyFieldMappings appears
    /// here.
    /// </summary>
    internal static readonly string[] CompanyColumns =
        { "Toll-Free_Phone",// phone
          "Business_Phone", // phone
          "Fax_Phone", // fax
          "WebAddress", // web
          "Description", // information
          "Business_Line1", // ADDRESS // Work
          "Business_Line2",
          "Business_Line3", // Work_3
          "Business_City",
          "Business_State",
          "Business_PostalCode",
          "Business_CountryName", // Work_8
          "Billing_Line1", // Other
          "Billing_Line2",
          "Billing_Line3", // Other_3
          "Billing_City",
          "Billing_State",
          "Billing_PostalCode",
          "Billing_CountryName",// Other_8
          "Shipping_Line1", // Shipping
          "Shipping_Line2",
          "Shipping_Line3", // Shipping_3
          "Shipping_City",
          "Shipping_State",
          "Shipping_PostalCode",
          "Shipping_CountryName", // Shipping_8
          "Name"
        };

    /// <summary>
    /// Company defaults use the "Name" column for the company name. If its "Company Name" type
    /// parses to CompanyName, ActEntity keeps it as a name field, because this is the companies
    /// table. "Description" is mapped with a "Notes" type.
    /// </summary>
    internal static readonly FieldMap.Mapping[] DefaultCompanyFieldMappings =
    {
        new FieldMap.Mapping{ ColumnName = "Name", DescriptorName = "Company Name", DescriptorTypeName = "Company Name" },
        new FieldMap.Mapping{ ColumnName = "Business_Phone", DescriptorName = "Business Phone", DescriptorTypeName = "Phone" },
        new FieldMap.Mapping{ ColumnName = "Toll-Free_Phone", DescriptorName = "Toll-Free Phone", DescriptorTypeName = "Phone" },
        new FieldMap.Mapping{ ColumnName = "Fax_Phone", DescriptorName = "Fax Phone", DescriptorTypeName = "Fax" },
        new FieldMap.Mapping{ ColumnName = "Business_Line1", DescriptorName = "Business Street", DescriptorTypeName = "Street" },
        new FieldMap.Mapping{ ColumnName = "Business_Line2", DescriptorName = "Business Street 2", DescriptorTypeName = "Street" },
        new FieldMap.Mapping{ ColumnName = "Business_Line3", DescriptorName = "Business Street 3", DescriptorTypeName = "Street" },
        new FieldMap.Mapping{ ColumnName = "Business_City", DescriptorName = "Business Town", DescriptorTypeName = "City" },
        new FieldMap.Mapping{ ColumnName = "Business_State", DescriptorName = "Business County", DescriptorTypeName = "State" },
        new FieldMap.Mapping{ ColumnName = "Business_PostalCode", DescriptorName = "Business Postal Code", DescriptorTypeName = "Postal Code" },
        new FieldMap.Mapping{ ColumnName = "Business_CountryName", DescriptorName = "Business Country", DescriptorTypeName = "Country" },
        new FieldMap.Mapping{ ColumnName = "Billing_Line1", DescriptorName = "Billing Street", DescriptorTypeName = "Street" },
        new FieldMap.Mapping{ ColumnName = "Billing_Line2", DescriptorName = "Billing Street 2", DescriptorTypeName = "Street" },
        new FieldMap.Mapping{ ColumnName = "Billing_Line3", DescriptorName = "Billing Street 3", DescriptorTypeName = "Street" },
        new FieldMap.Mapping{ ColumnName = "Billing_City", DescriptorName = "Billing Town", DescriptorTypeName = "City" },
        new FieldMap.Mapping{ ColumnName = "Billing_State", DescriptorName = "Billing County", DescriptorTypeName = "State" },
        new FieldMap.Mapping{ ColumnName = "Billing_PostalCode", DescriptorName = "Billing Postal Code", DescriptorTypeName = "Postal Code" },
        new FieldMap.Mapping{ ColumnName = "Billing_CountryName", DescriptorName = "Billing Country", DescriptorTypeName = "Country" },
        new FieldMap.Mapping{ ColumnName = "Shipping_Line1", DescriptorName = "Shipping Street", DescriptorTypeName = "Street" },
        new FieldMap.Mapping{ ColumnName = "Shipping_Line2", DescriptorName = "Shipping Street 2", DescriptorTypeName = "Street" },
        new FieldMap.Mapping{ ColumnName = "Shipping_Line3", DescriptorName = "Shipping Street 3", DescriptorTypeName = "Street" },
        new FieldMap.Mapping{ ColumnName = "Shipping_City", DescriptorName = "Shipping Town", DescriptorTypeName = "City" },
        new FieldMap.Mapping{ ColumnName = "Shipping_State", DescriptorName = "Shipping County", DescriptorTypeName = "State" },
        new FieldMap.Mapping{ ColumnName = "Shipping_PostalCode", DescriptorName = "Shipping Postal Code", DescriptorTypeName = "Postal Code" },
        new FieldMap.Mapping{ ColumnName = "Shipping_CountryName", DescriptorName = "Shipping Country", DescriptorTypeName = "Country" },
        new FieldMap.Mapping{ ColumnName = "Description", DescriptorName = "Notes", DescriptorTypeName = "Notes" }, // Information
        new FieldMap.Mapping{ ColumnName = "WebAddress", DescriptorName = "Web", DescriptorTypeName = "Website" }
    };

    /// <summary>
    /// The store this instance was loaded from. LoadAsync sets it; an instance created with new has
    /// it null until something assigns it.
    /// </summary>
    internal IKeyValueStorage _storage;

    /// <summary>
    /// Requires _storage; when it is null, SaveTo throws ArgumentNullException.
    /// </summary>
    internal Task Save()
    {
      return SaveTo(_storage);
    }

    /// <summary>
    /// Writes the whole settings object under the same key LoadAsync reads; a null storage throws
    /// before anything is written.
    /// </summary>
    internal Task SaveTo(IKeyValueStorage storage)
    {
      return storage?.SetString(
        "config.json", JObject.FromObject(this).ToString(Formatting.Indented)) ??
        throw new ArgumentNullException(nameof(storage));
    }

    internal static async Task<ActSettings> LoadAsync(IKeyValueStorage storage)
    {
      // A missing key is not an error: the caller gets defaults with no storage attached, and Save
      // throws on them until a storage is assigned.
      if (await storage.HasKey("config.json").ConfigureAwait(false))
      {
        // ConfigureAwait(false) lets the continuations run without the caller's synchronization
        // context.
        var json = await storage.GetString("config.json").ConfigureAwait(false);
        // Properties missing from the JSON keep their initialiser defaults, e.g. a file without
        // CompanyMappings gets DefaultCompanyFieldMappings. Malformed JSON makes JObject.Parse
        // throw, and the exception reaches the caller.
        var loadSave = JObject.Parse(json).ToObject<ActSettings>();
        // Attached after deserialisation because _storage is not part of the JSON.
        loadSave._storage = storage;
        return loadSave;
      }
      else return new ActSettings();
    }
  }
}
