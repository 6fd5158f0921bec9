/*
 * Abstract base for Graph activity record types: it registers each type as an Activity and reaches
 * the Graph client through the add-in.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;

using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;

namespace CrmAddin.GraphContacts.Api
{
    public abstract class GraphRelatedActivityRecordType : CrmRelatedRecordType
    {
        protected GraphRelatedActivityRecordType(GraphContactsAddin addin, string id, string name) : base(addin, id, name, RelatedDataKind.Activity) { }

        /// <summary>
        /// The cast throws if Addin is not a GraphContactsAddin.
        /// </summary>
        internal GraphContactsClient Client => ((GraphContactsAddin)Addin).Client;
        internal abstract Task SearchAsync(ConcurrentBag<RelatedDataRecord> results, RelatedSearchParameters search, string[] emailAddresses);
    }
}
