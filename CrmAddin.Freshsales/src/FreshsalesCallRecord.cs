/*
 * A plain add-in record for a logged call, whose id encodes its browser path.
 */
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;

namespace CrmAddin.Freshsales
{
    class FreshsalesCallRecord : AddinRecord
    {
        internal FreshsalesCallRecord(FreshsalesAddin addin, string id) : base(addin, id)
        {
        }
    }
}
