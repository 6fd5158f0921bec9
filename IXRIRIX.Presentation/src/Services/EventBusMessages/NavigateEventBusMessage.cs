/*
 * An event bus message that names a view role fixed at construction, with an optional state object
 * and a custom title set afterwards.
 */
using IXRIRIX.Common.Presentation;


namespace IXRIRIX.Presentation.Services.EventBusMessages
{
    public sealed class NavigateEventBusMessage : EventBusMessage
    {
        public NavigateEventBusMessage(string viewRole)
        {
            this.ViewRole = viewRole;
        }

        public StateObject State { get; set; }

        public string CustomTitle { get; set; }

        public string ViewRole { get; }
    }
}
