/*
 * A phone call payload serialized with snake_case names, carrying the direction, time and
 * duration, the target record's type and id, and a note.
 */
using System;
using Newtonsoft.Json;

namespace CrmAddin.Freshsales.Api
{
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class PhoneCall
    {
        public bool CallDirection { get; set; }
        public DateTime ConversationTime { get; set; }
        public int CallDuration { get; set; }
        public string TargetableType { get; set; }
        public Target Targetable { get; set; }
        public Note Note { get; set; }
    }
}
