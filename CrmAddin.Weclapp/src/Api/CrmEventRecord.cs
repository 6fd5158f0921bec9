/*
 * Ties an id to the add-in by handing both to the base record, adding nothing else.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Weclapp.Api
{
    public class CrmEventRecord : AddinRecord
    {
        public CrmEventRecord(WeclappAddin addin, string id)
            : base(addin, id)
        {
        }
    }
}
