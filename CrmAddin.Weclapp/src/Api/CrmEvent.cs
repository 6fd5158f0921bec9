/*
 * Holds one CRM event as the JSON body posted to create a call event.
 */
using System;
using Newtonsoft.Json;

namespace CrmAddin.Weclapp.Api
{
    /// <summary>
    /// Properties serialize in camel case, so StartDate becomes startDate, and an EndDate of 0 is
    /// left out of the JSON.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy), ItemNullValueHandling = NullValueHandling.Ignore)]
    public class CrmEvent
    {
        public string Description { get; set; }
        public string Subject { get; set; }
        public string Type { get; set; }

        // UTC epoch in milliseconds.
        public long StartDate { get; set; }

        // UTC
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long EndDate { get; set; }

        public string PartyId { get; set; }
        public string ContactId { get; set; }
    }
}
