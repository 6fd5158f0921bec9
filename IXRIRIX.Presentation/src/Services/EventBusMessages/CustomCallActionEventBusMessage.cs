/*
 * An event bus message that carries one custom call action model, set at construction.
 */
using IXRIRIX.Domain.Models;


namespace IXRIRIX.Presentation.Services.EventBusMessages
{
    public class CustomCallActionEventBusMessage : EventBusMessage
    {
        public CustomCallActionEventBusMessage(CustomCallActionModel ccam)
        {
            this.CustomCallAction = ccam;
        }

        public CustomCallActionModel CustomCallAction { get; }
    }
}
