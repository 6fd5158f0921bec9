/*
 * Wraps an activity id as an add-in record, passing the add-in and id to the base record.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.WebCrm.Api
{
    internal class ActivityRecord : AddinRecord
    {
        public ActivityRecord(WebCrmAddin crmAddin, string id) : base(crmAddin, id) { }
    }
}
