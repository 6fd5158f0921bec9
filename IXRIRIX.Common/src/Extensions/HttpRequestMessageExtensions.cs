/*
 * Formats a request as readable text: method, URI, version and headers inside braces, then
 * optionally the body. A caller-supplied cookie string can be shown as an extra Cookie line, and
 * the body is read as a string only when asked.
 */
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

using IXRIRIX.Common.Utils;

namespace IXRIRIX.Common.Extensions
{
    public static class HttpRequestMessageExtensions
    {
        public static async Task<string> Print(this HttpRequestMessage m, bool printContent = false, string customCookieHeader = null)
        {
            var sb = new StringBuilder();
            sb.Append("Method: ");
            sb.Append(m.Method);
            sb.Append(", RequestUri: '");
            sb.Append(m.RequestUri == null ? "<null>" : m.RequestUri.ToString());
            sb.Append("', Version: ");
            sb.Append(m.Version);
            sb.Append(", Headers:\r\n");
            sb.AppendLine("{");
            sb.Append(HttpUtils.DumpHeaders(m.Headers));
            // The custom cookie is shown only when the request has no Cookie header of its own, so
            // the dump never lists two cookie lines.
            if (customCookieHeader != null && !m.Headers.TryGetValues("Cookie", out var _))
            {
                sb.AppendLine();
                sb.Append(" Cookie: ").Append(customCookieHeader);
            }
            sb.AppendLine();
            sb.AppendLine("}");
            if (printContent && m.Content != null)
            {
                sb.AppendLine();
                sb.AppendLine(await m.Content.ReadAsStringAsync());
            }
            return sb.ToString();
        }
    }
}
