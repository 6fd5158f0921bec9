/*
 * Models the current-user reply. Data holds the signed-in user's identity, account flags, session
 * settings, scope, endpoint, permission lists and telephony profile, with each nested object in
 * its own class. Newtonsoft fills properties by the JSON keys in the attributes, so a C# property
 * can be renamed freely but a key string cannot. Nested objects and arrays stay null when their
 * key is absent, so readers must check them before dereferencing.
 */
using Newtonsoft.Json;

namespace Device.Daldevan.Client.DTO
{
    public class CurrentUserDto : BaseDtoWithData<CurrentUserDto.DataDto>
    {
        public class DataDto
        {
            [JsonProperty("EmailAddr")]
            public string EmailAddr { get; set; }

            [JsonProperty("InsightsHubHidden")]
            public bool InsightsHubHidden { get; set; }

            [JsonProperty("Advanced")]
            public AdvancedDto Advanced { get; set; }

            /// <summary>
            /// Booleans such as this one become false when the key is missing, so an absent key and
            /// an explicit false look alike.
            /// </summary>
            [JsonProperty("PasswordChgRequired")]
            public bool PasswordChgRequired { get; set; }

            [JsonProperty("MFAChallengeName")]
            public string MfaChallengeName { get; set; }

            [JsonProperty("SynchroniseSupervisorPermissions")]
            public bool SynchroniseSupervisorPermissions { get; set; }

            [JsonProperty("SessionInfo")]
            public SessionInfoDto SessionInfo { get; set; }

            [JsonProperty("LockOut")]
            public bool LockOut { get; set; }

            [JsonProperty("EnableMFA")]
            public bool EnableMfa { get; set; }

            [JsonProperty("DisablePresenceBoard")]
            public bool DisablePresenceBoard { get; set; }

            [JsonProperty("Scope")]
            public ScopeDto Scope { get; set; }

            [JsonProperty("Endpoint")]
            public EndpointDto Endpoint { get; set; }

            /// <summary>
            /// GetCurrentUser can request this field by passing
            /// DaldevanRestClient.CurrentUserFields.TelSysUserProfile in userFields.
            /// </summary>
            [JsonProperty("TelSysUserProfile")]
            public TelSysUserProfileDto TelSysUserProfile { get; set; }

            [JsonProperty("Username")]
            public string Username { get; set; }

            [JsonProperty("DefaultLang")]
            public string DefaultLang { get; set; }

            [JsonProperty("FullName")]
            public string FullName { get; set; }

            /// <summary>
            /// Three separate string lists; this code gives no meaning to their entries.
            /// </summary>
            [JsonProperty("Permissions")]
            public PermissionsDto Permissions { get; set; }
        }

        public class TelSysUserProfileDto
        {
            [JsonProperty("DisplayName")]
            public string DisplayName { get; set; }

            [JsonProperty("PhoneNumber")]
            public string PhoneNumber { get; set; }

            [JsonProperty("UPN")]
            public string Upn { get; set; }

            [JsonProperty("TenantID")]
            public string TenantId { get; set; }

            /// <summary>
            /// Kept as text; nothing here parses it into a Guid.
            /// </summary>
            [JsonProperty("UserGUID")]
            public string UserGuid { get; set; }
        }

        public class AdvancedDto
        {
            [JsonProperty("PromptForTerms")]
            public bool PromptForTerms { get; set; }

            /// <summary>
            /// Declared long, so values beyond the int range still deserialize.
            /// </summary>
            [JsonProperty("ReportUpdInterval")]
            public long ReportUpdInterval { get; set; }

            [JsonProperty("NotifyPasswordChgs")]
            public bool NotifyPasswordChgs { get; set; }

            [JsonProperty("JavaScriptAuditOutput")]
            public bool JavaScriptAuditOutput { get; set; }

            [JsonProperty("DisableMediaPlugIns")]
            public bool DisableMediaPlugIns { get; set; }

            [JsonProperty("DisableDragDropFeatures")]
            public bool DisableDragDropFeatures { get; set; }
        }

        public class EndpointDto
        {
            /// <summary>
            /// A single number here, while ScopeDto.TelSysId is a string array; the two share a
            /// JSON key but not a type.
            /// </summary>
            [JsonProperty("TelSysID")]
            public long TelSysId { get; set; }

            [JsonProperty("AgentNumber")]
            public string AgentNumber { get; set; }

            [JsonProperty("DeviceNumber")]
            public string DeviceNumber { get; set; }

            [JsonProperty("PartIDInTelSys")]
            public string PartIdInTelSys { get; set; }
        }

        public class PermissionsDto
        {
            [JsonProperty("Admin")]
            public string[] Admin { get; set; }

            [JsonProperty("NonAdmin")]
            public string[] NonAdmin { get; set; }

            [JsonProperty("Other")]
            public string[] Other { get; set; }
        }

        public class ScopeDto
        {
            /// <summary>
            /// A list of strings, unlike the single numeric EndpointDto.TelSysId, so code moving
            /// values between the two must convert.
            /// </summary>
            [JsonProperty("TelSysID")]
            public string[] TelSysId { get; set; }

            [JsonProperty("AgentNumber")]
            public string AgentNumber { get; set; }

            [JsonProperty("ReportReadOnly")]
            public bool ReportReadOnly { get; set; }

            [JsonProperty("DeviceNumber")]
            public string DeviceNumber { get; set; }

            [JsonProperty("IsDeviceTypeGroup")]
            public bool IsDeviceTypeGroup { get; set; }

            [JsonProperty("CallRecIntID")]
            public string CallRecIntId { get; set; }

            [JsonProperty("TelSysTypes")]
            public string[] TelSysTypes { get; set; }

            [JsonProperty("Admin")]
            public bool Admin { get; set; }

            /// <summary>
            /// Also a list here, while EndpointDto.PartIdInTelSys is a single string.
            /// </summary>
            [JsonProperty("PartIDInTelSys")]
            public string[] PartIdInTelSys { get; set; }

            [JsonProperty("ReportingAccess")]
            public string ReportingAccess { get; set; }

            [JsonProperty("CMEnvironmentID")]
            public string CmEnvironmentId { get; set; }

            [JsonProperty("CXILicenseType")]
            public string CXILicenseType { get; set; }
        }

        /// <summary>
        /// Session-level choices; Language is free text and separate from DefaultLang in DataDto.
        /// </summary>
        public class SessionInfoDto
        {
            [JsonProperty("SignInAsActive")]
            public bool SignInAsActive { get; set; }

            [JsonProperty("Language")]
            public string Language { get; set; }
        }
    }
}
