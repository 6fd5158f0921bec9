/*
 * Delivers an event bus message to listeners. Handled starts false and is a settable flag that
 * listeners can raise once they have dealt with the message.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    using System;
    using IXRIRIX.Presentation.Services.EventBusMessages;

    public class EventPostedEventArgs : System.EventArgs
    {
        public IEventBusMessage Message { get; }

        public bool Handled { get; set; }

        public EventPostedEventArgs(IEventBusMessage msg)
        {
            Message = msg;
        }
    }
}
