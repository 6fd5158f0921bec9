using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Acumatica.Api
{
    // A phone activity created for a call; its id is "Activity/" plus the activity's note id.
    internal class ActivityRecordType : AddinRecord
    {
        public ActivityRecordType(ICrmAddin crmAddin, string activityId) : base(crmAddin, "Activity/" + activityId)
        {
        }
    }
}
