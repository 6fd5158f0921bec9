/*
 * One page of list results: the JSON records plus the cursor for the next page, which callers
 * follow until it comes back null or empty.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mime;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using Newtonsoft.Json.Linq;

namespace CrmAddin.ServiceM8.Api
{
    internal class ListResponse
    {
        internal string NextCursor { get; }

        internal JObject[] Records { get; }

        internal ListResponse(JObject[] records, string nextCursor)
        {
            NextCursor = nextCursor;
            Records = records;
        }
    }
}
