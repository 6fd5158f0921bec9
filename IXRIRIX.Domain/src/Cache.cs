using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using IXRIRIX.Common;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

namespace IXRIRIX.Domain
{
    // A per-user key/value cache with a time to live per entry, kept in the user's storage as "<name>.cache".
    public sealed class Cache : IDisposable
    {
        public class CacheInfo
        {
            public DateTime SaveTime { get; set; }
        }

        private class Entry
        {
            public object Value { get; set; }
            public DateTime SaveTime { get; set; }
            public int TtlSeconds { get; set; }
            [JsonIgnore]
            public bool IsExpired => TtlSeconds >= 0 && SaveTime.AddSeconds(TtlSeconds) < DateTime.UtcNow;
        }

        private class Content
        {
            public CacheInfo Info { get; set; }
            public Dictionary<string, Entry> Entries { get; set; }
        }

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All };
        private readonly string _name;
        private readonly IKeyValueStorageFactory _factory;
        private Dictionary<string, Entry> _entries = new Dictionary<string, Entry>();
        private IKeyValueStorage _storage;
        private bool _saveOnUpdate;
        private bool _dirty;

        public Cache(string name, IKeyValueStorageFactory factory = null)
        {
            _name = name;
            _factory = factory;
        }

        public CacheInfo Info { get; private set; }

        private string Key => _name + ".cache";

        // Opens the cache of this user; with saveOnUpdate every change is written at once, otherwise on Dispose.
        public async Task Initialize(string username, bool saveOnUpdate)
        {
            _saveOnUpdate = saveOnUpdate;
            _storage = UcEnvironment.IsMemoryCache || _factory == null ? new MemoryKeyValueStorage() : _factory.GetUserStorage(username);
            try
            {
                var json = await _storage.GetString(Key);
                var content = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<Content>(json, Settings);
                lock (_entries)
                {
                    _entries = content?.Entries ?? new Dictionary<string, Entry>();
                    Info = content?.Info;
                }
            }
            catch (Exception e)
            {
                Logger.Warning($"Cache {_name} couldn't be read: {e.Message}");
                lock (_entries) _entries = new Dictionary<string, Entry>();
            }
        }

        public void Update(string key, object value, int ttlSeconds = -1)
        {
            lock (_entries)
            {
                _entries[key] = new Entry { Value = value, SaveTime = DateTime.UtcNow, TtlSeconds = ttlSeconds };
                Info = new CacheInfo { SaveTime = DateTime.UtcNow };
            }
            Changed();
        }

        public void Remove(string key)
        {
            bool removed;
            lock (_entries) removed = _entries.Remove(key);
            if (removed) Changed();
        }

        public void Clear()
        {
            lock (_entries)
            {
                _entries.Clear();
                Info = null;
            }
            Changed();
        }

        // An expired entry is not returned; unless noUpdateSave is set it is also dropped from the stored cache.
        public bool TryGetValue(string key, out object value, bool noUpdateSave = false)
        {
            value = null;
            bool expired;
            lock (_entries)
            {
                if (!_entries.TryGetValue(key, out var e)) return false;
                expired = e.IsExpired;
                if (!expired)
                {
                    value = e.Value;
                    return true;
                }
                if (!noUpdateSave) _entries.Remove(key);
            }
            if (!noUpdateSave) Changed();
            return false;
        }

        private void Changed()
        {
            _dirty = true;
            if (_saveOnUpdate) Task.Run(Save);
        }

        private async Task Save()
        {
            var storage = _storage;
            if (storage == null) return;
            string json;
            lock (_entries)
            {
                if (!_dirty) return;
                _dirty = false;
                json = JsonConvert.SerializeObject(new Content { Info = Info, Entries = _entries.Where(w => !w.Value.IsExpired).ToDictionary(d => d.Key, d => d.Value) }, Settings);
            }
            try
            {
                await storage.SetString(Key, json);
            }
            catch (Exception e)
            {
                Logger.Warning($"Cache {_name} couldn't be saved: {e.Message}");
            }
        }

        public void Dispose()
        {
            Save().Wait();
        }
    }
}
