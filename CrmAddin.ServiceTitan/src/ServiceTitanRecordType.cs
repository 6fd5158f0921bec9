/*
 * Serves as the base for record types read from a tenant export feed. Subclasses supply the API
 * path and resource, and CacheAsync walks the feed page by page, queuing Deleted operations for
 * inactive records and Changed operations for active ones. Progress lives in the settings'
 * per-resource continuation token, which is read for each page and advanced after each fully
 * queued page.
 */
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ServiceTitan.Api
{
    internal abstract class ServiceTitanRecordType : CrmRecordType
    {
        protected readonly ServiceTitanApiClient _client;
        protected readonly ServiceTitanSettings _settings;

        internal abstract string ApiPath { get; }

        internal abstract string Resource { get; }

        protected override string IdFormat => Resource + "/{0}";

        protected ServiceTitanRecordType(ServiceTitanAddin addin, string id, string name, bool canCreate)
            : base(addin, id, name, canCreate, false, null, false)
        {
            _client = addin.Client;
            _settings = addin.Settings;
        }

        public virtual async Task CacheAsync(BlockingCollection<CursorOperation> ops, CancellationToken cancel)
        {
            while (!cancel.IsCancellationRequested)
            {
                // The token is read from settings on every pass, so each request continues from
                // the value stored after the previous page.
                var exportResult = await _client.ExportAsync(ApiPath, Resource, _settings.ContinuationTokens[Resource], cancel).ConfigureAwait(false);
                foreach (var et in exportResult.Data)
                {
                    if (cancel.IsCancellationRequested)
                    {
                        break;
                    }
                    // Unlike the CRM record type, this one fetches no contacts; active records are
                    // queued straight from the export JSON, and a missing active flag makes the
                    // cast throw.
                    if (!(bool)et["active"])
                    {
                        ops.Add(new CursorOperation(CursorOperationType.Deleted, new AddressBookRecord(this, GetAbrIdFromJson(et))), cancel);
                    }
                    else
                    {
                        ops.Add(new CursorOperation(CursorOperationType.Changed, GetAddressBookRecordFromJson(et)), cancel);
                    }
                }
                // Stored only once the whole page is queued, so a cancel partway through the page
                // leaves the saved token where it was.
                if (cancel.IsCancellationRequested)
                {
                    break;
                }
                _settings.ContinuationTokens[Resource] = exportResult.ContinueFrom;
                if (!exportResult.HasMore)
                {
                    break;
                }
            }
        }

    }
}
