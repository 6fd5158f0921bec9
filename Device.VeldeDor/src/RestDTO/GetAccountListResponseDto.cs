using System;
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.RestDTO
{
    /// <summary>
    /// Response from the API with the account list of a customer.
    /// </summary>
    public class GetAccountListResponseDto
    {
        /// <summary>
        /// Item of account list.
        /// </summary>
        public class AccountListDto
        {
            /// <summary>
            /// Visible name of root account's product.
            /// </summary>
            [JsonProperty("product_visible_name")]
            public string ProductVisibleName { get; set; }

            /// <summary>
            /// Format for displaying date.
            /// </summary>
            [JsonProperty("out_date_format")]
            public string OutDateFormat { get; set; }

            /// <summary>
            /// Password.
            /// </summary>
            [JsonProperty("password")]
            public string Password { get; set; }

            /// <summary>
            /// Blocked or not.
            /// </summary>
            [JsonProperty("blocked")]
            public string Blocked { get; set; }

            /// <summary>
            /// Bill status.
            /// </summary>
            [JsonProperty("bill_status")]
            public string BillStatus { get; set; }

            /// <summary>
            /// External ID of the account.
            /// </summary>
            [JsonProperty("login", NullValueHandling = NullValueHandling.Ignore)]
            public string Login { get; set; }

            /// <summary>
            /// Format for displaying date.
            /// </summary>
            [JsonProperty("in_date_format")]
            public string InDateFormat { get; set; }

            /// <summary>
            /// Subscriber's contact phone number 1.
            /// </summary>
            [JsonProperty("phone1", NullValueHandling = NullValueHandling.Ignore)]
            public string Phone1 { get; set; }

            /// <summary>
            /// Internal ID of the time zone.
            /// </summary>
            [JsonProperty("i_time_zone")]
            public long? ITimeZone { get; set; }

            /// <summary>
            /// Subscriber's contact phone number 2.
            /// </summary>
            [JsonProperty("phone2", NullValueHandling = NullValueHandling.Ignore)]
            public string Phone2 { get; set; }

            /// <summary>
            /// Salutation - the respectful title of a person (Mr., Ms)
            /// </summary>
            [JsonProperty("salutation", NullValueHandling = NullValueHandling.Ignore)]
            public string Salutation { get; set; }

            /// <summary>
            /// The billing model of this account.
            /// </summary>
            [JsonProperty("billing_model")]
            public long? BillingModel { get; set; }

            /// <summary>
            /// The residing country of this account. It is set via Direct account edit interface or the Customer Site Account Management, where it may also be selected from the predefined list of available countries. Alternatively, custom billing applications may set it via the API.
            /// </summary>
            [JsonProperty("country", NullValueHandling = NullValueHandling.Ignore)]
            public string Country { get; set; }

            /// <summary>
            /// Internal ID of the batch record the account belongs to
            /// </summary>
            [JsonProperty("i_batch", NullValueHandling = NullValueHandling.Ignore)]
            public long? IBatch { get; set; }

            /// <summary>
            /// Internal ID of the role record associated with the account.
            /// </summary>
            [JsonProperty("i_account_role")]
            public long? IAccountRole { get; set; }

            /// <summary>
            /// Name of root account's product.
            /// </summary>
            [JsonProperty("product_name")]
            public string ProductName { get; set; }

            /// <summary>
            /// Date when the account was activated.
            /// </summary>
            [JsonProperty("activation_date")]
            public DateTimeOffset ActivationDate { get; set; }

            /// <summary>
            /// Subscriber's first name.
            /// </summary>
            [JsonProperty("firstname")]
            public string Firstname { get; set; }

            /// <summary>
            /// Internal ID of account's product.
            /// </summary>
            [JsonProperty("i_product")]
            public long? IProduct { get; set; }

            /// <summary>
            /// Subscriber's second line of his address.
            /// </summary>
            [JsonProperty("baddr2", NullValueHandling = NullValueHandling.Ignore)]
            public string Baddr2 { get; set; }

            /// <summary>
            /// Currency ISO code.
            /// </summary>
            [JsonProperty("iso_4217")]
            public string Iso4217 { get; set; }

            /// <summary>
            /// Language ISO code.
            /// </summary>
            [JsonProperty("iso_639_1", NullValueHandling = NullValueHandling.Ignore)]
            public string Iso639_1 { get; set; }

            /// <summary>
            /// Name of batch record the account belongs to.
            /// </summary>
            [JsonProperty("batch_name", NullValueHandling = NullValueHandling.Ignore)]
            public string BatchName { get; set; }

            /// <summary>
            /// The name of the subscriber's US state (trunks). The value is only meaningful to customers from the US because in all other countries subscribers normally have no state affiliation.
            /// </summary>
            [JsonProperty("state", NullValueHandling = NullValueHandling.Ignore)]
            public string State { get; set; }

            /// <summary>
            /// Internal ID of the account.
            /// </summary>
            [JsonProperty("i_account")]
            public long IAccount { get; set; }

            /// <summary>
            /// Account opening balance.
            /// </summary>
            [JsonProperty("opening_balance")]
            public long? OpeningBalance { get; set; }

            /// <summary>
            /// Subscriber's address line 4.
            /// </summary>
            [JsonProperty("baddr4", NullValueHandling = NullValueHandling.Ignore)]
            public string Baddr4 { get; set; }

            /// <summary>
            /// External ID of the account.
            /// </summary>
            [JsonProperty("id")]
            public string Id { get; set; }

            /// <summary>
            /// Format for displaying date and time with seconds.
            /// </summary>
            [JsonProperty("out_date_time_format")]
            public string OutDateTimeFormat { get; set; }

            /// <summary>
            /// Email of the subscriber.
            /// </summary>
            [JsonProperty("subscriber_email", NullValueHandling = NullValueHandling.Ignore)]
            public string SubscriberEmail { get; set; }

            /// <summary>
            /// Date of the last account's usage.
            /// </summary>
            [JsonProperty("last_usage")]
            public DateTimeOffset LastUsage { get; set; }

            /// <summary>
            /// H323 account's password.
            /// </summary>
            [JsonProperty("h323_password")]
            public string H323Password { get; set; }

            /// <summary>
            /// Language.
            /// </summary>
            [JsonProperty("i_lang")]
            public string ILang { get; set; }

            /// <summary>
            /// Subscriber's address line 3.
            /// </summary>
            [JsonProperty("baddr3", NullValueHandling = NullValueHandling.Ignore)]
            public string Baddr3 { get; set; }

            /// <summary>
            /// Zip for the subscriber's address.
            /// </summary>
            [JsonProperty("zip", NullValueHandling = NullValueHandling.Ignore)]
            public string Zip { get; set; }

            /// <summary>
            /// Subscriber's address line 5.
            /// </summary>
            [JsonProperty("baddr5", NullValueHandling = NullValueHandling.Ignore)]
            public string Baddr5 { get; set; }

            /// <summary>
            /// Subscriber's middle initial.
            /// </summary>
            [JsonProperty("midinit", NullValueHandling = NullValueHandling.Ignore)]
            public string Midinit { get; set; }

            /// <summary>
            /// Additional contact information - Web URL.
            /// </summary>
            [JsonProperty("cont1", NullValueHandling = NullValueHandling.Ignore)]
            public string Cont1 { get; set; }

            /// <summary>
            /// Subscriber's last name.
            /// </summary>
            [JsonProperty("lastname", NullValueHandling = NullValueHandling.Ignore)]
            public string Lastname { get; set; }

            /// <summary>
            /// City for the subscriber's address.
            /// </summary>
            [JsonProperty("city", NullValueHandling = NullValueHandling.Ignore)]
            public string City { get; set; }

            /// <summary>
            /// Format for displaying time.
            /// </summary>
            [JsonProperty("out_time_format")]
            public string OutTimeFormat { get; set; }

            /// <summary>
            /// Additional contact information - additional email.
            /// </summary>
            [JsonProperty("cont2", NullValueHandling = NullValueHandling.Ignore)]
            public string Cont2 { get; set; }

            /// <summary>
            /// Rhs account is enabled for online payment acceptance or not.
            /// </summary>
            [JsonProperty("ecommerce_enabled")]
            public string EcommerceEnabled { get; set; }

            /// <summary>
            /// Format for displaying time.
            /// </summary>
            [JsonProperty("in_time_format")]
            public string InTimeFormat { get; set; }

            /// <summary>
            /// Date when the account will be automatically closed.
            /// </summary>
            [JsonProperty("expiration_date")]
            public string ExpirationDate { get; set; }

            /// <summary>
            /// Bit field of service-specific feature flags.
            /// </summary>
            [JsonProperty("service_flags")]
            public string ServiceFlags { get; set; }

            /// <summary>
            /// Additional information about account.
            /// </summary>
            [JsonProperty("note", NullValueHandling = NullValueHandling.Ignore)]
            public string Note { get; set; }

            /// <summary>
            /// SIP status of the account.
            /// </summary>
            [JsonProperty("sip_status")]
            public long? SipStatus { get; set; }

            /// <summary>
            /// Balance control type of the account.
            /// </summary>
            [JsonProperty("i_account_balance_control_type")]
            public long? IAccountBalanceControlType { get; set; }

            /// <summary>
            /// The account's fax number.
            /// </summary>
            [JsonProperty("faxnum", NullValueHandling = NullValueHandling.Ignore)]
            public string Faxnum { get; set; }

            /// <summary>
            /// An internal numeric record in PortaSwitch RADIUS databaseindexed by RADIUS username
            /// </summary>
            [JsonProperty("control_number", NullValueHandling = NullValueHandling.Ignore)]
            public long? ControlNumber { get; set; }

            /// <summary>
            /// Internal ID of the access control list.
            /// </summary>
            [JsonProperty("i_acl")]
            public long? IAcl { get; set; }

            /// <summary>
            /// Internal ID of the customer record in PortaSwitch database associated with the account.
            /// </summary>
            [JsonProperty("i_customer")]
            public long? ICustomer { get; set; }

            /// <summary>
            /// Subscriber's company name.
            /// </summary>
            [JsonProperty("companyname", NullValueHandling = NullValueHandling.Ignore)]
            public string Companyname { get; set; }

            /// <summary>
            /// Subscriber's billing address. 
            /// </summary>
            [JsonProperty("baddr1", NullValueHandling = NullValueHandling.Ignore)]
            public string Baddr1 { get; set; }

            /// <summary>
            /// Internal ID of the service plan record this account belongs to.
            /// </summary>
            [JsonProperty("i_vd_plan", NullValueHandling = NullValueHandling.Ignore)]
            public long? IVdPlan { get; set; }

            /// <summary>
            /// For normal user accounts - internal ID of account's site
            /// </summary>
            [JsonProperty("i_customer_site", NullValueHandling = NullValueHandling.Ignore)]
            public long? ICustomerSite { get; set; }

            /// <summary>
            /// SIP user agent in HTTP-like format
            /// </summary>
            [JsonProperty("sip_agent", NullValueHandling = NullValueHandling.Ignore)]
            public string SipAgent { get; set; }

            /// <summary>
            /// SIP extension of the account, if any.
            /// </summary>
            [JsonProperty("extension_name", NullValueHandling = NullValueHandling.Ignore)]
            public string ExtensionName { get; set; }

            /// <summary>
            /// ID of the extension of the account, if any.
            /// </summary>
            [JsonProperty("extension_id", NullValueHandling = NullValueHandling.Ignore)]
            public long? ExtensionId { get; set; }

            /// <summary>
            /// SIP contact of the account.
            /// </summary>
            [JsonProperty("sip_contact", NullValueHandling = NullValueHandling.Ignore)]
            public string SipContact { get; set; }

            /// <summary>
            /// Email of the subscriber from email directory.
            /// </summary>
            [JsonProperty("email", NullValueHandling = NullValueHandling.Ignore)]
            public string Email { get; set; }
        }

        /// <summary>
        /// List of accounts of the customer whose i_customer was specified in the request.
        /// </summary>
        [JsonProperty("account_list")]
        public AccountListDto[] AccountList { get; set; }

        /// <summary>
        /// Total count of account items in the list (only returned if get_total was set in the request).
        /// </summary>
        [JsonProperty("total")]
        public long? Total { get; set; }
    }
}
