/*
 * Wraps an activity id as an addin record, adding nothing beyond the base record.
 */
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.JobAdder
{
    class ActivityRecord : AddinRecord
    {
        public ActivityRecord(ICrmAddin crmAddin, string id)
            : base(crmAddin, id)
        {
        }
    }
}
