using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Topdesk.Api
{
    /// <summary>
    /// Subclass of AddinRecord that handles our "private" Incident/{id} custom record.
    /// </summary>
    internal class IncidentRecordType : AddinRecord
    {
        internal string IncidentId { get; }

        /// <summary>
        /// The record id is "Incident/" followed by the incident id, e.g. "Incident/42".
        /// </summary>
        public IncidentRecordType(ICrmAddin crmAddin, string incidentId) 
        : base(crmAddin, "Incident/" + incidentId)
        {
            IncidentId = incidentId;
        }
    }
}
