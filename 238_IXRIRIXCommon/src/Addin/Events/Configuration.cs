using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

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
            Converters = { new StringEnumConverter() }
        };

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
