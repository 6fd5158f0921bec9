/*
 * Record type that only passes its add-in and id to AddinRecord.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ConnectWise
{
    class ActivityRecord : AddinRecord
    {
        public ActivityRecord(ICrmAddin crmAddin, string id) : base(crmAddin, id) { }
    }
}
