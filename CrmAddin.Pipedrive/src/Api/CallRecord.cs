using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Pipedrive.Api
{
    // The call activity that CreatePhoneActivity logged.
    internal class CallRecord : AddinRecord
    {
        public CallRecord(ICrmAddin addin, string id) : base(addin, id)
        {
        }
    }
}
