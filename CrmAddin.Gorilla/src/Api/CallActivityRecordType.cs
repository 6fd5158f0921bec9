/*
 * Represents one call activity as an add-in record keyed "CallActivity/" plus the given call
 * activity id, which is also kept in CallActivityId.
 */
using IXRIRIX.Common.CrmAddin;

#pragma warning disable 1591 //  Missing XML comment for publicly visible type or member 'Type_or_Member'

namespace CrmAddin.Gorilla.Api
{
    internal class CallActivityRecordType : AddinRecord
    {
        internal string CallActivityId { get; }

        public CallActivityRecordType(ICrmAddin crmAddin, string callActivityId, string abrId) : base(crmAddin, $"CallActivity/{callActivityId}")
        {
            this.CallActivityId = callActivityId;
        }
    }

}
