/*
 * Exposes clinics as address book records that can be searched but not created or used for phone
 * activities. SearchAsync fetches the full clinic list from the client on every call. It then
 * either picks one record by its composite id, or maps every clinic through
 * PropertyToDescriptorMap and keeps those matching the search parameters. Any failure is logged
 * and yields an empty result rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.CrmAddin.Extensions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Opendental.Api
{
    internal class ClinicRecordType : OpendentalRecordType
    {
        internal static new string SingularName => "Clinic";
        internal static new string PluralName => $"{SingularName}s";

        /// <summary>
        /// Without delta support, the cursor lists every clinic on each sync and reports each one
        /// as Changed.
        /// </summary>
        internal override bool SupportDelta => false;

        public override bool SupportsCreatePhoneActivity => false;

        internal override string CacheEndpoint => "clinics";

        protected override string IdProperty => "ClinicNum";

        /// <summary>
        /// Address2 is the Street descriptor cloned under the name "Address2", so both address
        /// lines map to street-type fields.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            ["Description"] = AddressBookFieldDescriptor.CompanyName,
            ["Phone"] = AddressBookFieldDescriptor.Phone,
            ["Address"] = AddressBookFieldDescriptor.Address,
            ["Address2"] = Address2,
            ["City"] = AddressBookFieldDescriptor.City,
            ["State"] = AddressBookFieldDescriptor.State,
            ["Zip"] = AddressBookFieldDescriptor.PostalCode,
        };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {

        };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
            new[] {
                AddressBookFieldDescriptor.ContactName,
        };

        public ClinicRecordType(ICrmAddin addin) : base(addin, "clinics", "Clinic", false, null)
        {
        }

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            try
            {
                // Handle get of a single record by ID
                var results = await (Addin as OpendentalAddin).Client.ListAsync(Id).ConfigureAwait(false);
                if (!string.IsNullOrEmpty(searchParameters.Id))
                {
                    // Record ids follow IdFormat: the record type id, a slash, then ClinicNum,
                    // e.g. "clinics/7". Ids of any other type yield no result.
                    if (!searchParameters.Id.StartsWith($"{Id}/", StringComparison.Ordinal))
                    {
                        return Enumerable.Empty<AddressBookRecord>();
                    }
                    // The part after the first slash is compared as a string with ClinicNum, so
                    // "clinics/7" matches a clinic whose ClinicNum reads "7".
                    var match = results.FirstOrDefault(x => (string)x[IdProperty] == searchParameters.Id.Split('/')[1]);
                    if (match == null)
                    {
                        return Enumerable.Empty<AddressBookRecord>();
                    }
                    var nc = GetAddressBookRecordFromJson((JObject)match);
                    return new[] { nc };
                }

                // Filter search results to those matching the searchParameters
                var searchResults = new List<AddressBookRecord>();
                foreach (var r in results.Cast<JObject>())
                {
                    var nc = GetAddressBookRecordFromJson(r);
                    // Each clinic is mapped before filtering, so a search costs one mapping per
                    // clinic in the full list.
                    if (nc.MatchesSearchParameters(searchParameters, AddressBookRecordExtensions.NameMatchFlags.PersonName))
                    {
                        searchResults.Add(nc);
                    }
                }

                return searchResults;
            }
            catch (Exception ex)
            {
                // Errors from the client or from mapping are logged and swallowed here, so callers
                // cannot tell a failed search from one with no matches.
                Logger.Exception(ex);
                return Enumerable.Empty<AddressBookRecord>();
            }
        }
    }
}
