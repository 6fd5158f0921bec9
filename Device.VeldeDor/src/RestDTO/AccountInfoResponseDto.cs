/*
 * Maps the JSON body of an account-info reply onto plain data classes that Newtonsoft.Json fills
 * by key, each JsonProperty attribute tying a C# property to a snake_case name. The top-level Info
 * property holds one InfoDto. InfoDto holds arrays of ServiceFeatureDto and AssignedAddonDto, and
 * each ServiceFeatureDto holds an array of AttributeDto. The classes carry no behaviour, so a key
 * missing from the JSON leaves its property at the default: null for strings, objects and arrays,
 * 0 for long and 0.0 for double.
 */
using Newtonsoft.Json;

namespace Device.VeldeDor.Client.RestDTO
{
    /// <summary>
    /// Информация о лицевом счете
    ///   Список полей смотри здесь - https://developer.veldedor.com/docs/en/rest-json-api/account/getaccountinfo
    /// </summary>
    public class AccountInfoResponseDto
    {
        /// <summary>
        /// Информация по лицевому счету
        /// </summary>
        [JsonProperty("account_info")]
        public InfoDto Info { get; set; }

        /// <summary>
        /// One named attribute of a service feature, with the configured and effective values kept
        /// as separate string arrays; either array is null when its key is absent.
        /// </summary>
        public class AttributeDto
        {
            [JsonProperty("effective_values")]
            public string[] EffectiveValues { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }

            [JsonProperty("values")]
            public string[] Values { get; set; }
        }

        /// <summary>
        /// Flat record of account fields. Every long property here is non-nullable, so a JSON null
        /// under one of those keys makes Newtonsoft throw during deserialization, while an absent
        /// key simply leaves 0.
        /// </summary>
        public class InfoDto
        {
            [JsonProperty("i_parent")]
            public long IParent { get; set; }

            [JsonProperty("out_date_format")]
            public string OutDateFormat { get; set; }

            [JsonProperty("blocked")]
            public string Blocked { get; set; }

            [JsonProperty("bill_status")]
            public string BillStatus { get; set; }

            /// <summary>
            /// Typed object, so Newtonsoft stores whatever token arrives: a boxed scalar (date-like
            /// strings may become DateTime under default date parsing), a JObject or JArray for
            /// structured data, or null. Callers must check the runtime type before use.
            /// </summary>
            [JsonProperty("life_time")]
            public object LifeTime { get; set; }

            [JsonProperty("login")]
            public string Login { get; set; }

            [JsonProperty("in_date_format")]
            public string InDateFormat { get; set; }

            /// <summary>
            /// Kept as a number rather than bool; nothing in this class gives meaning to particular
            /// values.
            /// </summary>
            [JsonProperty("is_active")]
            public long IsActive { get; set; }

            [JsonProperty("phone1")]
            public string Phone1 { get; set; }

            [JsonProperty("cust_bill_suspension_delayed")]
            public long CustBillSuspensionDelayed { get; set; }

            [JsonProperty("i_time_zone")]
            public long ITimeZone { get; set; }

            [JsonProperty("phone2")]
            public string Phone2 { get; set; }

            [JsonProperty("salutation")]
            public string Salutation { get; set; }

            [JsonProperty("assigned_addons")]
            public AssignedAddonDto[] AssignedAddons { get; set; }

            [JsonProperty("billing_model")]
            public long BillingModel { get; set; }

            [JsonProperty("customer_bill_status")]
            public string CustomerBillStatus { get; set; }

            [JsonProperty("country")]
            public string Country { get; set; }

            [JsonProperty("i_batch")]
            public long IBatch { get; set; }

            [JsonProperty("i_account_role")]
            public long IAccountRole { get; set; }

            /// <summary>
            /// Elements stay untyped, each built the same way as any object-typed property. Without
            /// inspecting the entries, only the array length is known.
            /// </summary>
            [JsonProperty("included_services")]
            public object[] IncludedServices { get; set; }

            /// <summary>
            /// Typed object like LifeTime, ExpirationDate and CreditLimit, so a null or non-scalar
            /// value here still deserializes without error.
            /// </summary>
            [JsonProperty("inactivity_expire_time")]
            public object InactivityExpireTime { get; set; }

            [JsonProperty("product_name")]
            public string ProductName { get; set; }

            [JsonProperty("activation_date")]
            public string ActivationDate { get; set; }

            [JsonProperty("firstname")]
            public string Firstname { get; set; }

            [JsonProperty("i_product")]
            public long IProduct { get; set; }

            [JsonProperty("baddr2")]
            public string Baddr2 { get; set; }

            [JsonProperty("iso_4217")]
            public string Iso4217 { get; set; }

            [JsonProperty("state")]
            public string State { get; set; }

            /// <summary>
            /// Typed string, while most i_ identifiers in this class (IParent, ICustomer, IProduct
            /// and others) are long. Comparing this value with those needs an explicit conversion.
            /// </summary>
            [JsonProperty("i_account")]
            public string IAccount { get; set; }

            [JsonProperty("opening_balance")]
            public long OpeningBalance { get; set; }

            [JsonProperty("customer_bill_suspended")]
            public long CustomerBillSuspended { get; set; }

            [JsonProperty("has_custom_fields")]
            public long HasCustomFields { get; set; }

            [JsonProperty("baddr4")]
            public string Baddr4 { get; set; }

            [JsonProperty("id")]
            public string Id { get; set; }

            [JsonProperty("out_date_time_format")]
            public string OutDateTimeFormat { get; set; }

            [JsonProperty("subscriber_email")]
            public string SubscriberEmail { get; set; }

            [JsonProperty("last_usage")]
            public string LastUsage { get; set; }

            [JsonProperty("h323_password")]
            public string H323Password { get; set; }

            [JsonProperty("time_zone_name")]
            public string TimeZoneName { get; set; }

            [JsonProperty("i_lang")]
            public string ILang { get; set; }

            [JsonProperty("baddr3")]
            public string Baddr3 { get; set; }

            [JsonProperty("idle_days")]
            public long IdleDays { get; set; }

            [JsonProperty("zip")]
            public string Zip { get; set; }

            [JsonProperty("baddr5")]
            public string Baddr5 { get; set; }

            /// <summary>
            /// Typed double, unlike OpeningBalance (long) and CreditLimit (object). A fractional
            /// amount such as 12.5 therefore keeps its decimals here.
            /// </summary>
            [JsonProperty("balance")]
            public double Balance { get; set; }

            [JsonProperty("first_usage")]
            public string FirstUsage { get; set; }

            [JsonProperty("i_subscriber")]
            public long ISubscriber { get; set; }

            [JsonProperty("customer_name")]
            public string CustomerName { get; set; }

            [JsonProperty("midinit")]
            public string Midinit { get; set; }

            [JsonProperty("cont1")]
            public string Cont1 { get; set; }

            [JsonProperty("status")]
            public string Status { get; set; }

            [JsonProperty("lastname")]
            public string Lastname { get; set; }

            [JsonProperty("customer_blocked")]
            public string CustomerBlocked { get; set; }

            [JsonProperty("city")]
            public string City { get; set; }

            [JsonProperty("out_time_format")]
            public string OutTimeFormat { get; set; }

            [JsonProperty("cont2")]
            public string Cont2 { get; set; }

            /// <summary>
            /// Null when the key is missing. An empty JSON array gives a zero-length array instead,
            /// so code that iterates this must check for null first.
            /// </summary>
            [JsonProperty("service_features")]
            public ServiceFeatureDto[] ServiceFeatures { get; set; }

            [JsonProperty("ecommerce_enabled")]
            public string EcommerceEnabled { get; set; }

            [JsonProperty("first_usage_time")]
            public string FirstUsageTime { get; set; }

            [JsonProperty("in_time_format")]
            public string InTimeFormat { get; set; }

            [JsonProperty("expiration_date")]
            public object ExpirationDate { get; set; }

            [JsonProperty("service_flags")]
            public string ServiceFlags { get; set; }

            [JsonProperty("note")]
            public string Note { get; set; }

            [JsonProperty("bcc")]
            public string Bcc { get; set; }

            [JsonProperty("i_account_balance_control_type")]
            public long IAccountBalanceControlType { get; set; }

            [JsonProperty("issue_date")]
            public string IssueDate { get; set; }

            [JsonProperty("faxnum")]
            public string Faxnum { get; set; }

            [JsonProperty("control_number")]
            public long ControlNumber { get; set; }

            /// <summary>
            /// Non-nullable long, whereas GetAccountListResponseDto declares i_customer as long?.
            /// The same key therefore tolerates null there but not here.
            /// </summary>
            [JsonProperty("i_customer")]
            public long ICustomer { get; set; }

            [JsonProperty("i_acl")]
            public long IAcl { get; set; }

            [JsonProperty("baddr1")]
            public string Baddr1 { get; set; }

            [JsonProperty("companyname")]
            public string Companyname { get; set; }

            /// <summary>
            /// Typed object, so either a number or a null limit deserializes. Callers must unbox or
            /// convert it before doing arithmetic.
            /// </summary>
            [JsonProperty("credit_limit")]
            public object CreditLimit { get; set; }
        }

        /// <summary>
        /// One named feature of the account, with its configured flag and effective flag stored as
        /// separate strings. Locked is a number and Locks is a string array; the two are bound
        /// independently, so neither is derived from the other here.
        /// </summary>
        public class ServiceFeatureDto
        {
            [JsonProperty("locked")]
            public long Locked { get; set; }

            [JsonProperty("flag_value")]
            public string FlagValue { get; set; }

            [JsonProperty("effective_flag_value")]
            public string EffectiveFlagValue { get; set; }

            [JsonProperty("name")]
            public string Name { get; set; }

            /// <summary>
            /// Per-feature settings as AttributeDto entries. This is null when the feature has no
            /// attributes key in the JSON.
            /// </summary>
            [JsonProperty("attributes")]
            public AttributeDto[] Attributes { get; set; }

            [JsonProperty("locks")]
            public string[] Locks { get; set; }
        }

        /// <summary>
        /// One add-on product attached to the account, identified by IProduct and carrying its own
        /// currency code and a numeric AddonPriority. The array keeps the order the JSON supplies,
        /// since nothing here sorts by priority.
        /// </summary>
        public class AssignedAddonDto
        {
            [JsonProperty("i_product")]
            public long IProduct { get; set; }

            [JsonProperty("iso_4217")]
            public string Iso4217 { get; set; }

            [JsonProperty("addon_effective_from")]
            public string AddonEffectiveFrom { get; set; }

            /// <summary>
            /// Non-nullable long, so a JSON null here throws during deserialization, just as for
            /// the long fields of InfoDto.
            /// </summary>
            [JsonProperty("addon_priority")]
            public long AddonPriority { get; set; }

            [JsonProperty("end_user_name")]
            public string EndUserName { get; set; }

            [JsonProperty("end_user_description")]
            public string EndUserDescription { get; set; }

            [JsonProperty("info_url")]
            public string InfoUrl { get; set; }

            /// <summary>
            /// Kept as object, unlike the long? used for i_vd_plan in GetAccountListResponseDto. A
            /// null, number or string token all deserialize here, and callers must convert it
            /// themselves.
            /// </summary>
            [JsonProperty("i_vd_plan")]
            public object IVdPlan { get; set; }
        }
    }
}
