/*
 * Wraps a remote method call for JSON transport; each argument is turned into a JToken when the
 * request is built, so later changes to the argument objects do not alter it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Salesforce.OpenCti.Dtos
{
    [JsonObject]
    public class Request
    {
        /// <summary>
        /// Fresh per instance, as 32 hex digits without hyphens, so replies can be matched back to
        /// this request.
        /// </summary>
        public string Id { get; } = Guid.NewGuid().ToString("N");

        public string Method { get; set; }

        public IReadOnlyList<JToken> Arguments { get; set; }

        public Request(string method, params object[] args)
        {
            Method = method;
            Arguments = args.Select(arg => JToken.FromObject(arg)).ToList();
        }
    }
}
