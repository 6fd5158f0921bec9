/*
 * Response for an xdr list: an array of records, each with ids, numbers, times, charges, status
 * strings and an array of auxiliary entries. Newtonsoft maps each JSON key named in an attribute
 * onto its property. Fields such as failed, is_split and bit_flags are longs, not booleans.
 * Connect and disconnect times appear both as DateTimeOffset values and as separate unix number
 * fields.
 */
using Newtonsoft.Json;
using System;

namespace Device.VeldeDor.Client.RestDTO
{
    public class GetXdrListResponseDto
    {
        /// <summary>
        /// Stays null when the key is absent from the response, so check it before iterating.
        /// </summary>
        [JsonProperty("xdr_list")]
        public XdrListDto[] XdrList { get; set; }

        public class XdrListDto
        {
            [JsonProperty("subdivision")]
            public string Subdivision { get; set; }

            [JsonProperty("i_service")]
            public long IService { get; set; }

            [JsonProperty("disconnect_reason")]
            public string DisconnectReason { get; set; }

            [JsonProperty("i_dest")]
            public long IDest { get; set; }

            /// <summary>
            /// The CLD and CLI keys are uppercase in the JSON, unlike the other snake_case keys.
            /// </summary>
            [JsonProperty("CLD")]
            public string Cld { get; set; }

            [JsonProperty("i_xdr")]
            public long IXdr { get; set; }

            [JsonProperty("failed")]
            public long Failed { get; set; }

            [JsonProperty("beneficiary_account_id")]
            public string BeneficiaryAccountId { get; set; }

            [JsonProperty("i_account")]
            public long IAccount { get; set; }

            [JsonProperty("CLI")]
            public string Cli { get; set; }

            /// <summary>
            /// Separate from unix_connect_time, and the two are not reconciled here.
            /// </summary>
            [JsonProperty("connect_time")]
            public DateTimeOffset ConnectTime { get; set; }

            [JsonProperty("charged_amount")]
            public double ChargedAmount { get; set; }

            [JsonProperty("bill_time")]
            public DateTimeOffset BillTime { get; set; }

            /// <summary>
            /// Nullable, so a JSON null leaves it null instead of failing conversion as it would
            /// for a plain long.
            /// </summary>
            [JsonProperty("i_rate")]
            public long? IRate { get; set; }

            [JsonProperty("bit_flags")]
            public long BitFlags { get; set; }

            [JsonProperty("is_split")]
            public long IsSplit { get; set; }

            [JsonProperty("unix_connect_time")]
            public long UnixConnectTime { get; set; }

            [JsonProperty("country")]
            public string Country { get; set; }

            [JsonProperty("history")]
            public string History { get; set; }

            [JsonProperty("bill_status")]
            public string BillStatus { get; set; }

            /// <summary>
            /// Ignore means a null CallId is left out when writing, and on reading a null or absent
            /// key leaves it null.
            /// </summary>
            [JsonProperty("call_id", NullValueHandling = NullValueHandling.Ignore)]
            public string CallId { get; set; }

            [JsonProperty("description")]
            public string Description { get; set; }

            [JsonProperty("account_id")]
            public string AccountId { get; set; }

            [JsonProperty("unix_disconnect_time")]
            public long UnixDisconnectTime { get; set; }

            [JsonProperty("setup_time")]
            public long SetupTime { get; set; }

            /// <summary>
            /// May be null or empty. Each entry pairs a value with a time and a column id.
            /// </summary>
            [JsonProperty("aux_xdrs")]
            public AuxXdrDto[] AuxXdrs { get; set; }

            [JsonProperty("charged_quantity")]
            public long ChargedQuantity { get; set; }

            [JsonProperty("disconnect_cause")]
            public long DisconnectCause { get; set; }

            [JsonProperty("i_customer")]
            public long ICustomer { get; set; }

            [JsonProperty("h323_conf_id", NullValueHandling = NullValueHandling.Ignore)]
            public string H323ConfId { get; set; }

            [JsonProperty("disconnect_time")]
            public DateTimeOffset DisconnectTime { get; set; }

            [JsonProperty("h323_incoming_conf_id", NullValueHandling = NullValueHandling.Ignore)]
            public string H323IncomingConfId { get; set; }
        }

        /// <summary>
        /// One auxiliary entry: a numeric value, its time and the column id string it carries.
        /// </summary>
        public class AuxXdrDto
        {
            [JsonProperty("value")]
            public long Value { get; set; }


            [JsonProperty("xdr_time")]
            public DateTimeOffset XdrTime { get; set; }

            [JsonProperty("xdr_column_id")]
            public string XdrColumnId { get; set; }
        }
    }
}
