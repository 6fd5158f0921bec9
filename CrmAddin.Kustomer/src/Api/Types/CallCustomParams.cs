/*
 * Custom call details nested in a conversation body. Properties are written in camelCase, for
 * example CallerStr as "callerStr", and null strings are omitted.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using IXRIRIX.Common.Json;

namespace CrmAddin.Kustomer.Api.Types
{
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore, NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class CallCustomParams
    {
        public DateTime StartedAt { get; set; }
        public string? CallerStr { get; set; }
        public string? CalledStr { get; set; }
        public string? DurationStr { get; set; }
        public string? DirectionStr { get; set; }
    }
}
