/*
 * Holds one subscriber's settings as JSON: identity and login, vmail options, ntfy flags, caller
 * ID fields, dial plan and policy, directory fields, scope and account status. Most values are
 * strings whose meaning the caller reads from their text. DataLimit, CallLimit, DirectoryOrder and
 * GauSession are longs and behave differently when missing or null.
 */
namespace Device.VelnoRel.Client.DTO.Json
{
    using Newtonsoft.Json;

    public class SubscriberDto
    {
        [JsonProperty("dir")]
        public string Dir { get; set; }

        [JsonProperty("user")]
        public string User { get; set; }

        [JsonProperty("domain")]
        public string Domain { get; set; }

        /// <summary>
        /// Unlike ContactDto.Message, this Message has no NullValueHandling override. A null value
        /// is therefore written or omitted according to the serializer's general setting.
        /// </summary>
        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("vmail_provisioned")]
        public string VmailProvisioned { get; set; }

        [JsonProperty("accept")]
        public string Accept { get; set; }

        [JsonProperty("reject")]
        public string Reject { get; set; }

        [JsonProperty("screen")]
        public string Screen { get; set; }

        [JsonProperty("first_name")]
        public string FirstName { get; set; }

        [JsonProperty("last_name")]
        public string LastName { get; set; }

        [JsonProperty("group")]
        public string Group { get; set; }

        [JsonProperty("site")]
        public string Site { get; set; }

        [JsonProperty("subscriber_login")]
        public string SubscriberLogin { get; set; }

        [JsonProperty("subscriber_pin")]
        public string SubscriberPin { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }

        /// <summary>
        /// DataLimit and CallLimit, like DirectoryOrder and GauSession, are non-nullable long. A
        /// missing key leaves 0, which cannot be told apart from an explicit 0, and a JSON null
        /// throws during deserialization.
        /// </summary>
        [JsonProperty("data_limit")]
        public long DataLimit { get; set; }

        [JsonProperty("call_limit")]
        public long CallLimit { get; set; }

        [JsonProperty("time_zone")]
        public string TimeZone { get; set; }

        [JsonProperty("dir_anc")]
        public string DirAnc { get; set; }

        [JsonProperty("directory_order")]
        public long DirectoryOrder { get; set; }

        [JsonProperty("vmail_greeting")]
        public string VmailGreeting { get; set; }

        [JsonProperty("vmail_enabled")]
        public string VmailEnabled { get; set; }

        [JsonProperty("rej_anony")]
        public string RejAnony { get; set; }

        [JsonProperty("vmail_annc_time")]
        public string VmailAnncTime { get; set; }

        [JsonProperty("vmail_annc_cid")]
        public string VmailAnncCid { get; set; }

        [JsonProperty("vmail_sort_lifo")]
        public string VmailSortLifo { get; set; }

        [JsonProperty("vmail_fwd_to")]
        public string VmailFwdTo { get; set; }

        [JsonProperty("vmail_notify")]
        public string VmailNotify { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("ntfy_missed_call")]
        public string NtfyMissedCall { get; set; }

        [JsonProperty("ntfy_data_limit")]
        public string NtfyDataLimit { get; set; }

        [JsonProperty("dial_plan")]
        public string DialPlan { get; set; }

        [JsonProperty("dial_policy")]
        public string DialPolicy { get; set; }

        [JsonProperty("callid_nmbr")]
        public string CallidNmbr { get; set; }

        [JsonProperty("callid_name")]
        public string CallidName { get; set; }

        [JsonProperty("callid_emgr")]
        public string CallidEmgr { get; set; }

        [JsonProperty("area_code")]
        public string AreaCode { get; set; }

        [JsonProperty("presence")]
        public string Presence { get; set; }

        [JsonProperty("dir_list")]
        public string DirList { get; set; }

        /// <summary>
        /// DateCreated and LastUpdate stay as strings with no date parsing, so ordering or
        /// comparing them requires the caller to parse first.
        /// </summary>
        [JsonProperty("date_created")]
        public string DateCreated { get; set; }

        [JsonProperty("srv_code")]
        public string SrvCode { get; set; }

        [JsonProperty("scope")]
        public string Scope { get; set; }

        [JsonProperty("last_update")]
        public string LastUpdate { get; set; }

        /// <summary>
        /// gauSession is the only camelCase key here. Writes use that exact spelling, while reads
        /// also accept other casings because Newtonsoft.Json falls back to case-insensitive
        /// property matching.
        /// </summary>
        [JsonProperty("gauSession")]
        public long GauSession { get; set; }

        /// <summary>
        /// PwdHash and SubscriberPin are ordinary string properties and are written out like any
        /// other field whenever an instance is serialized.
        /// </summary>
        [JsonProperty("pwd_hash")]
        public string PwdHash { get; set; }

        [JsonProperty("vmail_transcribe")]
        public string VmailTranscribe { get; set; }

        [JsonProperty("account_status")]
        public string AccountStatus { get; set; }
    }
}
