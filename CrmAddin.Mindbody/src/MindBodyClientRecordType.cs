/*
 * Adapts Mindbody client JSON to the add-in's address book records for one record type, "Client".
 * A two-way table links JSON property paths to address book field descriptors. The constructor
 * checks the API's required client fields against that table and adds the recognised ones to the
 * required list. SearchAsync turns the search parameters into one server query, either by id or by
 * a single search string, then filters the returned clients locally. Per-field hooks turn photo
 * URLs into pending download tasks and handle company clients, whose name is held in LastName.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Mindbody
{
    internal class MindBodyClientRecordType : CrmRecordType
    {
        /// <summary>
        /// API client taken from the add-in in the constructor and used for searches and picture
        /// downloads.
        /// </summary>
        private readonly Api.MindBodyApiClient _client;

        /// <summary>
        /// Used as both the name and the id passed to the base constructor; PluralName gives
        /// "Clients".
        /// </summary>
        internal static string SingularName => "Client";
        internal static string PluralName => SingularName + "s";

        #region Base class overrides

        /// <summary>
        /// Builds a new array from the list on every access, so callers cannot change the stored
        /// list through it.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors => _requiredDescriptors.ToArray();

        #region Configurator

        /// <summary>
        /// Id property name, used only as fall back.
        /// </summary>
        protected override string IdProperty => "Id";

        /// <summary>
        /// Keys are JSON paths into a client object. The CompanyName key is a filter that picks
        /// RelatedClientId from the relationship named Employee, so this field first holds a client
        /// id and not a name.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor>
            {
                { "AddressLine1", AddressBookFieldDescriptor.Street },
                { "AddressLine2", Street_2 },
                { "City", AddressBookFieldDescriptor.City },
                { "State", AddressBookFieldDescriptor.State },
                { "PostalCode", AddressBookFieldDescriptor.PostalCode },
                { "Country", AddressBookFieldDescriptor.Country },
                { "FirstName", AddressBookFieldDescriptor.FirstName },
                { "LastName", AddressBookFieldDescriptor.LastName },
                { "ClientRelationships[?(@.RelationshipName=='Employee')].RelatedClientId", AddressBookFieldDescriptor.CompanyName },
                { "Email", AddressBookFieldDescriptor.Email },
                { "MobilePhone", Mobile },
                { "HomePhone", Home_Phone },
                { "WorkPhone", Work_Phone },
                { "Notes", AddressBookFieldDescriptor.Notes },
                { "Status", AddressBookFieldDescriptor.ContactType },
                { "PhotoUrl", AddressBookFieldDescriptor.Picture }
            };

        /// <summary>
        /// Copied from the static reverse table, so each instance gets its own dictionary; it has
        /// no entries for CompanyName or Picture.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string>(_abfdToProps);

        #endregion
        #endregion

        /// <summary>
        /// Starts with first and last name; the constructor appends the API's required fields to
        /// this list.
        /// </summary>
        private readonly List<AddressBookFieldDescriptor> _requiredDescriptors = new List<AddressBookFieldDescriptor>
        {
            AddressBookFieldDescriptor.FirstName,
            AddressBookFieldDescriptor.LastName
        };

        /// <summary>
        /// Instance field initialisers and the statics have run before this body, so the copied map
        /// is ready for the lookup below.
        /// </summary>
        public MindBodyClientRecordType(MindbodyAddin addin, string[] requiredFields) :
            base(addin, SingularName, SingularName, AllRequiredFieldsMapToDescriptors(requiredFields), false, null, false)
        {
            // Example: required fields ["Email", "MobilePhone"] add Email and Mobile after
            // FirstName and LastName. Names with no table entry are ignored, and entries already
            // in the starting list are added again.
            _client = addin.Client;

            // Determine required descriptors
            _requiredDescriptors.AddRange(DescriptorToPropertyMap
                .Where(kvp => requiredFields.Contains(kvp.Value))
                .Select(kvp => kvp.Key));
        }

        /// <summary>
        /// Static because it is evaluated in the base constructor's argument list, where instance
        /// members cannot be used. An empty array gives true; ["Email", "BirthDate"] gives false
        /// because BirthDate is not a value in the reverse table.
        /// </summary>
        private static bool AllRequiredFieldsMapToDescriptors(string[] requiredFields)
        {
            var allRequiredFieldsAreRecognized = requiredFields.All(f => _abfdToProps.ContainsValue(f));
            if (!allRequiredFieldsAreRecognized)
            {
                Logger.Warning($"Some required client fields are not recognized, so modify feature will be disabled. Required fields: [{string.Join(", ", requiredFields)}]");
            }

            return allRequiredFieldsAreRecognized;
        }

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            var results = new List<AddressBookRecord>();

            // Check whether id is populated
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                // The page size is capped at one, and at zero or less when Count is.
                var response = await _client
                    .GetClientsAsync(null, default, new[] { searchParameters.Id }, searchParameters.Offset, System.Math.Min(1, searchParameters.Count))
                    .ConfigureAwait(false);

                // A null response or null client array gives no result rather than an error.
                if (response?.Clients?.Length > 0)
                {
                    results.Add(GetAddressBookRecordFromJson(response.Clients[0]));
                }

                // Because this is an indexed search, we're done.
                // Returning any other results just adds noise.
            }
            else
            {
                // Prefer: email, phone, names, places, others
                string searchString;
                // Only one criterion reaches the server, chosen in the order email, phone digits,
                // names, places, others; the later ones are used only when every earlier one is
                // empty.
                if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
                {
                    searchString = searchParameters.EmailAddress;
                }
                else if (!string.IsNullOrEmpty(searchParameters.TelephoneNumber?.SearchDigits))
                {
                    searchString = searchParameters.TelephoneNumber?.SearchDigits;
                }
                else
                {
                    // Names are joined with single spaces into one query string; places and others
                    // are tried only if this comes out empty.
                    searchString = string.Join(" ", searchParameters.Names.SelectNonEmptyAndTrim());
                    if (string.IsNullOrEmpty(searchString))
                    {
                        searchString = string.Join(" ", searchParameters.Places.SelectNonEmptyAndTrim());
                    }

                    if (string.IsNullOrEmpty(searchString))
                    {
                        searchString = string.Join(" ", searchParameters.Others.SelectNonEmptyAndTrim());
                    }
                }

                var response = await _client.GetClientsAsync(
                    searchString, default, null, searchParameters.Offset, searchParameters.Count).ConfigureAwait(false);

                if (response.Clients != null)
                {
                    foreach (var client in response.Clients)
                    {
                        var abr = GetAddressBookRecordFromJson(client);
                        // The server query used a single criterion, so each returned client is
                        // checked locally against all the search parameters, phone numbers
                        // included.
                        if (abr.MatchesSearchParameters(searchParameters) && abr.PhoneNumbersMatchSearchParameters(searchParameters))
                        {
                            results.Add(abr);
                        }
                    }
                }

            }

            return results;
        }


        #region Related records

        #region Landlines

        /// <summary>
        /// These clones give the address and phone columns their own descriptors. They are declared
        /// above the static table so they are initialised before it reads them.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Street_2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Street 2");
        internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");
        internal static readonly AddressBookFieldDescriptor Home_Phone = AddressBookFieldDescriptor.Phone.CloneWithNewName("Home Phone");
        internal static readonly AddressBookFieldDescriptor Work_Phone = AddressBookFieldDescriptor.Phone.CloneWithNewName("Work Phone");

        /// <summary>
        /// For an image field holding an absolute URL string, the value becomes the unawaited
        /// download task. MindbodyAddin.AwaitPhotosAsync later swaps that task for the image.
        /// Relative URLs and other values go to the base handling.
        /// </summary>
        protected override AddressBookField GetAddressBookField(AddressBookFieldDescriptor descriptor, object value)
        {
            if (descriptor.FieldType == FieldType.Image)
            {
                if (value is string urlString && System.Uri.TryCreate(urlString, System.UriKind.Absolute, out var uri))
                {
                    return new AddressBookField(descriptor, _client.GetPictureAsync(uri));
                }
            }

            return base.GetAddressBookField(descriptor, value);
        }

        /// <summary>
        /// For a company client, CompanyName comes from LastName and both name fields become null.
        /// For anyone else the base handling is used, so CompanyName holds the related employer's
        /// id from the JSON path.
        /// </summary>
        public override object GetFieldValue(AddressBookFieldDescriptor descriptor, string property, JObject json)
        {
            if (AddressBookFieldDescriptor.CompanyName == descriptor)
            {
                if ((bool)json["IsCompany"])
                {
                    return (string)json["LastName"];
                }
            }
            else if (AddressBookFieldDescriptor.FirstName == descriptor || AddressBookFieldDescriptor.LastName == descriptor)
            {
                if ((bool)json["IsCompany"])
                {
                    return null;
                }
            }

            return base.GetFieldValue(descriptor, property, json);
        }
        #endregion

        #endregion

        /// <summary>
        /// Reverse of the path map, used by the required-field check and DescriptorToPropertyMap.
        /// Without the CompanyName and Picture paths, a required field such as PhotoUrl makes the
        /// check fail.
        /// </summary>
        private static readonly Dictionary<AddressBookFieldDescriptor, string> _abfdToProps =
            new Dictionary<AddressBookFieldDescriptor, string>
            {
                { AddressBookFieldDescriptor.Street, "AddressLine1" },
                { Street_2, "AddressLine2" },
                { AddressBookFieldDescriptor.City, "City" },
                { AddressBookFieldDescriptor.State, "State" },
                { AddressBookFieldDescriptor.PostalCode, "PostalCode" },
                { AddressBookFieldDescriptor.Country, "Country" },
                { AddressBookFieldDescriptor.FirstName, "FirstName" },
                { AddressBookFieldDescriptor.LastName, "LastName" },
                { AddressBookFieldDescriptor.Email, "Email" },
                { Mobile, "MobilePhone" },
                { Home_Phone, "HomePhone" },
                { Work_Phone, "WorkPhone" },
                { AddressBookFieldDescriptor.Notes, "Notes" },
                { AddressBookFieldDescriptor.ContactType, "Status" }
            };
    }
}
