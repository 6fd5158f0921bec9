/*
 * Event bus message carrying a saved CRM address book record. IsDeleted starts false and can be
 * set after construction to mark a deletion.
 */
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Presentation.Services.EventBusMessages
{
    // ReSharper disable once InconsistentNaming
    public sealed class CrmRecordSavedEventBusMessage : EventBusMessage
    {
        public CrmAddressBookRecordModel Record { get; }

        public bool IsDeleted { get; set; }

        public CrmRecordSavedEventBusMessage(CrmAddressBookRecordModel record)
        {
            Record = record;
        }
    }
}
