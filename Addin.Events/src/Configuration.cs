/*
 * Holds a list of trigger-to-action pairs and converts it to and from JSON text. Save and Load
 * share one settings object that writes indented JSON, adds type names to every object, writes
 * enums as strings, and checks each type name against a fixed set while reading. Load returns an
 * empty configuration if reading fails.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Addin.Events
{
    [System.Serializable]
    public class ConfigurationItem
    {
        public ConfigurationItem(Triggers.Trigger trigger, Actions.ActionInfo action)
        {
            Trigger = trigger;
            Action = action;
        }

        /// <summary>
        /// The deserializer calls this and then fills the properties, so Id first gets a fresh
        /// value and is overwritten if the JSON carries one.
        /// </summary>
        [JsonConstructor]
        private ConfigurationItem()
        {
        }

        /// <summary>
        /// Format N gives 32 hex digits with no dashes.
        /// </summary>
        public string Id { get; set; } = System.Guid.NewGuid().ToString("N");
        public Triggers.Trigger Trigger { get; set; }
        public Actions.ActionInfo Action { get; set; }
    }

    [System.Serializable]
    public class Configuration
    {
        public List<ConfigurationItem> Items { get; set; } = new List<ConfigurationItem>();

        public static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            TypeNameHandling = TypeNameHandling.All,
            SerializationBinder = new AllowedTypesBinder()
        };

        private sealed class AllowedTypesBinder : DefaultSerializationBinder
        {
            /// <summary>
            /// Called for each type name read from the JSON. The default binder resolves it, and
            /// this method throws unless IsAllowed accepts the result.
            /// </summary>
            public override System.Type BindToType(string assemblyName, string typeName)
            {
                var type = base.BindToType(assemblyName, typeName);
                if (!IsAllowed(type))
                    throw new JsonSerializationException("Type not allowed: " + typeName);
                return type;
            }

            /// <summary>
            /// Arrays are checked by their element type, and generic types by their definition and
            /// then by each argument, recursively. For example, List&lt;ConfigurationItem&gt;
            /// passes because List&lt;&gt; is in System.Collections.Generic and ConfigurationItem
            /// is in this assembly. Dictionary&lt;string, System.Uri&gt; fails because of Uri.
            /// </summary>
            private static bool IsAllowed(System.Type type)
            {
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());
                if (type.IsGenericType)
                {
                    var definition = type.GetGenericTypeDefinition();
                    if (definition.Namespace != "System.Collections.Generic" && definition != typeof(System.Nullable<>) && definition.Assembly != typeof(Configuration).Assembly)
                        return false;
                    foreach (var argument in type.GetGenericArguments())
                        if (!IsAllowed(argument))
                            return false;
                    return true;
                }
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                    || type == typeof(System.DateTime) || type == typeof(System.TimeSpan) || type == typeof(System.Guid)
                    || type.Assembly == typeof(Configuration).Assembly;
            }
        }

        /// <summary>
        /// Adds the enum-as-string converter once, on the class's first use, before Save or Load
        /// can use the settings.
        /// </summary>
        static Configuration()
        {
            SerializerSettings.Converters.Add(new StringEnumConverter());
        }

        public string Save()
        {
            return JsonConvert.SerializeObject(this, SerializerSettings);
        }

        /// <summary>
        /// Any exception, including a rejected type name, gives a new empty configuration instead
        /// of reaching the caller.
        /// </summary>
        public static Configuration Load(string str)
        {
            try
            {
                return JsonConvert.DeserializeObject<Configuration>(str, SerializerSettings);
            }
            catch
            {
                // ignored
            }

            return new Configuration();
        }


    }
}
