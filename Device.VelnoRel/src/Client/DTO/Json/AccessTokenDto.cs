namespace Device.VelnoRel.Client.DTO.Json
{
    using Newtonsoft.Json;

    // Answer of ns-api/oauth2/token (password, refresh_token and mfa grants).
    public class AccessTokenDto
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("expires_in")]
        public long ExpiresIn { get; set; }

        [JsonProperty("domain")]
        public string Domain { get; set; }

        [JsonProperty("apiversion")]
        public string Apiversion { get; set; }

        [JsonProperty("mfa")]
        public string Mfa { get; set; }

        [JsonProperty("mfa_type")]
        public string MfaType { get; set; }

        [JsonProperty("mfa_vendor")]
        public string MfaVendor { get; set; }
    }
}
