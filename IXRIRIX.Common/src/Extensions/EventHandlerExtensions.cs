/*
 * Raises event delegates only when they have subscribers, passing EventArgs.Empty or the given
 * args, so raising an event that has no handlers does nothing.
 */
using System;
using System.Diagnostics;

namespace IXRIRIX.Common.Extensions
{
    public static class EventHandlerExtensions
    {
        [DebuggerStepThrough]
        public static void Raise(this EventHandler @event, object sender)
        {
            @event?.Invoke(sender, System.EventArgs.Empty);
        }
        [DebuggerStepThrough]
        public static void Raise<T>(this EventHandler<T> @event, object sender, T args) where T : System.EventArgs
        {
            @event?.Invoke(sender, args);
        }
    }
}
