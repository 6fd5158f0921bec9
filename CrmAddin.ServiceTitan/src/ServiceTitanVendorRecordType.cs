/*
 * Represents ServiceTitan inventory vendors as address book records, keeping them in the cache and
 * creating new ones. CacheAsync requests pages of 1,000 vendors modified since a saved timestamp,
 * queuing inactive vendors as deletions and sorting active ones into additions or changes by
 * creation time. CreateAsync fills blank address and company fields, posts the vendor with fixed
 * defaults, then reads it back so the returned record reflects what was stored. Live search
 * returns nothing; vendors are found through the cache.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.ServiceTitan.Api
{
    internal class ServiceTitanVendorRecordType : CrmRecordType, IServiceTitanCacheable, IServiceTitanCreatable
    {
        private readonly ServiceTitanApiClient _client;
        /// <summary>
        /// API path used by both the create and the read-back calls in CreateAsync.
        /// </summary>
        private readonly string _apiPath = "inventory/v2";

        /// <inheritdoc />
        public ServiceTitanVendorRecordType(ServiceTitanAddin addin) : base(addin, "vendors", "Vendor", true, false)
        {
            _client = addin.Client;
        }

        public override bool SupportsCreatePhoneActivity => false;

        public override bool SupportsCreatePhoneActivityAndShow => false;

        /// <summary>
        /// Company name is the only descriptor this type declares as required.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors => new[]
        {
            AddressBookFieldDescriptor.CompanyName,
        };

        protected override string IdFormat => "vendors/{0}";

        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            { "address.unit", AddressBookFieldDescriptor.Building },
            { "address.street", AddressBookFieldDescriptor.Street },
            { "address.city", AddressBookFieldDescriptor.City },
            { "address.state", AddressBookFieldDescriptor.State },
            { "address.zip", AddressBookFieldDescriptor.PostalCode },
            { "address.country", AddressBookFieldDescriptor.Country },
            { "name", AddressBookFieldDescriptor.CompanyName },
            { "memo", AddressBookFieldDescriptor.Notes },
            { "contactInfo.firstName", AddressBookFieldDescriptor.FirstName },
            { "contactInfo.lastName", AddressBookFieldDescriptor.LastName },
            { "contactInfo.phone", AddressBookFieldDescriptor.Phone },
            { "contactInfo.email", AddressBookFieldDescriptor.Email },
            { "contactInfo.fax", AddressBookFieldDescriptor.Fax },
        };

        /// <summary>
        /// Contact fields map outgoing to their "contactInfo." paths, so they are written inside
        /// the contact info of the JSON.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            { AddressBookFieldDescriptor.Building, "address.unit" },
            { AddressBookFieldDescriptor.Street, "address.street" },
            { AddressBookFieldDescriptor.City, "address.city" },
            { AddressBookFieldDescriptor.State, "address.state" },
            { AddressBookFieldDescriptor.PostalCode, "address.zip" },
            { AddressBookFieldDescriptor.Country, "address.country" },
            { AddressBookFieldDescriptor.CompanyName, "name" },
            { AddressBookFieldDescriptor.Notes, "memo" },
            { AddressBookFieldDescriptor.FirstName, "contactInfo.firstName" },
            { AddressBookFieldDescriptor.LastName, "contactInfo.lastName" },
            { AddressBookFieldDescriptor.Phone, "contactInfo.phone" },
            { AddressBookFieldDescriptor.Email, "contactInfo.email" },
            { AddressBookFieldDescriptor.Fax, "contactInfo.fax" },
        };

        // Cached only: these records are found through the cache, not searched live.
        public override Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters) => Task.FromResult(Enumerable.Empty<AddressBookRecord>());

        public async Task<string> CacheAsync(string continuationToken, BlockingCollection<CursorOperation> operations, CancellationToken cancel)
        {
            long deleted = 0, added = 0, changed = 0;

            if (string.IsNullOrEmpty(continuationToken))
            {
                // The default is a full round-trip UTC timestamp, so it parses below and fetches
                // every vendor.
                continuationToken = "1970-01-01T00:00:00Z";
            }

            // RoundtripKind keeps the kind from the string; a "Z" suffix, as in the default and in
            // the "O" tokens this method returns, yields a UTC value.
            var lastCache = DateTime.Parse(continuationToken, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            var page = 1;
            // Captured before the first request, so any vendor modified after this moment falls at
            // or after the next token.
            var runStart = DateTime.UtcNow;

            while (!cancel.IsCancellationRequested)
            {
                Logger.Info($"Cachinge page {page} of vendors modified since {continuationToken}...");

                // The same token is sent for every page and only the page number advances, so the
                // modified-since filter stays fixed for the whole run.
                var res = await _client.GetVendorsAsync(continuationToken, page, 1_000, cancel).ConfigureAwait(false);

                foreach (var json in res.Data)
                {
                    if (cancel.IsCancellationRequested) break;

                    var active = (bool)json["active"];

                    if (!active)
                    {
                        deleted++;
                        operations.Add(new CursorOperation(CursorOperationType.Deleted, new AddressBookRecord(this, GetAbrIdFromJson(json))), cancel);
                        continue;
                    }

                    // A vendor created after the previous run's start is new to the cache and
                    // becomes Added; one created earlier but modified since becomes Changed. With
                    // the default token, every active vendor created after 1970 is Added.
                    var created = (DateTime)json["createdOn"];

                    CursorOperationType op;
                    if (created > lastCache)
                    {
                        added++;
                        op = CursorOperationType.Added;
                    }
                    else
                    {
                        changed++;
                        op = CursorOperationType.Changed;
                    }

                    operations.Add(new CursorOperation(op, GetAddressBookRecordFromJson(json)), cancel);
                }

                // A page cut short by cancellation still reaches here; the while condition then
                // ends the loop.
                if (!res.HasMore) break;

                page++;
            }

            // The next start is the time the run began rather than a server token, so anything
            // changed while paging is fetched again next run.
            var next = cancel.IsCancellationRequested ? continuationToken : runStart.ToString("O");
            Logger.Info($"Finished caching vendors. Added: {added}; Changed: {changed}; Deleted: {deleted}. Next cache will start from {next}.");

            //note that when canceled, the next run starts again from this run's starting token.
            return next;
        }

        public async Task<AddressBookRecord> CreateAsync(AddressBookRecord abr)
        {
            // Blank or whitespace-only fields are set to "." on the caller's record itself, so
            // each is sent non-empty, and the record keeps the period if the read-back fails.
            foreach (var wkn in new[]
            {
                FieldWellKnownName.Address,
                FieldWellKnownName.City,
                FieldWellKnownName.State,
                FieldWellKnownName.PostalCode,
                FieldWellKnownName.Country,
                FieldWellKnownName.CompanyName
            })
            {
                if (string.IsNullOrWhiteSpace(abr.GetValue<string>(wkn))) abr.SetValue(wkn, ".");
            }

            var json = GetJsonFromAddressBookRecord(abr);
            // Fixed defaults for every new vendor: active, no request, zero tax rate, not truck
            // replenishment, restricted mobile creation. None of these names is a mapped path, so
            // they don't clash with the record's fields.
            json.Add("active", true);
            json.Add("request", JValue.CreateNull());
            json.Add("taxRate", 0.0);
            json.Add("isTruckReplenishment", false);
            json.Add("restrictedMobileCreation", true);

            // Failures of the create call are not caught here and reach the caller.
            json = await _client.CreateRecordAsync(_apiPath, Id, json).ConfigureAwait(false);

            try
            {
                // Reading back by the new id makes the result carry the server's stored values,
                // not just what was sent.
                json = await _client.GetRecordAsync(_apiPath, Id, (long)json["id"]).ConfigureAwait(false);

                return GetAddressBookRecordFromJson(json);
            }
            catch (ServiceTitanApiException e)
            {
                Logger.Warning("Failed to retrieve new Vendor record: " + e.Message);
                // If the read-back fails, json still holds the create response, so its id is
                // assigned to the caller's record and that is returned; other exception types are
                // not caught.
                return abr.AssignId(GetAbrIdFromJson(json));
            }
        }
    }
}
