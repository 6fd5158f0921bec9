/*
 * Converts contacts between the remote API's JSON and address-book records, and runs contact
 * searches against that API. Two dictionaries translate field names: one for reading JSON
 * properties into descriptors and one for turning descriptors back into property names. Contact
 * ids are composite strings "locationId/contactId", built by GetAbrIdFromJson and split again by
 * SearchAsync. A search takes one of two paths: a direct GET when an id is given, otherwise one
 * request to contacts/search whose body is built from filter groups for phone, email, names,
 * places and other terms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.HighLevel.Api
{
    internal class ContactRecordType : CrmRecordType
    {
        #region Getting, Processing and Updating at the Record Level.

        internal static string SingularName => "Contact";
        internal static string PluralName => SingularName + "s";

        /// <summary>
        /// Composite id pattern: location id first, contact id second, so location "L1" and contact
        /// "C9" give "L1/C9".
        /// </summary>
        protected override string IdFormat => "{0}/{1}";

        /// <summary>
        /// Reads JSON property names into descriptors; names are read from the lowercase fields and
        /// the street from "address". Country is read here but has no entry in the
        /// descriptor-to-property map below.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
        {
            {"firstNameLowerCase",    AddressBookFieldDescriptor.FirstName},
            {"lastNameLowerCase",     AddressBookFieldDescriptor.LastName},
            {"companyName",           AddressBookFieldDescriptor.CompanyName},
            {"phone",                 AddressBookFieldDescriptor.Phone},
            {"city",                  AddressBookFieldDescriptor.City},
            {"address",               AddressBookFieldDescriptor.Street},
            {"state",                 AddressBookFieldDescriptor.State},
            {"postalCode",            AddressBookFieldDescriptor.PostalCode},
            {"country",            AddressBookFieldDescriptor.Country},
            {"email",                 AddressBookFieldDescriptor.Email}
        };
        
        /// <summary>
        /// Reverse direction, descriptor to JSON property name; these names differ from the read
        /// map for first name, last name ("firstName", "lastName") and street ("address1").
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>()
        {
            {AddressBookFieldDescriptor.FirstName,          "firstName"},
            {AddressBookFieldDescriptor.LastName,           "lastName"},
            {AddressBookFieldDescriptor.CompanyName,        "companyName"},
            {AddressBookFieldDescriptor.Phone,              "phone"},
            {AddressBookFieldDescriptor.City,               "city"},
            {AddressBookFieldDescriptor.Street,             "address1"},
            {AddressBookFieldDescriptor.State,              "state"},
            {AddressBookFieldDescriptor.PostalCode,         "postalCode"},
            {AddressBookFieldDescriptor.Email,              "email"}
        };
        
        protected Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMapV1 { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            {"firstName",    AddressBookFieldDescriptor.FirstName},
            {"lastName",     AddressBookFieldDescriptor.LastName},
            {"contactName",  AddressBookFieldDescriptor.ContactName},
            {"companyName",  AddressBookFieldDescriptor.CompanyName},
            {"phone",        AddressBookFieldDescriptor.Phone},
            {"city",         AddressBookFieldDescriptor.City},
            {"address1",     AddressBookFieldDescriptor.Street},
            {"state",        AddressBookFieldDescriptor.State},
            {"postalCode",   AddressBookFieldDescriptor.PostalCode},
            {"email",        AddressBookFieldDescriptor.Email}
        };
        
        protected Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMapV1 { get; } = new Dictionary<AddressBookFieldDescriptor, string>()
        {
            {AddressBookFieldDescriptor.FirstName,          "firstName"},
            {AddressBookFieldDescriptor.LastName,           "lastName"},
            {AddressBookFieldDescriptor.CompanyName,        "companyName"},
            {AddressBookFieldDescriptor.Phone,              "phone"},
            {AddressBookFieldDescriptor.City,               "city"},
            {AddressBookFieldDescriptor.Street,             "address1"},
            {AddressBookFieldDescriptor.State,              "state"},
            {AddressBookFieldDescriptor.PostalCode,         "postalCode"},
            {AddressBookFieldDescriptor.Email,              "email"}
        };

        /// <summary>
        /// Contacts define no dynamic descriptors.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>();
        #endregion
        /// <summary>
        /// Registers the type under id and name "Contact", with related task, appointment and note
        /// record types hung off each contact.
        /// </summary>
        public ContactRecordType(HighLevelAddin addin) : base(addin, "Contact", "Contact", true, false, new RelatedDataRecordType[]
                                                                                                        {
                                                                                                            new HighLevelRelatedTaskRecordType(addin),
                                                                                                            new HighLevelRelatedAppointmentRecordType(addin),
                                                                                                            new HighLevelRelatedNotesRecordType(addin)
                                                                                                        })
        {
        }

        /// <summary>
        /// Builds the composite id from the base's IdProperty and "locationId". With no contact id
        /// it returns null; with no location id, string.Format renders the null as empty, so
        /// contact "C9" gives "/C9".
        /// </summary>
        public override string GetAbrIdFromJson(JObject json)
        {
            var pId = (string)json[IdProperty];
            var cId = (string)json["locationId"];

            if (pId == null)
            {
                return null;
            }

            return string.Format(IdFormat, cId, pId);
        }

        /// <summary>
        /// No descriptor is required at this level; the contact rules are enforced in
        /// EnsureRequiredFieldsAreSet.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors => new AddressBookFieldDescriptor[0];
        
        /// <summary>
        /// Needs a non-blank first and last name, then at least an email or one telephone number.
        /// For example, "Ann" "Lee" with no email and no numbers fails the second check and throws
        /// ArgumentException.
        /// </summary>
        public override void EnsureRequiredFieldsAreSet(AddressBookRecord abr)
        {
            if (string.IsNullOrWhiteSpace(abr.FirstName) || string.IsNullOrWhiteSpace(abr.LastName))
            {
                throw new ArgumentException("Both the first and last name fields require a value");
            }

            if (string.IsNullOrWhiteSpace(abr.Email) && abr.TelephoneNumbers.Count() == 0)
            {
                throw new ArgumentException("Either the phone or email fields requires a value.");
            }
        }

        /// <summary>
        /// With an id, fetches that single contact; otherwise sends one filtered search and maps
        /// each returned contact, giving an empty result when the response has no "contacts" array.
        /// </summary>
        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            try
            {
                var highLevelAddin = Addin as HighLevelAddin;

                var searchEndpoint = $"{HighLevelSettings.ApiV2BaseUrl}contacts/search";

                // If a specific Id was requested, look it up via the api
                
                if (!string.IsNullOrEmpty(searchParameters.Id))
                {
                    // Splits the composite id at the first '/': "L1/C9" gives "C9" for the request
                    // and "L1" as the prefix. An id without '/' makes the second Substring throw
                    // ArgumentOutOfRangeException.
                    var idv2 = searchParameters.Id.Substring(searchParameters.Id.IndexOf('/') + 1);
                    var recordType = searchParameters.Id.Substring(0,searchParameters.Id.IndexOf('/'));
                
                    searchEndpoint = $"{HighLevelSettings.ApiV2BaseUrl}contacts/{idv2}";
                    
                    // The single-contact response wraps the record under "contact", which is
                    // unwrapped on the next line.
                    var jsonResultv2 = await highLevelAddin.Client.Get(searchEndpoint).ConfigureAwait(false);
                    
                    var abrv2      = GetAddressBookRecordFromJson(jsonResultv2["contact"] as JObject);

                    return new[] {abrv2};
                }
                
                var results = new List<AddressBookRecord>();


                // Top-level filter list; each entry is either a single field filter or a group
                // that states its own AND/OR.
                var filters = new List<object>();
             
                // Phone matching uses the E.164 form with "contains", so the stored number only
                // has to include it.
                if (!string.IsNullOrWhiteSpace(searchParameters.TelephoneNumber?.E164))
                {
                    filters.Add(new {field = "phone",   @operator = "contains", value = searchParameters.TelephoneNumber?.E164});
                }

                if (!string.IsNullOrWhiteSpace(searchParameters.EmailAddress))
                {
                    filters.Add(new {field = "email", @operator = "eq", value = searchParameters.EmailAddress});
                }

                // Exactly two name words mean "first last": the OR group matches either the AND
                // pair (first contains word one, last contains word two) or a business or company
                // name containing either word. For ["Ann","Lee"] that is first~"ann" AND
                // last~"lee", or businessName/companyName containing "ann" or "lee". The AND pair
                // uses the raw words, while the loop trims them and skips empty ones.
                if (searchParameters.Names?.Length == 2)
                {
                    var nameFilters = new List<object>();
                            
                    nameFilters.Add(new {group = "AND", filters = new[]
                                                                  {
                                                                      new {field = "firstNameLowerCase",   @operator = "contains", value = searchParameters.Names[0].ToLower()},
                                                                      new {field = "lastNameLowerCase",    @operator = "contains", value = searchParameters.Names[1].ToLower()}
                                                                  }});
                            
                    foreach (var name in searchParameters.Names.SelectNonEmptyAndTrim())
                    {
                        nameFilters.Add(new {field = "businessName", @operator = "contains", value = name.ToLower()});
                        nameFilters.Add(new {field = "companyName", @operator = "contains", value = name.ToLower()});
                    }
                    
                    filters.Add(new {group = "OR", filters = nameFilters});
                }
                else
                {
                    // Any other name count puts every non-empty name against all four name fields
                    // in one OR group. The group is added even when no names survive, leaving it
                    // with an empty filter list.
                    var nameFilters = new List<object>();
            
                    // Strictly speaking, this would only be possible with 1 item in the array, but we'll keep it.
                    foreach (var name in searchParameters.Names.SelectNonEmptyAndTrim())
                    {
                        nameFilters.Add(new {field = "firstNameLowerCase", @operator = "contains", value = name.ToLower()});
                        nameFilters.Add(new {field = "lastNameLowerCase",  @operator = "contains", value = name.ToLower()});
                        nameFilters.Add(new {field = "businessName",       @operator = "contains", value = name.ToLower()});
                        nameFilters.Add(new {field = "companyName",        @operator = "contains", value = name.ToLower()});
                    }
                    
                    filters.Add(new {group = "OR", filters = nameFilters});
                }

                // Each place gets its own OR group across the five address fields; "Leeds" becomes
                // "leeds" checked with "contains" in address, city, state, country and postalCode.
                foreach (var place in searchParameters.Places.SelectNonEmptyAndTrim())
                {
                    var placeFilters = new List<object>();
           
                    placeFilters.Add(new {field = "address",    @operator = "contains", value = place.ToLower()});
                    placeFilters.Add(new {field = "city",       @operator = "contains", value = place.ToLower()});
                    placeFilters.Add(new {field = "state",      @operator = "contains", value = place.ToLower()});
                    placeFilters.Add(new {field = "country",    @operator = "contains", value = place.ToLower()});
                    placeFilters.Add(new {field = "postalCode", @operator = "contains", value = place.ToLower()});
                    
                    filters.Add(new {group = "OR", filters = placeFilters});
                }
                
                // Each other term is its own OR group: an exact website match or a tag containing
                // the term.
                foreach (var other in searchParameters.Others.SelectNonEmptyAndTrim())
                {
                    var otherFilters = new List<object>();
           
                    otherFilters.Add(new {field = "website",    @operator = "eq",       value = other.ToLower()});
                    otherFilters.Add(new {field = "tags",       @operator = "contains", value = other.ToLower()});
                    
                    filters.Add(new {group = "OR", filters = otherFilters});
                }

                // Only the first page of at most 20 contacts is requested; no further pages are
                // fetched.
                var queryBody = new
                                {
                                    locationId = highLevelAddin.Settings.LocationId,
                                    page       = 1,
                                    pageLimit  = 20,
                                    filters    = filters
                    };
                
                // A response without a "contacts" array is treated as an empty array.
                var jsonResults = await highLevelAddin.Client.Search(searchEndpoint, JObject.FromObject(queryBody)).ConfigureAwait(false);
                var jsonArray = jsonResults["contacts"] as JArray ?? new JArray();
                
                foreach (var obj in jsonArray.Cast<JObject>())
                {
                    var abr = GetAddressBookRecordFromJson(obj);
                    results.Add(abr);
                }
                
                return results.ToArray();
            }
            catch (HttpResponseException hre)
            {
                // A 403 gets an extra log hint about the key's access; every
                // HttpResponseException, 403 or not, is rethrown unchanged.
                if (hre.StatusCode == HttpStatusCode.Forbidden)
                {
                    Logger.Error($"Failed to get contacts, please check your api key has access to this resource");
                }

                throw;
            }

        }
    }
}
