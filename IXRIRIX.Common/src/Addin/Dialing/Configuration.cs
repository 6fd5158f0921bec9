/*
 * Holds the dialing settings, which are four on/off switches for dialing sources and a list of
 * per-application window rules, and converts the whole object to and from a JSON string with
 * Json.NET.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IXRIRIX.Common.Addin.Dialing
{
    [Serializable]
    public class Configuration
    {
        public bool ClipboardDialing { get; set; }
        public bool FocusDialing { get; set; }
        public bool AppDialing { get; set; }
        public bool OcrDialing { get; set; }

        /// <summary>
        /// Starts as an empty list, so a new instance can take entries without a null check.
        /// </summary>
        public List<AppDialingInfo> AppDialingInfos { get; set; } = new List<AppDialingInfo>();

        public static Configuration Load(string str)
        {
            // Malformed text makes Json.NET throw, and properties missing from the JSON keep their
            // defaults.
            return JsonConvert.DeserializeObject<Configuration>(str);
        }

        public string Save()
        {
            // InfoType values are written as numbers, because no string enum converter is set.
            return JsonConvert.SerializeObject(this);
        }

        public class AppDialingInfo
        {
            public InfoType InfoType { get; set; }

            /// <summary>
            /// Whether they should be excluded
            /// </summary>
            public bool Exclude { get; set; }

            /// <summary>
            /// Name of the class like "Xaml_blabla" or "ATL:10002804"
            /// </summary>
            public string ClassName { get; set; }

            public string ProcessName { get; set; }

            public string FormName { get; set; }
        }

        public enum InfoType
        {
            [Description("Windows")]
            StandardWindowsApp = 0,
            Unknown = 1
        }
    }
}
