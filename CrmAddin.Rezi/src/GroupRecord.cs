/*
 * Declares a record type that adds nothing to AddinRecord, passing both constructor arguments to
 * its base.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Rezi.Api
{
    class GroupRecord : AddinRecord
    {
        public GroupRecord(ICrmAddin crmAddin, string id) : base(crmAddin, id)
        {
        }
    }
}
