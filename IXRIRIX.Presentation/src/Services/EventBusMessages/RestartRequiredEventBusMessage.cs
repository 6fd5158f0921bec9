/*
 * An event bus message that carries a free-text reason, with one predefined reason string for CRM
 * changes kept as a constant.
 */
namespace IXRIRIX.Presentation.Services.EventBusMessages
{
    public class RestartRequiredEventBusMessage : EventBusMessage
    {
        public const string ReasonCrmUpdated = "New CRM has been added/updated. Restart required";

        public RestartRequiredEventBusMessage(string reason)
        {
            this.Reason = reason;
        }

        public string Reason { get; }
    }
}
