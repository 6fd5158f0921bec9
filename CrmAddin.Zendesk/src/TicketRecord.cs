/*
 * Defines an assembly-internal record type that only forwards its constructor arguments to
 * AddinRecord.
 */
namespace CrmAddin.Zendesk
{
    using IXRIRIX.Common.CrmAddin;

    internal class TicketRecord : AddinRecord
    {
        public TicketRecord(ICrmAddin crmAddin, string id) : base(crmAddin, id)
        {
        }
    }
}
