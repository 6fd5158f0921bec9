/*
 * Event bus message announcing a newly created CRM add-in, holding the add-in given.
 */
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Presentation.Services.EventBusMessages
{
    public class CrmNewAddinCreatedEventBusMessage : EventBusMessage
    {
        public CrmAddinModel Addin { get; }

        public CrmNewAddinCreatedEventBusMessage(CrmAddinModel addin)
        {
            Addin = addin;
        }
    }
}
