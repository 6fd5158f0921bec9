/*
 * Marks a method as a handler for a DOM event type on elements matching a selector, with flags for
 * propagation, default action and capture; several may stack on one method.
 */
using System;

namespace MyWebWindow
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class EventHandlerAttribute : Attribute
    {
        public string EventType { get; }
        public string Selector { get; }
        public bool StopPropagation { get; set; }
        public bool PreventDefault { get; set; }
        public bool Capture { get; set; }

        public EventHandlerAttribute(string selector, string eventType)
        {
            EventType = eventType;
            Selector = selector;
        }
    }
}
