/*
 * Builds URI strings: mailto links with escaped query arguments, a Teams call link, absolute URLs
 * from bare host names, and joined path segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.Utils
{
    public static class UriUtils
    {
        public static String CreateMailToUri(String to, String subject, String body)
        {
            var args = new List<String>();
            // Null or empty subject and body are left out; "to" is appended without escaping. For
            // to "a@b", subject "Hi there" and no body, the result is
            // "mailto:a@b?subject=Hi%20there".
            if (!StringExtensions.IsNullOrEmpty(subject))
            {
                args.Add("subject=" + Uri.EscapeDataString(subject));
            }
            if (!StringExtensions.IsNullOrEmpty(body))
            {
                args.Add("body=" + Uri.EscapeDataString(body));
            }
            var uri = "mailto:" + to;
            if (args.Any())
            {
                uri += "?" + String.Join("&", args);
            }
            return uri;
        }

        public static String CreateUriForTeams(String tel)
        {
            // The number is data-escaped, so "+1 2" becomes "%2B1%202".
            return "msteams://teams.microsoft.com/l/call/0/0?users=,4:" + Uri.EscapeDataString(tel);
        }

        public static String PrepareUri(String url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                var ub = new UriBuilder
                {
                    Scheme = "http",
                    Host = url
                };
                uri = ub.Uri;
            }
            return uri.ToString();
        }

        public static String CombineUri(params String[] uriParts)
        {
            var uri = String.Empty;
            if (uriParts == null || uriParts.Length == 0)
            {
                return uri;
            }
            var trims = new[] { '\\', '/' };
            uri = (uriParts[0] ?? String.Empty).TrimEnd(trims);
            for (var i = 1; i < uriParts.Length; i++)
            {
                uri = uri.TrimEnd(trims) + "/" + (uriParts[i] ?? String.Empty).TrimStart(trims);
            }
            return uri;
        }
    }
}
