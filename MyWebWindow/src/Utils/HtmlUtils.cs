/*
 * Helpers for HTML strings: random ids, ids sanitised from text, base64 data URI conversion, and
 * callback-driven rewriting of CSS url(...) references and <!-- @Name --> placeholders. Callbacks
 * that return null leave the matched text unchanged.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace MyWebWindow.Utils
{
    public static class HtmlUtils
    {
        public static string NewId()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Skips every character before the first letter, then keeps only letters, digits and - _ :
        /// . from there on. For example, "9ab c!" yields "abc". Throws if nothing survives,
        /// including input with no letter.
        /// </summary>
        public static string MakeValidHtmlId(string str)
        {
            var sb = new StringBuilder();
            var i = 0;

            while (i < str.Length && !char.IsLetter(str[i]))
                ++i;

            for (var k = i; k < str.Length; k++)
            {
                var c = str[k];

                if (char.IsLetterOrDigit(c) || c == '-' || c == '_' || c == ':' || c == '.')
                    sb.Append(c);
            }
            if (sb.Length == 0)
                throw new InvalidOperationException("Bad input: " + str);
            return sb.ToString();
        }

        /// <summary>
        /// Decodes only base64, in any letter case. If the regex does not match, both out values
        /// are empty and NotSupportedException is thrown.
        /// </summary>
        public static byte[] FromDataUri(string uri, out string mime, out string encoding)
        {
            var regex = new Regex("data:(?<mime>[\\w/\\-\\.]+);(?<encoding>\\w+),(?<data>.*)", RegexOptions.Compiled);
            var match = regex.Match(uri);
            mime = match.Groups["mime"].Value;
            encoding = match.Groups["encoding"].Value;
            var data = match.Groups["data"].Value;
            if (encoding.Equals("base64", StringComparison.OrdinalIgnoreCase))
                return Convert.FromBase64String(data);
            throw new NotSupportedException(encoding);
        }

        public static string ToDataUri(string str, string mimeType = "text/plain")
        {
            return ToDataUri(Encoding.UTF8.GetBytes(str), mimeType);
        }

        public static string ToDataUri(byte[] buffer, string mimeType = "text/plain")
        {
            return string.Concat("data:", mimeType, ";base64,", Convert.ToBase64String(buffer));
        }

        /// <summary>
        /// Group 1 is the text lazily matched between url( and ), without optional quotes. For
        /// example, url('a.png') passes "a.png", and a result "x" gives url('x'), because every
        /// occurrence of the trimmed url inside the match is replaced.
        /// </summary>
        public static string ReplaceBackgroundUrls(string html, Func<string, string> replaceCallback)
        {
            return BackgroundUrlRegex.Replace(html, match =>
            {
                var url = match.Groups["1"].Value.Trim();
                var replacement = replaceCallback.Invoke(url);

                if (replacement == null)
                    return match.Value;
                return match.Value.Replace(url, replacement);
            });
        }

        public static string ReplacePlaceholders(string html, Func<string, string> replaceCallback)
        {
            return PlaceholderRegex.Replace(html, match =>
            {
                var token = match.Groups["name"].Value.Trim();
                var res = replaceCallback.Invoke(token);
                return res ?? match.Value;
            });
        }

        private static readonly Regex
            PlaceholderRegex = new("<!--(?<name>\\s*@\\S+\\s*)-->",
                RegexOptions.Compiled);

        private static readonly Regex BackgroundUrlRegex = new("url(?:\\(['\"]?)(.*?)(?:['\"]?\\))",
            RegexOptions.Compiled);
    }
}
