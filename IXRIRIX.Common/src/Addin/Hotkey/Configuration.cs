/*
 * Holds three hotkey strings and converts them to and from JSON through extension methods, saving
 * without indentation.
 */
using System;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.Addin.Hotkey {

    [Serializable]
    public class Configuration {
        public string MakeCallHotkey { get; set; }
        public string AnswerHotkey { get; set; }
        public string HangupHotkey { get; set; }

        public static Configuration Load(string cfg) => cfg.DeserializeFromJson<Configuration>();
        public string Save() => ((object)this).SerializeToJson(Newtonsoft.Json.Formatting.None);
    }
}
