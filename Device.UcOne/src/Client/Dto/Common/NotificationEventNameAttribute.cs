/*
 * Tags a notification class with the event name that the JSON converter maps to that class.
 */
using System;

namespace Device.UcOne.Client.Dto.Common
{
    [AttributeUsage(AttributeTargets.Class)]
    internal class NotificationEventNameAttribute : Attribute
    {
        public NotificationEventNameAttribute(string eventName)
        {
            EventName = eventName;
        }

        /// <summary>
        /// Compared ordinally and case-sensitively against the incoming event field, so the casing
        /// must match exactly.
        /// </summary>
        public string EventName { get; }
    }
}
