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

        public string Save(bool persistentOnly)
        {
            var items = Items.Where(w => !persistentOnly || !w.Key.StartsWith("#")).ToDictionary(d => d.Key, d => d.Value);
            return JsonConvert.SerializeObject(new Saved { Id = Id, Items = items }, SerializerSettings);
        }

        public static StateObject Load(string saved, bool persistentOnly)
        {
            var s = JsonConvert.DeserializeObject<Saved>(saved, SerializerSettings);
            var items = (s.Items ?? new Dictionary<string, object>()).Where(w => !persistentOnly || !w.Key.StartsWith("#")).ToDictionary(d => d.Key, d => d.Value);
            return new StateObject(s.Id, items);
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
