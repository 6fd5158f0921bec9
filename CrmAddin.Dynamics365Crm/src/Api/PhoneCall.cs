/*
 * Builds the JSON body for a phone call activity. The public properties serialize under their CRM
 * field names. AsJObject adds the regarding record and the activity parties as OData bind entries,
 * taking them from internal properties that the serializer leaves out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrmAddin.Dynamics365Crm.Api
{
    [JsonObject]
    public class PhoneCall
    {
        [JsonProperty(PropertyName = "actualstart")]
        public DateTimeOffset ActualStart { get; set; }
        /// <summary>
        /// Omitted from the JSON while left at its default, so an unset end time or a zero duration
        /// is not sent.
        /// </summary>
        [JsonProperty(PropertyName = "actualend", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTimeOffset ActualEnd { get; set; }
        [JsonProperty(PropertyName = "actualdurationminutes", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int ActualDurationMinutes { get; set; }
        [JsonProperty(PropertyName = "directioncode")]
        public bool? Outgoing { get; set; }
        [JsonProperty(PropertyName = "phonenumber")]
        public string PhoneNumber { get; set; }
        [JsonProperty(PropertyName = "subject")]
        public string Subject { get; set; }
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        internal string RegardingId { get; set; }
        internal string RegardingType { get; set; }
        internal IReadOnlyList<ActivityParty> ActivityParties { get; set; }


        public JObject AsJObject()
        {
            var json = JObject.FromObject(this);
            if (!string.IsNullOrEmpty(RegardingId) && !string.IsNullOrEmpty(RegardingType))
            {
                json.Add(new JProperty($"regardingobjectid_{RegardingType}@odata.bind", RegardingId));
            }
            // Parties whose AsJObject returns null are dropped, and a null list still sends an
            // empty array.
            json.Add("phonecall_activity_parties", new JArray(ActivityParties?.Select(p => p.AsJObject()).Where(p => p != null) ?? Enumerable.Empty<JObject>()));

            return json;
        }
    }

    [JsonObject]
    public class ActivityParty
    {
        [JsonProperty(PropertyName = "participationtypemask")]
        public int ParticipationTypeMask { get; set; }

        internal string PartyId { get; set; }
        internal string PartyType { get; set; }

        /// <summary>
        /// Returns null unless both PartyId and PartyType are set, which lets PhoneCall.AsJObject
        /// leave such parties out.
        /// </summary>
        internal JObject AsJObject()
        {
            var json = JObject.FromObject(this);

            if (!string.IsNullOrEmpty(PartyId) && !string.IsNullOrEmpty(PartyType))
            {
                json.Add(new JProperty($"partyid_{PartyType}@odata.bind", PartyId));

                return json;
            }
            return null;
        }
    }
}
