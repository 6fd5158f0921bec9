/*
 * Represents an engagement tied to one associated record of a given type, keeping the three parts
 * separately and passing them to the base joined by pipes.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Hubspot
{
    internal class EngagementRecord : AddinRecord
    {
        internal string EngagementId { get; }
        internal string AssociatedRecordId { get; }
        internal string AssociatedRecordTypeId { get; }
        /// <summary>
        /// For engagement 5, record 9 and type 0-1, the base constructor receives the string
        /// 5|9|0-1.
        /// </summary>
        public EngagementRecord(ICrmAddin crmAddin, string engagementId, string abrId, string abrTypeId) : 
            base(crmAddin, engagementId + "|" + abrId + "|" + abrTypeId)
        {
            EngagementId = engagementId;
            AssociatedRecordId = abrId;
            AssociatedRecordTypeId = abrTypeId;
        }
    }
}
