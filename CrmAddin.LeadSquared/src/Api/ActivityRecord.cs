/*
 * Record that adds nothing to its AddinRecord base; its constructor only forwards the addin and
 * id.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.LeadSquared.Api
{
    internal class ActivityRecord : AddinRecord
    {
        public ActivityRecord(ICrmAddin crmAddin, string id) : base(crmAddin, id)
        {
        }
    }
}
