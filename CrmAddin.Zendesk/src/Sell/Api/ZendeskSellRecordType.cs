/*
 * Shared base for Zendesk Sell record types. It registers custom phone fields as dynamic phone
 * descriptors, looks records up by a type-prefixed id, runs phone or general searches through the
 * Sell client, and adds custom field values when a record is converted to JSON. SearchAsync calls
 * the subclass's GetQueryParameters, then DoSearchAsync once per query, then hands the pending
 * tasks to the subclass's DoSearchesAsync to merge.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Zendesk.Sell.Api
{
    internal abstract class ZendeskSellRecordType : CrmRecordType
    {
        protected readonly ZendeskSellAddin _zendesk;

        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; }

        protected override AddressBookFieldDescriptor[] RequiredDescriptors => Array.Empty<AddressBookFieldDescriptor>();

        public ZendeskSellRecordType(ZendeskSellAddin addin,
                                     IEnumerable<string> customPhoneFieldNames,
                                     string id,
                                     string singularName,
                                     bool canCreate)
            : base(addin, id, singularName, canCreate, false)
        {
            // Each custom phone field name becomes a phone descriptor whose selector reads that
            // key from custom_fields, with single quotes escaped; for example, Owner's becomes
            // custom_fields.['Owner\'s'].
            DynamicDescriptorDefinitions =
                customPhoneFieldNames
                    .Select(n =>
                        new DynamicDescriptorDefinition
                        {
                            BaseDescriptor = AddressBookFieldDescriptor.Phone,
                            AbfdIdExpression = n,
                            AbfValueExpression = "@(token)",
                            Selector = $"custom_fields.['{n.Replace("'", "\\'")}']"
                        })
                    .ToList();

            _zendesk = addin;
        }

        public override bool SupportsCreatePhoneActivityAndShow => false;

        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            // An id search overrides every other criterion and yields zero or one record.
            if (!String.IsNullOrEmpty(searchParameters.Id))
            {
                var match = await GetByIdAsync(searchParameters.Id).ConfigureAwait(false);

                return match == null
                    ? Enumerable.Empty<AddressBookRecord>()
                    : new[] { match };
            }

            var tasks = new List<Task<CollectionResponse>>();
            var query = GetQueryParameters(searchParameters);

            if (searchParameters.TelephoneNumber != null)
            {
                // Three searches, on the E.164, dial-string and display forms of the number, are
                // all started before any is awaited, and the subclass receives them together to
                // merge.
                tasks.AddRange(new[]
                {
                    DoSearchAsync(query, searchParameters.TelephoneNumber.E164),
                    DoSearchAsync(query, searchParameters.TelephoneNumber.DialString),
                    DoSearchAsync(query, searchParameters.TelephoneNumber.DisplayTel)
                });
            }
            else
            {
                tasks.Add(DoSearchAsync(query));
            }

            return await DoSearchesAsync(tasks.ToArray(), searchParameters).ConfigureAwait(false);
        }

        protected abstract NameValueCollection GetQueryParameters(SearchParameters searchParameters);

        protected abstract Task<IEnumerable<AddressBookRecord>> DoSearchesAsync(Task<CollectionResponse>[] searchTasks, SearchParameters searchParameters);

        internal virtual async Task<AddressBookRecord> GetByIdAsync(string id)
        {
            // Only ids prefixed with this type's Id and a slash are fetched; with Id contacts,
            // contacts/42 is looked up while leads/42 returns null.
            if (id.StartsWith(Id + "/"))
            {
                try
                {
                    var record = await _zendesk.Client.GetRecordAsync(id).ConfigureAwait(false);
                    return GetAddressBookRecordFromJson(record);
                }
                catch (ZendeskSellException ex) when ((ex.InnerException as HttpResponseException)?.StatusCode == HttpStatusCode.NotFound)
                {
                    // A 404 inside the ZendeskSellException is logged only as a warning; other
                    // exceptions are logged as errors, and both cases fall through to return null.
                    Logger.Warning($"Failed to find {Name} with id {id}: {ex.Message}");
                }
                catch (Exception e)
                {
                    Logger.Error($"Error while searching for {Name} with id {id}. {e}");
                }
            }

            return null;
        }

        private async Task<CollectionResponse> DoSearchAsync(NameValueCollection q, string tel = null)
        {
            // A blank number adds no filters; otherwise the same number is matched against both
            // phone and mobile, with inclusive set to false.
            if (!String.IsNullOrWhiteSpace(tel))
            {
                q["inclusive"] = "false";
                q["phone"] = tel;
                q["mobile"] = tel;
            }

            return await _zendesk.Client.GetRecordsAsync(Id, q).ConfigureAwait(false);
        }

        public override void EnsureRequiredFieldsAreSet(AddressBookRecord abr)
        {
            // A record needs a company name or a last name; missing both throws ArgumentException.
            if (String.IsNullOrWhiteSpace(abr.CompanyName) && String.IsNullOrWhiteSpace(abr.LastName))
            {
                throw new ArgumentException("Either the Company Name or Last Name field requires a value.");
            }
        }

        public override JObject GetJsonFromAddressBookRecord(AddressBookRecord abr)
        {
            var result = base.GetJsonFromAddressBookRecord(abr);
            var customFields = new JObject();

            foreach (var dynamicDescriptorDefinition in DynamicDescriptorDefinitions)
            {
                // Definitions without a registered dynamic descriptor are skipped with a warning,
                // and empty values are not sent.
                if (DynamicDescriptors.TryGetValue(dynamicDescriptorDefinition.AbfdIdExpression, out var descriptor))
                {
                    var value = abr.GetValue<string>(descriptor);

                    if (!String.IsNullOrEmpty(value))
                    {
                        customFields.Add(dynamicDescriptorDefinition.AbfdIdExpression, value);
                    }
                }
                else
                {
                    Logger.Warning($"Could not find descriptor for custom field '{dynamicDescriptorDefinition.AbfdIdExpression}' - value will not be set.");
                }
            }

            // custom_fields is added even when empty; JObject.Add throws if the base JSON already
            // has that key.
            result.Add("custom_fields", customFields);

            return result;
        }
    }
}
