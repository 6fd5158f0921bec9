/*
 * Splits a SIP-style text message into an optional first line, a set of headers and a body. Lines
 * are right-trimmed. Headers are read in order until the first line that doesn't split as
 * "name:value", and everything from that line on becomes the body.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using IXRIRIX.Common.Extensions;

namespace Device.NewSip.Utils
{
    public static class SipParser
    {
        public class Parsed
        {
            public string Prefix { get; set; }
            public string Body { get; set; }
            public NameValueCollection Headers { get; } = new NameValueCollection();
        }

        public static Parsed Parse(string str, bool hasPrefix)
        {
            string headerName, headerData;
            // Trim any trailing whitespace
            var lines = str.Split('\n').Select(s => s.TrimEnd()).ToArray();
            if (lines.Length == 0)
                return null;
            Parsed hv = new Parsed();
            int index = 0;
            if (hasPrefix)
            {
                // With hasPrefix set, the first line is taken as the prefix even if it contains a
                // colon.
                hv.Prefix = lines[0];
                index++;
            }
            while (index < lines.Length)
            {
                // NameValueCollection.Add keeps repeated header names as several values under one
                // key rather than overwriting them.
                if (lines[index].ExtractKeyValue(out headerName, out headerData, ":"))
                    hv.Headers.Add(headerName, headerData);
                else
                    break;
                index++;
            }
            // For "A: 1\n\nhello\n", if the blank line fails to split, the header is A and the
            // body is "hello".
            hv.Body = string.Join("\n", lines.Skip(index)).Trim();
            return hv;
        }
    }
}
