/*
 * A name/value option for a combo box with an optional icon, serialized to JSON; unknown JSON
 * properties are collected into CustomData when read and written back out.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace IXRIRIX.Common.X.ConfigContent
{
    public class ComboBoxItem
    {
        [JsonProperty("name")]
        public string Name { get; } 

        [JsonProperty("value")]
        public string Value { get; }

        [JsonProperty("icon")]
        public string Icon { get; set; }

        [JsonExtensionData]
        public Dictionary<string, object> CustomData { get; set; }

        public ComboBoxItem (string name, string value) =>
            (Name, Value) = (name, value);
    }
}
