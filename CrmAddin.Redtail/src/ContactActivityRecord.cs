using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Redtail
{
    /// <summary>
    /// A phone activity logged for a contact; its id is "activity/contact", and it is shown on the contact's activities page.
    /// </summary>
    internal class ContactActivityRecord : AddinRecord
    {
        public ContactActivityRecord(ICrmAddin addin, string activityId, string contactId) : base(addin, activityId + "/" + contactId)
        {
        }
    }
}
