/*
 * Looks up Digitaal Kantoor contacts by telephone number and turns the JSON the service returns
 * into address book records and their show or add action. A record's Id is the whole response
 * object as compact JSON, so a lookup by Id, GetAction and the add-in's ShowRecord all parse that
 * JSON again instead of calling the service. Telephone searches go through the owning add-in's
 * SearchByTelAsync. A response whose url has a SITE query value starting with "SITE=" is treated
 * as an unknown contact, which changes both the search result and the action label.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrmAddin.DigitaalKantoor.Api
{
    internal class DigitaalKantoorContactRecordType : CrmRecordType
    {
        #region prop

        internal static string SingularName => "Contact";

        /// <inheritdoc />
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor>
            {
                {"displayname", AddressBookFieldDescriptor.ContactName},
                {"companyname", AddressBookFieldDescriptor.CompanyName},
                {"searchTel", AddressBookFieldDescriptor.Phone},
            };

        /// <inheritdoc />
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string>
            {
                {AddressBookFieldDescriptor.Phone, "tel"},
            };
        #endregion

        #region ctor
        /// <inheritdoc />
        internal DigitaalKantoorContactRecordType(DigitaalKantoorAddin addin)
            : base(addin, nameof(DigitaalKantoorContactRecordType), SingularName)
        {
        }
        #endregion

        /// <inheritdoc />
        protected override AddressBookFieldDescriptor[] RequiredDescriptors => Array.Empty<AddressBookFieldDescriptor>();

        /// <inheritdoc />
        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            // An Id is the compact JSON from GetAbrIdFromJson, so the record is rebuilt from it
            // with no network call; an Id that is not JSON makes JObject.Parse throw.
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                var jObject = JObject.Parse(searchParameters.Id);
                return new[]
                {
                    GetAddressBookRecordFromJson(jObject),
                };
            }

            // Only telephone lookups are possible, so a search with neither an Id nor digits fails
            // instead of returning an empty list.
            if (string.IsNullOrEmpty(searchParameters.TelephoneNumber?.SearchDigits))
            {
                throw new InvalidOperationException("Can only search by telephone number.");
            }

            var obj = await ((DigitaalKantoorAddin)Addin).SearchByTelAsync(searchParameters.TelephoneNumber.SearchDigits).ConfigureAwait(false);

            // Handles response no result, with "SITE"
            if (IsUnknown((string)obj?["url"]))
            {
                // For an unknown number, a search that also has free text returns nothing, so the
                // add placeholder only shows for a pure number search.
                if (!string.IsNullOrEmpty(searchParameters.Query))
                {
                    return Array.Empty<AddressBookRecord>();
                }

                // User may only have entered a telephone number in the search. In this case display that number
                if ((string)obj["displayname"] == searchParameters.TelephoneNumber.SearchDigits)
                {
                    // Example: digits "0201234567" echoed back as displayname become an empty
                    // name, and the number then shows through searchTel instead.
                    obj["displayname"] = string.Empty;
                }
            }

            // searchTel maps to the Phone descriptor; it is set for known and unknown responses
            // alike and becomes part of the JSON the record is built from.
            obj["searchTel"] = searchParameters.TelephoneNumber.DisplayTel;

            return new[]
            {
                GetAddressBookRecordFromJson(obj),
            };
        }

        /// <inheritdoc />
        public override string GetAbrIdFromJson(JObject json)
        {
            // The whole object is kept, url included, so that later steps can get the url back
            // from the Id alone; a null json gives a null Id.
            return json?.ToString(Formatting.None);
        }

        #region meth

        internal AddinAction GetAction(AddressBookRecord abr)
        {
            // A missing url reads as null, and IsUnknown(null) is false, so such a record gets a
            // "Show" label.
            var url = (string)JObject.Parse(abr.Id)["url"];
            // The action name "ShowRecord" must match the string that DoAction in the add-in
            // checks with an ordinal comparison.
            return new AddinAction(abr, "ShowRecord", AddinActionKind.Default, url)
            {
                DisplayText = (IsUnknown(url) ? "Add " : "Show ") + this.Name,
                ImageSet = DigitaalKantoorAddin.GetImage(this.Name),
            };
        }

        /// <summary>
        /// This method checks for the unknown contact response, whose url has a "SITE" query parameter
        /// that itself starts with "SITE=".
        /// </summary>
        /// <param name="url">Url to check for an unknown record</param>
        /// <returns>True if url is considered an unknown record.</returns>
        private static bool IsUnknown(string url)
        {
            // Null, relative and malformed urls count as known records.
            if (!Uri.TryCreate(url, UriKind.Absolute, out var builder))
            {
                return false;
            }

            var q = System.Web.HttpUtility.ParseQueryString(builder.Query);
            // ParseQueryString decodes values, so "?SITE=SITE%3Dabc" gives "SITE=abc" and counts
            // as unknown, while "?SITE=abc" counts as known.
            return q["SITE"]?.StartsWith("SITE=") ?? false;
        }
        #endregion
    }
}
