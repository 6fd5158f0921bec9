using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.ZohoDesk
{
    // A call logged in Zoho Desk; its id is "calls|<id>|<web URL>".
    public class ZohoDeskCallRecord : AddinRecord
    {
        public ZohoDeskCallRecord(ICrmAddin addin, string id) : base(addin, id)
        {
        }
    }
}
