using Newtonsoft.Json;

namespace Device.VeldeDor.Client.RestDTO
{
    /// <summary>
    /// Request to the API.
    /// </summary>
    public class GetAccountListRequestDto
    {
        /// <summary>
        /// The internal ID of a root customer hierarchy to display its account list.
        ///
        ///  * own customer accounts will be included in the list if this parameter is set to 0;
        ///  * resellers' accounts will not be included directly, but their customer accounts will be.
        /// </summary>
        [JsonProperty("i_customer")]
        public long ICustomer { get; set; }

        /// <summary>
        /// Set get_total to 1 to obtain the account list item total count in the response.
        /// </summary>
        [JsonProperty("get_total")]
        public int? GetTotal { get; set; }

        /// <summary>
        /// Set get_not_closed_accounts to 1 to obtain only not closed (status != P ) accounts;
        /// </summary>
        [JsonProperty("get_not_closed_accounts")]
        public int? GetNotClosedAccounts { get; set; }

        /// <summary>
        /// Set get_only_real_accounts to 1 to obtain only real (is_real = Y) accounts;
        /// </summary>
        [JsonProperty("get_only_real_accounts")]
        public int? GetOnlyRealAccounts { get; set; }

        /// <summary>
        /// The maximum amount of items to be displayed per page.
        /// </summary>
        [JsonProperty("limit")]
        public int? Limit { get; set; }

        /// <summary>
        /// The ordinal number of the first item to be displayed. Items are numbered starting from 0.
        /// </summary>
        [JsonProperty("offset")]
        public int? Offset { get; set; }
    }
}
