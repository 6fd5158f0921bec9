/*
 * Reads and writes DateTime and DateTimeOffset JSON values as strings with a UTC offset. Reading
 * never throws and falls back to the target type's default value.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace CrmAddin.Teamleader.Api {
	public class TeamleaderDateTimeConverter : JsonConverter
    {
        /// <summary>
        /// Writes seconds precision followed by a "+hh:mm" style offset. Values of any other type
        /// write nothing.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is DateTimeOffset dateTimeOffset)
                writer?.WriteValue(dateTimeOffset.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture));
            else if (value is DateTime dateTime)
                writer?.WriteValue(dateTime.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            string dateStr = reader?.Value as string;
            // A null or non-string token, or an unparsable string, is read as the default value
            // of the target type instead of throwing.
            if (dateStr == null) return objectType == typeof(DateTimeOffset) ? (object)default(DateTimeOffset) : default(DateTime);

            // DateTimeOffset parsing is tried before DateTime. No format provider is passed, so
            // both parses use the current culture.
            if (DateTimeOffset.TryParse(dateStr, out var dateTimeOffset))
                return dateTimeOffset;
            if (DateTime.TryParse(dateStr, out var dateTime))
                return dateTime;

            return objectType == typeof(DateTimeOffset) ? (object)default(DateTimeOffset) : default(DateTime);
        }

        public override bool CanConvert(Type objectType) => objectType == typeof(DateTimeOffset) || objectType == typeof(DateTime);
    }
}
