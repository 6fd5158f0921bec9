/*
 * Holds the add-in's enabled flag and target device name, converting them to and from JSON with
 * Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace Addin.Bluetooth
{
    public class Configuration
    {
        public bool Enabled { get; set; }

        public string DeviceName { get; set; }

        public static Configuration Load(string str)
        {
            return JsonConvert.DeserializeObject<Configuration>(str);
        }

        public string Save()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
