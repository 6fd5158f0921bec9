/*
 * Holds the add-in's three settings and converts them to and from JSON with Newtonsoft.Json: Load
 * parses a string into an instance, and Save serializes the current values back to text.
 */
using Newtonsoft.Json;

namespace Addin.SmartBusy
{
    [System.Serializable]
    public class Configuration
    {
        public bool OnCallOrConference
        {
            get;
            set;
        }

        public bool WhenBusyOrDnd
        {
            get;
            set;
        }

        public string Destination
        {
            get;
            set;
        }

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
