/*
 * Event data for CRM lookups by phone number: number and result are fixed, while Call is settable
 * and null unless assigned.
 */
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.EventArgs
{
    public class FetchCrmInfoEventArgs : System.EventArgs
    {
        public PhoneNumberModel Number { get; }
        public CrmContactInfoModel Result { get; }
        public MergedCallModel Call { get; set; }

        public FetchCrmInfoEventArgs(PhoneNumberModel number, CrmContactInfoModel result)
        {
            Number = number;
            Result = result;
        }
    }
}
