/*
 * Maps one ServiceTitan settings resource, such as "business-units", onto address book records and
 * feeds them to the cache. The constructor fits each instance's field maps to the resource and to
 * the object its address sits under. CacheAsync pages through the settings export from a saved
 * token, queuing inactive records as deletions and active ones as changes. Live search returns
 * nothing.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.ServiceTitan.Api
{
    internal class ServiceTitanSettingsApiRecordType : CrmRecordType, IServiceTitanCacheable
    {
        /// <summary>
        /// A renamed copy of the Street descriptor, so the "streetAddress" property gets its own
        /// field apart from "street"; being static, the same descriptor object is shared by every
        /// instance.
        /// </summary>
        internal static readonly AddressBookFieldDescriptor Street_Address = AddressBookFieldDescriptor.Street.CloneWithNewName("Street Address");

        private readonly string _resource;
        private readonly ServiceTitanApiClient _client;

        public override bool SupportsCreatePhoneActivity => false;
        public override bool SupportsCreatePhoneActivityAndShow => false;

        /// <summary>
        /// Ids are the resource name plus the record key: resource "business-units" and key 7 give
        /// "business-units/7". The doubled braces keep {0} as a placeholder for later formatting.
        /// </summary>
        protected override string IdFormat => $"{_resource}/{{0}}";

        /// <summary>
        /// Reading this throws NotSupportedException, so nothing that uses this type may ask it for
        /// required descriptors.
        /// </summary>
        protected override AddressBookFieldDescriptor[] RequiredDescriptors => throw new NotSupportedException();

        /// <summary>
        /// The "home." entries assume the address sits under a "home" object; the constructor
        /// rewrites or drops them.
        /// </summary>
        protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>
        {
            { "name", AddressBookFieldDescriptor.ContactName },
            { "role", AddressBookFieldDescriptor.ContactType },
            { "email", AddressBookFieldDescriptor.Email },
            { "phoneNumber", AddressBookFieldDescriptor.Phone },
            { "home.unit", AddressBookFieldDescriptor.Building },
            { "home.streetAddress", Street_Address },
            { "home.street", AddressBookFieldDescriptor.Street },
            { "home.city", AddressBookFieldDescriptor.City },
            { "home.state", AddressBookFieldDescriptor.State },
            { "home.zip", AddressBookFieldDescriptor.PostalCode },
            { "home.country", AddressBookFieldDescriptor.Country },
        };

        /// <summary>
        /// Both maps are instance property initializers, so each instance gets its own copies and
        /// the constructor's edits affect only that resource.
        /// </summary>
        protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>
        {
            { AddressBookFieldDescriptor.ContactName, "name" },
            { AddressBookFieldDescriptor.ContactType, "role" },
            { AddressBookFieldDescriptor.Email, "email"  },
            { AddressBookFieldDescriptor.Phone, "phoneNumber"  },
            { AddressBookFieldDescriptor.Building, "home.unit" },
            { Street_Address, "home.streetAddress" },
            { AddressBookFieldDescriptor.Street, "home.street" },
            { AddressBookFieldDescriptor.City, "home.city" },
            { AddressBookFieldDescriptor.State, "home.state" },
            { AddressBookFieldDescriptor.PostalCode, "home.zip" },
            { AddressBookFieldDescriptor.Country, "home.country" },
        };

        internal ServiceTitanSettingsApiRecordType(ServiceTitanAddin addin, string resource, string name, string addressName) : base(addin, resource, name, false, false)
        {
            _client = addin.Client;
            _resource = resource;

            // For business units, "name" is read and written as the company name instead of a
            // contact name, so both directions are switched together.
            if (resource == "business-units")
            {
                PropertyToDescriptorMap["name"] = AddressBookFieldDescriptor.CompanyName;
                DescriptorToPropertyMap.Remove(AddressBookFieldDescriptor.ContactName);
                DescriptorToPropertyMap[AddressBookFieldDescriptor.CompanyName] = "name";
            }

            // With no address object, every "home." path is dropped from both maps, leaving only
            // the top-level fields.
            if (string.IsNullOrEmpty(addressName))
            {
                PropertyToDescriptorMap.RemoveWhere(kvp => kvp.Key.StartsWith("home."));
                DescriptorToPropertyMap.RemoveWhere(kvp => kvp.Value.StartsWith("home."));
            }
            else if (addressName != "home")
            {
                // Substring(4) keeps the dot, so with addressName "address", "home.city" becomes
                // "address.city". The outbound map is overwritten in place. ToArray snapshots the
                // entries because the inbound map is changed inside the loop.
                foreach (var kvp in PropertyToDescriptorMap.Where(kvp => kvp.Key.StartsWith("home.")).ToArray())
                {
                    var prop = addressName + kvp.Key.Substring(4);
                    PropertyToDescriptorMap[prop] = kvp.Value;
                    DescriptorToPropertyMap[kvp.Value] = prop;
                }

                // The old "home." keys are removed only after the loop, since the new keys were
                // added alongside them.
                PropertyToDescriptorMap.RemoveWhere(kvp => kvp.Key.StartsWith("home."));
            }
        }

        // Cached only: these records are found through the cache, not searched live.
        public override Task<IEnumerable<AddressBookRecord>> SearchAsync(SearchParameters searchParameters) => Task.FromResult(Enumerable.Empty<AddressBookRecord>());

        /// <summary>
        /// Returns the token at which the next call should resume; a missing token starts from
        /// 1970-01-01, giving a full export. Adds pass the cancellation token, so a full bounded
        /// queue blocks until space frees or cancellation throws OperationCanceledException.
        /// </summary>
        public async Task<string> CacheAsync(string continuationToken, BlockingCollection<CursorOperation> operations, CancellationToken cancel)
        {
            long deleted = 0, changed = 0;

            if (string.IsNullOrEmpty(continuationToken))
            {
                continuationToken = "1970-01-01";
            }

            while (!cancel.IsCancellationRequested)
            {
                Logger.Info($"Exporting {_resource} modified since {continuationToken}...");

                var response = await _client.ExportAsync("settings/v2", _resource, continuationToken, cancel).ConfigureAwait(false);

                foreach (var json in response.Data)
                {
                    if (cancel.IsCancellationRequested) break;

                    // Inactive records become deletions holding only their id. Every active record
                    // is reported as Changed; this type never emits Added.
                    var active = (bool)json["active"];

                    if (!active)
                    {
                        deleted++;
                        operations.Add(new CursorOperation(CursorOperationType.Deleted, new AddressBookRecord(this, GetAbrIdFromJson(json))), cancel);
                        continue;
                    }

                    changed++;
                    operations.Add(new CursorOperation(CursorOperationType.Changed, GetAddressBookRecordFromJson(json)), cancel);
                }

                // Leaving before the token moves means a page cut short by cancellation is
                // exported again on the next run.
                if (cancel.IsCancellationRequested) break;

                // The token advances on every fully queued page, so a later page, or the next run,
                // resumes after this one.
                continuationToken = response.ContinueFrom;

                if (!response.HasMore) break;
            }

            //note that there is another check in the loop to stop when canceled -- we don't need to repeat the check here.
            Logger.Info($"Finished exporting {_resource}. Added/Changed: {changed}; Deleted: {deleted}. Next export will start from {continuationToken}.");

            // This is the last finished page's ContinueFrom, or the input (or the 1970 default) if
            // no page finished.
            return continuationToken;
        }
    }
}
