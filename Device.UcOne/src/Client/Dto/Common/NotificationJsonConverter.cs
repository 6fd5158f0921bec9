/*
 * Turns a notification JSON object into the concrete DTO named by its event field. A static scan
 * builds an event-name-to-type table once, and ReadJson looks up each object in it. The converter
 * only reads and never writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Device.UcOne.Client.Dto.Common
{
    public class NotificationJsonConverter : JsonConverter
    {
        private static readonly Dictionary<string, Type> Notifications;

        static NotificationJsonConverter()
        {
            // Keeps strict subclasses of NotificationDto in this assembly that carry the
            // attribute. If two classes share an event name, ToDictionary throws and the type
            // initializer fails.
            Notifications = typeof(NotificationPacketDto).Assembly.GetTypes()
                .Where(w => w.IsSubclassOf(typeof(NotificationDto)))
                .Select(s => new
                {
                    Type = s,
                    Attribute = s.GetCustomAttributes<NotificationEventNameAttribute>().FirstOrDefault()
                })
                .Where(w => w.Attribute != null)
                .ToDictionary(d => d.Attribute.EventName, d => d.Type);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var obj = JObject.Load(reader);
            // Lookup is case-sensitive, so "heartbeat" matches but "Heartbeat" does not. A missing
            // event field gives null, and TryGetValue then throws.
            var eventName = obj.Value<string>("event");
            if (Notifications.TryGetValue(eventName, out var type))
            {
                // The caller's serializer is not passed on. This converter also matches the
                // subtypes, so passing it would re-enter ReadJson for the concrete type.
                return obj.ToObject(type);
            }

            throw new NotSupportedException(eventName);
        }

        public override bool CanConvert(Type objectType) => typeof(NotificationDto).IsAssignableFrom(objectType);
    }
}
