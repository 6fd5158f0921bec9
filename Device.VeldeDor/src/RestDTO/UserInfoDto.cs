/*
 * User profile from the service: account and customer ids, portal and sip domains, products,
 * access levels, image and phonebook links, and nested credentials.
 */
using Newtonsoft.Json;
using System;

namespace Device.VeldeDor.Client.RestDTO
{
    public class UserInfoDto
    {
        /// <summary>
        /// Typed as object, so Newtonsoft accepts any JSON here: a string stays a string, and a
        /// nested object becomes a JObject.
        /// </summary>
        [JsonProperty("sip_domain")]
        public object SipDomain { get; set; }

        [JsonProperty("portal_domain")]
        public Uri PortalDomain { get; set; }

        [JsonProperty("i_env")]
        public long IEnv { get; set; }

        [JsonProperty("i_account")]
        public long IAccount { get; set; }

        [JsonProperty("i_customer")]
        public long ICustomer { get; set; }

        [JsonProperty("account_id")]
        public string AccountId { get; set; }

        [JsonProperty("main_product")]
        public string MainProduct { get; set; }

        [JsonProperty("addon_products")]
        public string[] AddonProducts { get; set; }

        [JsonProperty("access_levels")]
        public long[] AccessLevels { get; set; }

        [JsonProperty("profile_image")]
        public Uri ProfileImage { get; set; }

        [JsonProperty("phonebook_url")]
        public Uri PhonebookUrl { get; set; }

        [JsonProperty("credentials")]
        public Credentials Credentials { get; set; }
    }

    /// <summary>
    /// Keys here are camelCase, unlike the snake_case keys of UserInfoDto. The passwords are held
    /// as plain strings.
    /// </summary>
    public class Credentials
    {
        [JsonProperty("sipPassword")]
        public string SipPassword { get; set; }

        [JsonProperty("webPassword")]
        public string WebPassword { get; set; }

        [JsonProperty("webLogin")]
        public string WebLogin { get; set; }
    }
}
