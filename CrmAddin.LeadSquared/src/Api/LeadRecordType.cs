/*
 * Maps LeadSquared leads to and from address book records, and searches and validates them. Two
 * mirrored dictionaries pair lead schema names with address book field descriptors:
 * PropertyToDescriptorMap feeds FieldNames and the constructor's duplicate check, while
 * DescriptorToPropertyMap drives GetJsonAryFromAddressBookRecord when a record is written back.
 * The constructor extends both maps with the account's own phone and email fields. SearchAsync
 * either fetches one lead by its composite Id or fans out concurrent client searches, and
 * GetResults filters, deduplicates and gathers their leads into one shared collection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.LeadSquared.Api
{
    /// <summary>
    /// Both field maps are instance auto-properties, so each instance holds its own copies and
    /// AddField changes only this instance.
    /// </summary>
    class LeadRecordType: CrmRecordType
    {
        // Leads, with the lead's related lists, and the account's own Phone and Email lead fields (schema name -> display name).
        internal LeadRecordType(LeadSquaredAddin addin, Dictionary<string, string> customPhoneFields, Dictionary<string, string> customEmailFields)
            : base(addin, SingularName, SingularName, true, false, new RelatedDataRecordType[]
            {
                new LeadSquaredRelatedActivitiesRecordType(addin), new LeadSquaredRelatedSalesActivitiesRecordType(addin), new LeadSquaredRelatedOpportunitiesRecordType(addin),
                new LeadSquaredRelatedTasksRecordType(addin), new LeadSquaredRelatedNotesRecordType(addin), new LeadSquaredRelatedListsRecordType(addin)
            })
        {
            // Empty, so no dynamic descriptors are defined for leads; this and RequiredDescriptors
            // are get-only auto-properties and can only be set here.
            DynamicDescriptorDefinitions = new List<DynamicDescriptorDefinition>();
            // No descriptor is listed as required; the Phone-or-Email rule is enforced in
            // EnsureRequiredFieldsAreSet instead.
            RequiredDescriptors = new AddressBookFieldDescriptor[0];
            // Custom fields whose schema name is already mapped, such as Phone or mx_Custom_4, are
            // skipped so the built-in mapping wins; each new one becomes a Phone descriptor
            // carrying the field's display name, e.g. mx_Custom_20 with display name Home phone.
            foreach (var f in customPhoneFields.Where(f => !PropertyToDescriptorMap.ContainsKey(f.Key)))
                AddField(f.Key, AddressBookFieldDescriptor.Phone.CloneWithNewName(f.Value));
            // The filter is evaluated after the phone loop has run, so a schema name present in
            // both dictionaries is added as a phone field and then skipped here.
            foreach (var f in customEmailFields.Where(f => !PropertyToDescriptorMap.ContainsKey(f.Key)))
                AddField(f.Key, AddressBookFieldDescriptor.Email.CloneWithNewName(f.Value));
        }

        /// <summary>
        /// Writes both directions so the maps stay mirrored; indexer assignment overwrites an
        /// existing key instead of throwing.
        /// </summary>
        private void AddField(string property, AddressBookFieldDescriptor descriptor)
        {
            PropertyToDescriptorMap[property] = descriptor;
            DescriptorToPropertyMap[descriptor] = property;
        }

        // the actual name of the ID property on a contact from the LeadSquared API
        protected override string IdProperty => "ProspectID";

        /// <summary>
        /// Ids take the form of base.Id, a slash and the ProspectID; SearchAsync relies on this by
        /// reading the segment after the first slash.
        /// </summary>
        protected override string IdFormat => base.Id + "/{0}";

        // definitions
        internal static string SingularName => "Lead";
        internal static string PluralName => SingularName + "s";

        /// <summary>
        /// Descriptors made from the standard Street and Phone descriptors by CloneWithNewName,
        /// each mapped below to an mx_Custom_ schema field.
        /// </summary>
        internal static AddressBookFieldDescriptor Street2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Street 2");
        internal static AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");

        /// <summary>
        /// The Account descriptors below map to the mx_Custom_7 through mx_Custom_13 fields.
        /// </summary>
        internal static AddressBookFieldDescriptor AccountPhone = AddressBookFieldDescriptor.Phone.CloneWithNewName("Account phone");
        internal static AddressBookFieldDescriptor AccountStreet = AddressBookFieldDescriptor.Street.CloneWithNewName("Account street");
        internal static AddressBookFieldDescriptor AccountStreet2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Account street 2");
        internal static AddressBookFieldDescriptor AccountCity = AddressBookFieldDescriptor.City.CloneWithNewName("Account city");
        internal static AddressBookFieldDescriptor AccountState = AddressBookFieldDescriptor.State.CloneWithNewName("Account state");
        internal static AddressBookFieldDescriptor AccountCountry = AddressBookFieldDescriptor.Country.CloneWithNewName("Account country");
        internal static AddressBookFieldDescriptor AccountPostalCode = AddressBookFieldDescriptor.PostalCode.CloneWithNewName("Account postal code");

        /// <summary>
        /// Schema names of every mapped field, custom ones included; the cursor passes these to
        /// GetLeads to choose the columns fetched.
        /// </summary>
        public string[] FieldNames => PropertyToDescriptorMap.Keys.ToArray();

        /// <summary>
        /// Keys are lead schema names, and every entry has its reverse in DescriptorToPropertyMap;
        /// keep both in step when adding a field, since FieldNames and the constructor read this
        /// map and GetJsonAryFromAddressBookRecord reads the other.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            { "FirstName", AddressBookFieldDescriptor.FirstName },
            { "LastName", AddressBookFieldDescriptor.LastName },
            { "Address", AddressBookFieldDescriptor.Street },
            { "mx_Custom_3", Street2 },
            { "City", AddressBookFieldDescriptor.City },
            { "State", AddressBookFieldDescriptor.State },
            { "Country", AddressBookFieldDescriptor.Country },
            { "PostalCode", AddressBookFieldDescriptor.PostalCode },
            { "EmailAddress", AddressBookFieldDescriptor.Email },
            { "Phone", AddressBookFieldDescriptor.Phone },
            { "mx_Custom_4", Mobile },
            { "mx_Custom_1", AddressBookFieldDescriptor.CompanyName },
            { "mx_Custom_5", AddressBookFieldDescriptor.JobTitle  },
            { "mx_Custom_6", AddressBookFieldDescriptor.Title },
            { "mx_Custom_7", AccountPhone },
            { "mx_Custom_8", AccountStreet },
            { "mx_Custom_9", AccountStreet2 },
            { "mx_Custom_10", AccountCity },
            { "mx_Custom_11", AccountState },
            { "mx_Custom_12", AccountCountry },
            { "mx_Custom_13", AccountPostalCode },
            { "Notes", AddressBookFieldDescriptor.Notes }

        };

        /// <summary>
        /// A descriptor missing here is silently left out of the JSON written by
        /// GetJsonAryFromAddressBookRecord.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            { AddressBookFieldDescriptor.FirstName, "FirstName" },
            { AddressBookFieldDescriptor.LastName, "LastName" },
            { AddressBookFieldDescriptor.Street, "Address" },
            { Street2, "mx_Custom_3" },
            { AddressBookFieldDescriptor.City, "City" },
            { AddressBookFieldDescriptor.State, "State" },
            { AddressBookFieldDescriptor.Country, "Country" },
            { AddressBookFieldDescriptor.PostalCode, "PostalCode" },
            { AddressBookFieldDescriptor.Email, "EmailAddress" },
            { AddressBookFieldDescriptor.Phone, "Phone" },
            { Mobile, "mx_Custom_4" },
            { AddressBookFieldDescriptor.CompanyName, "mx_Custom_1" },
            { AddressBookFieldDescriptor.JobTitle, "mx_Custom_5" },
            { AddressBookFieldDescriptor.Title, "mx_Custom_6" },
            { AccountPhone, "mx_Custom_7" },
            { AccountStreet, "mx_Custom_8" },
            { AccountStreet2, "mx_Custom_9" },
            { AccountCity, "mx_Custom_10" },
            { AccountState, "mx_Custom_11" },
            { AccountCountry, "mx_Custom_12" },
            { AccountPostalCode, "mx_Custom_13" },
            { AddressBookFieldDescriptor.Notes, "Notes" }
        };

        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; }

        /// <summary>
        /// Builds the lead attribute array, one object per field, e.g. FirstName Ann gives an
        /// object with Attribute FirstName and Value Ann.
        /// </summary>
        public JArray GetJsonAryFromAddressBookRecord(AddressBookRecord abr)
        {
            var properties = new JArray();
            // The Id entry is added unless its value is a JSON null.
            var idProperty = GetJsonIdFromAbrId(abr);
            if (idProperty?.Value?.Type != JTokenType.Null)
            {
                // OK to leave Id property out on Add
                properties.Add(idProperty);
            }

            // NB ideally we'd have a robust way of nulling optional values particularly if we ever want to unset them
            foreach (AddressBookField field in abr.Fields)
            {
                // Null values and empty strings are skipped, so a field cannot be cleared this
                // way; non-string values such as 0 or false are still sent.
                if (field.Value != null && (!(field.Value is string strVal) || !string.IsNullOrEmpty(strVal)))
                {
                    // Descriptors with no schema name mapping are dropped without error.
                    if (DescriptorToPropertyMap.TryGetValue(field.Descriptor, out var propName))
                    {   
                        var property = new JObject
                        {
                            new JProperty("Attribute", propName),
                            new JProperty("Value", field.Value)
                        };
                        properties.Add(property);
                       
                    }
                }
            }

            return properties;
        }
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; }

        /// <summary>
        /// Only one criterion is used, by precedence: Id, then telephone number, then email, then
        /// names, then places; e.g. with both a phone number and an email, only the phone search
        /// runs.
        /// </summary>
        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            try
            {
                var addin = Addin as LeadSquaredAddin;
                if (!string.IsNullOrEmpty(searchParameters.Id))
                {
                    
                    // Takes the segment after the first slash, so an Id like Lead/abc looks up
                    // abc; only the first element of the response is used.
                    JArray response = await addin.Client .GetLeadAsync(searchParameters.Id.Split('/')[1]).ConfigureAwait(false);
                    var abr = GetAddressBookRecordFromJson((JObject) response[0]);
                    return  new[] {abr};
                }

                // Used as a thread-safe collection because several GetResults calls add to it at
                // the same time.
                var results = new BlockingCollection<AddressBookRecord>();
                var tasks = new List<Task>();

                if (searchParameters.TelephoneNumber is object)
                {
                    // Each client call starts when its argument is evaluated, so all searches run
                    // concurrently and Task.WhenAll waits for them all.
                    tasks.Add(GetResults(searchParameters, results, addin.Client.LeadByPhoneNumber(searchParameters.TelephoneNumber.SearchDigits)));
                }
                else if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
                {
                    tasks.Add(GetResults(searchParameters, results, addin.Client.LeadByEmail(searchParameters.EmailAddress)));
                }
                else if (searchParameters.Names?.Length > 0)
                {
                    // One quick search per non-empty name; a lead found by two names is kept once
                    // by the Id check in GetResults.
                    foreach (var name in searchParameters.Names.WhereIsNotNullOrEmpty())
                    {
                        tasks.Add(GetResults(searchParameters, results, addin.Client.LeadsQuickSearch(name)));
                    }
                }
                else if (searchParameters.Places?.Length > 0)
                {
                    foreach (var place in searchParameters.Places.WhereIsNotNullOrEmpty())
                    {
                        tasks.Add(GetResults(searchParameters, results, addin.Client.LeadsQuickSearch(place)));
                    }
                }

                // With no usable criterion the task list is empty and an empty array is returned.
                await Task.WhenAll(tasks).ConfigureAwait(false);
                return results.ToArray();
            }
            catch (Exception ex)
            {
                // Any failure, including one from a single search task, is logged and turns into
                // an empty result rather than an exception.
                Logger.Exception(ex);
                return Enumerable.Empty<AddressBookRecord>();
            }
        }

        /// <summary>
        /// Awaits one search, converts each lead, and keeps it only if it matches the search
        /// parameters and its Id is not already in results.
        /// </summary>
        internal async Task GetResults(SearchParameters searchParameters, BlockingCollection<AddressBookRecord> results, Task<JArray> searchMethod)
        {
            var leads = await searchMethod.ConfigureAwait(false);
            foreach (var lead in leads.Cast<JObject>())
            {
                var abr = GetAddressBookRecordFromJson(lead);
                var match = abr.MatchesSearchParameters(searchParameters);
                if (match && results.FirstOrDefault(x => x.Id == abr.Id) == null)
                {
                    results.Add(abr);
                }
            }
        }

        /// <summary>
        /// Runs the base checks first, then requires Phone or Email to hold non-whitespace text;
        /// e.g. a Phone of a single space with no email throws an ArgumentException naming both
        /// fields.
        /// </summary>
        public override void EnsureRequiredFieldsAreSet(AddressBookRecord abr)
        {
            base.EnsureRequiredFieldsAreSet(abr);

            if (string.IsNullOrWhiteSpace(abr.GetValue<string>(AddressBookFieldDescriptor.Phone)) &&
                string.IsNullOrWhiteSpace(abr.Email))
            {
                throw new ArgumentException($"Either {AddressBookFieldDescriptor.Phone.Name} or {AddressBookFieldDescriptor.Email.Name} requires a value.");
            }
        }
    }
}
