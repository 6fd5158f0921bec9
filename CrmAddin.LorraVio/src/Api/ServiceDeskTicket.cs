/*
 * Wraps a ticket as an add-in record: the base gets the path "Ticket/" plus the ticket id, and
 * both ids are kept.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.LorraVio.Api
{
    class ServiceDeskTicket : AddinRecord
    {
        internal string TicketId { get; }
        internal string AssociatedRecordId { get; }
        public ServiceDeskTicket(ICrmAddin crmAddin, string ticketId, string abrId) : base(crmAddin,"Ticket/" + ticketId)
        {
            TicketId = ticketId;
            AssociatedRecordId = abrId;
        }
    }
}
