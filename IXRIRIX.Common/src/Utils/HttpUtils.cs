/*
 * Renders one or more header collections as a brace-wrapped text block, writing one indented "Key:
 * value" line per header value and masking Authorization values, so an Accept header with two
 * values gives two lines.
 */
using System.Net.Http.Headers;
using System.Text;

namespace IXRIRIX.Common.Utils
{
    public static class HttpUtils
    {
        public static string DumpHeaders(params HttpHeaders[] headers)
        {
            var sb = new StringBuilder();

            sb.Append("{\r\n");

            for (int i = 0; i < headers.Length; i++)
            {
                // Null collections are skipped, so empty or all-null input gives just the two
                // braces.
                if (headers[i] != null)
                {
                    foreach (var h in headers[i])
                    {
                        foreach (var hv in h.Value)
                        {
                            sb.Append("  ");
                            sb.Append(h.Key);

                            sb.Append(": ");

                            var valueToDump = hv;

                            // Matched case-insensitively, so a lowercase authorization header is
                            // masked too.
                            if (h.Key.Equals("Authorization", System.StringComparison.OrdinalIgnoreCase))
                            {
                                valueToDump = "********";
                            }

                            sb.Append(valueToDump);

                            sb.Append("\r\n");
                        }
                    }
                }
            }
            sb.Append('}');

            return sb.ToString();
        }
    }
}
