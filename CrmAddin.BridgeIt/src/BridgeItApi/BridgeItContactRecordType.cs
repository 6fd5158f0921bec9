/*
 * Maps BridgeIt contact JSON properties to address book fields and searches contacts through the
 * add-in's BridgeItApiClient. SearchAsync either fetches one contact by Id or builds a filter
 * expression from the email, names, places and telephone number. It then pages through the
 * results, applying phone matching, Offset and Count locally. The two maps are not mirror images:
 * only name, company, phone, mobile and email map back from descriptors to properties.
 */
namespace CrmAddin.BridgeIt.BridgeItApi
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;

    using Newtonsoft.Json.Linq;

    using IXRIRIX.Common;
    using IXRIRIX.Common.Core;
    using IXRIRIX.Common.CrmAddin;
    using IXRIRIX.Common.Extensions;
    using IXRIRIX.Common.Logging;

    internal class BridgeItContactRecordType : CrmRecordType
    {
        /// <summary>
        /// Renamed copies of existing descriptors, so a second phone and a second street line stay
        /// distinct from homePhone and address.firstLine.
        /// </summary>
        private static readonly AddressBookFieldDescriptor Mobile =
            AddressBookFieldDescriptor.Phone.ButWithName("Mobile");

        private static readonly AddressBookFieldDescriptor Street2 =
            AddressBookFieldDescriptor.Street.ButWithName("Street 2");

        /// <summary>
        /// The keys starting with "address." also supply the property list matched in the place
        /// search.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } =
            new Dictionary<string, AddressBookFieldDescriptor>
                {
                    ["companyName"] = AddressBookFieldDescriptor.CompanyName,
                    ["contactType"] = AddressBookFieldDescriptor.ContactType,
                    ["firstName"] = AddressBookFieldDescriptor.FirstName,
                    ["lastName"] = AddressBookFieldDescriptor.LastName,
                    ["homePhone"] = AddressBookFieldDescriptor.Phone,
                    ["mobile"] = Mobile,
                    ["email"] = AddressBookFieldDescriptor.Email,
                    ["address.firstLine"] = AddressBookFieldDescriptor.Street,
                    ["address.secondLine"] = Street2,
                    ["address.town"] = AddressBookFieldDescriptor.City,
                    ["address.county"] = AddressBookFieldDescriptor.County,
                    ["address.postcode"] = AddressBookFieldDescriptor.PostalCode,
                    ["address.country"] = AddressBookFieldDescriptor.Country
                };

        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } =
            new Dictionary<AddressBookFieldDescriptor, string>
                {
                    [AddressBookFieldDescriptor.CompanyName] = "companyName",
                    [AddressBookFieldDescriptor.FirstName] = "firstName",
                    [AddressBookFieldDescriptor.LastName] = "lastName",
                    [AddressBookFieldDescriptor.Phone] = "homePhone",
                    [Mobile] = "mobile",
                    [AddressBookFieldDescriptor.Email] = "email"
                };

        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } =
            Array.Empty<AddressBookFieldDescriptor>();

        public BridgeItContactRecordType(
            BridgeItAddin addin,
            string name,
            bool residential = false) :
            base(addin, $"BridgeItRecord+{name}", name, false, false, null, residential)
        {
        }

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            var hostedAddin = (BridgeItAddin)Addin;

            var results = new List<AddressBookRecord>();

            if (!string.IsNullOrEmpty(searchParameters.Id))
            {
                // Only the part before the first '|' is sent as the contact id, so "123|abc"
                // fetches "123".
                var contact = await hostedAddin.Client.GetContactAsync(searchParameters.Id.Split('|').First()).ConfigureAwait(false);
                if (contact != null)
                {
                    results.Add(GetAddressBookRecordFromJson(contact));
                }
                else
                {
                    Logger.Warning($"Contact {searchParameters.Id} was not found.");
                }
            }
            else
            {
                // Each clause ends with " and " (5 characters), which is trimmed once all clauses
                // are built.
                var sb = new StringBuilder();
                if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
                {
                    // Values are uppercased to match toupper(field), and single quotes are doubled
                    // to stay inside the quoted literal; O'Neil becomes 'O''NEIL'.
                    sb.AppendFormat("contains(toupper(email), '{0}') and ", searchParameters.EmailAddress.ToUpper().Replace("'", "''"));
                }
                // Every name must appear in either firstName or lastName, and the names are ANDed
                // together.
                foreach (var name in searchParameters.Names.SelectNonEmptyAndTrim())
                {
                    sb.AppendFormat("(contains(toupper(firstName), '{0}') or contains(toupper(lastName), '{0}')) and ", name.ToUpper().Replace("'", "''"));
                }
                // All places are joined into one string that must appear in at least one address
                // property.
                var place = string.Join(" ", searchParameters.Places.SelectNonEmptyAndTrim());
                if (!string.IsNullOrEmpty(place))
                {
                    var singlePlace = place.ToUpper().Replace("'", "''");
                    sb.Append('(');
                    foreach (var propertyName in PropertyToDescriptorMap.Keys.Where(k => k.StartsWith("address.")))
                    {
                        sb.AppendFormat("contains(toupper({0}), '{1}') or ", propertyName, singlePlace);
                    }
                    // Drops the trailing " or " (4 characters) before closing the group.
                    sb.Remove(sb.Length - 4, 4).Append(") and ");
                }
                if (searchParameters.TelephoneNumber != null)
                {
                    // Splits DisplayTel into runs of digits; "0161 555 1234" gives "0161", "555",
                    // "1234". The first run loses a leading StdAccess prefix, so with "0" it
                    // becomes "161".
                    var startOfNumber = -1;
                    var chunks = new List<string>();
                    for (var i = 0; i < searchParameters.TelephoneNumber.DisplayTel.Length; i++)
                    {
                        var c = searchParameters.TelephoneNumber.DisplayTel[i];
                        if (startOfNumber == -1)
                        {
                            if (c >= '0' && c <= '9')
                            {
                                startOfNumber = i;
                            }
                        }
                        else if (c < '0' || c > '9')
                        {
                            var chunk = searchParameters.TelephoneNumber.DisplayTel.Substring(startOfNumber, i - startOfNumber);
                            if (chunks.Count == 0)
                            {
                                // The "X" fallback never prefixes a run of digits, so without a
                                // country the first chunk is kept whole.
                                var stdAccess = searchParameters.TelephoneNumber.Area?.Country?.StdAccess ?? "X";
                                if (chunk.StartsWith(stdAccess))
                                {
                                    chunk = chunk.Substring(searchParameters.TelephoneNumber.Area.Country.StdAccess.Length);
                                }
                            }
                            chunks.Add(chunk);
                            startOfNumber = -1;
                        }
                    }
                    // A digit run that reaches the end of the string has no closing non-digit, so
                    // it is added here.
                    if (startOfNumber != -1)
                    {
                        chunks.Add(searchParameters.TelephoneNumber.DisplayTel.Substring(startOfNumber));
                    }
                    // Every chunk must appear in homePhone, or every chunk in mobile.
                    sb.Append('(');
                    foreach (var chunk in chunks)
                    {
                        sb.AppendFormat("contains(homePhone, '{0}') and ", chunk);
                    }
                    sb.Remove(sb.Length - 5, 5).Append(") or (");
                    foreach (var chunk in chunks)
                    {
                        sb.AppendFormat("contains(mobile, '{0}') and ", chunk);
                    }
                    sb.Remove(sb.Length - 5, 5).Append(") and ");
                }
                // With no criteria at all, no request is made and the list stays empty.
                if (sb.Length == 0)
                {
                    return results;
                }
                // Cuts the final " and " from the filter.
                var filter = sb.ToString(0, sb.Length - 5);
                // Changes the caller's own searchParameters, forcing a single result from the
                // start.
                if (((BridgeItAddin)Addin).Settings.PreventMultipleSearchResults && searchParameters.Query == null)
                {
                    Logger.Debug("Overriding count and offset parameters to Prevent Multiple Search Results.");
                    searchParameters.Count = 1;
                    searchParameters.Offset = 0;
                }
                var response = await hostedAddin.Client.SearchContactsAsync(filter, null).ConfigureAwait(false);
                // Offset counts only contacts that pass phone matching, so skipping happens after
                // local filtering.
                var skip = searchParameters.Offset;
                // Pages until Count results are collected; a full list returns from inside the
                // loop.
                while (results.Count < searchParameters.Count)
                {
                    foreach (var contact in response.Value ?? Enumerable.Empty<JObject>())
                    {
                        var r = GetAddressBookRecordFromJson(contact);
                        if (!r.PhoneNumbersMatchSearchParameters(searchParameters))
                        {
                            continue;
                        }
                        if (skip > 0)
                        {
                            skip--;
                            continue;
                        }
                        results.Add(r);
                        if (results.Count >= searchParameters.Count)
                        {
                            return results;
                        }
                    }
                    // Stops when there is no next page or the current page was empty.
                    if (string.IsNullOrEmpty(response.NextLink) || (response?.Value?.Length ?? 0) == 0)
                    {
                        break;
                    }
                    // Only the NextLink is passed; SearchContactsAsync ignores the filter when
                    // nextPage is set.
                    response = await hostedAddin.Client.SearchContactsAsync(null, response.NextLink).ConfigureAwait(false);
                }
            }
            return results;
        }
    }
}
