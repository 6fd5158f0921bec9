using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace IXRIRIX.Common.Presentation
{
    // Navigation state of a view: an optional id and named items. Items whose key starts with '#'
    // hold live objects and are left out when only the persistent part is saved.
    public class StateObject
    {
        private StateObject(string id, Dictionary<string, object> items)
        {
            Id = id;
            Items = items;
        }

        public string Id { get; }

        public Dictionary<string, object> Items { get; }

        // A missing key reads as null.
        public object this[string key] => Items.TryGetValue(key, out var value) ? value : null;

        public static StateObject New(string id = null)
        {
            return new StateObject(id, new Dictionary<string, object>());
        }

        public StateObject Add(string key, object value)
        {
            Items[key] = value;
            return this;
        }

        public bool Has(string key) => Items.ContainsKey(key);

        // serializeJson: the JSON kept across runs, without the live '#' items; otherwise every item.
        public string Save(bool serializeJson)
        {
            var items = Items.Where(w => !serializeJson || !w.Key.StartsWith("#")).ToDictionary(d => d.Key, d => d.Value);
            return JsonConvert.SerializeObject(new Saved { Id = Id, Items = items }, SerializerSettings);
        }

        // addNew: a saved text that cannot be read gives a new empty state instead of an error.
        public static StateObject Load(string saved, bool addNew)
        {
            Saved s;
            try
            {
                s = JsonConvert.DeserializeObject<Saved>(saved ?? string.Empty, SerializerSettings) ?? throw new JsonException("No state");
            }
            catch (JsonException) when (addNew)
            {
                return New();
            }

            return new StateObject(s.Id, s.Items ?? new Dictionary<string, object>());
        }

        // States with an id are the same state when their ids match; others only when they are the same object.
        public override bool Equals(object obj)
        {
            return obj is StateObject other && (ReferenceEquals(this, other) || (Id != null && Id == other.Id));
        }

        public override int GetHashCode() => Id?.GetHashCode() ?? base.GetHashCode();

        private static readonly JsonSerializerSettings SerializerSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

        private class Saved
        {
            public string Id { get; set; }

            public Dictionary<string, object> Items { get; set; }
        }
    }
}
