/*
 * Holds the add-in's settings as JSON; Enabled is false when the JSON omits it.
 */
using System;

namespace Addin.Avatar
{
    [Serializable]
    public class Configuration
    {
        public bool Enabled { get; set; }

        public static Configuration Load(string str)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<Configuration>(str);
        }

        public string Save()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }
}
