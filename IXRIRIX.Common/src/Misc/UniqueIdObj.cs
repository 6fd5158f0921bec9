using System.Collections.Generic;
using Newtonsoft.Json;

namespace IXRIRIX.Common.Misc
{
    // Builds a stable id string from named parts; the same parts always give the same string.
    public sealed class UniqueIdObj
    {
        private readonly SortedDictionary<string, string> _parts = new SortedDictionary<string, string>(System.StringComparer.Ordinal);

        public static UniqueIdObj Create() => new UniqueIdObj();

        public UniqueIdObj Add(string key, object value)
        {
            _parts[key] = value?.ToString();
            return this;
        }

        // Takes over the parts of an id made by Serialize.
        public UniqueIdObj AddSerializedUniqueObject(string serialized)
        {
            var parts = string.IsNullOrEmpty(serialized) ? null : JsonConvert.DeserializeObject<Dictionary<string, string>>(serialized);
            if (parts != null)
                foreach (var p in parts) _parts[p.Key] = p.Value;
            return this;
        }

        public string Serialize() => JsonConvert.SerializeObject(_parts, Formatting.None);
    }
}
