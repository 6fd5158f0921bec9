using System;
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Common.Extensions
{
    public static class UriExtensions
    {
        // Adds path segments beneath the uri: "https://h/ns-api/".Append("oauth2/token") gives "https://h/ns-api/oauth2/token".
        public static Uri Append(this Uri uri, params string[] paths)
        {
            var parts = new string[paths.Length + 1];
            parts[0] = uri.ToString();
            paths.CopyTo(parts, 1);
            return new Uri(UriUtils.CombineUri(parts));
        }

        // The scheme and host (and port): "https://h:8443/a/b?c" gives "https://h:8443".
        public static string GetLeftPart(this Uri uri) => uri.GetLeftPart(UriPartial.Authority);
    }
}
