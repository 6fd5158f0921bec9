/*
 * Passes the base an ID joining log and contact IDs, e.g. "7" and "42" give "7:42".
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Mindbody
{
    public class MindbodyContactLogRecord : AddinRecord
    {
        public MindbodyContactLogRecord(MindbodyAddin crmAddin, string contactId, string contactLogId)
            : base(crmAddin, contactLogId + ":" + contactId)
        {
        }
    }
}
