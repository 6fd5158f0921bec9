/*
 * Describes a licence entitlement and turns raw licence codes into License objects, optionally
 * through a code-to-key map and a code-to-name map.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using IXRIRIX.Common.Branding;

namespace IXRIRIX.Common.Core
{
    [Serializable]
    public class License
    {
        /// <summary>
        /// Without a map, each code becomes its own key and name. With a map, codes it lacks are
        /// dropped and the name falls back to the mapped key. For example, map {A: pro} with no
        /// names and codes [A, B] yields one License whose key and name are both pro. ToArray runs
        /// the lambda once per code, right away.
        /// </summary>
        public static IEnumerable<License> Parse(IEnumerable<string> codes, NameValueCollection map = null, NameValueCollection names = null)
        {
            return codes.Select(s =>
            {
                if (map == null)
                    return new License(s, s);
                var e = map[s];
                if (e == null)
                    return null;
                var d = names?[s];
                return new License(e, d ?? e);
            }).Where(w => w != null).ToArray();
        }

        public static IEnumerable<License> ParseFromBranding(IEnumerable<string> codes)
        {
            return Parse(codes, Branding.Branding.License.LicensesMap.Value, Branding.Branding.License.LicensesNames.Value);
        }

        public License(string key, string name, int value = 1, DateTime? expires = null)
        {
            this.Key = key;
            this.Name = name;
            this.Value = value;
            this.ExpiresAt = expires;
        }

        public override string ToString()
        {
            return $"{this.Name} ({this.Key}={this.Value} till {this.ExpiresAt})";
        }

        public string Key { get; set; }
        public string Name { get; set; }
        public int Value { get; set; }
        public DateTime? ExpiresAt { get; set; }

    }
}
