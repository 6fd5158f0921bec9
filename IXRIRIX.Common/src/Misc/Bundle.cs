using System.Collections.Generic;

namespace IXRIRIX.Common.Misc
{
    // A thread-safe bag of named values that reports which names an update changed.
    public class Bundle
    {
        private readonly Dictionary<string, object> _items;

        public Bundle()
            : this(new Dictionary<string, object>())
        {
        }

        public Bundle(IReadOnlyDictionary<string, object> items)
        {
            _items = new Dictionary<string, object>();
            foreach (var kv in items) _items[kv.Key] = kv.Value;
        }

        public IReadOnlyDictionary<string, object> Items
        {
            get { lock (_items) return new Dictionary<string, object>(_items); }
        }

        public bool GetAs<T>(string key, out T value)
        {
            lock (_items)
            {
                if (_items.TryGetValue(key, out var o) && o is T t)
                {
                    value = t;
                    return true;
                }
            }
            value = default;
            return false;
        }

        public UpdateResult UpdateFrom(Bundle other) => UpdateFrom(other.Items);

        public virtual UpdateResult UpdateFrom(IReadOnlyDictionary<string, object> src)
        {
            var result = new UpdateResult();
            lock (_items)
            {
                foreach (var kv in src)
                {
                    if (_items.TryGetValue(kv.Key, out var old) && Equals(old, kv.Value)) continue;
                    _items[kv.Key] = kv.Value;
                    result.Add(kv.Key);
                }
            }
            return result;
        }
    }
}
