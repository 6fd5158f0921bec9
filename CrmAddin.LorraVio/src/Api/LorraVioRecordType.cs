/*
 * Shared base for the add-in's record types, supplying the composite id format and the query
 * helper that SearchAsync implementations run in parallel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.LorraVio.Api
{
    internal abstract class LorraVioRecordType : CrmRecordType
    {
        public abstract string EntityApiEndPoint { get; }

        public abstract string CreateEntityApiEndPoint { get; }

        protected override string IdFormat
        {
            // For a type whose Id is "Contact" this yields "Contact/{0}/{1}/{2}".
            get { return this.Id + "/{0}/{1}/{2}"; }
        }
        public LorraVioRecordType(ICrmAddin addin, string id, string name, bool canCreate) : base(addin, id, name, canCreate, false, null)
        {
        }

        internal async Task GetResults(SearchParameters searchParameters, List<AddressBookRecord> results, string path)
        {
            // A response without a "result" array counts as no hits.
            var array = ((await (Addin as LorraVioAddin).Client.SearchAsync(path).ConfigureAwait(false))["result"] as JArray) ?? new JArray();

            foreach (var json in array.Cast<JObject>())
            {
                var abr = GetAddressBookRecordFromJson(json);
                if (!abr.MatchesSearchParameters(searchParameters))
                    continue;

                // Several GetResults calls may fill the same list at once, so the duplicate-by-Id
                // check and the add happen together under the lock.
                lock (results)
                {
                    if (results.FirstOrDefault(x => x.Id == abr.Id) == null)
                        results.Add(abr);
                }
            }
        }
    }
}
