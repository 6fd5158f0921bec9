using System;


namespace IXRIRIX.Presentation.Services.EventBusMessages
{
    public abstract class EventBusMessage : IEventBusMessage
    {
        /// <summary>
        /// Assigned once when the message is created, so every read of the same
        /// message yields the same identifier.
        /// </summary>
        public string Id { get; } = Guid.NewGuid().ToString("N");
    }
}
