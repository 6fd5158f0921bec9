using Newtonsoft.Json;

namespace Device.VeldeDor.Client.RestDTO
{
    /// <summary>
    /// Ответ API.
    /// </summary>
    public class GetPeersContactListDto
    {
        /// <summary>
        /// List of peer contracts.
        /// </summary>
        [JsonProperty("peers_contacts_list")]
        public PeerDto[] PeersContactsList { get; set; }
    }

    /// <summary>
    /// Peer.
    /// </summary>
    public class PeerDto
    {
        /// <summary>
        /// Customer company name.
        /// </summary> 
        [JsonProperty("companyname", NullValueHandling = NullValueHandling.Ignore)]
        public string CompanyName { get; set; }

        /// <summary>
        /// Customer site name.
        /// </summary>
        [JsonProperty("site_name", NullValueHandling = NullValueHandling.Ignore)]
        public string SiteName { get; set; }

        /// <summary>
        /// Account e-mail.
        /// </summary>
        [JsonProperty("email", NullValueHandling = NullValueHandling.Ignore)]
        public string Email { get; set; }


        /// <summary>
        /// Name of peer extension
        /// </summary>
        [JsonProperty("extension_name", NullValueHandling = NullValueHandling.Ignore)]
        public string ExtensionName { get; set; }

        /// <summary>
        /// Internal ID of contact's account.
        /// </summary>
        [JsonProperty("i_account")]
        public string IAccount { get; set; }

        /// <summary>
        /// Contact's first name.
        /// </summary>
        [JsonProperty("firstname", NullValueHandling = NullValueHandling.Ignore)]
        public string Firstname { get; set; }

        /// <summary>
        /// ID (an external identifier) of the particular extension assigned to the user within the account.
        /// </summary>
        [JsonProperty("extension_id", NullValueHandling = NullValueHandling.Ignore)]
        public string ExtensionId { get; set; }

        /// <summary>
        /// Account ID of the peer of this instrument.
        /// </summary>
        [JsonProperty("account_id", NullValueHandling = NullValueHandling.Ignore)]
        public string AccountId { get; set; }

        /// <summary>
        /// Extension's primary group name.
        /// </summary>
        [JsonProperty("primary_group_name", NullValueHandling = NullValueHandling.Ignore)]
        public string PrimaryGroupName { get; set; }

        /// <summary>
        /// Contact's last name.
        /// </summary>
        [JsonProperty("lastname", NullValueHandling = NullValueHandling.Ignore)]
        public string Lastname { get; set; }

        /// <summary>
        /// Peer account's number.
        /// </summary>
        [JsonProperty("did_number", NullValueHandling = NullValueHandling.Ignore)]
        public string DidNumber { get; set; }
    }
    
    /// <summary>
    /// Запрос к API.
    /// </summary>
    public class GetPeersContactListRequestDto
    {
        /// <summary>
        /// The maximum amount of items to be displayed per page.
        /// </summary>
        [JsonProperty("limit")]
        public int Limit { get; set; }
        /// <summary>
        /// The ordinal number of the first item to be displayed. Items are numbered starting from 0.
        /// </summary>
        [JsonProperty("offset")]
        public int Offset { get; set; }
        /// <summary>
        /// The internal ID of the returned peers account.
        /// </summary>
        [JsonProperty("i_account")]
        public string IAccount { get; set; }
        /// <summary>
        /// Should peers without extensions be returned by the request.
        /// </summary>
        [JsonProperty("only_with_extensions")]
        public long OnlyWithExtensions { get; set; }
    }
}
