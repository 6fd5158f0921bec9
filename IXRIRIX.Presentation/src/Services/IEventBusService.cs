/*
 * Posts event bus messages and exposes an event whose arguments describe a posted message.
 */
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Services.EventBusMessages;

namespace IXRIRIX.Presentation.Services
{
    public interface IEventBusService
    {
        void Post(IEventBusMessage obj);
        event System.EventHandler<EventPostedEventArgs> EventPosted;
    }
}
