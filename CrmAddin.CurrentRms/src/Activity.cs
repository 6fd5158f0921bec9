/*
 * Holds one activity exchanged with the API as JSON. The class-level naming strategy maps each
 * property to snake_case, so StartsAt travels as starts_at.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;

namespace CrmAddin.CurrentRms.Api
{
    /// <summary>
    /// Represents an activity that can be associated with a contact.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    public class Activity
    {
        public long Id { get; set; }
        public string Subject { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// These defaults are filled in on every new Activity. A posted activity carries them
        /// unless the caller overwrites them.
        /// </summary>
        public string RegardingType { get; set; } = "Member";
        public long RegardingId { get; set; }
        public long TypeId { get; set; } = 1001;
        public long TimeStatus { get; set; } = 1;
        public long OwnedBy { get; set; }
        public DateTime StartsAt { get; set; }
        public DateTime EndsAt { get; set; }
        public DateTime? CompletedAt { get; set; }
        public bool Completed { get; set; }
    }
}
