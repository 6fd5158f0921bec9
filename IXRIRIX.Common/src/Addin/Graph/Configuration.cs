/*
 * Add-in settings with three flags, converted to and from JSON by Load and Save using
 * Newtonsoft.Json with its default settings.
 */
using Newtonsoft.Json;
using System;

namespace IXRIRIX.Common.Addin.Graph {
    [Serializable]
    public class Configuration {
        public bool FetchAvailability { get; set; }
        public bool AllowCalls { get; set; }
        public bool PublishOnACall { get; set; }
        /// <summary>
        /// Properties missing from the JSON stay false.
        /// </summary>
        public static Configuration Load(string str) => JsonConvert.DeserializeObject<Configuration>(str);
        public string Save() => JsonConvert.SerializeObject(this);
    }
}
