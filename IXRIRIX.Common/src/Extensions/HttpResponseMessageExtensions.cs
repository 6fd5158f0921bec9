/*
 * Helpers for HTTP responses. One collapses Set-Cookie headers into a single Cookie header string,
 * one dumps status, headers and body as text, and two read the body and turn a non-success status
 * into an HttpResponseException carrying that body.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Common.Extensions
{
    public static class HttpResponseMessageExtensions
    {
        public static string ParseCookies(this HttpResponseMessage m)
        {
            // SingleOrDefault yields null when no Set-Cookie header is present, and the method
            // then returns null rather than an empty string.
            var cookieHeaders =
                m.Headers
                .Where(f => f.Key.Equals("Set-Cookie", StringComparison.OrdinalIgnoreCase))
                .Select(s => s.Value)
                .SingleOrDefault();

            if (cookieHeaders == null)
            {
                return null;
            }

            // Each Set-Cookie value is parsed against the request URI, so domain and path rules
            // decide which cookies end up in the returned header.
            var cookies = new CookieContainer();
            foreach (var header in cookieHeaders)
            {
                var reducedHeader = header
                    .ReplaceIgnoreCase("Set-Cookie:", "")
                    .Trim();
                cookies.SetCookies(m.RequestMessage.RequestUri, reducedHeader);
            }
            return cookies.GetCookieHeader(m.RequestMessage.RequestUri);
        }
        public static async Task<string> Print(this HttpResponseMessage r, bool printContent = false)
        {
            var sb = new StringBuilder();
            sb.Append("StatusCode: ");
            sb.Append((int)r.StatusCode);
            sb.Append(", ReasonPhrase: '");
            sb.Append(r.ReasonPhrase ?? "<null>");
            sb.Append("', Version: ");
            sb.Append(r.Version);
            sb.Append(", Headers:\r\n");
            sb.Append(HttpUtils.DumpHeaders(r.Headers));
            if (printContent && r.Content != null)
            {
                // The stream is rewound before the copy so the whole body is printed, and rewound
                // again afterwards so later readers of the content start from the beginning.
                var s = await r.Content.ReadAsStreamAsync();
                s.Position = 0;
                using (var ms = new System.IO.MemoryStream())
                {
                    await s.CopyToAsync(ms);
                    var bodyStr = Encoding.UTF8.GetString(ms.ToArray());
                    sb.AppendLine();
                    sb.AppendLine(bodyStr);
                }
                s.Position = 0;
            }
            return sb.ToString();
        }
        public static async Task<string> ReadAsStringOrThrow(this HttpResponseMessage response, Encoding encoding = null)
        {
            // The charset from Content-Type must exactly equal an EncodingInfo.Name (for example
            // "utf-8"); a missing or unmatched charset falls back to UTF-8.
            if (encoding == null)
            {
                var encodingName = response?.Content?.Headers?.ContentType?.CharSet;
                encoding = Encoding.GetEncodings()
                    .FirstOrDefault(enc => enc.Name == encodingName)
                    ?.GetEncoding() ?? Encoding.UTF8;
            }
            var ba = await response.Content.ReadAsByteArrayAsync();
            // The content is disposed once its bytes are read, so the body can't be read a second
            // time after this call.
            response.Content?.Dispose();
            var content = encoding.GetString(ba);
            if (response.IsSuccessStatusCode)
            {
                return content;
            }
            else
            {
                // An empty error body is replaced by the reason phrase, so the exception still
                // carries some message text.
                if (string.IsNullOrEmpty(content))
                {
                    content = response.ReasonPhrase;
                }
                throw new HttpResponseException(response.Headers, response.StatusCode, content);
            }
        }

        // Throws HttpResponseException with the error body when the response is not a success.
        public static async Task EnsureSuccessStatusCodeAsync(this HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
                await response.ReadAsStringOrThrow().ConfigureAwait(false);
        }
    }
}
