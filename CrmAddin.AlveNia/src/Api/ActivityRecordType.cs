/*
 * Wraps a created phone activity as an addin record whose id is Activity| followed by the given
 * id.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.AlveNia.Api
{
    internal class ActivityRecordType : AddinRecord
    {
        internal string ActivityId { get; }

        public ActivityRecordType(ICrmAddin crmAddin, string activityId) : base(crmAddin, "Activity|" + activityId)
        {
            ActivityId = activityId;
        }
    }
}
