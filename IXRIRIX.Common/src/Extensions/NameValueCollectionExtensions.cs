/*
 * Helpers for NameValueCollection: key lookup, a fluent Add, a read with a fallback, and three
 * ways to flatten the collection to text. ToKeyValueString joins raw pairs with chosen delimiters.
 * ToQueryString and XamarinSafeQueryToString URL-encode every value of every key, with one pair
 * per value. The first adds a leading "?"; the second builds its own string without one.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Web;

namespace IXRIRIX.Common.Extensions
{
    public static class NameValueCollectionExtensions
    {
        /// <summary>
        /// Linear scan of AllKeys with the default string comparison, so the match is
        /// case-sensitive.
        /// </summary>
        public static bool ContainsKey(this NameValueCollection collection, string key)
        {
            return collection.AllKeys.Contains(key);
        }

        public static NameValueCollection AddInline(this NameValueCollection nvc, string key, string value)
        {
            nvc.Add(key, value);
            return nvc;
        }

        /// <summary>
        /// The indexer returns null for a missing key, and joins several values under one key with
        /// commas, so a multi-valued key gives "1,2" rather than the fallback.
        /// </summary>
        public static string GetValueOrDefault(this NameValueCollection nvc, string key, string defaultValue = null)
        {
            return nvc[key] ?? defaultValue;
        }

        /// <summary>
        /// With detectCommasInValues set, the comma-joined value from the indexer is split again so
        /// each value gets its own pair: key "a" with values "1" and "2" gives "a=1;a=2" rather
        /// than "a=1,2". A single value that contains a comma is split in the same way.
        /// </summary>
        public static string ToKeyValueString(this NameValueCollection nvc, string nameValueDelimiter = "=", string delimiter = ";", bool detectCommasInValues = false)
        {
            var lines = new List<string>(nvc.Count);

            // Enumerating a NameValueCollection yields its keys, not pairs, so each value is read
            // back through the indexer.
            foreach (string key in nvc)
            {
                if (detectCommasInValues)
                {
                    var elements = nvc[key].Split(',');
                    foreach (var element in elements)
                    {
                        lines.Add(key + nameValueDelimiter + element);
                    }
                    continue;
                }

                lines.Add(key + nameValueDelimiter + nvc[key]);
            }

            return string.Join(delimiter, lines);
        }

        public static string ToQueryString(this NameValueCollection nvc)
        {
            // One pair per value, so a repeated key appears once for each value, as in "a=1&a=2".
            var array = (from key in nvc.AllKeys
                         from value in nvc.GetValues(key)
                         select $"{HttpUtility.UrlEncode(key)}={HttpUtility.UrlEncode(value)}")
                .ToArray();
            // The "?" is added even when the collection is empty, giving just "?".
            return "?" + string.Join("&", array);
        }

        /// <summary>
        /// Use this query serializer for final Uri construction, due to issues with QueryString in Xamarin.
        /// "The NameValueCollection.ToString() returned by Microsoft .NET includes trailing empty values, while Xamarin returns a string ending in an ampersand."
        /// </summary>
        public static string XamarinSafeQueryToString(this NameValueCollection query)
        {
            StringBuilder ret = new System.Text.StringBuilder();

            foreach (string key in query.AllKeys)
            {
                foreach (string val in query.GetValues(key))
                {
                    // A null or empty key emits only the encoded value, with no "=".
                    if (!string.IsNullOrEmpty(key))
                    {
                        ret.Append(HttpUtility.UrlEncode(key)).Append('=');
                    }

                    ret.Append(HttpUtility.UrlEncode(val)).Append('&');
                }
            }

            // Each pair ends in '&', so the last one is trimmed. For {a: 1, 2; b: "x y"} the
            // result is "a=1&a=2&b=x+y", since UrlEncode turns a space into '+'.
            if (ret.Length > 0 && ret[ret.Length - 1] == '&')
            {
                --ret.Length;
            }

            return ret.ToString();
        }
    }
}
