/*
 * Event bus message carrying a CRM add-in action and the call it applies to, both fixed at
 * construction.
 */
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Presentation.Services.EventBusMessages
{
    public sealed class CrmActionEventBusMessage : EventBusMessage
    {
        public CrmAddinActionModel Action { get; }

        public ICallSourceModel Call { get; }

        public CrmActionEventBusMessage(CrmAddinActionModel action, ICallSourceModel call)
        {
            Action = action;
            Call = call;
        }
    }
}
