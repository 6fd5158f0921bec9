/*
 * Event arguments that carry one EventData instance to handlers.
 */
using System;

namespace MyWebWindow
{
    public class JavaScriptEventEventArgs : EventArgs
    {
        public JavaScriptEventEventArgs(EventData eventData)
        {
            EventData = eventData;
        }

        public EventData EventData { get; }
    }
}
