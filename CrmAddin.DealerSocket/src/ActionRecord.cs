/*
 * Adds nothing to AddinRecord; its constructor only forwards the add-in and id to the base.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.DealerSocket
{
    internal class ActionRecord : AddinRecord
    {
        public ActionRecord(ICrmAddin crmAddin, string id)
            : base(crmAddin, id)
        {
        }

    }
}
