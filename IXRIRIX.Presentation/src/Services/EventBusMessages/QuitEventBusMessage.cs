/*
 * A sealed event bus message whose only data is a settable Logout flag.
 */
namespace IXRIRIX.Presentation.Services.EventBusMessages
{
    public sealed class QuitEventBusMessage : EventBusMessage
    {
        public bool Logout { get; set; }
    }
}
