using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace IXRIRIX.Common.Addin.Events
{
    // The events add-in's configuration blob: a list of trigger/action pairs, saved as JSON with type names.
    [System.Serializable]
    public class Configuration
    {
        [System.Serializable]
        public class Item
        {
            public Item(Trigger trigger, ActionInfo action)
            {
                Trigger = trigger;
                Action = action;
            }

            [JsonConstructor]
            private Item()
            {
            }

            public string Id { get; set; } = System.Guid.NewGuid().ToString("N");
            public Trigger Trigger { get; set; }
            public ActionInfo Action { get; set; }
        }

        private static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            TypeNameHandling = TypeNameHandling.All,
            SerializationBinder = new AllowedTypesBinder(),
            Converters = { new StringEnumConverter() }
        };

        // The blob names the types it holds; only this model's types, plain values and generic
        // collections of them are made from it.
        private sealed class AllowedTypesBinder : DefaultSerializationBinder
        {
            public override System.Type BindToType(string assemblyName, string typeName)
            {
                var type = base.BindToType(assemblyName, typeName);
                if (!IsAllowed(type))
                    throw new JsonSerializationException("Type not allowed: " + typeName);
                return type;
            }

            private static bool IsAllowed(System.Type type)
            {
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());
                if (type.IsGenericType)
                {
                    var definition = type.GetGenericTypeDefinition();
                    if (definition.Namespace != "System.Collections.Generic" && definition != typeof(System.Nullable<>))
                        return false;
                    foreach (var argument in type.GetGenericArguments())
                        if (!IsAllowed(argument))
                            return false;
                    return true;
                }
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                    || type == typeof(System.DateTime) || type == typeof(System.TimeSpan) || type == typeof(System.Guid)
                    || type == typeof(Graphics.RawImage) || type.Namespace == typeof(Configuration).Namespace;
            }
        }

        public List<Item> Items { get; set; } = new List<Item>();

        public string Save() => JsonConvert.SerializeObject(this, SerializerSettings);

        // An unreadable blob gives an empty configuration.
        public static Configuration Load(string str)
        {
            try
            {
                return JsonConvert.DeserializeObject<Configuration>(str, SerializerSettings) ?? new Configuration();
            }
            catch
            {
                return new Configuration();
            }
        }
    }
}
