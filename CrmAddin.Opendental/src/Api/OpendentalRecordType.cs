using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.CrmAddin.Extensions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Opendental.Api
{
    /// <summary>
    /// Base type for OD record types. OD descends from this.
    /// </summary>
    /// <remarks>
    /// Base class for all OD record types. Handles all the base stuff like search and add responses. It also
    /// maps OD account properties to standard address book/CRM properties. The concrete class can specify
    /// other properties that may be of interest.
    /// </remarks>
    internal abstract class OpendentalRecordType : CrmRecordType
    {
        /// <summary>
        /// Extra descriptors cloned from standard ones with new display names, shared by all record
        /// types.
        /// </summary>
        internal static AddressBookFieldDescriptor Mobile = AddressBookFieldDescriptor.Phone.CloneWithNewName("Mobile");
        internal static AddressBookFieldDescriptor WorkPhone = AddressBookFieldDescriptor.Phone.CloneWithNewName("Work Phone");
        internal static AddressBookFieldDescriptor Address2 = AddressBookFieldDescriptor.Street.CloneWithNewName("Address2");

        /// <summary>
        /// Off by default: types cache via one unpaged list call unless they override this.
        /// </summary>
        internal virtual bool SupportDelta => false;

        internal virtual string CacheEndpoint => "";

        /// <summary>
        /// Record ids are the type id, a slash and the native key, e.g. "clinics/7".
        /// </summary>
        protected override string IdFormat => $"{this.Id}/{{0}}";

        /// <summary>
        /// Initializes a new instance of the <see cref="OpendentalRecordType" /> class for record type 'id' with the friendly name 'name'.
        /// </summary>
        /// <param name="addin">The <see cref="T:UC.Common.CrmAddin.ICrmAddin" /> creating this record type.</param>
        /// <param name="id">The id that identifies the record type.</param>
        /// <param name="name">The friendly name of this record type. E.g. "Account"</param>
        /// <param name="canCreate">if set to <c>true</c>, records of this type can be created by the addin.</param>
        /// <param name="relatedDataRecordTypes">The related data record types.</param>
        public OpendentalRecordType(ICrmAddin addin, string id, string name, bool canCreate, params RelatedDataRecordType[] relatedDataRecordTypes) : base(addin, id, name, canCreate, relatedDataRecordTypes: relatedDataRecordTypes)
        {
        }

        /// <summary>
        /// Adds matching records to a dictionary shared by concurrent searches, keyed by native id.
        /// </summary>
        internal async Task GetResults(SearchParameters searchParameters, ConcurrentDictionary<string, AddressBookRecord> results, string searchQuery)
        {
            var task = (this.Addin as OpendentalAddin).Client.SearchAsync(this.Id + "?" + searchQuery).ConfigureAwait(false);
            foreach (var jRecord in (await task).Cast<JObject>())
            {
                var id = (string)jRecord[this.IdProperty];
                var nc = GetAddressBookRecordFromJson(jRecord);
                var matchesSearch = nc.MatchesSearchParameters(searchParameters, AddressBookRecordExtensions.NameMatchFlags.PersonName);

                // TryAdd reserves the key so the first search to find an id keeps it; later
                // duplicates are skipped.
                if (matchesSearch && results.TryAdd(id, default))
                {
                    results[id] = nc;
                }
            }
        }
    }
}
