/*
 * A thin AddinRecord subclass that only passes the addin and id to the base constructor.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Efficy
{
    class ActionRecord : AddinRecord
    {
        public ActionRecord(ICrmAddin crmAddin, string id) : base(crmAddin, id)
        {
        }
    }
}
