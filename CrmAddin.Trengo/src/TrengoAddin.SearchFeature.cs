/*
 * Searches contacts and pages the results in memory, optionally resolving their pictures before
 * returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Trengo
{
    public sealed partial class TrengoAddin
    {
        public async Task<AddressBookRecord[]> Search(IXRIRIX.Common.Core.SearchParameters searchParameters)
        {
            if (searchParameters == null)
            {
                // A null parameter set yields an empty array rather than an exception.
                return Array.Empty<AddressBookRecord>();
            }

            // All matches come back from SearchAsync, and Offset and Count are applied afterwards;
            // for example, offset 20 with count 10 keeps the 21st to the 30th entity.
            IEnumerable<CrmEntity> loadedEntities = await ContactsEntityType.Instance.SearchAsync(this, searchParameters).ConfigureAwait(false);
            IEnumerable<CrmEntity> paginatedEntities = loadedEntities.Skip(searchParameters.Offset).Take(searchParameters.Count);

            AddressBookRecord[] records = paginatedEntities.Select((e) => GetAbrFromCrmEntity(e)).ToArray();

            if (searchParameters.WithPictures)
            {
                // Photo loading for all records runs concurrently, and the array is returned only
                // after every pending image field has been awaited.
                await Task.WhenAll(records.Select((abr) => { try { return AwaitPhotosAsync(abr); } catch (Exception e) { Logger.Exception(e); return Task.CompletedTask; } })).ConfigureAwait(false);
            }

            return records;
        }
    }
}
