/*
 * Splits SIP-style text into an optional first line, a header collection and a body, with the body
 * starting at the first line that is not a key/value pair.
 */
using System.Linq;
using IXRIRIX.Common.Extensions;

namespace Device.Sip.Utils
{
    public static class SipParser
    {
        public static Parsed Parse(string str, bool hasPrefix)
        {
            // Trimming line ends also strips the '\r' of "\r\n" endings.
            var lines = str.Split('\n').Select(a=>a.TrimEnd()).ToArray();
            if (lines.Length == 0)
            {
                return null;
            }

            var parsed = new Parsed();
            int i = 0;
            if (hasPrefix)
            {
                parsed.Prefix = lines[0];
                i = 1;
            }

            string key, value;
            for (; i < lines.Length; i++)
            {
                var line = lines[i];
                // The first line without a ":" key/value pair, often the blank separator line,
                // ends the headers and starts the body.
                if (!line.ExtractKeyValue(out key, out value, ":"))
                {
                    break;
                }
                // NameValueCollection joins values for a repeated header name under one key.
                parsed.Headers.Add(key, value);
            }

            // Empty string when no lines remain.
            parsed.Body = string.Join("\n", lines.Skip(i)).Trim();

            return parsed;
        }

        public class Parsed
        {
            public string Prefix { get; set; }

            public string Body { get; set; }

            public System.Collections.Specialized.NameValueCollection Headers => _headers;

            readonly System.Collections.Specialized.NameValueCollection _headers = new System.Collections.Specialized.NameValueCollection();
        }
    }
}
