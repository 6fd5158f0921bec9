/*
 * Common base for these record types: it holds the extra field descriptors, derives one field map
 * from the other, and implements search. A search either fetches one record by Id or posts a
 * relationship search built from phone, names and email. Each hit is converted with this type's
 * map, while each relationship's contacts are fetched concurrently into the same collection.
 * Errors are logged and give an empty result instead of being thrown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.Core;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using static IXRIRIX.Common.CrmAddin.AddressBookFieldDescriptor;

namespace CrmAddin.QuabeRex.Api
{
    internal abstract class QuabeRexRecordType : CrmRecordType
    {
        /// <summary>
        /// Extra descriptors built from the standard first-name and phone descriptors under new
        /// names; the read and write maps of every subclass share these static instances.
        /// </summary>
        internal static AddressBookFieldDescriptor MiddleName = FirstName.CloneWithNewName("Middle Name");
        internal static AddressBookFieldDescriptor Mobile = Phone.CloneWithNewName("Mobile");
        internal static AddressBookFieldDescriptor Phone2 = Phone.CloneWithNewName("Phone 2");

        public virtual bool SupportsSearch => false;
        /// <summary>
        /// Company types override this to true.
        /// </summary>
        public virtual bool CreateSubContact => false;

        // Types that only read records give their read map, types that only create records their write map: each is the other reversed.
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap => DescriptorToPropertyMap.ToDictionary(kv => kv.Value, kv => kv.Key);
        /// <summary>
        /// A subclass must override at least one of the two maps; if it overrides neither, each
        /// getter calls the other without end. The reversed map is rebuilt on every access.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap => PropertyToDescriptorMap.ToDictionary(kv => kv.Value, kv => kv.Key);
        /// <summary>
        /// By default nothing is required; the individual and company bases override this.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors => new AddressBookFieldDescriptor[0];

        protected QuabeRexRecordType(ICrmAddin addin, string id, string name, bool canCreate = default,
           bool canShowInEditMode = default, RelatedDataRecordType[] relatedDataRecordTypes = null,
           bool isResidential = default)
           : base(addin, id, name, canCreate, canShowInEditMode, relatedDataRecordTypes, isResidential)
        {
        }

        /// <summary>
        /// Only one kind of query runs: a non-empty Id wins over all other parameters. Otherwise
        /// phone, names and email are combined into one relationship search.
        /// </summary>
        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            try
            {
                // If Addin is not a QuabeRexAddin, ad is null and the resulting
                // NullReferenceException is logged by the catch below, giving an empty result.
                var ad = Addin as QuabeRexAddin;
                if (!string.IsNullOrEmpty(searchParameters.Id))
                {
                    // The Id is sent unchanged as the request path, and the reply is converted
                    // with this type's map.
                    var abr = await ad.Client.Get(searchParameters.Id).ConfigureAwait(false);
                    AddressBookRecord rec = GetAddressBookRecordFromJson(abr);
                    return new[] { rec };
                }

                var searchReq = new JObject();
                // Asks the search for all matches, not only the first.
                searchReq["return_multiple_flag"] = "Y";

                if (searchParameters.TelephoneNumber != null &&
                    !string.IsNullOrEmpty(searchParameters.TelephoneNumber.E164))
                {
                    // The E.164 number, reduced with DigitsOnly, is always sent as mobile_number,
                    // whatever kind of number it is.
                    searchReq["mobile_number"] =
                        searchParameters.TelephoneNumber.E164.DigitsOnly();
                }
                if (searchParameters.Names != null && searchParameters.Names.Any())
                {
                    // Names are joined with spaces, so ["Jane", "Smith"] becomes "Jane Smith".
                    searchReq["relationship_name"] = string.Join(" ", searchParameters.Names);
                }

                if (!string.IsNullOrEmpty(searchParameters.EmailAddress))
                {
                    searchReq["email_address"] = searchParameters.EmailAddress;
                }

                // These checks run after the other criteria are set, yet any place or other term
                // still turns the whole search into an empty result.
                if (searchParameters.Places?.Any() == true)
                {
                    Logger.Warning("QV Accelerate does not support searching by 'Places' in live mode. Returning no results.");
                    return Enumerable.Empty<AddressBookRecord>();
                }

                if (searchParameters.Others?.Any() == true)
                {
                    Logger.Warning("QV Accelerate does not support searching by 'Others' in live mode. Returning no results.");
                    return Enumerable.Empty<AddressBookRecord>();
                }

                // The reply is taken to be an array of relationship objects; a null reply throws
                // and is caught below.
                var page = await ad.Client.RelationshipSearch(searchReq).ConfigureAwait(false);

                // BlockingCollection lets the contact tasks add concurrently with this loop; the
                // using declaration disposes it only after ToArray has copied the results.
                using var results = new BlockingCollection<AddressBookRecord>();
                var tasks = new List<Task>();
                foreach (JObject json in page.Cast<JObject>())
                {
                    AddressBookRecord abr = GetAddressBookRecordFromJson(json);
                    // Starts the contact fetch for this relationship without awaiting it, so
                    // contacts may land in results before or after their relationship.
                    tasks.Add(GetRelationshipContacts((string)json["relationship_id"], results));
                    results.Add(abr);
                }

                // Waiting here ensures every contact is added before the copy, and no Add reaches
                // the collection after it is disposed.
                await Task.WhenAll(tasks).ConfigureAwait(false);
                // The order mixes relationships and contacts and can vary from run to run.
                return results.ToArray();
            }
            catch (Exception e)
            {
                // Any failure of the Id fetch, the search or the conversion is logged and gives an
                // empty list.
                Logger.Exception(e);
                return Enumerable.Empty<AddressBookRecord>();
            }
        }

        /// <summary>
        /// Errors are caught and logged here, so one relationship whose contacts cannot be fetched
        /// drops only those contacts and never fails Task.WhenAll.
        /// </summary>
        private async Task GetRelationshipContacts(string relationshipId, BlockingCollection<AddressBookRecord> results)
        {
            try
            {
                var ad = Addin as QuabeRexAddin;
                // Requests the path "relationships/{id}/contacts/"; a missing relationship_id
                // gives an empty segment.
                var page = await ad.Client.GetRelationshipRelated(relationshipId, "contacts")
                    .ConfigureAwait(false);

                foreach (JObject json in page.Cast<JObject>())
                {
                    // Contacts are converted with the addin's contact record type, not with this
                    // type's map.
                    AddressBookRecord abr = ad.ContactRecordType.GetAddressBookRecordFromJson(json);
                    results.Add(abr);
                }
            }
            catch (Exception e)
            {
                Logger.Exception(e);
            }
        }
    }
}
