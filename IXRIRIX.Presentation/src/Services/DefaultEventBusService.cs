/*
 * Publishes each posted message synchronously to EventPosted subscribers, wrapped in
 * EventPostedEventArgs, with no queueing or filtering.
 */
using System;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Services.EventBusMessages;

namespace IXRIRIX.Presentation.Services
{
    public class DefaultEventBusService : IEventBusService
    {
        public void Post(IEventBusMessage obj)
        {
            this.EventPosted.Raise(this, new EventPostedEventArgs(obj));
        }

        public event EventHandler<EventPostedEventArgs> EventPosted;
    }
}
