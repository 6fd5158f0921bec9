using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace IXRIRIX.Common.Preferences
{
    // Preferences kept as one flat JSON object of strings ("Key.Sub@tag": "value"), saved on every change.
    public class JsonFilePreferences : IPreferences
    {
        private readonly string _fileName;
        private readonly Dictionary<string, string> _values;

        public JsonFilePreferences(string fileName)
        {
            _fileName = fileName;
            _values = new Dictionary<string, string>();
            if (File.Exists(fileName))
            {
                var text = File.ReadAllText(fileName);
                var loaded = string.IsNullOrWhiteSpace(text) ? null : JsonConvert.DeserializeObject<Dictionary<string, string>>(text);
                if (loaded != null) _values = loaded;
            }
        }

        public event EventHandler<StringSetEventArgs> StringSet;

        public void Flush()
        {
            lock (_values)
            {
                var dir = Path.GetDirectoryName(_fileName);
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                var tmp = _fileName + ".tmp";
                File.WriteAllText(tmp, JsonConvert.SerializeObject(_values, Formatting.Indented));
                if (File.Exists(_fileName)) File.Delete(_fileName);
                File.Move(tmp, _fileName);
            }
        }

        public IEnumerable<PreferencesKey> EnumerateKeys()
        {
            lock (_values) return _values.Keys.Select(PreferencesKey.Parse).ToArray();
        }

        public string GetString(PreferencesKey key)
        {
            lock (_values) return _values.TryGetValue(key.ToString(), out var v) ? v : null;
        }

        public void SetString(PreferencesKey key, string value)
        {
            var k = key.ToString();
            lock (_values)
            {
                if (_values.TryGetValue(k, out var old) ? old == value : value == null) return;
                if (value == null) _values.Remove(k);
                else _values[k] = value;
                Flush();
            }
            StringSet?.Invoke(this, new StringSetEventArgs(key, value));
        }
    }
}
