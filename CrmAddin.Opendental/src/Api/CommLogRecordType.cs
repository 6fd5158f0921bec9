using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Opendental.Api
{
    /// <summary>
    /// A record type that has a parent/child relationship to a call activity CRM record.
    /// </summary>
    /// <remarks>
    /// This doesn't' really have any properties of its own. It is just a holder of the parent activity id.
    /// </remarks>
    internal class CommLogRecordType : AddinRecord
    {
        /// <summary>
        /// Gets the id of the call activity in the CRM.
        /// </summary>
        /// <value>
        /// The id of the call activity in the CRM.
        /// </value>
        internal string CallActivityId { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommLogRecordType" /> class.
        /// </summary>
        /// <param name="crmAddin">The crm addin.</param>
        /// <param name="callActivityId">The id of the call activity in the CRM.</param>
        /// <param name="abrId">The Address Book Record Id</param>
        public CommLogRecordType(ICrmAddin crmAddin, string callActivityId, string abrId) : base(crmAddin, $"CommLog/{callActivityId}")
        {
            // The record id is "CommLog/" plus the call activity id; abrId is not stored.
            CallActivityId = callActivityId;
        }
    }
}
