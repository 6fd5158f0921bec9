using Newtonsoft.Json;
using System;

namespace CrmAddin.Odoo.JsonRpc
{
    /// <summary>
    /// The server sends false instead of null for empty values, which would otherwise fail to
    /// deserialize into strings, numbers or objects.
    /// </summary>
    internal class OdooConvertFalseToDefault<T> : JsonConverter<T>
    {
        public override T ReadJson(JsonReader reader, Type objectType, T existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // Any boolean token, true as well as false, becomes default(T) when T is not bool; for
            // example false into an int field yields 0, into a string yields null.
            if (reader.TokenType == JsonToken.Boolean && objectType != typeof(bool))
            {
                // false was given as value, but target field is not of boolean type
                // return our interpretation of false, because we don't know the target type (no meta-information given) ...
                return default;
            }

            // Non-boolean tokens deserialize normally.
            return serializer.Deserialize<T>(reader);
        }

        public override void WriteJson(JsonWriter writer, T value, JsonSerializer serializer)
        {
            // ReSharper disable once JsonSerializerNotCalled
            serializer.Serialize(writer, value);
        }
    }
}
