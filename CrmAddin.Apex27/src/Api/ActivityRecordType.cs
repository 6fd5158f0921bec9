using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Apex27.Api
{
    /// <summary>
    /// Used by the CreatePhoneActivity methods to represent the 'regarding' of the activity. Never returned as part of a query.
    /// </summary>
    internal class ActivityRecordType : AddinRecord
    {
        internal string ActivityId { get; }
        internal string RelatedId { get; }

        /// <summary>
        /// The record id has the form "Activity/{activityId}/{relatedId}".
        /// </summary>
        public ActivityRecordType(ICrmAddin crmAddin, string activityId, string relatedId) : base(crmAddin, $"Activity/{activityId}/{relatedId}")
        {
            ActivityId = activityId;
            RelatedId = relatedId;
        }
    }
}
