/*
 * Marks a message that can be posted through the event bus service; every message carries a string
 * id.
 */
namespace IXRIRIX.Presentation.Services.EventBusMessages
{
    public interface IEventBusMessage
    {
        string Id { get; }
    }
}
