/*
 * Add-in configuration read and written as compact JSON; BaseApiAddin.Load checks only Enabled
 * before registering anything.
 */
using System;
using Newtonsoft.Json;
using IXRIRIX.Common.Extensions;

namespace Addin.Api
{
    [Serializable]
    public class Configuration
    {
        public string[] Urls { get; set; }
        public bool Enabled { get; set; }

        public string Save() => this.SerializeToJson(Formatting.None);
        public static Configuration Load(string str) => str.DeserializeFromJson<Configuration>();
    }
}
