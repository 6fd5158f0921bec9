/*
 * Builds a dictionary-backed branding from a JSON object of string pairs: the factory deserializes
 * it, the private constructor copies every pair into Items, then Load runs on the filled instance.
 */
using System.Collections.Generic;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.Branding
{
    public class ApplicationInfoBranding : DictionaryBranding
    {
        public static ApplicationInfoBranding LoadFromString(string json)
        {
            var props = json.DeserializeFromJson<Dictionary<string, string>>();

            var b = new ApplicationInfoBranding(props);
            b.Load();
            return b;
        }

        private ApplicationInfoBranding(Dictionary<string, string> dict)
        {
            foreach (var kv in dict)
            {
                Items[kv.Key] = kv.Value;
            }
        }
    }
}
