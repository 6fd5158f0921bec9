using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.Common;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Networking;

namespace CrmAddin.MethodCrm.Api
{
    /// <summary>
    /// Maps contacts of the CRM's Contacts resource to address book records. The two maps translate
    /// between JSON property names and field descriptors. SearchAsync turns search parameters into
    /// a filter expression and sends it through the add-in's client. GetFieldValue adds base64
    /// decoding for the picture field.
    /// </summary>
    internal class ContactRecordType : CrmRecordType
    {
        public override bool SupportsShowRecord { get; } = false;

        public override bool SupportsCreatePhoneActivity { get; } = true;

        public override bool SupportsCreatePhoneActivityAndShow { get; } = false;

        /// <summary>
        /// Mobile, AltPhone, DirectDial and Pager are each cloned from the Phone descriptor under
        /// their own name, so each can be a separate key in both maps below.
        /// </summary>
        public static AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");

        public static AddressBookFieldDescriptor AltPhone = AddressBookFieldDescriptor.Phone.CloneWithNewName("AltPhone");

        public static AddressBookFieldDescriptor DirectDial = AddressBookFieldDescriptor.Phone.CloneWithNewName("DirectDial");

        public static AddressBookFieldDescriptor Pager = AddressBookFieldDescriptor.Phone.CloneWithNewName("Pager");

        /// <summary>
        /// Street2 to Street4 likewise start from Street and give the second to fourth address
        /// lines their own keys.
        /// </summary>
        public static AddressBookFieldDescriptor Street2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Street2");
        
        public static AddressBookFieldDescriptor Street3 = AddressBookFieldDescriptor.Street.CloneWithNewName("Street3");

        public static AddressBookFieldDescriptor Street4 = AddressBookFieldDescriptor.Street.CloneWithNewName("Street4");

        internal static string SingularName { get; } = "Contact";

        /// <summary>
        /// Evaluates to "Contacts", because static initializers run in text order and SingularName
        /// is set first.
        /// </summary>
        internal static string PluralName { get; } = SingularName + "s";

        public string ApiResource { get; } = "Contacts";

        protected override string IdProperty { get; } = "RecordID";


        /// <summary>
        /// Several JSON properties map to one descriptor: the BillAddress and ShipAddress
        /// properties share Street, Street2 to Street4, City, Country, PostalCode and State.
        /// ProfileImage maps to Picture, which has no entry in the reverse map.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor>()
            {
                {"CompanyName", AddressBookFieldDescriptor.CompanyName},
                {"Title", AddressBookFieldDescriptor.Title},
                {"FirstName", AddressBookFieldDescriptor.FirstName},
                {"LastName", AddressBookFieldDescriptor.LastName},
                {"Phone", AddressBookFieldDescriptor.Phone},
                {"Mobile",Mobile },
                {"AltPhone",AltPhone },
                {"DirectDial",DirectDial},
                {"Pager",Pager},
                {"BillAddressAddr1", AddressBookFieldDescriptor.Street},
                {"BillAddressAddr2", Street2},
                {"BillAddressAddr3", Street3},
                {"BillAddressAddr4", Street4},
                {"BillAddressCity", AddressBookFieldDescriptor.City},
                {"BillAddressCountry", AddressBookFieldDescriptor.Country},
                {"BillAddressPostalCode", AddressBookFieldDescriptor.PostalCode},
                {"BillAddressState", AddressBookFieldDescriptor.State},
                {"ShipAddressAddr1", AddressBookFieldDescriptor.Street},
                {"ShipAddressAddr2", Street2},
                {"ShipAddressAddr3", Street3},
                {"ShipAddressAddr4", Street4},
                {"ShipAddressCity", AddressBookFieldDescriptor.City},
                {"ShipAddressCountry", AddressBookFieldDescriptor.Country},
                {"ShipAddressPostalCode", AddressBookFieldDescriptor.PostalCode},
                {"ShipAddressState", AddressBookFieldDescriptor.State},
                {"Note", AddressBookFieldDescriptor.Notes},
                {"Email", AddressBookFieldDescriptor.Email},
                {"Website", AddressBookFieldDescriptor.Website},
                {"ProfileImage", AddressBookFieldDescriptor.Picture},
            };

        /// <summary>
        /// Index initializers assign in order, so a repeated key keeps its last value. Each address
        /// descriptor ends up pointing at its ShipAddress property, and the BillAddress assignments
        /// above are overwritten.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string>()
            {
                [AddressBookFieldDescriptor.CompanyName] = "CompanyName",
                [AddressBookFieldDescriptor.Title] = "Title",
                [AddressBookFieldDescriptor.FirstName] = "FirstName",
                [AddressBookFieldDescriptor.LastName] = "LastName",
                [AddressBookFieldDescriptor.Phone] = "Phone",
                [Mobile] = "Mobile",
                [AltPhone] = "AltPhone",
                [DirectDial] = "DirectDial",
                [Pager] = "Pager",
                [AddressBookFieldDescriptor.Street] = "BillAddressAddr1",
                [Street2] = "BillAddressAddr2",
                [Street3] = "BillAddressAddr3",
                [Street4] = "BillAddressAddr4",
                [AddressBookFieldDescriptor.City] = "BillAddressCity",
                [AddressBookFieldDescriptor.Country] = "BillAddressCountry",
                [AddressBookFieldDescriptor.PostalCode] = "BillAddressPostalCode",
                [AddressBookFieldDescriptor.State] = "BillAddressState",
                [AddressBookFieldDescriptor.Street] = "ShipAddressAddr1",
                [Street2] = "ShipAddressAddr2",
                [Street3] = "ShipAddressAddr3",
                [Street4] = "ShipAddressAddr4",
                [AddressBookFieldDescriptor.City] = "ShipAddressCity",
                [AddressBookFieldDescriptor.Country] = "ShipAddressCountry",
                [AddressBookFieldDescriptor.PostalCode] = "ShipAddressPostalCode",
                [AddressBookFieldDescriptor.State] = "ShipAddressState",
                [AddressBookFieldDescriptor.Notes] = "Note",
                [AddressBookFieldDescriptor.Email] = "Email",
                [AddressBookFieldDescriptor.Website] = "Website",
            };

        /// <summary>
        /// Contacts define no dynamic descriptors, so this list stays empty.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>();

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[]
        {
            AddressBookFieldDescriptor.FirstName,
            AddressBookFieldDescriptor.LastName
        };

        public ContactRecordType(ICrmAddin addin) : base(addin, "Contact", "Contact", true, false, null, false)
        {

        }

        /// <summary>
        /// Doubles each single quote so a value can sit inside the quoted literals of the filter;
        /// for example, O'Brien becomes O''Brien. A null value passes through as null.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            return value?.Replace("'", "''");
        }

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            // The add-in must be a MethodCrmAddin; with any other type the as-cast yields null and
            // the Client access below throws.
            var addin = Addin as MethodCrmAddin;

            var result = new List<AddressBookRecord>();

            // A non-empty Id takes precedence: the other parameters are ignored and the single
            // contact is fetched by its path.
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                var json = await addin.Client
                                  .SearchAsync($"Contacts/{searchParameters.Id}")
                                  .ConfigureAwait(false);
                return new[] { GetAddressBookRecordFromJson(json) };
            }
            else
            {
                // Each criterion below appends a parenthesised group ending in " and ", and the
                // last " and " is trimmed before sending. So the groups are ANDed together while
                // the conditions inside each group are ORed.
                var filter = "";

                if (!string.IsNullOrWhiteSpace(searchParameters.TelephoneNumber?.SearchDigits))
                {
                    // Builds one contains() per property whose descriptor has FieldType Phone,
                    // each ending in " or ". For digits 555 this yields "contains(Phone, '555') or
                    // contains(Mobile, '555') or " and so on, with the join adding an extra space
                    // between items.
                    var conditions = string.Join(" ", PropertyToDescriptorMap.Where(kvp => kvp.Value.FieldType == FieldType.Phone)
                                                                                 .Select(kvp => $"contains({kvp.Key}, '{EscapeFilterValue(searchParameters.TelephoneNumber.SearchDigits)}') or "));
                    // Removes the 4-character trailing " or " left by the last item. If no
                    // property matched, conditions stays empty and the group becomes "(  ) and ".
                    if (conditions.EndsWith(" or "))
                    {
                        conditions = conditions.Substring(0, conditions.Length - 4);
                    }

                    filter += $"( {conditions} ) and ";

                }
                if (!string.IsNullOrWhiteSpace(searchParameters.EmailAddress))
                {
                    // Email is matched exactly with eq rather than with contains.
                    filter += $" Email eq '{EscapeFilterValue(searchParameters.EmailAddress)}' and ";
                }

                if (searchParameters.Names.SelectNonEmptyAndTrim().Any())
                {
                    var conditions = "";

                    // The check uses the raw Names length, before empty entries are dropped. With
                    // the two names "Ann" and "Lee", it matches FirstName containing Ann and
                    // LastName containing Lee, or CompanyName containing "Ann Lee".
                    if (searchParameters.Names?.Length == 2)
                    {
                        conditions += $"(contains(FirstName, '{EscapeFilterValue(searchParameters.Names[0])}') and contains(LastName, '{EscapeFilterValue(searchParameters.Names[1])}')) or ";
                        conditions += $"contains(CompanyName, '{EscapeFilterValue(string.Join(" ", searchParameters.Names))}') or ";
                    }
                    else
                    {
                        // Otherwise every non-empty trimmed name is tried against first name, last
                        // name and company name. A single name such as "Lee" therefore yields
                        // three ORed contains() conditions.
                        foreach (var name in searchParameters.Names.SelectNonEmptyAndTrim())
                        {
                            conditions += $"contains(FirstName, '{EscapeFilterValue(name)}') or  ";
                            conditions += $"contains(LastName, '{EscapeFilterValue(name)}') or ";
                            conditions += $"contains(CompanyName, '{EscapeFilterValue(name)}') or ";
                        }
                    }
                    if (conditions.EndsWith(" or "))
                    {
                        conditions = conditions.Substring(0, conditions.Length - 4);
                    }

                    filter += $"( {conditions} ) and ";
                }

                if (searchParameters.Places.SelectNonEmptyAndTrim().Any())
                {
                    var conditions = "";
                    // For each place, this adds one contains() per property whose descriptor's
                    // WellKnownName is in Helpers.AddressFwkns. Each place's chunk ends in " or ",
                    // so the chunks concatenate into a single OR list across all places.
                    foreach (var place in searchParameters.Places.SelectNonEmptyAndTrim())
                    {
                        conditions += string.Join(" ", PropertyToDescriptorMap.Where(kvp => Helpers.AddressFwkns.Contains(kvp.Value.WellKnownName))
                                                                  .Select(kvp => $"contains({kvp.Key}, '{EscapeFilterValue(place)}') or "));
                    }
                    if (conditions.EndsWith(" or "))
                    {
                        conditions = conditions.Substring(0, conditions.Length - 4);
                    }
                    filter += $"( {conditions} ) and ";
                }

                // Drops the 5-character trailing " and ". With no criteria at all, the filter
                // stays an empty string.
                if (filter.EndsWith(" and "))
                {
                    filter = filter.Substring(0, filter.Length - 5);
                }
                // The whole filter is URL-encoded so that spaces, quotes and parentheses survive
                // in the query string.
                var json = await addin.Client
                                  .SearchAsync($"Contacts?filter={System.Web.HttpUtility.UrlEncode(filter)}")
                                  .ConfigureAwait(false);
                // A response without a value property is treated as no matches. Each element of
                // value must be a JSON object, or Cast throws InvalidCastException.
                var records = (JArray)json["value"] ?? new JArray();
                foreach (var contact in records.Cast<JObject>())
                {
                    var r = GetAddressBookRecordFromJson(contact);
                    result.Add(r);
                }
                return result;
            }
        }

        public override object GetFieldValue(AddressBookFieldDescriptor descriptor, string property, JObject json)
        {
            // Picture arrives as a base64 string and is decoded into a RawImage; a null, empty or
            // zero-byte value gives null. Invalid base64 makes FromBase64String throw
            // FormatException. Every other descriptor uses the base class handling.
            if (descriptor == AddressBookFieldDescriptor.Picture)
            {
                var image = (string)json.SelectToken(property);
                if (image is { Length: > 0 })
                {
                    var bytes = System.Convert.FromBase64String(image);
                    return bytes.Length == 0 
                               ? null 
                               : new RawImage(bytes);
                }

                return null;
            }
            return base.GetFieldValue(descriptor, property, json);
        }
    }

    /// <summary>
    /// A thin JSON client for the CRM's endpoints, built on BaseJsonApiClient over the given
    /// HttpClient.
    /// </summary>
    internal class MethodCrmClient : BaseJsonApiClient
    {
        public MethodCrmClient(System.Net.Http.HttpClient httpClient) : base(httpClient)
        {
        }

        /// <summary>
        /// pageNumber is 1-based, and 0 turns paging off: page 3 with size 50 gives skip=100 and
        /// top=50. A default DateTime omits the date filter. The query renders as URL-encoded
        /// key=value pairs joined by &amp;, and if neither option is set the path ends with a bare
        /// "?".
        /// </summary>
        internal async Task<JObject> GetAsync(string tableName, int pageNumber, int pageSize, DateTime modifiedSince)
        {
            var query = System.Web.HttpUtility.ParseQueryString("");
            if (pageNumber != 0)
            {
                query["skip"] = ((pageNumber - 1) * pageSize).ToString(System.Globalization.CultureInfo.InvariantCulture);
                query["top"] = pageSize.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            if (modifiedSince != default(DateTime))
            {
                // Only records whose LastModifiedDate is on or after the given time are returned.
                // The time is written without a zone suffix.
                query["filter"] = string.Format(System.Globalization.CultureInfo.InvariantCulture, "LastModifiedDate ge '{0:yyyy-MM-ddTHH:mm:ss}'", modifiedSince);
            }
            return await GetAsync<JObject>($"{tableName}?{query}")
                       .ConfigureAwait(false);
        }
        /// <summary>
        /// Passes the path, which may already carry a query string, straight to GetAsync; a null
        /// path becomes an empty one.
        /// </summary>
        internal async Task<JObject> SearchAsync(string path)
        {
            return await GetAsync<JObject>(path ?? "")
                       .ConfigureAwait(false);
        }

        /// <summary>
        /// Posts data to the entity path through the base client's PostAsync and returns its result
        /// as a string.
        /// </summary>
        internal async Task<string> CreateEntity(string entity, JObject data)
        {
            return await PostAsync<string>(entity, data)
                       .ConfigureAwait(false);
        }
    }
}
