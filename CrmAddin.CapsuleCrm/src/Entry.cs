/*
 * Request model for a Capsule entry attached to a party. The camel-case strategy writes the
 * properties as type, activityType, entryAt, subject, content and party.
 */
using System;
using Newtonsoft.Json;

namespace CrmAddin.CapsuleCrm.Api
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class Entry
    {
        /// <summary>
        /// These defaults make a new entry a note unless the caller sets otherwise.
        /// </summary>
        public string Type { get; set; } = "Note";
        public int ActivityType { get; set; } = -3;
        public DateTime EntryAt { get; set; }
        public string Subject { get; set; }
        public string Content { get; set; }
        public Party Party { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class Party
    {
        /// <summary>
        /// Serializes as {"id": ...}, identifying the party by number only.
        /// </summary>
        public long Id { get; set; }
    }
}
