/*
 * Converts between Rezi person JSON and address book records in both directions, and searches Rezi
 * for people. Three maps link JSON paths to field descriptors: two read person JSON in different
 * shapes, and one gives paths for creating records. GetJsonFromAddressBookRecord builds a
 * Types.Person for upload. SearchAsync either fetches one person by id or pages through the global
 * search, re-checking each hit locally. GetFieldValue resolves every path with JSONPath, expanding
 * brace templates, and GetAddressBookField trims each string result and turns an empty one into
 * null.
 */
using System;
using System.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Rezi.Api;

class PersonRecordType : CrmRecordType
{
    /// <summary>
    /// Taken from the addin's Client in the constructor; every search and id lookup goes through
    /// it.
    /// </summary>
    private readonly ReziApiClient _api;

    internal static string SingularName => "Person";
    /// <summary>
    /// Appends "s" to the singular, giving "Persons".
    /// </summary>
    internal static string PluralName => SingularName + "s";
    protected override string IdProperty => "Id";

    // fields for adding to ABR
    internal static readonly AddressBookFieldDescriptor Group = AddressBookFieldDescriptor.CompanyName.CloneWithNewName("Group");
    /// <summary>
    /// The mobile, work and home phone descriptors are separate clones of Phone with their own
    /// names, so all three can sit in one record. Each is paired with a contact item whose
    /// Type.SystemName matches.
    /// </summary>
    internal static readonly AddressBookFieldDescriptor MobilePhone = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");
    internal static readonly AddressBookFieldDescriptor WorkPhone = AddressBookFieldDescriptor.Phone.CloneWithNewName("Work Phone");
    internal static readonly AddressBookFieldDescriptor HomePhone = AddressBookFieldDescriptor.Phone.CloneWithNewName("Telephone");
    /// <summary>
    /// Appears only in DescriptorToPropertyMap and in GetJsonFromAddressBookRecord, so the building
    /// number is written out when creating a person but never read back from JSON.
    /// </summary>
    internal static readonly AddressBookFieldDescriptor StreetNumber = AddressBookFieldDescriptor.Building.ButWithName("Number");

    // property path -> descriptor mapping
    protected override System.Collections.Generic.Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new()
    {
        // predefined (non-configurable) mapping for searching
        { "Address.BuildingName", AddressBookFieldDescriptor.Building },
        { "{Address.Number} {Address.Street}", AddressBookFieldDescriptor.Street },
        { "Address.Town", AddressBookFieldDescriptor.City },
        { "Address.County", AddressBookFieldDescriptor.County },
        { "Address.Postcode", AddressBookFieldDescriptor.PostalCode },
        { "{FirstName} {LastName}", AddressBookFieldDescriptor.ContactName },
        { "Emails[0].Value", AddressBookFieldDescriptor.Email },
        { "Note", AddressBookFieldDescriptor.Notes },
        { "Telephones[?(@.Type.SystemName=='Mobile')].Value", MobilePhone },
        { "Telephones[?(@.Type.SystemName=='Telephone')].Value", HomePhone },
        { "Telephones[?(@.Type.SystemName=='WorkPhone')].Value", WorkPhone },
    };
    /// <summary>
    /// Reads person JSON that holds an Addresses array and typed ContactItems, taking the first
    /// address and picking email and phones by SystemName. Only GetAddressBookRecordFromJsonCache
    /// uses this map. Keys in braces are templates that GetFieldValue expands.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMapCache { get; } = new()
    {
        { "Addresses[0].BuildingName", AddressBookFieldDescriptor.Building },
        { "{Addresses[0].Number} {Addresses[0].Street}", AddressBookFieldDescriptor.Street },
        { "Addresses[0].Town", AddressBookFieldDescriptor.City },
        { "Addresses[0].County", AddressBookFieldDescriptor.County },
        { "Addresses[0].Postcode", AddressBookFieldDescriptor.PostalCode },
        { "{FirstName} {LastName}", AddressBookFieldDescriptor.ContactName },
        { "ContactItems[?(@.Type.SystemName=='Email')].Value", AddressBookFieldDescriptor.Email },
        { "Note", AddressBookFieldDescriptor.Notes },
        { "ContactItems[?(@.Type.SystemName=='Mobile')].Value", MobilePhone },
        { "ContactItems[?(@.Type.SystemName=='Telephone')].Value", HomePhone },
        { "ContactItems[?(@.Type.SystemName=='WorkPhone')].Value", WorkPhone },
    };

    // descriptor -> property path mapping
    protected override System.Collections.Generic.Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new()
    {
        // mapping for creating new records
        { AddressBookFieldDescriptor.Building, "Address.BuildingName" },
        { StreetNumber, "Address.Number" },
        { AddressBookFieldDescriptor.Street, "Address.Street" },
        { AddressBookFieldDescriptor.City, "Address.Town" },
        { AddressBookFieldDescriptor.County, "Address.County" },
        { AddressBookFieldDescriptor.PostalCode, "Address.Postcode" },
        { AddressBookFieldDescriptor.ContactName, "{FirstName} {LastName}" },
        { AddressBookFieldDescriptor.Email, "Emails[0].Value" },
        { Group, "Group" },
        { MobilePhone, "Telephones[?(@.Type.SystemName=='Mobile')].Value" },
        { HomePhone, "Telephones[?(@.Type.SystemName=='Telephone')].Value" },
        { WorkPhone, "Telephones[?(@.Type.SystemName=='WorkPhone')].Value" },
    };

    // To create new person ContactName is required
    protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
    {
        AddressBookFieldDescriptor.ContactName
    };

    /// <summary>
    /// Passes SingularName to the base for both name arguments.
    /// </summary>
    public PersonRecordType(ICrmAddin addin)
        : base(addin, SingularName, SingularName)
    {
        // The cast throws InvalidCastException unless the addin is a ReziAddin.
        _api = ((ReziAddin) addin).Client;
    }

    public override Newtonsoft.Json.Linq.JObject GetJsonFromAddressBookRecord(AddressBookRecord abr)
    {
        // Splits on the last space: "Mary Ann Smith" gives first name "Mary Ann" and surname
        // "Smith". For "Smith" the index is -1, so the first name is "" and Substring(0) keeps the
        // whole name as the surname. ContactName must be non-null; it is the only required
        // descriptor.
        var lastSpaceIdx = abr.ContactName.LastIndexOf(' ');
        string firstName = lastSpaceIdx != -1 ? abr.ContactName.Substring(0, lastSpaceIdx) : "";
        string surname = abr.ContactName.Substring(lastSpaceIdx + 1);
        // Gender is always sent as "NotSpecified". Address is always created, and because the
        // Types classes ignore nulls, an address with no values serializes as an empty object.
        var person = new Types.Person
        {
            Gender = new Types.SystemEnum
            {
                SystemName = "NotSpecified"
            },
            FirstName = firstName,
            LastName = surname,
            Note = abr.Notes,
            Address = new Types.Address
            {
                BuildingName = abr.Building,
                Number = abr.GetValue<string>(StreetNumber),
                Street = abr.Street,
                Town = abr.City,
                County = abr.County,
                Postcode = abr.PostalCode
            }
        };

        // Contact items are added in a fixed order: email, mobile, work phone, home telephone. Any
        // null or empty value is skipped.
        var contactItems = new System.Collections.Generic.List<Types.ContactItem>();
        if (!string.IsNullOrEmpty(abr.Email))
        {
            contactItems.Add(new Types.ContactItem
            {
                Type = new Types.SystemEnum { SystemName = "Email" },
                Value = abr.Email
            });
        }

        var phoneNumberValue = abr.GetValue<string>(MobilePhone);
        if (!string.IsNullOrEmpty(phoneNumberValue))
        {
            contactItems.Add(new Types.ContactItem
            {
                Type = new Types.SystemEnum { SystemName = "Mobile" },
                Value = phoneNumberValue
            });
        }

        phoneNumberValue = abr.GetValue<string>(WorkPhone);
        if (!string.IsNullOrEmpty(phoneNumberValue))
        {
            contactItems.Add(new Types.ContactItem
            {
                Type = new Types.SystemEnum { SystemName = "WorkPhone" },
                Value = phoneNumberValue
            });
        }

        phoneNumberValue = abr.GetValue<string>(HomePhone);
        if (!string.IsNullOrEmpty(phoneNumberValue))
        {
            contactItems.Add(new Types.ContactItem
            {
                Type = new Types.SystemEnum { SystemName = "Telephone" },
                Value = phoneNumberValue
            });
        }

        // Leaves ContactItems null when there are none, so the property is left out of the JSON
        // instead of being sent as an empty array.
        if (contactItems.Count > 0)
        {
            person.ContactItems = contactItems.ToArray();
        }

        return Newtonsoft.Json.Linq.JObject.FromObject(person);
    }

    public override async System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<AddressBookRecord>> SearchAsync(IXRIRIX.Common.Core.SearchParameters searchParameters)
    {
        // An id overrides every other search parameter.
        if (!string.IsNullOrEmpty(searchParameters.Id))
        {
            var idRecord = await GetByIdAsync(searchParameters.Id).ConfigureAwait(false);
            return (idRecord == null ? System.Linq.Enumerable.Empty<AddressBookRecord>() : new[] { idRecord });
        }

        // The search term falls back in this order: phone search digits, email, names, places,
        // others. If all of them are blank, the term is null.
        var results = new System.Collections.Generic.List<AddressBookRecord>();

        // pick first non-empty
        var term = new[] {
            searchParameters.TelephoneNumber?.SearchDigits,
            searchParameters.EmailAddress,
            string.Join(" ", searchParameters.Names.SelectNonEmptyAndTrim()),
            string.Join(" ", searchParameters.Places.SelectNonEmptyAndTrim()),
            string.Join(" ", searchParameters.Others.SelectNonEmptyAndTrim()),
        }.FirstOrDefault(t => !string.IsNullOrWhiteSpace(t));

        int page = 1;
        // Offset and Count are added together and nothing is skipped here. For example, Offset 10
        // and Count 5 asks for pages of 15 and collects up to 15 matches. A total of 0 skips the
        // loop and returns an empty list.
        int pageSize = (searchParameters.Offset + searchParameters.Count);
        // One page can push results past pageSize, because a whole page is added before the count
        // is checked again.
        while (results.Count < pageSize)
        {
            // Post-increment, so the first request is for page 1.
            var searchResults = await _api.GlobalSearchPeopleAsync(term, pageSize, page++).ConfigureAwait(false);
            foreach (Newtonsoft.Json.Linq.JObject jsonResult in (Newtonsoft.Json.Linq.JArray)searchResults["Collection"])
            {
                var abr = GetAddressBookRecordFromJson(jsonResult);
                // search algorithm can return records that don't match given raw details, filter them out
                if (abr.MatchesSearchParameters(searchParameters, AddressBookRecordExtensions.NameMatchFlags.None))
                {
                    results.Add(abr);
                }
            }

            // A page shorter than pageSize is treated as the last one. With pageSize 15 and
            // CurrentCount 7 the loop stops. When pages come back full but the local filter
            // rejects their records, the next page is fetched.
            if (pageSize > (int)searchResults["CurrentCount"])
            {
                break;
            }
        }

        return results;
    }

    /// <summary>
    /// Converts the fetched JSON through the inherited GetAddressBookRecordFromJson and its
    /// PropertyToDescriptorMap shape.
    /// </summary>
    private async System.Threading.Tasks.Task<AddressBookRecord> GetByIdAsync(string id)
    {
        var result = await _api.GetPersonAsync(id).ConfigureAwait(false);
        return GetAddressBookRecordFromJson(result);
    }

    /// <summary>
    /// Builds a record from JSON in the cache shape. Each field is resolved on its own, so a path
    /// that throws is logged and that field is set to null, while the rest of the record is still
    /// filled in.
    /// </summary>
    internal AddressBookRecord GetAddressBookRecordFromJsonCache(Newtonsoft.Json.Linq.JObject person)
    {
        var id = GetAbrIdFromJson(person);
        var record = new System.Collections.Generic.List<AddressBookField>(
            PropertyToDescriptorMapCache.Keys.Select(
                path =>
                {
                    var fieldDescriptor = PropertyToDescriptorMapCache[path];
                    try
                    {
                        var jsonValue = GetFieldValue(fieldDescriptor, path, person);
                        return GetAddressBookField(fieldDescriptor, jsonValue);
                    }
                    catch (Exception ex)
                    {
                        IXRIRIX.Common.Logging.Logger.Error($"Failed to get field {fieldDescriptor.Name}: {path} from: {person}. Exception: {ex}");
                        return GetAddressBookField(fieldDescriptor, null);
                    }
                }));
        return new AddressBookRecord(this, id, record.ToArray());
    }

    /// <summary>
    /// Template example: for "{FirstName} {LastName}" with FirstName "Jo" and no LastName, the
    /// result is "Jo ", which GetAddressBookField trims to "Jo". With both names missing, " "
    /// becomes null.
    /// </summary>
    public override object GetFieldValue(AddressBookFieldDescriptor descriptor, string property, Newtonsoft.Json.Linq.JObject json)
    {
        // template field
        if (property.StartsWith("{"))
        {
            // Regex to replace {foo} with value of json[foo]
            return System.Text.RegularExpressions.Regex.Replace(property, @"({)(.*?)(})",
                m => (string)json.SelectTokens(m.Groups[2].Value).FirstOrDefault() ?? "");
        }

        // Filter paths can match several tokens; only the first is used, so of two mobile numbers
        // only the first one is kept. Casting a non-scalar token to string throws.
        return (string)json.SelectTokens(property).FirstOrDefault() ?? "";
    }

    /// <summary>
    /// Strings are trimmed and an empty result is stored as null. Values of any other type go to
    /// the base implementation.
    /// </summary>
    protected override AddressBookField GetAddressBookField(AddressBookFieldDescriptor descriptor, object value)
    {
        if (value is string valueString)
        {
            return new AddressBookField(descriptor, valueString.SafeTrim().NullIfEmpty());
        }

        return base.GetAddressBookField(descriptor, value);
    }
}
