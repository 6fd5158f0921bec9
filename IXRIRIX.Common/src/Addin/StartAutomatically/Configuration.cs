/*
 * Holds a single start-automatically flag, converted to and from JSON through extension methods
 * and saved without indentation.
 */
using System;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.Addin.StartAutomatically {

    [Serializable]
    public class Configuration {
        public bool StartAutomatically { get; set; }
        public static Configuration Load(string cfg) => cfg.DeserializeFromJson<Configuration>();
        public string Save() => ((object) this).SerializeToJson(Newtonsoft.Json.Formatting.None);
    }
}
