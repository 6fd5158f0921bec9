using Newtonsoft.Json;

namespace Device.VeldeDor.Client.RestDTO
{
    /// <summary>
    /// Info about extension.
    /// </summary>
    public class ExtensionsListDto
    {
        /// <summary>
        /// Total number of extensions matching the search criteria
        /// </summary>
        [JsonProperty("total")]
        public long Total { get; set; }

        /// <summary>
        /// List of subscriber extensions matching the search criteria
        /// </summary>
        [JsonProperty("extensions_list")]
        public ExtensionListItemDto[] ExtensionsList { get; set; }

        /// <summary>
        /// Item of list of extensions.
        /// </summary>
        public class ExtensionListItemDto
        {
            /// <summary>
            /// Internal ID of the root customer record of the hierarchy the extension belongs to.
            /// </summary>
            [JsonProperty("i_customer_of_account")]
            public long ICustomerOfAccount { get; set; }

            /// <summary>
            /// Internal ID of the announcement record representing the voice message played when the account has been closed.
            /// </summary>
            [JsonProperty("i_prompt")]
            public object IPrompt { get; set; }

            /// <summary>
            /// Internal ID of this extension.
            /// </summary>
            [JsonProperty("i_c_ext")]
            public long ICExt { get; set; }

            /// <summary>
            /// Bill status of the extension.
            /// </summary>
            [JsonProperty("bill_status")]
            public string BillStatus { get; set; }

            /// <summary>
            /// Customer first name.
            /// </summary>
            [JsonProperty("name")]
            public string Name { get; set; }

            /// <summary>
            /// Customer's last name.
            /// </summary>
            [JsonProperty("lastname")]
            public string LastName { get; set; }

            /// <summary>
            /// External ID of the account the extension belongs to.
            /// </summary>
            [JsonProperty("account_id")]
            public string AccountId { get; set; }

            /// <summary>
            /// Automatically generated string identifier of the extension .
            /// </summary>
            [JsonProperty("published")]
            public string Published { get; set; }

            /// <summary>
            /// Internal ID of the account the extension belongs to.
            /// </summary>
            [JsonProperty("i_account")]
            public long IAccount { get; set; }

            /// <summary>
            /// Internal ID of the customer the extension belongs to.
            /// </summary>
            [JsonProperty("i_customer")]
            public long ICustomer { get; set; }

            /// <summary>
            /// Type of the extension. Can be: firstlast or generic.
            /// </summary>
            [JsonProperty("type")]
            public string Type { get; set; }

            /// <summary>
            /// The external ID of the extension.
            /// </summary>
            [JsonProperty("id")]
            public string Id { get; set; }

            /// <summary>
            /// Internal ID of the primary group the extension belongs to.
            /// </summary>
            [JsonProperty("primary_i_c_group", NullValueHandling = NullValueHandling.Ignore)]
            public long? PrimaryICGroup { get; set; }

            /// <summary>
            /// External ID of the primary group the extension belongs to.
            /// </summary>
            [JsonProperty("primary_group_id", NullValueHandling = NullValueHandling.Ignore)]
            public long? PrimaryGroupId { get; set; }

            /// <summary>
            /// Name of the primary group the extension belongs to.
            /// </summary>
            [JsonProperty("primary_group_name", NullValueHandling = NullValueHandling.Ignore)]
            public string PrimaryGroupName { get; set; }
        }
    }
}
