/*
 * Base for Otys record types. Subclasses supply model method names, the field projection, the
 * photo class and the search conditions. ListAsync, GetAsync and SearchAsync each call the add-in
 * client's SearchAndReadAsync with modelNameList and read the "listOutput" array. Each entry of
 * that array goes through GetAddressBookRecordFromJson, which swaps image field values for
 * downloads. Addin is cast to OtysAddin, whose Client and Settings these methods use.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Otys.Api
{
    abstract class OtysRecordType : CrmRecordType
    {
        /// <summary>
        /// Default requirement. Subclasses may override it, as CandidateRecordType does.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors { get; } = new[] { AddressBookFieldDescriptor.ContactName };

        /// <summary>
        /// Copy of the Phone descriptor under the name "Mobile". AddPersonPhones tags any phone
        /// field whose descriptor is not Phone itself as "mobile".
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");

        public OtysRecordType(ICrmAddin addin, string id, string name, bool canCreate) : base(addin, id, name, canCreate, false, null, false) { }

        /// <summary>
        /// pageNumber counts from 1. Page 3 with size 20 gives offset 40 and limit 20.
        /// </summary>
        internal async Task<AddressBookRecord[]> ListAsync(int pageNumber, int pageSize)
        {
            var addin = Addin as OtysAddin;
            var parameters = new JsonRpc.SearchParamters
            {
                what = DefaultFields,
                limit = pageSize,
                offset = (pageNumber - 1) * pageSize,
                getTotalCount = 1,
                condition = null
            };
            // A response without "listOutput" is treated as an empty array, giving an empty
            // result.
            var response = (JArray)((await addin.Client.SearchAndReadAsync(modelNameList, parameters).ConfigureAwait(false))["listOutput"] ?? new JArray());
            using (var results = new BlockingCollection<AddressBookRecord>())
            {
                var retrievingDescAndImage = new List<Task>();
                foreach (JObject json in response.Cast<JObject>())
                {
                    var abr = GetAddressBookRecordFromJson(json);
                    results.Add(abr);
                }
                await Task.WhenAll(retrievingDescAndImage).ConfigureAwait(false);
                return results.ToArray();
            }
        }

        /// <summary>
        /// Exact match on uid with a limit of 1. Returns null when the list comes back empty.
        /// </summary>
        internal async Task<AddressBookRecord> GetAsync(string uid)
        {
            var addin = Addin as OtysAddin;
            var parameters = new JsonRpc.SearchParamters
            {
                what = DefaultFields,
                condition = new JsonRpc.ConditionList
                {
                    type = "AND",
                    items = new List<JsonRpc.Condition> {
                        new JsonRpc.ConditionItem("uid", "EQ", uid)
                    }
                },
                limit = 1,
                offset = 0,
                getTotalCount = 1
            };
            var response = await addin.Client.SearchAndReadAsync(modelNameList, parameters).ConfigureAwait(false);
            if (((JArray)response["listOutput"]).Children().Any())
            {
                return GetAddressBookRecordFromJson((JObject)response["listOutput"][0]);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Any exception is logged and turned into an empty result, so callers never see a failure.
        /// </summary>
        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            try
            {
                var addin = Addin as OtysAddin;
                if (!string.IsNullOrEmpty(searchParameters.Id))
                {
                    // Keeps only the text after the first '/': "Candidate/123" becomes "123".
                    // Without a slash, IndexOf gives -1, so the whole id is used.
                    string id = searchParameters.Id.Substring(searchParameters.Id.IndexOf('/') + 1);
                    var abr = await GetAsync(id).ConfigureAwait(false);
                    return abr == null ? Enumerable.Empty<AddressBookRecord>() : new[] { abr };
                }
                // The subclass conditions are joined with AND, and at most 100 records come back.
                var conditions = GetSearchConditions(searchParameters);
                var parameters = new JsonRpc.SearchParamters
                {
                    what = DefaultFields,
                    condition = new JsonRpc.ConditionList
                    {
                        type = "AND",
                        items = conditions
                    },
                    limit = 100,
                    offset = 0,
                    getTotalCount = 1
                };
                var response = (JArray)((await addin.Client.SearchAndReadAsync(modelNameList, parameters).ConfigureAwait(false))["listOutput"] ?? new JArray());
                using (var results = new BlockingCollection<AddressBookRecord>())
                {
                    var retrievingDescAndImage = new List<Task>();
                    foreach (JObject json in response.Cast<JObject>())
                    {
                        var abr = GetAddressBookRecordFromJson(json);
                        results.Add(abr);
                    }
                    await Task.WhenAll(retrievingDescAndImage).ConfigureAwait(false);
                    return results.ToArray();
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex, nameof(SearchAsync));
                return Enumerable.Empty<AddressBookRecord>();
            }
        }

        public abstract string modelNameList { get; }
        public abstract string modelNameAdd { get; }
        public abstract string photoName { get; }

        /// <summary>
        /// Replaces the whole Person.PhoneNumbers value with an object keyed "1", "2" and so on.
        /// Fields with a null value are skipped and do not use up a key. The exact Phone descriptor
        /// is tagged "primary" and any other phone descriptor "mobile". The top-level phoneNumber
        /// and phoneMobile properties are then removed.
        /// </summary>
        internal void AddPersonPhones(JObject json, AddressBookRecord abr)
        {
            int itter = 1;
            JObject phones = new JObject();
            foreach (var api in abr.GetFields(FieldWellKnownName.Phone))
            {
                if (api.Value != null)
                {
                    JObject phone = new JObject();
                    phone["type"] = api.Descriptor == AddressBookFieldDescriptor.Phone ? "primary" : "mobile";
                    phone["phoneNumber"] = (string)api.Value;
                    phones.Add(itter.ToString(), phone);
                    itter++;
                }
            }
            json["Person"]["PhoneNumbers"] = phones;
            json.Remove("phoneNumber");
            json.Remove("phoneMobile");
        }

        public abstract object DefaultFields { get; }

        public override AddressBookRecord GetAddressBookRecordFromJson(JObject json)
        {
            var addin = Addin as OtysAddin;
            AddressBookRecord abr = base.GetAddressBookRecordFromJson(json);
            foreach(var field in abr.Fields)
            {
                // Only image fields with a non-empty string value are replaced. The others keep
                // what the base mapping set.
                if(field.Descriptor.FieldType == FieldType.Image)
                {
                    string val = field.Value as string;
                    if (val != null && !string.IsNullOrEmpty(val))
                    {
                        string url = "https://" + addin.Settings.Subdomain + ".otysapp.com/fileServiceDownload?ouid=" + abr.Id + "&class=" + photoName + "&mode=1";
                        // DownloadImageAsync is called without await, so the field holds whatever
                        // that call returns.
                        field.Value = addin.Client.DownloadImageAsync(url);
                    }
                }
            }
            // Rebuilds the record so that it is bound to this record type, keeping the id and the
            // updated fields.
            return new AddressBookRecord(this, abr.Id, abr.Fields.ToArray());
        }

        public abstract List<JsonRpc.Condition> GetSearchConditions(SearchParameters searchParameters);
    }
}
