/*
 * Builds tenant-scoped URLs for a REST CRM API and maps its JSON records to address-book records.
 * ServiceTitanApiClient turns search, contact, export, note, vendor and record calls into GET or
 * POST requests, and turns every error body into a ServiceTitanApiException.
 * ServiceTitanCrmApiRecordType uses the client in two ways. SearchAsync fetches one page of
 * matches and, for a free-text query, attaches their contacts. CacheAsync walks the export feed
 * from a continuation token, queuing inactive records as deletions and passing active ones through
 * an async collection to a consumer that fetches contacts in batches of 100 before queuing
 * changes, while CreateAsync fills defaults, posts a new record and maps the response back.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.ServiceTitan.Api
{
    internal class ServiceTitanApiClient : BaseJsonApiClient
    {
        /// <summary>
        /// Inserted into every request path after "tenant/", so one client instance serves exactly
        /// one tenant.
        /// </summary>
        private readonly string _tenantId;

        public ServiceTitanApiClient(string tenantId, HttpClient httpClient) : base(httpClient)
        {
            _tenantId = tenantId;
        }

        #region CRM 

        /// <summary>
        /// Searches one CRM resource by any mix of id, name, street and phone, each given criterion
        /// becoming its own query parameter. Example: resource "customers", id 42 and name "Smith"
        /// give crm/v2/tenant/{tenant}/customers?pageSize=50&amp;page=1&amp;ids=42&amp;name=Smith.
        /// </summary>
        internal async Task<ListResponse> FindCrmAsync(string resource,
                                                        long? id = null,
                                                        string name = null,
                                                        string street = null,
                                                        string phone = null,
                                                        int page = 1,
                                                        int pageSize = 50)
        {
            // At least one criterion is required, and empty strings count as missing, so a call
            // with only paging values throws before any request is sent.
            if (id == null && string.IsNullOrEmpty(name) && string.IsNullOrEmpty(street) && string.IsNullOrEmpty(phone))
            {
                throw new ArgumentException("You can only search by id, name, address, or telephone number.");
            }

            // The collection returned here URL-encodes its pairs in ToString, so names or phones
            // with spaces or symbols are escaped in the final query.
            var parameters = HttpUtility.ParseQueryString(string.Empty);
            // Invariant culture keeps the numbers free of locale-specific formatting.
            parameters["pageSize"] = Convert.ToString(pageSize, CultureInfo.InvariantCulture);
            parameters["page"] = Convert.ToString(page, CultureInfo.InvariantCulture);
            if (id != null)
            {
                parameters["ids"] = Convert.ToString(id.Value, CultureInfo.InvariantCulture);
            }
            if (!string.IsNullOrEmpty(name))
            {
                parameters["name"] = name;
            }
            if (!string.IsNullOrEmpty(street))
            {
                parameters["street"] = street;
            }
            if (!string.IsNullOrEmpty(phone))
            {
                parameters["phone"] = phone;
            }
            // Deserializes only the single requested page; following HasMore and ContinueFrom is
            // left to the caller.
            return await GetAsync<ListResponse>(string.Format("crm/v2/tenant/{0}/{1}?{2}", _tenantId, resource, parameters)).ConfigureAwait(false);
        }

        /// <summary>
        /// Fetches contacts for several records of one resource in a single request. The filter
        /// name drops the resource's last character and appends "Ids", so resource "customers" with
        /// ids 3 and 7 gives customerIds=3,7. An empty resource string makes Substring throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal async Task<ListResponse> GetCrmContactsAsync(string resource,
                                                                IEnumerable<long> ids,
                                                                int page = 1,
                                                                int pageSize = 50,
                                                                CancellationToken cancel = default)
        {
            var parameters = HttpUtility.ParseQueryString(string.Empty);
            parameters["pageSize"] = Convert.ToString(pageSize, CultureInfo.InvariantCulture);
            parameters["page"] = Convert.ToString(page, CultureInfo.InvariantCulture);
            parameters[resource.Substring(0, resource.Length - 1) + "Ids"] = string.Join(",", ids);

            return await GetAsync<ListResponse>(string.Format("crm/v2/tenant/{0}/{1}/contacts?{2}", _tenantId, resource, parameters), cancel).ConfigureAwait(false);
        }

        /// <summary>
        /// Reads one page of the export feed for a resource under the given API path. from is the
        /// continuation value and is passed through unchanged apart from URL encoding; callers loop
        /// on HasMore and feed ContinueFrom back in.
        /// </summary>
        internal async Task<ListResponse> ExportAsync(string apiPath, string resource,  string from, CancellationToken cancel = default)
        {
            var parameters = HttpUtility.ParseQueryString(string.Empty);
            parameters["from"] = from;
            return await GetAsync<ListResponse>(string.Format("{0}/tenant/{1}/export/{2}?{3}", apiPath, _tenantId, resource, parameters), cancel).ConfigureAwait(false);
        }

        /// <summary>
        /// Posts {"text": text} to the resource's notes sub-path; the response body is not read.
        /// </summary>
        internal async Task CreateCrmNoteAsync(string resource, string text)
        {
            await PostAsync("crm/v2/tenant/" + _tenantId + "/" + resource + "/notes", new { text = text }).ConfigureAwait(false);
        }

        /// <summary>
        /// Lists vendors changed on or after the given value, one page at a time; unlike the other
        /// calls, this path is fixed to inventory/v2.
        /// </summary>
        internal async Task<ListResponse> GetVendorsAsync(string modifiedOnOrAfter, int page, int pageSize, CancellationToken cancellationToken)
        {
            var parameters = HttpUtility.ParseQueryString(string.Empty);
            parameters["modifiedOnOrAfter"] = modifiedOnOrAfter;
            parameters["page"] = Convert.ToString(page, CultureInfo.InvariantCulture);
            parameters["pageSize"] = Convert.ToString(pageSize, CultureInfo.InvariantCulture);
            return await GetAsync<ListResponse>(string.Format("inventory/v2/tenant/{0}/vendors?{1}", _tenantId, parameters), cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Posts the JSON as-is to apiPath/tenant/{tenant}/resource and returns the response body
        /// as the created record.
        /// </summary>
        internal async Task<JObject> CreateRecordAsync(string apiPath, string resource, JObject json)
        {
            return await PostAsync<JObject>(apiPath + "/tenant/" + _tenantId + "/" + resource, json).ConfigureAwait(false);
        }

        /// <summary>
        /// Fetches one record by numeric id from apiPath/tenant/{tenant}/resource/id.
        /// </summary>
        internal async Task<JObject> GetRecordAsync(string apiPath, string resource, long id)
        {
            return await GetAsync<JObject>(string.Format("{0}/tenant/{1}/{2}/{3}", apiPath, _tenantId, resource, id)).ConfigureAwait(false);
        }

        /// <summary>
        /// Turns every failed response into a ServiceTitanApiException and always returns true, so
        /// this method never declines a failure. The body must be a JSON object, because
        /// JObject.Parse throws on anything else.
        /// </summary>
        protected override bool TryGetApiSpecificException(HttpResponseException hrx, out Exception apiException)
        {
            var json = JObject.Parse(hrx.Content);
            // The title is the default message; it is null when the body has no title.
            var message = (string)json["title"];
            if (json.TryGetValue("errors", out var error) && error.Type == JTokenType.Object)
            {
                // Flattens the errors object: a property value that is an array contributes its
                // string items, and any other value contributes itself. Example:
                // {"name":["Required"],"zip":["Bad","Too long"]} yields three messages.
                var detailedMessagesArray = ((JObject)error).Properties().Select(p=>p.Value).SelectMany(e => e.Type == JTokenType.Array ? ((JArray)e).Children<JValue>().Select(v => (string)v) : new[] { (string)e });
                // With exactly one detailed message the title is kept. Only two or more messages
                // replace it, joined one per line.
                if (detailedMessagesArray.Count() > 1)
                {
                    message = string.Join(Environment.NewLine, detailedMessagesArray);
                }
            }
            apiException = new ServiceTitanApiException(message, hrx);

            return true;
        }
        #endregion
    }

    /// <summary>
    /// Address-book record type backed by one CRM resource under crm/v2. Its ids have the form
    /// resource/number; records are read through search or export and written through CreateAsync.
    /// </summary>
    internal class ServiceTitanCrmApiRecordType : CrmRecordType, IServiceTitanCacheable
    {
        protected readonly ServiceTitanApiClient _client;
        protected readonly ServiceTitanSettings _settings;
        private readonly string _resource;
        /// <summary>
        /// Every export and create call made by this type uses this fixed path.
        /// </summary>
        private readonly string _apiPath = "crm/v2";

        /// <summary>
        /// When false, SearchAsync returns no records without calling the API.
        /// </summary>
        internal bool SupportsSearch { get; private set; }

        internal ServiceTitanCrmApiRecordType(ServiceTitanAddin addin, string resource, string name, bool canSearch)
                            : base(addin, resource, name, false, false, null, false)
        {
            _resource = resource;
            _client = addin.Client;
            _settings = addin.Settings;
            SupportsSearch = canSearch;
        }

        /// <summary>
        /// Record ids are the resource name, a slash and the numeric id, for example customers/42;
        /// SearchAsync parses this same form back.
        /// </summary>
        protected override string IdFormat => _resource + "/{0}";

        protected override AddressBookFieldDescriptor[] RequiredDescriptors
        {
            get
            {
                // Only the contact name is listed as required; CreateAsync pads blank address
                // parts itself.
                return new[] { AddressBookFieldDescriptor.ContactName };
            }
        }

        /// <summary>
        /// Turns Phone, Email, Fax and MobilePhone entries of a record's contacts array into fields
        /// whose ids are built from each entry's memo. MobilePhone entries share the Phone
        /// descriptor but get a distinct id prefix, so they do not collide with plain phones.
        /// </summary>
        protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions => new List<DynamicDescriptorDefinition> {
            new DynamicDescriptorDefinition { BaseDescriptor = AddressBookFieldDescriptor.Phone, AbfdIdExpression="Phone_@(path:{memo})",  AbfValueExpression="@(path:{value})",  Selector ="contacts[?(@.type=='Phone')]" },
            new DynamicDescriptorDefinition { BaseDescriptor = AddressBookFieldDescriptor.Email, AbfdIdExpression="Email_@(path:{memo})",  AbfValueExpression="@(path:{value})",  Selector ="contacts[?(@.type=='Email')]" },
            new DynamicDescriptorDefinition { BaseDescriptor = AddressBookFieldDescriptor.Fax, AbfdIdExpression="Fax_@(path:{memo})",  AbfValueExpression="@(path:{value})",  Selector ="contacts[?(@.type=='Fax')]" },
            new DynamicDescriptorDefinition { BaseDescriptor = AddressBookFieldDescriptor.Phone, AbfdIdExpression="Mobile_Phone_@(path:{memo})",  AbfValueExpression="@(path:{value})",  Selector ="contacts[?(@.type=='MobilePhone')]" }
        };

        /// <summary>
        /// Maps dotted JSON paths of a record to descriptors. The reverse map below must stay its
        /// exact inverse, so that a value read from a property is written back to that same
        /// property.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            { "address.unit", AddressBookFieldDescriptor.Building },
            { "address.street", AddressBookFieldDescriptor.Street },
            { "address.city", AddressBookFieldDescriptor.City },
            { "address.state", AddressBookFieldDescriptor.State },
            { "address.zip", AddressBookFieldDescriptor.PostalCode },
            { "address.country", AddressBookFieldDescriptor.Country },
            { "name", AddressBookFieldDescriptor.ContactName },
            { "type", AddressBookFieldDescriptor.ContactType }
        };

        /// <summary>
        /// Inverse of the map above: for example, PostalCode pairs with address.zip and Building
        /// with address.unit.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            { AddressBookFieldDescriptor.Building, "address.unit" },
            { AddressBookFieldDescriptor.Street, "address.street" },
            { AddressBookFieldDescriptor.City, "address.city" },
            { AddressBookFieldDescriptor.State, "address.state" },
            { AddressBookFieldDescriptor.PostalCode, "address.zip" },
            { AddressBookFieldDescriptor.Country, "address.country" },
            { AddressBookFieldDescriptor.ContactName, "name" },
            { AddressBookFieldDescriptor.ContactType, "type" }
        };

        /// <summary>
        /// Runs one search request and maps each returned JSON record to an address-book record;
        /// contacts are attached only when a free-text query is present.
        /// </summary>
        public override async Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters)
        {
            if (!SupportsSearch)
            {
                return Enumerable.Empty<AddressBookRecord>();
            }

            // An id counts only if it has this type's prefix and a numeric tail. "customers/42"
            // yields 42, while another resource's id or "customers/abc" leaves id null, so the
            // search uses the other criteria.
            long? id = null;
            if (!string.IsNullOrEmpty(searchParameters.Id)
                && searchParameters.Id.StartsWith(_resource + "/")
                && long.TryParse(searchParameters.Id.Substring(_resource.Length + 1), out var tmpId))
            {
                id = tmpId;
            }

            // Fetches everything up to the end of the requested window in one first page. Offset
            // 20 and Count 10 give pageSize 30 on page 1, so records from the first up to the
            // thirtieth come back and none are skipped in this method.
            var pageSize = searchParameters.Offset + searchParameters.Count;
            // Names and places are trimmed, empty ones dropped, and the rest joined with spaces.
            // If all are empty and there is no id or phone, FindCrmAsync throws ArgumentException.
            var searchResult = await _client.FindCrmAsync(resource: _resource,
                                                        id: id,
                                                        name: string.Join(" ", searchParameters.Names.SelectNonEmptyAndTrim()),
                                                        street: string.Join(" ", searchParameters.Places.SelectNonEmptyAndTrim()),
                                                        phone: searchParameters.TelephoneNumber?.DialString,
                                                        page: 1,
                                                        pageSize: pageSize).ConfigureAwait(false);

            if (!string.IsNullOrEmpty(searchParameters.Query) && searchResult.Data.Length > 0)
            {
                // The foreign-key property on each contact is the type's Name lowercased plus
                // "Id"; for example, Name "Customer" gives customerId.
                var idProperty = Name.ToLower() + "Id";
                var ids = searchResult.Data.Select(j => (long)j["id"]).ToArray();
                // Only the first page of up to 1000 contacts is read for the matched ids.
                var contactsResult = await _client.GetCrmContactsAsync(_resource, ids, 1, 1000).ConfigureAwait(false);
                // Each contact must hold a numeric value under idProperty; a missing one makes the
                // long cast throw.
                var contactLookup = contactsResult.Data.ToLookup(contact => (long)contact[idProperty]);
               
                var et = searchResult.Data;
                foreach (var e in et)
                {
                    var id2 = (long)e["id"];
                    // The lookup returns an empty sequence for a record with no contacts, so every
                    // record gets a contacts array, possibly empty. JObject.Add throws if the
                    // record already has a contacts property.
                    var contacts = contactLookup[id2];
                    e.Add("contacts", new JArray(contacts));
                }
            }
            
            // Mapping is deferred, so records are converted each time the returned sequence is
            // enumerated.
            return searchResult.Data.Select(j => GetAddressBookRecordFromJson(j));
        }

        /// <summary>
        /// Incrementally exports this resource from continuationToken and returns the token to
        /// resume from next time. Deleted operations are posted directly, and Changed ones go
        /// through GetContactsForResourcesAsync. The consumer task starts before the first export,
        /// so contact lookups overlap with later export pages.
        /// </summary>
        public async Task<string> CacheAsync(string continuationToken, System.Collections.Concurrent.BlockingCollection<CursorOperation> operations, CancellationToken cancel)
        {
            var deleted = 0L;
            var changed = 0L;
            if (string.IsNullOrEmpty(continuationToken))
            {
                // With no saved token the export starts from the Unix epoch date, so every record
                // modified since then is exported.
                continuationToken = "1970-01-01";
            }

            // Active records flow to the consumer only through this collection.
            var modifiedResources = new Nito.AsyncEx.AsyncCollection<JObject>();
            var consumerTask = GetContactsForResourcesAsync(modifiedResources, operations, cancel);
            while (!cancel.IsCancellationRequested)
            {
                Logger.Info($"Exporting {_resource} modified since {continuationToken}...");
                var exportResult = await _client.ExportAsync(_apiPath, _resource, continuationToken, cancel).ConfigureAwait(false);
                foreach (var et in exportResult.Data)
                {
                    if (cancel.IsCancellationRequested)
                    {
                        break;
                    }
                    // A record whose active flag is false is reported as deleted by id only; the
                    // bool cast throws if the flag is missing.
                    if (!(bool)et["active"])
                    {
                        deleted++;
                        operations.Add(new CursorOperation(CursorOperationType.Deleted, new AddressBookRecord(this, GetAbrIdFromJson(et))), cancel);
                    }
                    else
                    {
                        changed++;
                        // The record is counted as changed when it is queued here, before its
                        // contacts are fetched.
                        modifiedResources.Add(et);
                    }
                }
                if (cancel.IsCancellationRequested)
                {
                    break;
                }
                // Updated only once the whole page is queued, so a cancel partway through the page
                // leaves the token where it was.
                continuationToken = exportResult.ContinueFrom;
                if (!exportResult.HasMore)
                {
                    break;
                }
            }
            // Completing the collection lets the consumer leave its loop and flush its last
            // partial batch. Awaiting it afterwards surfaces any consumer exception and, without
            // cancellation, ensures every Changed operation is queued before the token is
            // returned.
            modifiedResources.CompleteAdding();
            await consumerTask.ConfigureAwait(false);

            Logger.Info($"Finished exporting {_resource}. Added/Changed: {changed}; Deleted: {deleted}. Next export will start from {continuationToken}.");
            // After a cancel, this is the token from the last fully queued page, or the starting
            // token if no page finished.
            return continuationToken;
        }

        /// <summary>
        /// Consumes active records, groups them into batches of up to 100, fetches every contact
        /// page for a batch, attaches the contacts and queues one Changed operation per record.
        /// Example: 250 records produce batches of 100 and 100, then a final 50 flushed once the
        /// producer completes.
        /// </summary>
        private async Task GetContactsForResourcesAsync(Nito.AsyncEx.AsyncCollection<JObject> resourceProducer, BlockingCollection<CursorOperation> operations, CancellationToken cancel)
        {
            // The contact foreign key is the resource name minus its last character plus "Id", the
            // same form GetCrmContactsAsync uses for its filter; for example, customers gives
            // customerId.
            var idProperty = _resource.Substring(0, _resource.Length - 1) + "Id";
            var resources = new Dictionary<long, JObject>(100);
            var complete = false;
            while (!cancel.IsCancellationRequested && !complete)
            {
                try
                {
                    var resource = await resourceProducer.TakeAsync(cancel).ConfigureAwait(false);
                    // Ids must be unique within a batch, because Dictionary.Add throws on a
                    // repeat.
                    resources.Add((long)resource["id"], resource);
                }
                catch (InvalidOperationException)
                {
                    // The catch treats InvalidOperationException from TakeAsync as the producer
                    // having completed, which ends the loop after one last flush.
                    complete = true;
                }
                if (cancel.IsCancellationRequested)
                {
                    break;
                }
                // A batch is flushed at exactly 100 ids, which also caps the id list in the
                // contacts URL, or on completion if any records are left.
                if (resources.Count == 100 || (complete && resources.Count > 0))
                {
                    var contacts = new List<JObject>();
                    var pageNumber = 1;
                    while (!cancel.IsCancellationRequested)
                    {
                        Logger.Info($"Getting page {pageNumber} of contacts for {resources.Count} modified {_resource}...");
                        // Pages through contacts at 1000 per page with the same id set until
                        // HasMore is false.
                        var contactResult = await _client.GetCrmContactsAsync(_resource, resources.Keys, pageNumber++, 1000, cancel).ConfigureAwait(false);
                        contacts.AddRange(contactResult.Data);
                        if (!contactResult.HasMore)
                        {
                            break;
                        }
                    }

                    Logger.Info($"Got {contacts.Count} contacts for {resources.Count} modified {_resource}.");
                    // Groups contacts by owning record id; a record without contacts gets an empty
                    // array from the lookup.
                    var contactLookup = contacts.ToLookup(contact => (long)contact[idProperty]);
                    foreach (var et in resources)
                    {
                        if (cancel.IsCancellationRequested)
                        {
                            break;
                        }
                        et.Value.Add("contacts", new JArray(contactLookup[et.Key]));
                        // Passing cancel lets a wait on a full operations collection end with
                        // OperationCanceledException.
                        operations.Add(new CursorOperation(CursorOperationType.Changed, GetAddressBookRecordFromJson(et.Value)), cancel);
                    }
                    // Clearing lets the dictionary be reused for the next batch; after a mid-batch
                    // cancel, the records not yet queued are dropped.
                    resources.Clear();
                }
            }

            Logger.Info($"Finished getting contacts for modified {_resource}.");
        }

        /// <summary>
        /// Normalizes the contact type, pads blank address parts, builds the address, location and
        /// contacts JSON, posts it, and maps the server's response into a new record.
        /// </summary>
        public async Task<AddressBookRecord> CreateAsync(AddressBookRecord abr)
        {
            // Any casing of "commercial" becomes "Commercial"; everything else, including null,
            // becomes "Residential".
            var contactType = (abr.ContactType?.ToUpperInvariant() == "COMMERCIAL" ? "Commercial" : "Residential");
            abr.SetValue(FieldWellKnownName.ContactType, contactType);
            foreach (var key in new[] { FieldWellKnownName.Street, FieldWellKnownName.City, FieldWellKnownName.State, FieldWellKnownName.Country, FieldWellKnownName.PostalCode })
            {
                // Each blank or whitespace-only address part is replaced by "." so that the posted
                // address carries a non-empty value for it.
                if (string.IsNullOrWhiteSpace(abr.GetValue<string>(key)))
                {
                    abr.SetValue(key, ".");
                }
            }

            var json = GetJsonFromAddressBookRecord(abr);
            // request is sent as an explicit JSON null.
            json.Add("request", JValue.CreateNull());
            // Creates one location holding the contact name and the address content;
            // json["address"] has to be present here, built from the mapped address fields.
            json.Add("locations", new JArray(new JObject(new JProperty("name", abr.ContactName), new JProperty("address", json["address"]))));

            // The contact type is the descriptor id after its first '#' with underscores removed,
            // so an id "x#Mobile_Phone" gives "MobilePhone". An id without '#' is used whole,
            // since IndexOf returns -1. Only non-blank string values are sent.
            var contacts = new List<JObject>(abr.GetFields(FieldWellKnownName.Phone, FieldWellKnownName.Email, FieldWellKnownName.Phone)
                .Where(f => f.Value is string s && !string.IsNullOrWhiteSpace(s))
                .Select(f => new JObject(new JProperty("type", f.Descriptor.Id.Substring(f.Descriptor.Id.IndexOf('#') + 1).Replace("_", "")),
                                        new JProperty("value", (string)f.Value))));
            // contacts is omitted entirely when no field has a value.
            if (contacts.Count > 0)
            {
                json.Add("contacts", new JArray(contacts));
            }
            // The returned record is built from the server's response rather than from the input
            // record.
            json = await _client.CreateRecordAsync(_apiPath, _resource, json).ConfigureAwait(false);
            return GetAddressBookRecordFromJson(json);
        }
    }
}
