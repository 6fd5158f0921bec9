/*
 * An event bus message that carries either a ContactModel or a CRM address book record, plus an
 * optional call source.
 */
using IXRIRIX.Domain.Models;


namespace IXRIRIX.Presentation.Services.EventBusMessages
{
    public sealed class CrmShowContactEventBusMessage : EventBusMessage
    {
        /// <summary>
        /// Record stays null when the message is built from a contact, and Contact stays null when
        /// it is built from a record.
        /// </summary>
        public CrmShowContactEventBusMessage(ContactModel contact, ICallSourceModel call = null)
        {
            this.Contact = contact;
            this.Call = call;
        }

        public CrmShowContactEventBusMessage(CrmAddressBookRecordModel record, ICallSourceModel call = null)
        {
            this.Record = record;
            this.Call = call;
        }

        public CrmAddressBookRecordModel Record { get; }

        public ContactModel Contact { get; }

        public ICallSourceModel Call { get; }
    }
}
