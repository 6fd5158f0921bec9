using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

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

        [JsonConstructor]
        private ConfigurationItem()
        {
        }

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
            TypeNameHandling = TypeNameHandling.All
        };

        static Configuration()
        {
            SerializerSettings.Converters.Add(new StringEnumConverter());
        }

        public string Save()
        {
            return JsonConvert.SerializeObject(this, SerializerSettings);
        }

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
