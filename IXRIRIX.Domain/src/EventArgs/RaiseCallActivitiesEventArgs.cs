/*
 * Event data for ICrmAddinManager.RaiseCallActivities, pairing one merged call with an array of
 * CRM contacts; neither is null-checked.
 */
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.EventArgs
{
    public class RaiseCallActivitiesEventArgs : System.EventArgs
    {
        public RaiseCallActivitiesEventArgs(MergedCallModel call, CrmContactInfoModel[] contacts)
        {
            Call = call;
            Contacts = contacts;
        }

        public MergedCallModel Call { get; }
        public CrmContactInfoModel[] Contacts { get; }
    }
}
