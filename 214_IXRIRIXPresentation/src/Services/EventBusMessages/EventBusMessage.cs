using System;


namespace IXRIRIX.Presentation.Services.EventBusMessages
{
    public abstract class EventBusMessage : IEventBusMessage
    {
        /// <summary>
        /// Expression-bodied, so every read yields a fresh identifier; two reads of the same
        /// message never compare equal.
        /// </summary>
        public string Id => Guid.NewGuid().ToString("N");
    }
}
