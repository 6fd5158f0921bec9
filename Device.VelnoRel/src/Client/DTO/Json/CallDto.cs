/*
 * Holds one call record exchanged as JSON through Newtonsoft.Json. Each property's JsonProperty
 * attribute binds it to a fixed snake_case key, so the C# names can differ from the wire names.
 * Every property is a string, so a key missing from the payload or set to JSON null leaves its
 * property null instead of failing deserialization. The class has no behavior and no shared state:
 * callers fill or read it and pass it to the serializer. Keys fall into orig_, by_ and term_
 * blocks, followed by time, routing, action and bookkeeping fields.
 */
namespace Device.VelnoRel.Client.DTO.Json
{
    using Newtonsoft.Json;

    public class CallDto
    {
        /// <summary>
        /// The orig_ block runs through orig_user. Renaming a C# property is harmless, but changing
        /// an attribute string changes the key that is read and written. A key that no longer
        /// matches the payload quietly leaves the property null on read.
        /// </summary>
        [JsonProperty("orig_callid")]
        public string OrigCallid { get; set; }

        [JsonProperty("orig_leg_tag")]
        public string OrigLegTag { get; set; }

        [JsonProperty("orig_ip")]
        public string OrigIp { get; set; }

        [JsonProperty("orig_match")]
        public string OrigMatch { get; set; }

        [JsonProperty("orig_sub")]
        public string OrigSub { get; set; }

        [JsonProperty("orig_domain")]
        public string OrigDomain { get; set; }

        [JsonProperty("orig_own_sub")]
        public string OrigOwnSub { get; set; }

        [JsonProperty("orig_own_domain")]
        public string OrigOwnDomain { get; set; }

        [JsonProperty("orig_type")]
        public string OrigType { get; set; }

        [JsonProperty("orig_group")]
        public string OrigGroup { get; set; }

        [JsonProperty("orig_site")]
        public string OrigSite { get; set; }

        [JsonProperty("orig_territory")]
        public string OrigTerritory { get; set; }

        /// <summary>
        /// OrigFromUri, OrigFromUser and OrigFromHost are separate keys. Nothing here derives the
        /// user or host from the URI, so each holds only what the payload supplied.
        /// </summary>
        [JsonProperty("orig_from_uri")]
        public string OrigFromUri { get; set; }

        [JsonProperty("orig_logi_uri")]
        public string OrigLogiUri { get; set; }

        [JsonProperty("orig_from_name")]
        public string OrigFromName { get; set; }

        [JsonProperty("orig_from_user")]
        public string OrigFromUser { get; set; }

        [JsonProperty("orig_from_host")]
        public string OrigFromHost { get; set; }

        [JsonProperty("orig_req_uri")]
        public string OrigReqUri { get; set; }

        [JsonProperty("orig_req_user")]
        public string OrigReqUser { get; set; }

        [JsonProperty("orig_req_host")]
        public string OrigReqHost { get; set; }

        [JsonProperty("orig_to_uri")]
        public string OrigToUri { get; set; }

        [JsonProperty("orig_to_user")]
        public string OrigToUser { get; set; }

        [JsonProperty("orig_to_host")]
        public string OrigToHost { get; set; }

        [JsonProperty("orig_id")]
        public string OrigId { get; set; }

        [JsonProperty("orig_call_info")]
        public string OrigCallInfo { get; set; }

        [JsonProperty("orig_name")]
        public string OrigName { get; set; }

        [JsonProperty("orig_user")]
        public string OrigUser { get; set; }

        /// <summary>
        /// The by_ block has no leg tag, IP or match keys, unlike orig_ and term_. Under default
        /// serializer settings, unmatched keys are ignored, so such keys would be dropped without
        /// error.
        /// </summary>
        [JsonProperty("by_action")]
        public string ByAction { get; set; }

        [JsonProperty("by_sub")]
        public string BySub { get; set; }

        [JsonProperty("by_domain")]
        public string ByDomain { get; set; }

        [JsonProperty("by_type")]
        public string ByType { get; set; }

        [JsonProperty("by_group")]
        public string ByGroup { get; set; }

        [JsonProperty("by_site")]
        public string BySite { get; set; }

        [JsonProperty("by_territory")]
        public string ByTerritory { get; set; }

        [JsonProperty("by_uri")]
        public string ByUri { get; set; }

        [JsonProperty("by_callid")]
        public string ByCallid { get; set; }

        [JsonProperty("by_id")]
        public string ById { get; set; }

        /// <summary>
        /// The term_ block mirrors orig_ but lacks the from_, req_ and to_ user and host keys, and
        /// adds term_uri and term_user instead. Code that copies one side to the other cannot map
        /// field for field.
        /// </summary>
        [JsonProperty("term_callid")]
        public string TermCallid { get; set; }

        [JsonProperty("term_leg_tag")]
        public string TermLegTag { get; set; }

        [JsonProperty("term_ip")]
        public string TermIp { get; set; }

        [JsonProperty("term_match")]
        public string TermMatch { get; set; }

        [JsonProperty("term_sub")]
        public string TermSub { get; set; }

        [JsonProperty("term_domain")]
        public string TermDomain { get; set; }

        [JsonProperty("term_own_sub")]
        public string TermOwnSub { get; set; }

        [JsonProperty("term_own_domain")]
        public string TermOwnDomain { get; set; }

        [JsonProperty("term_type")]
        public string TermType { get; set; }

        [JsonProperty("term_group")]
        public string TermGroup { get; set; }

        [JsonProperty("term_site")]
        public string TermSite { get; set; }

        [JsonProperty("term_territory")]
        public string TermTerritory { get; set; }

        [JsonProperty("term_to_uri")]
        public string TermToUri { get; set; }

        [JsonProperty("term_logi_uri")]
        public string TermLogiUri { get; set; }

        [JsonProperty("term_id")]
        public string TermId { get; set; }

        [JsonProperty("term_call_info")]
        public string TermCallInfo { get; set; }

        [JsonProperty("term_uri")]
        public string TermUri { get; set; }

        [JsonProperty("term_user")]
        public string TermUser { get; set; }

        /// <summary>
        /// Times are kept as raw strings and are not parsed here. Format and unit checks fall to
        /// the caller, and an empty or malformed value is accepted as is.
        /// </summary>
        [JsonProperty("time_start")]
        public string TimeStart { get; set; }

        [JsonProperty("time_answer")]
        public string TimeAnswer { get; set; }

        [JsonProperty("time_refresh")]
        public string TimeRefresh { get; set; }

        [JsonProperty("time_begin")]
        public string TimeBegin { get; set; }

        [JsonProperty("route_to")]
        public string RouteTo { get; set; }

        [JsonProperty("route_class")]
        public string RouteClass { get; set; }

        [JsonProperty("media")]
        public string Media { get; set; }

        [JsonProperty("pac")]
        public string Pac { get; set; }

        /// <summary>
        /// Action, ActionParameter and ActionBy are distinct from ByAction. Each key maps to its
        /// own property, so setting one leaves the others unchanged.
        /// </summary>
        [JsonProperty("action")]
        public string Action { get; set; }

        [JsonProperty("action_parameter")]
        public string ActionParameter { get; set; }

        [JsonProperty("action_by")]
        public string ActionBy { get; set; }

        [JsonProperty("hostname")]
        public string Hostname { get; set; }

        /// <summary>
        /// This key is camelCase unlike its neighbors. Output uses the attribute text verbatim, so
        /// the exact spelling must be kept for writes to match what readers expect.
        /// </summary>
        [JsonProperty("sessionId")]
        public string SessionId { get; set; }

        [JsonProperty("notes")]
        public string Notes { get; set; }

        [JsonProperty("ts")]
        public string Ts { get; set; }

        [JsonProperty("dnis")]
        public string Dnis { get; set; }

        [JsonProperty("ani")]
        public string Ani { get; set; }

        [JsonProperty("acr_id")]
        public string AcrId { get; set; }

        /// <summary>
        /// Like every other field here, Remove is a string, so any flag meaning must be judged by
        /// the caller from the text it carries.
        /// </summary>
        [JsonProperty("remove")]
        public string Remove { get; set; }
    }
}
