/*
 * Json.NET shapes for Clio communications and time entries, all using snake_case names.
 * Communication ignores unknown members when read and omits null members when written, so a new
 * one carries only what was set.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Clio.Api
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy), MissingMemberHandling = MissingMemberHandling.Ignore, ItemNullValueHandling = NullValueHandling.Ignore)]
    public class Communication
    {
        public long? Id { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        /// <summary>
        /// A Communication created without setting Type is sent as a phone communication.
        /// </summary>
        public string Type { get; set; } = "PhoneCommunication";
        public string Date { get; set; } // DateTime.Now.ToString("yyyy-MM-dd")
        public string ReceivedAt { get; set; } // DateTime.Now.ToString("s")
        public CommunicationParty User { get; set; } // for get
        public IReadOnlyList<CommunicationParty> Senders { get; set; }
        public IReadOnlyList<CommunicationParty> Receivers { get; set; }
    }
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class CommunicationParty
    {
        /// <summary>
        /// Non-nullable, so it is always written, and as 0 when unset.
        /// </summary>
        public long Id { get; set; }
        public string Type { get; set; } = "Contact"; // Required, "Contact", or "User"
    }

    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class TimeEntry
    {
        public Communication Communication { get; set; }
        public DateTime Date { get; set; }
        public double Quantity { get; set; }
        public CommunicationParty User { get; set; }
        /// <summary>
        /// Sent unless changed, alongside the linked communication, date, quantity and user.
        /// </summary>
        public string Type { get; set; } = "TimeEntry";
    }

    /// <summary>
    /// Thin AddinRecord with no members of its own; it only passes the addin and id to the base.
    /// </summary>
    class CommRecord : AddinRecord
    {
        public CommRecord(ICrmAddin crmAddin, string id) : base(crmAddin, id)
        {
        }
    }
}
