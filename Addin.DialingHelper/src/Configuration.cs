/*
 * Add-in settings that round-trip through JSON: Load builds an instance from a JSON string, and
 * Save writes it back as compact single-line JSON.
 */
using System;
using System.Collections.Generic;

using IXRIRIX.Common.Extensions;

namespace Addin.DialingHelper
{
    public class Configuration
    {
        public static Configuration Load(String str)
        {
            return str.DeserializeFromJson<Configuration>();
        }


        public String Save()
        {
            return this.SerializeToJson(Newtonsoft.Json.Formatting.None);
        }






        /// <summary>
        /// Starts empty rather than null, so a newly constructed instance can be read or added to
        /// without a null check.
        /// </summary>
        public Dictionary<String, BrowserInfo> Browsers { get; set; } = new Dictionary<string, BrowserInfo>();




        public class BrowserInfo
        {
            public String Name { get; set; }


            public String Link { get; set; }
        }

    }

}
