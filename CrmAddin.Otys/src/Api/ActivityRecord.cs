/*
 * Activity record that only passes the add-in and id to AddinRecord.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Otys.Api
{
    class ActivityRecord : AddinRecord
    {
        public ActivityRecord(ICrmAddin crmAddin, string id) : base(crmAddin, id)
        {
        }
    }
}
