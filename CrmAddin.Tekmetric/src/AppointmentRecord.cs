/*
 * Record for one appointment id, owned by the addin instance passed in.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Tekmetric
{
    internal class AppointmentRecord : AddinRecord
    {
        public AppointmentRecord(TekmetricAddin crmAddin, string id)
            : base(crmAddin, id)
        {
        }
    }
}
