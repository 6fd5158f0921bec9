/*
 * Turns OptifiNow leads into address book records. A phone search calls the caller lookup endpoint
 * and turns one successful response into one record. An id search rebuilds the record from the id
 * alone, without any request. Record ids pack the contact id and the lead URL after the type Id,
 * separated by '|'. The add-in later splits them back out to open the URL and to name the caller
 * when it logs a call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.OptifiNow.Api
{
    internal class LeadRecordType : CrmRecordType
    {
        internal static string SingularName => "Lead";
        internal static string PluralName => SingularName + "s";

        protected override string IdFormat => Id + "|{0}|{1}";
        protected override string IdProperty => "ContactID";

        /// <summary>
        /// A copy of the phone descriptor under its own name, so cell and home numbers stay
        /// separate fields.
        /// </summary>
        internal static AddressBookFieldDescriptor CellPhone = AddressBookFieldDescriptor.Phone.ButWithName("Cell Phone");

        /// <summary>
        /// Keys are the property names in the lookup response, and they contain spaces, which
        /// GetFieldValue handles when it reads them.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor>
            PropertyToDescriptorMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor>
            {
                ["Lead Company"] = AddressBookFieldDescriptor.CompanyName,
                ["Lead Name"] = AddressBookFieldDescriptor.ContactName,
                ["Lead Home Phone"] = AddressBookFieldDescriptor.Phone,
                ["Lead Cell Phone"] = CellPhone,
                ["Lead Email"] = AddressBookFieldDescriptor.Email
            };

        protected override Dictionary<AddressBookFieldDescriptor, string>
            DescriptorToPropertyMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string>
            {
            };

        protected override List<DynamicDescriptorDefinition>
            DynamicDescriptorDefinitions { get; } =
            new List<DynamicDescriptorDefinition>
            {
            };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
            new[]
            {
                AddressBookFieldDescriptor.ContactName
            };

        public LeadRecordType(ICrmAddin addin) : base(
            addin,
            "Lead",
            "Lead",
            false,
            false)
        {
        }

        /// <summary>
        /// Builds the id as Id|contact|url, so ContactID "42" and URL "u" give Id + "|42|u". A
        /// response without ContactID yields null, while a missing URL only leaves the last segment
        /// empty.
        /// </summary>
        public override string GetAbrIdFromJson(JObject json)
        {
            var id = (string)json[IdProperty];
            var url = (string)json["URL"];
            if (id == null)
            {
                return null;
            }
            return string.Format(IdFormat, id, url);
        }

        public override object GetFieldValue(AddressBookFieldDescriptor descriptor, string property, JObject json)
        {
            // Dotted JSONPath cannot express a name like "Lead Name", so such names are wrapped in
            // bracket syntax "['Lead Name']", and other names are passed as a plain path.
            if (property.Contains(" "))
                return (string)json.SelectToken("['" + property + "']");
            return (string)json.SelectToken(property);
        }

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            var addin = Addin as OptifiNowAddin;
            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                // Ids of other record types do not belong here, so the search answers with no
                // records instead of failing.
                if (!searchParameters.Id.StartsWith(Id + "|", System.StringComparison.Ordinal)) return Enumerable.Empty<AddressBookRecord>();
                // Rebuilds minimal JSON from segments 1 and 2 of the id, so the record comes back
                // with its id and pop URL but none of the lookup fields.
                var lead = new
                {
                    URL = searchParameters.Id.Split('|')[2],
                    ContactID = searchParameters.Id.Split('|')[1]
                };
                return new[]
                {
                    GetAddressBookRecordFromJson(JObject.FromObject(lead))
                };
            }
            else
            {
                // An id search takes precedence, and the phone number is only used when no id is
                // given.
                if (!string.IsNullOrWhiteSpace(searchParameters.TelephoneNumber?.SearchDigits))
                {
                    var leads = await addin.Client.CallerLookup(searchParameters.TelephoneNumber?.SearchDigits).ConfigureAwait(false);
                    // Any status other than "Success", including a missing one, means no match;
                    // otherwise the whole response is read as a single lead.
                    if ((string)leads["Status"] != "Success")
                        return Enumerable.Empty<AddressBookRecord>();
                    return new[]
                    {
                        GetAddressBookRecordFromJson(leads)
                    };
                }
            }
            // Reached when neither an id nor non-blank search digits were given.
            throw new UserFriendlyException("Can only search by telephone number.");
        }
    }
}
